using ZenlaNor.Extensions;
using ZenlaNor.Models;
using ZenlaNor.Models.ApiModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCardDetailPage : TimeCardDetailPageXaml
    {
        public TimeCardDetailPage()
        {
        }
    }
}
