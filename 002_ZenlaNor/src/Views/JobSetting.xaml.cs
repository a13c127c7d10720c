/*
 * Page for job settings whose entry text-change handler flags the bound view model as edited, with
 * a looser rule in edit mode.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.ViewModels;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using ZenlaNor.Extensions;
using Plugin.Settings;
using Plugin.Connectivity;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobSetting : JobSettingXaml
    {
        public JobSetting()
        {
            InitializeComponent();
        }

        void FloatingEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Requires the content's binding context to be a JobsSettingViewModel; the cast throws
            // otherwise.
            var vm = (JobsSettingViewModel)this.Content.BindingContext;

            if (vm.IsEditMode)
            {
                // In edit mode, a change whose previous text was null does not set the flag.
                if (e.OldTextValue != null)
                {
                    vm.IsJobEdit = true;
                }
            }
            else
            {
                // The handler only ever sets IsJobEdit to true and never clears it.
                if (e.OldTextValue != e.NewTextValue)
                    vm.IsJobEdit = true;
            }
        }
    }
}
