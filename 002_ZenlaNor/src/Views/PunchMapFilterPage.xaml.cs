/*
 * Text changes in the filter field make the view model, read from the content's binding context,
 * refresh its punches-found text; leaving the page drops this page's subscription to the view
 * model's "EmplyeePunchMap" message.
 */
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public partial class PunchMapFilterPage : PunchMapFilterPageXaml
    {
        public PunchMapFilterPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<ViewModels.PunchMapFilterViewModel, ZenlaNor.Views.Custom.EmployeePunchMapRefreshParameters>(this, "EmplyeePunchMap");

            base.OnDisappearing();
        }

        void PunchMapFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (ViewModels.PunchMapFilterViewModel)Content.BindingContext;

            // Skips events where the old and new text are equal.
            if (e.OldTextValue != e.NewTextValue)
            {
                viewModel.UpdatePunchesFoundTextAsync();
            }
        }
    }
}
