/*
 * Code-behind for a Xamarin.Forms page that edits punch hours. It takes a note sent through
 * MessagingCenter, recalculates the duration when a toggle changes, marks the view model as edited
 * when text fields change after loading, and builds thumbnail templates for the punch-in and
 * punch-out attachment lists. Every handler casts Content.BindingContext to
 * EditPunchHoursViewModel, so that view model must be bound before any of them run. Attachment
 * lists are bound in OnAppearing, which OnContentAppearing also reaches when a tab host forwards
 * appearance. Taps on thumbnails hand the bound Attachment to view model commands on the main
 * thread.
 */
using System;
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    public partial class EditPunchHoursPage : EditPunchHoursPageXaml, IContentPageTabView
    {
        public EditPunchHoursPage()
        {
            InitializeComponent();

            // The string payload of an "addhoursnote" message from PtoNoteViewModel becomes the
            // punch-in note.
            MessagingCenter.Subscribe<PtoNoteViewModel, string>(this, "addhoursnote", (sender, arg) =>
            {
                MessageCenterTimeCardNoteActionHandlerAsync(arg);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The attachment layouts are rebound on each appearance, so they follow whatever
            // collections the current view model holds.
            DisplayAttachments();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        /// <summary>
        /// Besides storing the note, this sets IsPunchHoursEdit so that adding a note counts as a
        /// change to the punch.
        /// </summary>
        void MessageCenterTimeCardNoteActionHandlerAsync(string arg)
        {
            var vm = (EditPunchHoursViewModel)Content.BindingContext;

            vm.PunchInNote = arg;
            vm.IsPunchHoursEdit = true;
        }

        /// <summary>
        /// Recomputes Duration when the toggle flips. Each date and time is formatted as
        /// "MM/dd/yyyy hh:mm tt" text and parsed back, with default(DateTime) passed as the value
        /// to use when parsing fails.
        /// </summary>
        void Handle_Toggled(object sender, ToggledEventArgs e)
        {
            var viewModel = (EditPunchHoursViewModel)Content.BindingContext;
            if (viewModel.MultiDay)
                viewModel.Duration = DateUtil.GetTimeDifferenceString(TryConvert.ToDateTime($"{viewModel.StartDate.ToStringN("MM/dd/yyyy")} {viewModel.StartTime.ToStringN("hh:mm tt")}", default(DateTime)), TryConvert.ToDateTime($"{viewModel.EndDate.ToStringN("MM/dd/yyyy")} {viewModel.EndTime.ToStringN("hh:mm tt")}", default(DateTime)));
            else
            {
                // In single-day mode the end date is forced to the start date, and the end time is
                // joined to the start date. For example, a start of 08:00 AM and an end of 05:00
                // PM give a nine-hour difference.
                viewModel.EndDate = viewModel.StartDate;
                viewModel.Duration = DateUtil.GetTimeDifferenceString(TryConvert.ToDateTime($"{viewModel.StartDate.ToStringN("MM/dd/yyyy")} {viewModel.StartTime.ToStringN("hh:mm tt")}", default(DateTime)), TryConvert.ToDateTime($"{viewModel.StartDate.ToStringN("MM/dd/yyyy")} {viewModel.EndTime.ToStringN("hh:mm tt")}", default(DateTime)));
            }
        }

        /// <summary>
        /// Sets IsPunchHoursEdit only for changes made after loading, checked by IsLoading, and
        /// chooses among three modes: add hours, a mobile punch without PunchLogData, and a punch
        /// with existing data.
        /// </summary>
        void FloatingEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Content.BindingContext is EditPunchHoursViewModel)
            {
                var viewModel = (EditPunchHoursViewModel)Content.BindingContext;
                if (!viewModel.IsLoading)
                {
                    //For edit add hours
                    if (viewModel.IsAddHours)
                    {
                        // In add-hours mode a change counts as an edit unless the old text is null
                        // or one of the two listed date strings.
                        if (e.OldTextValue != null && e.OldTextValue != "01/01/0001" && e.OldTextValue != "01/01/2075")
                            viewModel.IsPunchHoursEdit = true;
                    }
                    else if (viewModel.PunchLogData == null)
                    {
                        //For edit mobile punch hours without data
                        var currentTextValue = DateTime.Now.ToStringN("HH:mm");
                        // Without punch data, the old text must be non-blank, not "01/01/0001",
                        // and not the current time in "HH:mm", so a field first filled with the
                        // current time is not treated as an edit.
                        if (!string.IsNullOrWhiteSpace(e.OldTextValue) && e.OldTextValue != "01/01/0001" && e.OldTextValue != currentTextValue)
                        {
                            // In multi-day mode both the dates and the times must differ. In
                            // single-day mode the dates must match and the HH:mm times must
                            // differ, so a 09:00 start and a 09:00 end on the same day stay
                            // unflagged.
                            if (viewModel.MultiDay && viewModel.StartDate != viewModel.EndDate && viewModel.StartTime != viewModel.EndTime)
                                viewModel.IsPunchHoursEdit = true;
                            else if (!viewModel.MultiDay && viewModel.StartDate == viewModel.EndDate && viewModel.StartTime.ToStringN("HH:mm") != viewModel.EndTime.ToStringN("HH:mm"))
                                viewModel.IsPunchHoursEdit = true;
                        }
                    }
                    //For edit punch hours with data
                    else
                    {
                        // With existing punch data, any change whose old text is not blank,
                        // "01/01/0001" or "12:00 AM" marks the punch as edited.
                        if (!string.IsNullOrWhiteSpace(e.OldTextValue) && e.OldTextValue != "01/01/0001" && e.OldTextValue != "12:00 AM")
                            viewModel.IsPunchHoursEdit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one thumbnail template for each list. IsAddHours decides whether the add-hours
        /// layouts or the punch-in and punch-out layouts receive the items.
        /// </summary>
        void DisplayAttachments()
        {

            var viewModel = (EditPunchHoursViewModel)Content.BindingContext;

            #region PUNCHIN PUNCHOUT ATTACHMENT

            // Each item is a 60x60 grid with 5 units of right padding, holding a rounded frame
            // that clips an AspectFill image bound to the item's DisplayImageSourceThumb.
            var punchIn = new DataTemplate(() =>
            {
                var backgroundGrid = new Grid();

                backgroundGrid.HeightRequest = 60;
                backgroundGrid.WidthRequest = 60;

                backgroundGrid.Padding = new Thickness(0, 0, 5, 0);

                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += TapGestureRecognizer_Tapped;
                // Binding CommandParameter to "." passes the item itself, so
                // TapGestureRecognizer_Tapped receives the tapped attachment as
                // TappedEventArgs.Parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                backgroundGrid.GestureRecognizers.Add(tapGesture);

                backgroundGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                backgroundGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var wrapperFrame = new Frame
                {
                    HeightRequest = 60,
                    WidthRequest = 60,
                    CornerRadius = 10,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    IsClippedToBounds = true
                };

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 60,
                    WidthRequest = 60,
                };
                image.SetBinding(Image.SourceProperty, "DisplayImageSourceThumb");

                wrapperFrame.Content = image;

                backgroundGrid.Children.Add(wrapperFrame, 0, 0);

                return backgroundGrid;
            });

            if (viewModel.IsAddHours)
            {
                BindableLayout.SetItemsSource(addHoursAttachmentsFlexLayout, viewModel.PunchInAttachments);
                BindableLayout.SetItemTemplate(addHoursAttachmentsFlexLayout, punchIn);
            }
            else
            {
                BindableLayout.SetItemsSource(punchInAttachmentsFlexLayout, viewModel.PunchInAttachments);
                BindableLayout.SetItemTemplate(punchInAttachmentsFlexLayout, punchIn);
            }

            // Builds the same layout as the punch-in template, as its own template instance for
            // the punch-out lists.
            var punchOut = new DataTemplate(() =>
            {
                var backgroundGrid = new Grid();

                backgroundGrid.HeightRequest = 60;
                backgroundGrid.WidthRequest = 60;

                backgroundGrid.Padding = new Thickness(0, 0, 5, 0);

                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += TapGestureRecognizer_Tapped;
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                backgroundGrid.GestureRecognizers.Add(tapGesture);

                backgroundGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                backgroundGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var wrapperFrame = new Frame
                {
                    HeightRequest = 60,
                    WidthRequest = 60,
                    CornerRadius = 10,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    IsClippedToBounds = true
                };

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 60,
                    WidthRequest = 60,
                };
                image.SetBinding(Image.SourceProperty, "DisplayImageSourceThumb");

                wrapperFrame.Content = image;

                backgroundGrid.Children.Add(wrapperFrame, 0, 0);

                return backgroundGrid;
            });

            if (viewModel.IsAddHours)
            {
                BindableLayout.SetItemsSource(addHoursOutAttachmentsFlexLayout, viewModel.PunchOutAttachments);
                BindableLayout.SetItemTemplate(addHoursOutAttachmentsFlexLayout, punchOut);
            }
            else
            {
                BindableLayout.SetItemsSource(punchOutAttachmentsFlexLayout, viewModel.PunchOutAttachments);
                BindableLayout.SetItemTemplate(punchOutAttachmentsFlexLayout, punchOut);
            }
            #endregion
        }

        /// <summary>
        /// Acts only when the parameter's exact runtime type is Attachment, because the GetType
        /// comparison excludes derived types. The photo command then runs on the main thread.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var EventArgs = (TappedEventArgs)e;
            if (EventArgs.Parameter != null)
            {
                var viewModel = (EditPunchHoursViewModel)Content.BindingContext;
                if (EventArgs.Parameter.GetType() == typeof(Attachment))
                    Device.BeginInvokeOnMainThread(async () => { await viewModel.PhotoClickedCommandAssetCommandAsync(EventArgs.Parameter); });
            }

        }

        /// <summary>
        /// Uses the same exact-type check as the tap handler, then asks the view model to remove
        /// the attachment on the main thread.
        /// </summary>
        void TapGestureRecognizerDelete_Tapped(object sender, EventArgs e)
        {
            var EventArgs = (TappedEventArgs)e;
            if (EventArgs.Parameter != null)
            {
                var viewModel = (EditPunchHoursViewModel)Content.BindingContext;
                if (EventArgs.Parameter.GetType() == typeof(Attachment))
                    Device.BeginInvokeOnMainThread(() => { viewModel.RemoveItemCommandAssetCommand(EventArgs.Parameter); });
            }
        }

        #region INTERFACE ON CONTENT APPEARING / DISAPPEARING

        /// <summary>
        /// Lets a tab host drive the page's own appearance logic, which includes rebinding the
        /// attachment lists.
        /// </summary>
        public void OnContentAppearing()
        {
            OnAppearing();
        }

        /// <summary>
        /// Forwards disappearance from the tab host to the page's own OnDisappearing.
        /// </summary>
        public void OnContentDisappearing()
        {
            OnDisappearing();
        }

        #endregion
    }
}
