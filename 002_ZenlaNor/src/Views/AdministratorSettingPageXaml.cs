using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Non-generic abstract base binding the page to AdministratorSettingViewModel, so XAML can derive from it.
    /// </summary>
    public abstract class AdministratorSettingPageXaml : PersonSettingPage<AdministratorSettingViewModel>
    {
    }
}
