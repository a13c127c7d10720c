/*
 * Creates a popup whose view model holds the account details and callback, and sends the back
 * button to that view model's Cancel.
 */
using Rg.Plugins.Popup.Pages;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZenlaNor.ViewModels.Popups;

namespace ZenlaNor.Views.Popups
{
    //Shows User a popup to verify email access
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyEmailAccessPopup : PopupPage
	{
        public VerifyEmailAccessPopup(long accountId, string accountKey, string emailAddress, Action setFunction)
        {
            InitializeComponent();

            BindingContext = new VerifyEmailAccessPopupViewModel(accountId, accountKey, emailAddress, setFunction);
        }

        protected override bool OnBackButtonPressed()
        {
            ((VerifyEmailAccessPopupViewModel)Content.BindingContext).Cancel();
            // Returning true marks the back press handled, so default back navigation is skipped.
            return true;
        }
    }
}
