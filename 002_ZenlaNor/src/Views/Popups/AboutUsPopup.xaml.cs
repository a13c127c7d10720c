/*
 * Popup page whose compiled XAML layout binds to a new AboutUsViewModel for each instance.
 */
using ZenlaNor.ViewModels.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region constructors

        public AboutUsPopup()
        {
            this.InitializeComponent();
            // Assigned after InitializeComponent, once the XAML elements exist.
            this.BindingContext = new AboutUsViewModel();
        }

        #endregion
    }
}
