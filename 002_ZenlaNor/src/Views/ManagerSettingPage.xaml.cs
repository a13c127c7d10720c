/*
 * Hands a base page class two layout elements declared in this page's compiled XAML: a scroll view
 * and a stack layout of other roles being updated.
 */
using System;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using ZenlaNor.ViewModels;
using ZenlaNor.Models;
using Syncfusion.ListView.XForms;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagerSettingPage : ManagerSettingPageXaml
    {
        public ManagerSettingPage()
        {
            // This assigns the XAML-named fields, so both overrides below return null until it has
            // run.
            InitializeComponent();
        }

        protected override ScrollView PersonScrollView => managerScrollView;

        protected override StackLayout OtherRolesBeingUpdated => otherRolesBeingUpdated;
    }
}
