using System;
using ZenlaNor.Interfaces;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.Dashboard;
using ZenlaNor.ViewModels.Popups;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.Buttons.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashPage : DashPageXaml, IContentPageTabView
    {
        /// <summary>
        /// Stays true until a DashViewModel load has been started, which also limits the analytics
        /// event to that first appearance.
        /// </summary>
        private bool isInitialLoad = true;
        // This bool prevents an endless loop that would eventually happen if we run the
        // refresh dashboard task on every OnAppearing method -- our OnAppearing method
        // will fire everytime we change the tab (for the base Public Page Wrapper, which
        // will then cause the DashboardPage to fire the OnAppearing methods. By setting
        // this here it means that this method will only run once per time the Dashboard
        // becomes shown again. Im fairly sure this is the best way to manage this!
        private bool _shouldRunOnAppearing = true;

        public DashPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Any exception in this method is reported to App Center and the remaining steps,
            // including the banner setup, are skipped for this appearance.
            try
            {
                base.OnAppearing();

                if (isInitialLoad) { Analytics.TrackEvent("Dashboard loaded (initial load)"); }

                // This cast runs before the type check below, so a BindingContext of another type
                // throws here and lands in the catch block.
                DashViewModel vm = (DashViewModel)this.Content.BindingContext;

                if (_shouldRunOnAppearing == true)
                {
                    if (this.Content.BindingContext is DashViewModel)
                    {
                        // Only need to complete a full refresh if the Dashboard is being shown for the
                        // first time (ie. just been shown the app after a successful log in)
                        if (isInitialLoad)
                        {
                            // The full-refresh flag lives on the outer DashboardPage's view model
                            // and must be set before LoadDashboardData starts so that this first
                            // load sees it.
                            var dashboardPage = App.GetCurrentPage(Application.Current.MainPage) as DashboardPage;
                            var myVM = (DashboardViewModel)dashboardPage.Content.BindingContext;
                            myVM.ShouldFullRefreshDashboard = true;
                        }

                        // This sets the running refresh task to true, indicating that
                        // UI updates will be run on the main thread
                        vm.ShouldRunRefreshDashboardTask = true;

                        // Start getting the latest dashboard data
                        vm.LoadDashboardData();

                        // Set this in case we navigate away and then reappear on
                        // the Dashboard view
                        isInitialLoad = false;
                    }

                    // This is the important part -- we set it here so we wont
                    // rerun the bit of code again until we leave the page and
                    // comeback
                    _shouldRunOnAppearing = false;
                }

                // This bit of code creates the banner's content
                vm.ConfigureCustomerBanner();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                // This allows us to run the majority of the OnAppearing code once more
                // (pretty much anything that isnt just purely cosmetic)
                _shouldRunOnAppearing = true;

                // So that we can handle and UI modifications that the Dashboard would
                // normally handle if it were visible currently (when we are away from the page)
                var vm = (DashViewModel)this.Content.BindingContext;
                if (vm != null)
                {
                    // Pauses UI-side refresh work while the page is hidden; OnAppearing turns it
                    // back on.
                    vm.ShouldRunRefreshDashboardTask = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Tab changes call this instead of OnAppearing, so only the base handler runs and the
        /// reload guard is untouched.
        /// </summary>
        public void OnContentAppearing()
        {
            base.OnAppearing();
        }

        public void OnContentDisappearing()
        {
            base.OnDisappearing();
        }

        // Updated the UI and design for how items get highlighted -- since we don't really need to perform any of their actual
        // businesss logic we can just use this and not have to touch the NPS time in the VM (we just need the score)
        private void choiceType_SelectionChanged(object sender, SfChip.SelectionChangedEventArgs e)
        {
            try
            {
                // On a deselection AddedItem is null; the panel is still shown, then reading
                // Rating throws and the score keeps its previous value.
                var npsChoice = (NPSChoice)e.AddedItem;

                // Sets the follow-up questions banner to display now that they have selected at least one
                // NPS option
                this.collapsedSection.IsVisible = true;

                // Sets the NPSScore on the view model so we can access it later
                DashViewModel vm = (DashViewModel)this.Content.BindingContext;
                if (vm != null)
                {
                    vm.NPSScore = npsChoice.Rating;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        // Enabling multiple selection and how we handle the UI changes with that (chiefly accidental selection cases)
        private void choiceType_SelectionChanging(object sender, SfChip.SelectionChangingEventArgs e)
        {
            try
            {
                // The colour changes are queued and run after this handler returns, so exceptions
                // thrown inside the lambda are not caught by this try block.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Restores the unselected look (white fill, primary text) on the chip losing
                    // selection before highlighting the new one.
                    if (e.RemovedItem != null)
                    {
                        var lastNPSChoice = (NPSChoice)e.RemovedItem;
                        lastNPSChoice.NPSCategoryColor = Color.White;
                        lastNPSChoice.TextColor = (Color)Application.Current.Resources["OriginalPrimary"];
                    }

                    if (e.AddedItem != null)
                    {
                        var currentNPSChoice = (NPSChoice)e.AddedItem;
                        currentNPSChoice.NPSCategoryColor = (Color)Application.Current.Resources["OriginalPrimary"];
                        currentNPSChoice.TextColor = Color.White;
                    }
                });
            }
            catch (Exception) { }
        }
    }
}
