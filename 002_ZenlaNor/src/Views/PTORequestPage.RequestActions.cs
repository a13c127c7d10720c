/*
 * Runs the time-off request list page: it loads requests from PTOHelper into the view model and
 * the list, and reloads them on pull-to-refresh, on each appearance and after a cancellation.
 * Tapping an approved request whose date is still ahead opens the deny frame, where a note to the
 * employee is typed. Saving that note sends the request, its status, the note and a date flag to
 * the web service's PTOdeletion call, then refreshes the list. A proposed request that is selected
 * through ExpenseSelectCallback opens an admin popup for admins and a warning for anyone else. The
 * handlers share ViewModel, the list's SelectedItem and the visibility of FrameDeny and
 * FrameCancelRequest, so the deny handlers expect a row to be selected first. The nested
 * RequestItemTemplate builds each row's card in code from app styles and bindings to request
 * properties.
 */
using ZenlaNor.Extensions;
using ZenlaNor.Models;
using ZenlaNor.Shared;
using ZenlaNor.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlFilePath("Views\\PTO\\PTORequestPage.xaml")]
    public partial class PTORequestPage : PTORequestPageXaml
    {
        /// <summary>
        /// The constructor and OnAppearing check this with IsInternetConnection before they load
        /// requests from PTOHelper.
        /// </summary>
        IConnectivity connectivity;
        /// <summary>
        /// Each constructor creates this and sets it as BindingContext; the handlers read and reset
        /// its PTOCollection, SelectedRequest and DenyNoteToEmployee.
        /// </summary>
        PTOViewModel ViewModel;
        /// <summary>
        /// Turns on the refresh indicator, queues a main-thread reload of the list, waits one
        /// second, then clears the indicator and sets pull mode to Auto. The refresh flag is set on
        /// pTORequestListView, while items and the command go to PTORequestListView.
        /// </summary>
        public async void OnRefresh(object sender, System.EventArgs e)
        {

            pTORequestListView.IsRefreshing = true;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The chained assignment puts the same collection in ViewModel.PTOCollection and
                // in ItemsSource, so code that later scans the view model sees exactly the rows
                // that are shown.
                PTORequestListView.ItemsSource = ViewModel.PTOCollection = PTOHelper.GetAllRequest();
                // The pull command calls this method again with null sender and args; OnRefresh
                // never reads either one.
                PTORequestListView.PullToRefreshCommand = new Command(() => OnRefresh(null, null));
            });

            // The queued reload is not awaited. This fixed delay only keeps the indicator showing
            // for about a second before it is cleared.
            await Task.Delay(1000);

            pTORequestListView.IsRefreshing = false;

            PTORequestListView.PullToRefreshMode = SendPullToRefreshMode.Auto;
        }
        /// <summary>
        /// InitializeComponent has to run first, because every later line uses the XAML-created
        /// controls. BindingContext is set before any load so bindings find the view model. When
        /// online, the queued block fills the list and then OnRefresh reloads it once more with the
        /// indicator.
        /// </summary>
        public PTORequestPage()
        {
            InitializeComponent(); 
            ViewModel = new PTOViewModel();
            this.BindingContext = ViewModel;
            if (connectivity.IsInternetConnection())
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.PTORequestListView.ItemsSource = ViewModel.PTOCollection = PTOHelper.GetAllRequest();
                    OnRefresh(null, null);
                });
            }
            // Hides UserBage and stores this page in AuthenticateHelper.pTORequest before the pull
            // command is attached.
            AuthenticateHelper.UserBage.IsVisible = false;
            AuthenticateHelper.pTORequest = this;
            this.PTORequestListView.PullToRefreshCommand = new Command(() => OnRefresh(null, null));
        }

        /// <summary>
        /// Reloads the list every time the page appears if online, and otherwise calls
        /// Constants.CheckInternet. The terms message is tied to IsTermsofServicesShown. That flag
        /// is set to true on every appearance, whether or not the message ran, so the message shows
        /// only if the first appearance with the flag false is online.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (connectivity.IsInternetConnection())
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.PTORequestListView.ItemsSource = ViewModel.PTOCollection = PTOHelper.GetAllRequest();
                    OnRefresh(null, null);
                });
            }
            else
            {
                Constants.CheckInternet();
            }
            if (connectivity.IsInternetConnection() && !AuthenticateHelper.IsTermsofServicesShown)
            {
                // LoadWebPageContent runs before ShowMessage, so the content is loaded before the
                // message is shown.
                PolicyTermMessageView Message = new PolicyTermMessageView();
                Message.LoadWebPageContent();
                Message.ShowMessage();
            }
            AuthenticateHelper.IsTermsofServicesShown = true;
        }

        /// <summary>
        /// Decides whether the deny frame opens for the selected row. Each tap clears
        /// DenyNoteToEmployee and sets SelectedRequest first, so a note typed for an earlier
        /// request does not carry over. Only approved requests with a date after today get the note
        /// controls. Other statuses just hide the frame.
        /// </summary>
        public async void OnDisapproveTapped(object sender, EventArgs e)
        {
            try
            {
                if (PTORequestListView.SelectedItem != null)
                {

                    PTORequest tempRequest = (PTORequest)PTORequestListView.SelectedItem;
                    ViewModel.DenyNoteToEmployee = "";
                    ViewModel.SelectedRequest = tempRequest;
                    // Status is compared with Constants.REQUEST_APPROVED; any other status drops
                    // to the else branch, which hides FrameDeny.
                    if (tempRequest.RequestStatus == Constants.REQUEST_APPROVED)
                    {
                        if (AuthenticateHelper.User.IsAdmin)
                        {
                            // DateTime.Now.Date is midnight today, so a negative CompareTo means
                            // RequestDate is later than that. Example: today 10 March; RequestDate
                            // 12 March gives a negative result and the frame opens. RequestDate 10
                            // March 00:00 gives 0 and the warning shows. RequestDate 10 March
                            // 09:00 is still negative, so the frame opens.
                            if (DateTime.Now.Date.CompareTo(tempRequest.RequestDate) < 0)
                            {
                                Debug.WriteLine(" Awaiting approval chk3 approved.....");
                                FrameDeny.IsVisible = true;
                                LblNoteEmp.SetCustomFontFamily("RobotoRegular");
                                LblNoteEmp.IsVisible = true;
                                Cancel.IsVisible = true;
                                DenyNoteToEmployee.IsVisible = true;
                                SaveDeny.IsVisible = true;
                            }
                            else
                            {
                                await DialogService.Instance.Warning("You can't cancel back it is a past date.", "Past date");
                            }
                        }
                        else if (!AuthenticateHelper.User.IsAdmin)
                        {

                            // For non-admins the frame is shown first with every input hidden. For
                            // a past date it then stays open with only that empty state, alongside
                            // the warning. For a future date the same controls as the admin branch
                            // are turned back on.
                            FrameDeny.IsVisible = true;
                            LblNoteEmp.IsVisible = false;
                            DenyNoteToEmployee.IsVisible = false;
                            Cancel.IsVisible = false;
                            SaveDeny.IsVisible = false;

                            // Same midnight comparison as the admin branch: a RequestDate later
                            // than today's 00:00 shows the note controls.
                            if (DateTime.Now.Date.CompareTo(tempRequest.RequestDate) < 0)
                            {
                                Debug.WriteLine(" Awaiting approval chk3 approved.....");
                                FrameDeny.IsVisible = true;
                                LblNoteEmp.SetCustomFontFamily("RobotoRegular");
                                LblNoteEmp.IsVisible = true;
                                Cancel.IsVisible = true;
                                DenyNoteToEmployee.IsVisible = true;
                                SaveDeny.IsVisible = true;
                            }
                            else
                            {
                                await DialogService.Instance.Warning("You can't cancel back it is a past date.", "Past date");
                            }
                        }
                    }
                    else
                    {
                        // Any non-approved status, proposed included, only logs the status and
                        // closes the deny frame.
                        Debug.WriteLine(" Awaiting approval chk3....." + tempRequest.RequestStatus);
                        FrameDeny.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed cast of SelectedItem, is shown as a warning with
                // an empty caption.
                await DialogService.Instance.Warning(ex.Message, "");
            }
        }
        /// <summary>
        /// Cancel handler for the deny frame. It records the analytics event, then closes the
        /// frame, clears IsCancelButton and empties the note. BackCommand does the same reset,
        /// except that it also disables the Cancel button.
        /// </summary>
        public async void Onclick(object sender, EventArgs e)
        {
            try
            {
                AnalyticsHelper.TrackEvent(AnalyticsConstants.Click_Cancel_PTORequest, Constants.CLICK_EVENT_NAME, AnalyticsConstants.Click_Cancel_PTORequest);
                FrameDeny.IsVisible = false;
                PTOHelper.IsCancelButton = false;
                ViewModel.DenyNoteToEmployee = "";
            }
            catch (Exception ex)
            {
                await DialogService.Instance.Warning(ex.Message, "");
            }

        }
        /// <summary>
        /// Selects the given request in the list so later handlers read it from SelectedItem, then
        /// acts only on proposed requests. If request is null, SelectedItem stays null and nothing
        /// happens. This method is async void, so callers such as the string constructor do not
        /// wait for the popup or the warning.
        /// </summary>
        public async void ExpenseSelectCallback(PTORequest request)
        {
            try
            {
                PTORequestListView.SelectedItem = request;
                if (PTORequestListView.SelectedItem != null)
                {
                    PTORequest tempRequest = (PTORequest)PTORequestListView.SelectedItem;

                    // Only REQUEST_PROPOSED is handled here; every other status only writes a
                    // debug line.
                    if (tempRequest.RequestStatus == Constants.REQUEST_PROPOSED)
                    {
                        if (AuthenticateHelper.User.IsAdmin)
                        {
                            // The deny frame and IsCancelButton are reset before the popup opens,
                            // so the frame is not left open behind the modal.
                            FrameDeny.IsVisible = false;
                            PTOHelper.IsCancelButton = false;
                            PTOAdminRequestPopUp PTOAdminRequestpopup = new PTOAdminRequestPopUp();
                            // The popup is filled from the request before it is pushed, so it
                            // already shows this request when it appears.
                            PTOAdminRequestpopup.ExpenseRequestPopUp(tempRequest);
                            await Navigation.PushModalAsync(PTOAdminRequestpopup);
                        }
                        else if (!AuthenticateHelper.User.IsAdmin)
                        {
                            // Non-admins only get a warning for a proposed request; nothing is
                            // changed.
                            await DialogService.Instance.Warning(RemarkText.PTO_NOT_APPROVED_POPUP, RemarkText.PTO_CHANGE_APP_REQUIRED_CAP);
                        }
                    }

                    else
                    {
                        Debug.WriteLine(" Awaiting approval chk....." + tempRequest.RequestStatus);
                    }
                }

            }
            catch (Exception ex)
            {
                await DialogService.Instance.Warning(ex.Message, "");
            }
        }
        /// <summary>
        /// Submits an admin's cancellation of an approved request with a note to the employee. The
        /// order is: check the note, compute the date flag, swap FrameDeny for FrameCancelRequest,
        /// call the service, then refresh or report. The swap before the call keeps the cancel
        /// frame showing while the synchronous service call runs.
        /// </summary>
        public async void OnSaveDenyTapped(object sender, EventArgs e)
        {
            WebServiceProvider webServiceProvider = new WebServiceProvider();
            // Starts as true and is replaced only by PTOdeletion's result; it decides between the
            // refresh path and the failure dialog.
            bool emailStatus = true;
            bool Date;
            try
            {
                // When user Admin denying request on Emp
                if (PTORequestListView.SelectedItem != null)
                {
                    PTORequest tempRequest = (PTORequest)PTORequestListView.SelectedItem;
                    // Refers to the same selected object as tempRequest; it is only read in the
                    // success debug line.
                    PTORequest deleteRequest = (PTORequest)PTORequestListView.SelectedItem;
                    if (tempRequest.RequestStatus == Constants.REQUEST_APPROVED)
                    {
                        if (AuthenticateHelper.User.IsAdmin)
                        {
                            // The note is read from the DenyNoteToEmployee control's Text. A null
                            // or empty note stops submission with a warning, and the frame stays
                            // open.
                            if (!string.IsNullOrEmpty(DenyNoteToEmployee.Text))
                            {
                                ViewModel.SelectedRequest = tempRequest;
                                // True when today is on or before the request date. Example: today
                                // 10 March and RequestDate 10 March 00:00 gives true; RequestDate
                                // 9 March gives false.
                                Date = DateTime.Now.Date <= tempRequest.RequestDate;

                                FrameDeny.IsVisible = false;
                                FrameCancelRequest.IsVisible = true;
                                // A channel is opened for this one call and disposed by using when
                                // the call returns.
                                using (var client = webServiceProvider.OpenChannel())
                                {
                                    emailStatus = client.PTOdeletion(tempRequest, tempRequest.RequestStatus, DenyNoteToEmployee.Text, Date);
                                }

                                // On success a loader with the done text is shown and the list
                                // reloads, so the cancelled request's new state appears. On
                                // failure an information dialog is shown and the cancel frame is
                                // hidden.
                                if (emailStatus)
                                {
                                    Debug.WriteLine(" Awaiting approval chk5....." + deleteRequest.RequestStatus);
                                    DialogService.Instance.Loader(RemarkText.PTO_CANCELLED_DONE);
                                    OnRefresh(null, null);
                                }
                                else
                                {
                                    DialogService.Instance.InformationDialog(RemarkText.SERVICE_NOT + "", LabelNames.NOTIFY);
                                    FrameCancelRequest.IsVisible = false;
                                }
                            }
                            else
                            {
                                // Admin with an approved request but no note: warns and keeps the
                                // frame open so the note can be entered.
                                await DialogService.Instance.Warning(RemarkText.PTO_ENTER_NOTEMPLOYEE, RemarkText.PTO_Reason);
                            }
                        }
                        else
                        {
                            // Approved request, non-admin user: only a warning; no service call is
                            // made.
                            await DialogService.Instance.Warning(RemarkText.PTO_NEEDTO_CANCELLED_FIRST_MSG, RemarkText.PTO_NEEDTO_CANCELLED_FIRST_CAP);
                        }
                    }
                    else if (tempRequest.RequestStatus == Constants.REQUEST_PROPOSED)
                    {
                        // Proposed requests cannot be cancelled here; they go through the admin
                        // popup in ExpenseSelectCallback.
                        await DialogService.Instance.Warning(RemarkText.PTO_PROPOSED_MSG, RemarkText.PTO_PROPOSED_CAP);
                    }
                    else
                    {
                        await DialogService.Instance.Warning(RemarkText.PTO_NEEDTO_CANCELLED_First, RemarkText.PTO_NEEDTO_CANCELLED_FIRST_CAP);
                    }
                }
            }
            catch (Exception ex)
            {
                // If the failure came after the frame swap, the swap is reversed so the deny frame
                // and its note come back for another try.
                if (FrameCancelRequest.IsVisible)
                {
                    FrameCancelRequest.IsVisible = false;
                    FrameDeny.IsVisible = true;
                }
                await DialogService.Instance.Warning(ex.Message, "");
            }
            finally
            {
            }
        }

        /// <summary>
        /// Disables AddNewBtn through the App helpers, pushes MyTimeOffRequestPage, then enables
        /// the button again.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        { ((App)Application.Current).btndisable(AddNewBtn); Navigation.PushAsync(new MyTimeOffRequestPage());
            ((App)Application.Current).btnenable(AddNewBtn);
        }
        /// <summary>
        /// Disables the Cancel button through App.btndisable, then closes the deny frame and clears
        /// IsCancelButton and the note in the view model.
        /// </summary>
        public void BackCommand()
        {
            ((App)Application.Current).btndisable(Cancel);
            FrameDeny.IsVisible = false;
            PTOHelper.IsCancelButton = false;
            ViewModel.DenyNoteToEmployee = "";
        }

        /// <summary>
        /// Builds the page for a given request id string. It stores t in
        /// NotificationHelper.Instance.Ide, loads the requests with no connectivity check, and
        /// shows only PTOBage. It then selects every loaded request whose Ide equals the parsed
        /// value. The try covers all steps, so a bad id is reported as a warning after the controls
        /// already exist.
        /// </summary>
        public PTORequestPage(string t)
        {
            try
            {
                NotificationHelper.Instance.Ide = t;
                InitializeComponent();
                ViewModel = new PTOViewModel();
                if(ViewModel != null)
                {
                    this.BindingContext = ViewModel;
                    ViewModel.PTOCollection = PTOHelper.GetAllRequest();
                }
                AuthenticateHelper.pTORequest = this;
                AuthenticateHelper.UserBage.IsVisible = false;
                AuthenticateHelper.VendorBage.IsVisible = false;
                AuthenticateHelper.ClaimBage.IsVisible = false;
                AuthenticateHelper.ReceiptBage.IsVisible = false;
                AuthenticateHelper.ExpenseBage.IsVisible = false;
                AuthenticateHelper.JobBage.IsVisible = false;
                AuthenticateHelper.EquipmentBage.IsVisible = false;
                AuthenticateHelper.NotificationBage.IsVisible = false;
                AuthenticateHelper.PTOBage.IsVisible = true;
                AuthenticateHelper.UpdateBage.IsVisible = false;
                AuthenticateHelper.ReportsBage.IsVisible = false;
                AuthenticateHelper.MyRequestBage.IsVisible = false;

                // int.Parse throws on null or non-numeric text, and the catch shows the message.
                // Example: t = "42" gives indexID 42; t = "abc" skips the scan and shows a
                // FormatException warning.
                int indexID = int.Parse(NotificationHelper.Instance.Ide);
                // Explicit cast: if PTOCollection is null the result is null and the scan is
                // skipped. If the collection does not implement IList<PTORequest>, the cast throws
                // and the catch reports it.
                IList<PTORequest> dataSource = (IList<PTORequest>)ViewModel.PTOCollection;
                if (dataSource != null)
                {            
                    // The loop does not stop at the first match, so every request with the
                    // matching Ide is passed to ExpenseSelectCallback.
                    for (int index = 0; index <= dataSource.Count - 1 && dataSource != null; index++)
                    {
                        // An indexID of 0 never matches; for example, t = "0" loads the page
                        // without selecting anything.
                        if (dataSource[index] != null && indexID != 0)
                        {
                            if (dataSource[index].Ide == indexID)
                            {
                                var item = dataSource[index];
                                // Not awaited: the constructor goes on while the callback selects
                                // the row and may push the admin popup or show a warning.
                                ExpenseSelectCallback(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogService.Instance.Warning(ex.Message, "");
            }
        }

        private sealed partial class RequestItemTemplate
        {
            /// <summary>
            /// Dark grey shared by the value and note labels, so they stand out from the caption
            /// labels.
            /// </summary>
            private static readonly Color NoteTextColor = Color.FromHex("#404040");
            /// <summary>
            /// Font family name used for the value labels: status, date, hours, summary and the two
            /// date captions.
            /// </summary>
            private const string BoldFont = "proximanova-bold";

            /// <summary>
            /// Looks the key up in the application-wide resources. A missing key returns null, and
            /// the label keeps its default style instead of throwing. A key that maps to something
            /// other than a Style makes the cast throw.
            /// </summary>
            private static Style FindStyle(string key)
            {
                object style;
                return Application.Current.Resources.TryGetValue(key, out style) ? (Style)style : null;
            }

            /// <summary>
            /// Builds one list row in code: a white rounded card with the header, date, hours,
            /// summary and the two note sections, placed in a three-column grid inside an
            /// ExtendedViewCell. Each call creates a new view tree, so rows never share controls.
            /// Every binding path is resolved against the row item given to the cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Request header: who it is for, status and status icon
                var requestForLabel = new Label
                {
                    Style = FindStyle("LabelTirtiary"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0)
                };
                // Bindings use plain property paths on the row's item; a missing property leaves
                // the label empty rather than failing.
                requestForLabel.SetBinding(Label.TextProperty, "RequestFor");

                var statusLabel = new Label
                {
                    Style = FindStyle("LabelSecondary"),
                    FontFamily = BoldFont,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Margin = new Thickness(0)
                };
                statusLabel.SetBinding(Label.TextProperty, "Status");
                // Both the status text and its colour come from the item, so the row never chooses
                // a colour itself.
                statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");

                var statusIcon = new Image
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                statusIcon.SetBinding(Image.SourceProperty, "StatusIcon");

                var headerLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                headerLayout.Children.Add(requestForLabel);
                headerLayout.Children.Add(statusLabel);
                headerLayout.Children.Add(statusIcon);

                var requestDateLabel = new Label
                {
                    Style = FindStyle("LabelSecondary"),
                    TextColor = NoteTextColor,
                    FontFamily = BoldFont,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(50, 0, 0, 0)
                };
                // No format string is given, so the date shows in the bound value's default string
                // form.
                requestDateLabel.SetBinding(Label.TextProperty, "RequestDate");

                // Requested hours
                var daysCaptionLabel = new Label
                {
                    Style = FindStyle("LabelTirtiary"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "Days requested :",
                    Margin = new Thickness(0, 0, 5, 0)
                };

                var hoursLabel = new Label
                {
                    Style = FindStyle("LabelSecondary"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    FontFamily = BoldFont,
                    TextColor = NoteTextColor,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0)
                };
                // Appends " hrs" to the value; for example, CalculatedTotalHours of 16 shows as
                // "16 hrs".
                hoursLabel.SetBinding(Label.TextProperty, new Binding("CalculatedTotalHours", stringFormat: "{0} hrs"));

                var hoursLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Horizontal
                };
                hoursLayout.Children.Add(daysCaptionLabel);
                hoursLayout.Children.Add(hoursLabel);

                // The left margin of 50 matches the request date label. The top margin of -10
                // pulls the summary up toward the hours row.
                var summaryLabel = new Label
                {
                    Style = FindStyle("LabelSecondary"),
                    FontFamily = BoldFont,
                    TextColor = NoteTextColor,
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 150,
                    Margin = new Thickness(50, -10, 0, 0)
                };
                summaryLabel.SetBinding(Label.TextProperty, "TimeOffSummary");

                // Note to manager
                var managerCaptionLabel = new Label
                {
                    Text = "Note To Manager",
                    FontSize = 12,
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = FindStyle("LabelTirtiary")
                };

                var createdOnLabel = new Label
                {
                    FontFamily = BoldFont,
                    TextColor = NoteTextColor,
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = FindStyle("LabelTirtiary")
                };
                // This caption reads ApprovedDeniedDate with "Request Created On {0}"; the
                // employee-note caption reads the same property with a different format.
                createdOnLabel.SetBinding(Label.TextProperty, new Binding("ApprovedDeniedDate", stringFormat: "Request Created On {0}"));

                var managerCaptionLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                managerCaptionLayout.Children.Add(managerCaptionLabel);
                managerCaptionLayout.Children.Add(createdOnLabel);

                var noteToManagerLabel = new Label
                {
                    TextColor = NoteTextColor,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = FindStyle("LabelTirtiary")
                };
                noteToManagerLabel.SetBinding(Label.TextProperty, "NoteToManager");

                var noteToManagerLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                noteToManagerLayout.Children.Add(noteToManagerLabel);

                var managerNoteSection = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 10, 0, 0)
                };
                managerNoteSection.Children.Add(managerCaptionLayout);
                managerNoteSection.Children.Add(noteToManagerLayout);

                // Note to employee
                var employeeCaptionLabel = new Label
                {
                    Text = "Note To Employee",
                    Margin = new Thickness(0),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = FindStyle("LabelTirtiary")
                };

                var respondedOnLabel = new Label
                {
                    FontFamily = BoldFont,
                    TextColor = NoteTextColor,
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = FindStyle("LabelTirtiary")
                };
                // Same ApprovedDeniedDate binding as the manager caption; only the prefix text
                // differs.
                respondedOnLabel.SetBinding(Label.TextProperty, new Binding("ApprovedDeniedDate", stringFormat: "Responded On {0}"));

                var employeeCaptionLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                employeeCaptionLayout.Children.Add(employeeCaptionLabel);
                employeeCaptionLayout.Children.Add(respondedOnLabel);

                var noteToEmployeeLabel = new Label
                {
                    TextColor = NoteTextColor,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = FindStyle("LabelTirtiary")
                };
                noteToEmployeeLabel.SetBinding(Label.TextProperty, "NoteToEmployee");

                var noteToEmployeeLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                noteToEmployeeLayout.Children.Add(noteToEmployeeLabel);

                var employeeNoteSection = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 10, 0, 0)
                };
                employeeNoteSection.Children.Add(employeeCaptionLayout);
                employeeNoteSection.Children.Add(noteToEmployeeLayout);

                // Card
                var cardContent = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                // Children are stacked top to bottom in the order added: header, date, hours,
                // summary, manager note, employee note.
                cardContent.Children.Add(headerLayout);
                cardContent.Children.Add(requestDateLabel);
                cardContent.Children.Add(hoursLayout);
                cardContent.Children.Add(summaryLabel);
                cardContent.Children.Add(managerNoteSection);
                cardContent.Children.Add(employeeNoteSection);

                // The white frame with rounded corners and padding 10 is the visible card; the
                // outer grid is transparent.
                var cardFrame = new Frame
                {
                    CornerRadius = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    Padding = new Thickness(10),
                    Content = cardContent
                };
                Grid.SetRowSpan(cardFrame, 5);
                Grid.SetColumnSpan(cardFrame, 5);

                var cardLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                // Places the card in row 0, column 1, which is the star column between two
                // one-unit columns.
                Grid.SetRow(cardLayout, 0);
                Grid.SetColumn(cardLayout, 1);
                cardLayout.Children.Add(cardFrame);

                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(0, 2, 10, 2),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The one-unit columns on each side leave only thin edges, so the star column in
                // the middle gets nearly all the width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.Children.Add(cardLayout);

                var cell = new ExtendedViewCell();
                // Sets SelectedBackgroundColor on this ExtendedViewCell to transparent before the
                // grid is assigned as its view.
                cell.SetValue(ExtendedViewCell.SelectedBackgroundColorProperty, Color.Transparent);
                cell.View = grid;
                return cell;
            }
        }
    }
}
