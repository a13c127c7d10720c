/*
 * Code-behind for a new-account instructions page: the constructor binds a view model built from
 * the employee flag and count, and a tap opens an external video and logs an analytics event.
 */
using ZenlaNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAccountInstructionsPage : NewAccountInstructionsPageXaml
    {
        public NewAccountInstructionsPage(bool isEmployee, int employeeCount)
        {
            InitializeComponent();

            BindingContext = new NewAccountInstructionsViewModel(isEmployee, employeeCount);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // OpenAsync is not awaited, so the event below is logged without waiting for the
            // launch to finish.
            Launcher.OpenAsync(new Uri("https://youtu.be/ufGwPFXLiuE"));
            Analytics.TrackEvent("Watch Jordan clicked - (On New Account Instructions Page)");
        }
    }
}
