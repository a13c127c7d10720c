/*
 * Declares an abstract page bound to ForgotPasswordViewModel through its generic base, adding no
 * members of its own.
 */
using Microsoft.AppCenter.Analytics;
using ZenlaNor.Services;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public abstract class ForgotPasswordPageXaml : ModelBoundContentPage<ForgotPasswordViewModel>
    {
        /// <summary>
        /// Only derived page classes can call this constructor.
        /// </summary>
        protected ForgotPasswordPageXaml() { }
    }
}
