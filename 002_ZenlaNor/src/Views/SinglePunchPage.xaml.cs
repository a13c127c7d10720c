/*
 * Page code-behind that builds its XAML content and sends hardware back presses to its view model
 * instead of default navigation.
 */
using ZenlaNor.ViewModels;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace ZenlaNor.Views
{
    public partial class SinglePunchPage : SinglePunchPageXaml
    {

        public SinglePunchPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            ((SinglePunchViewModel)Content.BindingContext).BackCommandAssetCommand();
            // Returning true marks the press handled, so the page is not popped automatically.
            return true;
        }


    }
}
