using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Non-generic abstract base binding the page to AdministratorSettingViewModel, so XAML can derive from it.
    /// </summary>
    public abstract class AdministratorSettingPageXaml : ModelBoundContentPage<AdministratorSettingViewModel>
    {
    }
}
