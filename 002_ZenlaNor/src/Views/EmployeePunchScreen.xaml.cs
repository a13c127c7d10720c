/*
 * Shows the employee punch page and keeps its map view in step with the view model. While visible,
 * it listens for punch-map messages and redraws the map from them; when hidden, it stops
 * listening.
 */
using ZenlaNor.Views;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Extensions;
using ZenlaNor.Models;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeePunchScreen : EmployeePunchScreenXaml, IContentPageTabView
    {
        public EmployeePunchScreen()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model sends today's punch map after loading the status and after each punch.
            MessagingCenter.Subscribe<EmployeePunchScreenModel, Custom.EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap", async (sender, values) => await employeePunchMapView.RefreshMap(values));
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing here means a hidden page no longer redraws its map.
            MessagingCenter.Unsubscribe<EmployeePunchScreenModel, Custom.EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap");
            base.OnDisappearing();
        }

        public void OnContentAppearing()
        {
            // Forwarding the tab callbacks to the lifecycle overrides runs the same subscribe and
            // unsubscribe steps inside a tab host.
            OnAppearing();
        }

        public void OnContentDisappearing()
        {
            OnDisappearing();
        }
    }

    /// <summary>
    /// Fixes the generic page base to the punch view model, so the XAML partial class has a
    /// non-generic parent.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract class EmployeePunchScreenXaml : Core.ModelBoundContentPage<EmployeePunchScreenModel> { }
}
