/*
 * Code-behind for the sign-up page that copies the user's picks from chips, list views and combo
 * boxes into the SignOnViewModel bound to the page's Content, and restyles survey choices as they
 * are picked. The constructor sets up the chip template and a message subscription that writes
 * incoming strings into SignupReason. Both selection handlers queue their restyling on the main
 * thread. A deselected choice gets a white background with the OriginalPrimary text colour, and a
 * selected one gets the reverse. The combo-box handlers store only the chosen item's Name.
 */
using System;
using System.Linq;
using ZenlaNor.Extensions;
using ZenlaNor.ViewModels;
using ZenlaNor.ViewModels.Account;
using Syncfusion.Buttons.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    public partial class SignUpPage : SignUpPageXaml
    {
        public SignUpPage()
        {
            InitializeComponent();
            // hearAboutUsListView exists only after InitializeComponent, so the template must be
            // set after that call.
            hearAboutUsListView.ItemTemplate = ChipTemplate;
            // Subscribes this page to string messages sent by a SignupReasonViewModel and forwards
            // each payload to the handler below.
            MessagingCenter.Subscribe<SignupReasonViewModel, string>(this, "", (sender, arg) => { MessageCenterSignupReasonHandlerAsync(arg); });
        }

        /// <summary>
        /// Casts the Content's BindingContext to SignOnViewModel, so a differently typed context
        /// throws an InvalidCastException here.
        /// </summary>
        void MessageCenterSignupReasonHandlerAsync(string arg)
        {
            ((SignOnViewModel)this.Content.BindingContext).SignupReason.Value = arg;
        }

        private void choiceType_SelectionChanging(object sender, SfChip.SelectionChangingEventArgs e)
        {
            try
            {
                // The colour and selection changes are queued to the UI thread, so they run after
                // this handler has returned.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (e.RemovedItem != null)
                    {
                        SignupSurveyChoice unselected = (SignupSurveyChoice)e.RemovedItem;
                        unselected.IsSelected = false;
                        unselected.BackgroundColor = Color.White;
                        unselected.TextColor = ((Color)Application.Current.Resources["OriginalPrimary"]);
                    }

                    // A newly picked chip is filled with OriginalPrimary and given white text, the
                    // inverse of the reset above.
                    if (e.AddedItem != null)
                    {
                        SignupSurveyChoice selected = (SignupSurveyChoice)e.AddedItem;
                        selected.IsSelected = true;
                        selected.BackgroundColor = ((Color)Application.Current.Resources["OriginalPrimary"]);
                        selected.TextColor = Color.White;
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        private void answer_SelectionChanging(object sender, ItemSelectionChangingEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (e.RemovedItems != null)
                    {
                        // Only the first removed item is restyled, and it also gets a light-grey
                        // border.
                        var unselected = (SignupSurveyChoice)e.RemovedItems.FirstOrDefault();
                        if (unselected != null)
                        {
                            unselected.IsSelected = false;
                            unselected.BackgroundColor = Color.White;
                            unselected.TextColor = ((Color)Application.Current.Resources["OriginalPrimary"]);
                            unselected.ChipBorderColor = Color.LightGray;
                        }
                    }

                    if (e.AddedItems != null)
                    {

                        // Only the first added item is restyled, and its border takes the fill
                        // colour.
                        var selected = (SignupSurveyChoice)e.AddedItems.FirstOrDefault();
                        if (selected != null)
                        {

                            selected.IsSelected = true;
                            selected.BackgroundColor = ((Color)Application.Current.Resources["OriginalPrimary"]);
                            selected.TextColor = Color.White;
                            selected.ChipBorderColor = ((Color)Application.Current.Resources["OriginalPrimary"]);

                            // The sender check limits the "Other" rule to the hear-about-us list.
                            // Picking "Other" there shows the extra field, and nothing in this
                            // handler hides it again.
                            if (hearAboutUsListView.Equals(sender) && selected.Text == "Other")
                            {
                                ((SignOnViewModel)this.Content.BindingContext).IsHearAboutUsOtherVisible = true;
                            }

                        }
                    }
                });
            }
            catch (Exception)
            {

            }
        }


        private void PayrollProvider_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                var bc = (SignOnViewModel)this.Content.BindingContext;
                // Using as gives null for a value of another type or no value, and the null check
                // below then skips the update.
                var passedContext = e.Value as PayrollProvider;

                if (bc != null && passedContext != null)
                {
                    // Only the provider's Name string is stored in the view model, not the
                    // PayrollProvider object.
                    bc.PayrollProvider.Value = passedContext.Name;
                }
            }
            catch (Exception)
            {
            }
        }

        private void Industry_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                var bc = (SignOnViewModel)this.Content.BindingContext;
                // The same pattern as the payroll handler: a null or non-Industry value leaves the
                // view model unchanged.
                var passedContext = e.Value as Industry;

                if (bc != null && passedContext != null)
                {
                    bc.Industry.Value = passedContext.Name;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
