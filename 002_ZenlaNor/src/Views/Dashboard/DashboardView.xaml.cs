/*
 * Builds a content view from its compiled XAML markup and implements IContentPageTabView with
 * appear and disappear hooks that currently do nothing.
 */
using ZenlaNor.Interfaces;
using ZenlaNor.Views.Dashboard;
using Syncfusion.SfChart.XForms;
using Syncfusion.ListView.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentView, IContentPageTabView
    {
        public DashboardView()
        {
            // Loads the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// Empty, so calls from a host page have no effect.
        /// </summary>
        public void OnContentAppearing()
        {

        }

        public void OnContentDisappearing()
        {
        }
    }
}
