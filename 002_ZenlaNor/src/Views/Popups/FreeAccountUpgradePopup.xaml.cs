using ZenlaNor.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeAccountUpgradePopup : PopupPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FreeAccountUpgradePopup"/> class.
        /// </summary>
        public FreeAccountUpgradePopup()
        {
            InitializeComponent();

            //Set Binding contex
            BindingContext = new FreeAccountUpgradePopupViewModel();
        }

        /// <summary>
        /// On Page Back Press
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Content inherits the page's BindingContext set in the constructor, so this cast
            // throws if another type is assigned.
            var viewModel = (FreeAccountUpgradePopupViewModel)Content.BindingContext;
            // Returning true marks the back press as handled, keeping the popup open while
            // skipping is not allowed.
            if (!viewModel.IsSkipEnabled)
                return true;
            viewModel.ClosePopup();
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// On background of popup clicked
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackgroundClicked()
        {
            var viewModel = (FreeAccountUpgradePopupViewModel)Content.BindingContext;
            // Same rule as the back button: outside taps are swallowed unless skipping is allowed
            // (the popup closes when this returns true).
            if (!viewModel.IsSkipEnabled)
                return false;
            viewModel.ClosePopup();
            return base.OnBackgroundClicked();
        }
    }
}
