/*
 * Shows an update popup that the back button or an outside tap closes through its view model,
 * unless that model marks the update as required.
 */
using Rg.Plugins.Popup.Pages;
using ZenlaNor.ViewModels.Popups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateAppPopup : PopupPage
    {
        public UpdateAppPopup()
        {
            InitializeComponent();
            BindingContext = new UpdateAppPopupViewModel();
        }

        protected override bool OnBackButtonPressed()
        {
            // The cast throws if the content's binding context is not this view model.
            UpdateAppPopupViewModel context = (UpdateAppPopupViewModel) Content.BindingContext;
            // Returning true marks the back press as handled, so a required update keeps the popup
            // open.
            if (context.UpdateRequired) return true;
            context.ClosePopup();
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            UpdateAppPopupViewModel context = (UpdateAppPopupViewModel) Content.BindingContext;
            // Same rule for taps outside the border: the popup closes when this returns true, so a
            // mandatory one returns false.
            if (context.UpdateRequired) return false;
            context.ClosePopup();
            return base.OnBackgroundClicked();
        }

    }

}
