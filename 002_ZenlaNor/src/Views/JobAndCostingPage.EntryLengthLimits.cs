/*
 * Page code-behind that passes a tapped row's data to the view model's sub-project command and
 * caps entry text by StyleId, showing a limit message when text is cut.
 */
using ZenlaNor.DependencyServices;
using ZenlaNor.Helpers;
using ZenlaNor.Models;
using ZenlaNor.SELLATIXGlobal;
using ZenlaNor.Services;
using ZenlaNor.ViewModels.ManageSettingPageViewModel;
using ZenlaNor.ViewModels.ServiceModulePageViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        public JobAndCostingPage()
        {
            InitializeComponent();      
        }

        public async void AddNewProject_Tapped(System.Object sender, System.EventArgs e)
        {           
            // The page's BindingContext must be this view model, or the cast throws.
            var viewModel = (ProjectManagerIndividualPageViewModel)BindingContext;
            // The sender's parent holds the row's binding context, which becomes the command
            // parameter.
            await viewModel.AddSubProjectCommand.ExecuteAsync(((View)sender).Parent.BindingContext);
        }

        private void Entry_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                var entry = (Entry)sender;
                var textLayout = (Syncfusion.XForms.TextInputLayout.SfTextInputLayout)entry.Parent;
                // Cleared on each change so the message goes away once text is within the limit.
                textLayout.HelperText = "";

                if (entry.StyleId == "code" && entry.Text.Length > 12)
                {
                    // Remove(12) keeps the first 12 characters, so a 15-character code loses its
                    // last 3.
                    entry.Text = entry.Text.Remove(12);
                    textLayout.HelperText = SELLATIXGlobal.AppResources.Label_CodeEntryLimitReached;
                }

                if (entry.StyleId == "name" && entry.Text.Length > 25)
                {
                    entry.Text = entry.Text.Remove(25);
                    textLayout.HelperText = SELLATIXGlobal.AppResources.Label_NameEntryLimitReached;
                }
            }
            catch (Exception err)
            {
                // Failed casts or a null Text land here and are only reported.
                AppCenterService.TrackError(err);
            }
        }
    }
}
