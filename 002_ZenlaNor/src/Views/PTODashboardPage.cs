using ZenlaNor.Interfaces;
using Syncfusion.ListView.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;


using Xamarin.CommunityToolkit.ObjectModel;
using static Xamarin.Forms.Device;
using Syncfusion.ListView.XForms.Helpers;
using ZXing.Client.Result;



namespace ZenlaNor.Views
{
    public partial class PTODashboardPage : PTODashboardPageXaml, IContentPageTabView
    {
    }
}
