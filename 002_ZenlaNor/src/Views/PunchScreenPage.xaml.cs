using Xamarin.Essentials;
using Xamarin.Forms;

using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using ZenlaNor.Services.PermissionRequest.PermissionsEnum;
using ZenlaNor.Extensions;
using PageEnum = ZenlaNor.Enums.PageEnum;
using ZenlaNor.DataModels;
using ZenlaNor.Utils;

namespace ZenlaNor.Views
{
    public partial class PunchScreenPage : PunchScreenPageXaml
    {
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
