/*
 * Declares JobAndCostingPage as a partial class over JobAndCostingPageXaml, linked to its XAML
 * file and marked for build-time XAML compilation, with one constructor that loads that markup.
 */
using ZenlaNor.ViewModels.Common;
using ZenlaNor.ViewModels.JobsAndCostings;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfChart.XForms;
using ZenlaNor.Helpers;
using SELLATIX.Base.Models.MobileManageSetting;
using ZenlaNor.Views.JobsAndCostings;
using Syncfusion.XForms.Buttons;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace ZenlaNor.Views
{
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\ManageSetting\\JobAndCostingPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class JobAndCostingPage : ZenlaNor.Views.JobAndCostingPageXaml
    {
		
		public JobAndCostingPage ()
		{
			// Named elements from the XAML exist only after this call, so any setup that touches
			// them must come after it.
			this.InitializeComponent ();
		}
	}
}
