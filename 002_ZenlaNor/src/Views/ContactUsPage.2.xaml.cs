using ZenlaNor.Extensions;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfBusyIndicator.XForms;

namespace ZenlaNor.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContactUsPageXaml
    {
        public ContactUsPage()
        {
            // Builds the XAML-declared controls; they are null until this runs.
            InitializeComponent();
        }
    }

    /// <summary>
    /// XAML cannot name a generic base class, so this non-generic subclass fixes the view model
    /// type for the page.
    /// </summary>
    public abstract class ContactUsPageXaml : ModelBoundContentPage<ContactUsViewModel> { }
}
