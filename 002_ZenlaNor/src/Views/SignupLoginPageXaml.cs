/*
 * Declares an abstract page type whose base class is given SignupLoginViewModel as its view model
 * type.
 */
using ZenlaNor.Constants;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Border;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Because the class is abstract, only derived page classes can be instantiated.
    /// </summary>
    public abstract class SignupLoginPageXaml : ModelBoundContentPage<SignupLoginViewModel>
    {
        /// <summary>
        /// The constructor does nothing itself and can only be reached from derived classes.
        /// </summary>
        protected SignupLoginPageXaml()
        {
        }
    }

}
