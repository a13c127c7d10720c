/*
 * Code-behind for a popup page that builds its XAML layout, then binds it to a new approval view
 * model made from the summary view model the caller passes in.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.ViewModels;
using Xamarin.Essentials;
using ZenlaNor.Models;
using ZenlaNor.Helpers;
using Rg.Plugins.Popup.Services;
using System.Runtime.CompilerServices;
using ZenlaNor.ViewModels.Popups;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCardApprovalPopup : PopupPage
    {
        public TimeCardApprovalPopup(TimeCardSummaryViewModel parentViewModel)
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model, which is given the
            // caller's summary view model.
            BindingContext = new TimeCardApprovalViewModel(parentViewModel);
        }
        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
