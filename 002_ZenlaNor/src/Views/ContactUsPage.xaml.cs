/*
 * Code-behind for a contact page that copies the chosen issue type's name into the bound
 * ContactUsViewModel, opens the dialer for a fixed number, and marks the form as edited when entry
 * text changes. The view model is read from Content.BindingContext on each event rather than
 * stored.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContactUsPageXaml
    {
        #region Constructors
        public ContactUsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Exceptions are swallowed, and nothing changes unless both casts succeed.
        /// </summary>
        private void IssueType_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                var model = Content.BindingContext as ContactUsViewModel;
                var value = e.Value as IssueType;
                if (model != null && value != null)
                {
                    model.IssueType.Value = value.Name;
                }
            }
            catch (Exception)
            {
            }
        }

        private void PhoneClicked(object sender, EventArgs e)
        {
            // The tel: scheme hands the number to the platform dialer.
            Launcher.OpenAsync(new Uri("tel:5555550100"));
        }
        #endregion
        void FloatingEntry_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var model = Content.BindingContext as ContactUsViewModel;
            // Events whose text is unchanged leave the flag alone.
            if (e.OldTextValue != e.NewTextValue)
                model.IsContactUsEdit = true;
        }
    }
}
