/*
 * Shows the punch screen bound to PunchScreenViewModel and redraws the employee punch map whenever
 * that view model publishes refresh parameters, listening only while the page is visible.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using ZenlaNor.Extensions;

namespace ZenlaNor.Views
{
    public partial class PunchScreenPage : PunchScreenPageXaml
    {
        public PunchScreenPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model sends the employee's punch map after loading the status and after the punch.
            MessagingCenter.Subscribe<PunchScreenViewModel, Custom.EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap", async (sender, values) => await employeePunchMapView.RefreshMap(values));
        }

        protected override void OnDisappearing()
        {
            // The key and type arguments must match the subscribe call exactly, misspelling
            // included, or the handler stays registered.
            MessagingCenter.Unsubscribe<PunchScreenViewModel, Custom.EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap");
            base.OnDisappearing();
        }
    }
    /// <summary>
    /// Closes the generic base over PunchScreenViewModel so the partial page has a non-generic
    /// base.
    /// </summary>
    public abstract class PunchScreenPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<ZenlaNor.ViewModels.PunchScreenViewModel> {
        
        protected PunchScreenPageXaml() {
        }
    }
}
