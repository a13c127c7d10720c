using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Models.Data;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Dialogs;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfBusyIndicator.XForms.Internals;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationEditPage : LocationEditPageXaml
    {
        public LocationEditPage ()
        {
			// Builds the controls declared in XAML; named elements stay null until this runs.
			InitializeComponent();
		}
    }

    /// <summary>
    /// Fixes the view model type argument, so the page's XAML can name this non-generic class as
    /// its base instead of the generic page.
    /// </summary>
    public abstract class LocationEditPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<LocationEditViewModel>
    {
        protected LocationEditPageXaml()
        {
        }
    }
}
