/*
 * Administrator settings page: it gives the shared settings base the scroll view and merged-roles
 * layout declared in its XAML.
 */
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public partial class AdministratorSettingPage : AdministratorSettingPageXaml
    {
        public AdministratorSettingPage()
        {
            InitializeComponent();
        }

        protected override ScrollView PersonScrollView => administratorScrollView;

        protected override StackLayout OtherRolesBeingUpdated => otherRolesBeingUpdated;
    }
}
