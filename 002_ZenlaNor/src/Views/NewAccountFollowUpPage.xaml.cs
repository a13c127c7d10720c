/*
 * Code-behind for a sign-up follow-up page. It hides the navigation bar, keeps the user on the
 * page when back is pressed, and turns selection events from a timezone combo box, a chip group
 * and list views into updates on the view model bound to the page content. The chip and list
 * handlers restyle the deselected and newly selected SignupSurveyChoice items on the main thread.
 * The list handler also sets tracking and employee-count flags on the view model, based on which
 * list raised the event and the chosen value. Each handler catches and ignores any exception.
 */
using ZenlaNor.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class NewAccountFollowUpPage : NewAccountFollowUpPageXaml
    {
        public NewAccountFollowUpPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            //Because back button was pressed we remain on current page
            return true;
        }

        private void Timezone_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                // The view model comes from Content's binding context, not the page's own, and a
                // cast to any other type throws into the empty catch.
                NewAccountFollowUpViewModel viewModel = (NewAccountFollowUpViewModel)Content.BindingContext;
                ZenlaNor.ViewModels.Timezone timezone = e.Value as ZenlaNor.ViewModels.Timezone;

                if (viewModel != null && timezone != null)
                {
                    // Only the selected timezone's ItemId is copied. If e.Value is not a Timezone,
                    // for example when the selection is cleared, the offset stays unchanged.
                    viewModel.LocalUTCOffsetId = timezone.ItemId;
                }
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }

        private void choiceType_SelectionChanging(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangingEventArgs e)
        {
            try
            {
                // The restyling is queued to the main thread and runs after this handler returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (e.RemovedItem != null)
                    {
                        ZenlaNor.ViewModels.SignupSurveyChoice removedChoice = (ZenlaNor.ViewModels.SignupSurveyChoice)e.RemovedItem;
                        removedChoice.IsSelected = false;
                        // A deselected chip goes back to a white background with the
                        // "OriginalPrimary" resource colour as text, and a selected chip swaps the
                        // two.
                        removedChoice.BackgroundColor = Color.White;
                        removedChoice.TextColor = (Color)Application.Current.Resources["OriginalPrimary"];
                    }

                    if (e.AddedItem != null)
                    {
                        ZenlaNor.ViewModels.SignupSurveyChoice addedChoice = (ZenlaNor.ViewModels.SignupSurveyChoice)e.AddedItem;
                        addedChoice.IsSelected = true;
                        addedChoice.BackgroundColor = (Color)Application.Current.Resources["OriginalPrimary"];
                        addedChoice.TextColor = Color.White;
                    }
                });
            }
            catch (Exception ex)
            {
                // do nothing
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
                        // Only the first removed and first added items are restyled. Any further
                        // items in either collection keep their current styling.
                        ZenlaNor.ViewModels.SignupSurveyChoice removedChoice = (ZenlaNor.ViewModels.SignupSurveyChoice)e.RemovedItems.FirstOrDefault();

                        if (removedChoice != null)
                        {
                            removedChoice.IsSelected = false;
                            removedChoice.BackgroundColor = Color.White;
                            removedChoice.TextColor = (Color)Application.Current.Resources["OriginalPrimary"];
                            removedChoice.ChipBorderColor = Color.LightGray;
                            // The icon switches between the choice's SelectedImage and
                            // UnSelectedImage so it matches IsSelected.
                            removedChoice.ImageSource = removedChoice.UnSelectedImage;
                        }
                    }

                    if (e.AddedItems != null)
                    {
                        ZenlaNor.ViewModels.SignupSurveyChoice addedChoice = (ZenlaNor.ViewModels.SignupSurveyChoice)e.AddedItems.FirstOrDefault();

                        if (addedChoice != null)
                        {
                            addedChoice.IsSelected = true;
                            addedChoice.BackgroundColor = (Color)Application.Current.Resources["OriginalPrimary"];
                            addedChoice.TextColor = Color.White;
                            // Unlike the chip group, list choices also get a border colour,
                            // primary when selected and light gray when not.
                            addedChoice.ChipBorderColor = (Color)Application.Current.Resources["OriginalPrimary"];
                            addedChoice.ImageSource = addedChoice.SelectedImage;

                            NewAccountFollowUpViewModel viewModel = (NewAccountFollowUpViewModel)Content.BindingContext;

                            // Handling of app purpose selector
                            if (appPurposeSelector.Equals(sender) && addedChoice.BackendValue == "Business")
                            {
                                // The purpose flags apply only when the event comes from
                                // appPurposeSelector. "Business" turns on employee tracking and
                                // turns off just-mine tracking. "Personal" does the reverse and
                                // also clears the employee-count flag.
                                viewModel.IsEmployeeTrackingSelected = true;
                                viewModel.IsJustMineTrackingSelected = false;
                            }

                            if (appPurposeSelector.Equals(sender) && addedChoice.BackendValue == "Personal")
                            {
                                viewModel.IsJustMineTrackingSelected = true;
                                viewModel.IsEmployeeTrackingSelected = false;
                                viewModel.IsEmployeeCountSelected = false;
                            }

                            // Handling of employee count selector
                            if (empCountListView.Equals(sender) && addedChoice.QuestionIdentifier == "EmployeeCount") // Employee count listview selected
                            {
                                // This flag is set only for an EmployeeCount choice raised by
                                // empCountListView. Within this page, only the "Personal" branch
                                // above clears it.
                                viewModel.IsEmployeeCountSelected = true;
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }
    }
}
