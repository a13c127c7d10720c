/*
 * Builds the page from its XAML markup, which the attribute compiles at build time.
 */
using Syncfusion.XForms.ComboBox;
using SQLite;
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.NetworkInformation;
using CarouselView.FormsPlugin.Abstractions;
using Microsoft.AppCenter.Crashes;
using Plugin.Settings;
using System.Net.Http;
using Xamarin.Essentials;

namespace ZenlaNor.Views

{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JobAndCostingPage : JobAndCostingPageXaml
	{
		public JobAndCostingPage ()
		{
			// Creates the XAML-declared controls, so it must run before code touches any named
			// element.
			InitializeComponent ();
		}
	}
}
