/*
 * Declares the XAML-compiled login page, which reaches ModelBoundContentPage through an abstract
 * intermediate class.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : LoginPageXaml
    {
    }

    /// <summary>
    /// Fixes the generic base to LoginViewModel, so LoginPage inherits from a non-generic class.
    /// </summary>
    public abstract class LoginPageXaml : ModelBoundContentPage<LoginViewModel>
    {
        protected LoginPageXaml()
        {
        }
    }
}
