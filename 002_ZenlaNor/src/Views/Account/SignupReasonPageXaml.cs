/*
 * Declares an empty abstract page base that ties ModelBoundContentPage to SignupReasonViewModel
 * for the signup-reason screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Helpers;

namespace ZenlaNor.Views.Account
{
    public abstract class SignupReasonPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<ViewModels.Account.SignupReasonViewModel>
    {
          

        protected SignupReasonPageXaml()
        {
        }
    }
}
