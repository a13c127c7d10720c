/*
 * Code-behind for a page whose content is bound to a JobAndCostingViewModel: it sends the back
 * button to that view model, flags the page dirty on user edits, and rebuilds the project list
 * after a tap.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels.ManageSetting;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
		/// <summary>
		/// True only while an entry has focus, so text set by code doesn't count as an edit.
		/// </summary>
		bool isUserInput;

		public JobAndCostingPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
           

            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            ((JobAndCostingViewModel)Content.BindingContext).BackCommandAssetCommand();

            // Returning true keeps the platform from popping the page; the view model command
            // handles leaving.
            return true;
        }

        void AddNewProject_Tapped(System.Object sender, System.EventArgs e)
        {
            
            ProjectItem willThisWork = (ProjectItem)((TappedEventArgs)e).Parameter;
            AddSubProjectPlaceholder(willThisWork);

           Device.BeginInvokeOnMainThread(() => {
               // Nulling ItemsSource first makes the list redraw even when the same collection is
               // reassigned.
               this.ProjectList.ItemsSource = null;
                this.ProjectList.ItemsSource = ((JobAndCostingViewModel)Content.BindingContext).ProjectProjectItems;  
            });

            
        }

        void Entry_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var model = ((JobAndCostingViewModel)Content.BindingContext);
            if (!model.IsLoading && isUserInput)
                model.IsPageDirty = true;
        }

		private void Entry_Focused(object sender, FocusEventArgs e)
		{
            isUserInput = true;
		}
		private void Entry_Unfocused(object sender, FocusEventArgs e)
		{
            isUserInput = false;
		}
		void Button_Clicked(System.Object sender, System.EventArgs e)
		{
			// Blocks repeat presses; nothing here re-enables the button.
			saveButton.IsEnabled = false;
		}
	}
}
