/*
 * Declares a location edit page whose base chain runs through an abstract non-generic class to
 * ModelBoundContentPage typed with LocationEditViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.ViewModels;
using Syncfusion.SfBusyIndicator.XForms;

namespace ZenlaNor.Views
{
    public partial class LocationEditPage : LocationEditPageXaml
    {
        public LocationEditPage ()
        {
			// Builds the controls declared in this page's XAML.
			InitializeComponent();
		}
    }

    public abstract class LocationEditPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<LocationEditViewModel>
    {
        protected LocationEditPageXaml()
        {
        }
    }
}
