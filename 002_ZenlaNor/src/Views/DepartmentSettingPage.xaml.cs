using Xamarin.Forms;
using ZenlaNor.Extensions;
namespace ZenlaNor.Views
{
    public partial class DepartmentSettingPage : DepartmentSettingPageXaml
    {
        public DepartmentSettingPage()
        {
            InitializeComponent();
        }

        private void FloatingEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Flags the view model's department as edited when the entry text changes; the page's
            // Content must carry a DepartmentSettingViewModel as its binding context.
            var vm = (ViewModels.DepartmentSettingViewModel)Content.BindingContext;

            if (vm.IsEditMode)
            {
                // In edit mode, a change from null text is not counted, so only changes to
                // existing text set the flag.
                if (e.OldTextValue != null)
                {
                    vm.IsDepartmentEdit = true;
                }
            }
            else
            {
                // Outside edit mode, any differing text sets the flag, including the first entry.
                if (e.OldTextValue != e.NewTextValue)
                {
                    vm.IsDepartmentEdit = true;
                }
            }
        }
    }
}
