/*
 * Shows a popup of a user's accounts; the constructor hands the list and a callback to a view
 * model, and the hardware back button calls that view model's Cancel instead of closing the page.
 */
using System;
using System.Collections.Generic;
using ZenlaNor.Helpers;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiAccountPopup : PopupPage
    {

        /// <summary>
        /// The account list and callback go straight to the view model, unchecked.
        /// </summary>
        public MultiAccountPopup(List<MultiAccountItem> userAccounts, Action setFunction)
        {
            InitializeComponent();
            // Set after InitializeComponent; the back-button handler later reads this view model
            // back from Content.
            BindingContext = new ViewModels.Popups.MultiAccountPopupViewModel(userAccounts, setFunction);
        }

        //***************************** STANDARD METHODS *****************************/

        protected override bool OnBackButtonPressed()
        {

            ((ViewModels.Popups.MultiAccountPopupViewModel)((ContentView)Content).BindingContext).Cancel();

            //true to disable back, false to allow back.
            return true;
        }


    }
}
