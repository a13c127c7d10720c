using Xamarin.Essentials;
using Xamarin.Forms;

using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using ZenlaNor.Extensions;

namespace ZenlaNor.Views
{
    public partial class PunchScreenPage : PunchScreenPageXaml
    {
        public PunchScreenPage()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// Non-generic base so the XAML partial class can derive from the generic ModelBoundContentPage
    /// bound to PunchScreenViewModel.
    /// </summary>
    public abstract class PunchScreenPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<ZenlaNor.ViewModels.PunchScreenViewModel> {
        
        protected PunchScreenPageXaml() {
        }
    }
}
