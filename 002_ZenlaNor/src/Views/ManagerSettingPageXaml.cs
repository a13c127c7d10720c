/*
 * Declares an abstract page that fixes the generic base page's type argument to
 * ManagerSettingViewModel.
 */
using ZenlaNor.Enums;
using ZenlaNor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{

    public abstract class ManagerSettingPageXaml : PersonSettingPage<ManagerSettingViewModel>
    {
        /// <summary>
        /// This constructor is protected and empty, so only subclasses create instances.
        /// </summary>
        protected ManagerSettingPageXaml()
        {
        }
    }
}
