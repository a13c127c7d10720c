using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PTORequestPage : PTORequestPageXaml
    {
        public PTORequestPage()
        {
            InitializeComponent();
            // listViewn exists only after InitializeComponent, so the header template is set here.
            listViewn.GroupHeaderTemplate = CreateEmployeeTemplate();
        }

        /// <summary>
        /// Reloads the requests after one was edited; "Dashboard" keeps the date filter of a list opened from the dashboard.
        /// </summary>
        public void RefreshList(string source)
        {
            // Does nothing without a view model; only the "Dashboard" source with visible filters
            // keeps the date filter.
            ViewModel?.LoadPTOAsync(ViewModel.PTOObject, ViewModel.EmployeeID, ViewModel.Status, source == "Dashboard" && ViewModel.IsDateFiltersVisible);
        }
    }
}
