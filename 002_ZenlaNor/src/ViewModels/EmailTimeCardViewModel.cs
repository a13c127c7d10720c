/*
 * Backs a modal screen that emails timecard reports for a date range fixed at construction. The
 * constructor turns every report flag on and starts loading the saved recipient list without
 * awaiting it, so the list can arrive after the page appears. Tapping a row toggles that
 * recipient's checked icon and keeps RecipientCount in step. The send command joins the checked
 * recipients with the typed address into the emailAddress field, which SendEmailTimeCardAsync then
 * reads to build the request. If sending throws, a crash alert either closes the modal or opens
 * the contact page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using Plugin.Controls.ExtendedEntry.Enumerations;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class EmailTimeCardViewModel : BaseViewModel
    {
        private readonly ITimeCard _timecardService;
        private Command _backCommand;

        private Command _moreCommand;

        private ObservableCollection<EmailItem> _emailTimeCardListSource;
        private bool _showDaily;
        private bool _showDetail;
        private bool _showTotals;
        private bool _oneEmployeePerPage;
        private bool _calculatePayroll;

        private string _option;
        private bool _optionVisible;
        private string _email;
        private ExtendedEntryState _emailRequired;

        private Command _sendCommand;
        /// <summary>
        /// Semicolon-separated recipient string. SendCommandAssetCommandAsync builds it and
        /// SendEmailTimeCardAsync reads it, so it holds whatever the last send attempt assembled.
        /// </summary>
        string emailAddress;
        /// <summary>
        /// Range strings from the caller, passed unchanged into the request's FromDate and
        /// ThruDate.
        /// </summary>
        string selectedFromDate;
        string selectedThrDate;
        int _recipientCount;

        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        public Command MoreCommand => _moreCommand ?? (_moreCommand = new Command(MoreCommandAssetCommand));

        public Command SendCommand => _sendCommand ?? (_sendCommand = new Command(async () => await SendCommandAssetCommandAsync()));

        private Command _recipientTappedCommand;
        /// <summary>
        /// Typed as Command&lt;EmailItem&gt;, so the bound command parameter must be the tapped
        /// EmailItem.
        /// </summary>
        public Command RecipientTappedCommand => _recipientTappedCommand ?? (_recipientTappedCommand = new Command<EmailItem>(RecipientTapped));

        public bool ShowDaily
		{
			get { return _showDaily; }
			set
			{
				_showDaily = value;
				OnPropertyChanged("ShowDaily");
			}
		}

		public bool ShowDetail
		{
			get { return _showDetail; }
			set
			{
				_showDetail = value;
				OnPropertyChanged("ShowDetail");
			}
		}

		public bool ShowTotals
		{
			get { return _showTotals; }
			set
			{
				_showTotals = value;
				OnPropertyChanged("ShowTotals");
			}
		}

		public bool OneEmployeePerPage
		{
			get { return _oneEmployeePerPage; }
			set
			{
				_oneEmployeePerPage = value;
				OnPropertyChanged("OneEmployeePerPage");
			}
		}

		public bool CalculatePayroll
		{
			get { return _calculatePayroll; }
			set
			{
				_calculatePayroll = value;
				OnPropertyChanged("CalculatePayroll");
			}
		}
		public string Option
		{
			get { return _option; }
			set
			{
				_option = value;
				OnPropertyChanged(nameof(Option));
			}
		}

		public bool OptionVisible
		{
			get { return _optionVisible; }
			set
			{
				_optionVisible = value;
				OnPropertyChanged(nameof(OptionVisible));
			}
		}

		public string Email
		{
			get { return _email; }
			set
			{
				_email = value;
				OnPropertyChanged("Email");
			}
		}

		public ExtendedEntryState EmailRequired
		{
			get { return _emailRequired; }
			set
			{
				_emailRequired = value;
				OnPropertyChanged("EmailRequired");
			}
		}

        public ObservableCollection<EmailItem> EmailTimeCardListSource
        {
            get { return _emailTimeCardListSource; }
            set
            {
                _emailTimeCardListSource = value;
                OnPropertyChanged("EmailTimeCardListSource");
            }
        }
        public int RecipientCount
        {
            get { return _recipientCount; }
            set
            {
                _recipientCount = value;
                OnPropertyChanged("RecipientCount");
            }
        }
        /// <summary>
        /// Passes null to the base constructor. Option starts as "More", which matches
        /// OptionVisible's default of false.
        /// </summary>
        public EmailTimeCardViewModel(string fromDate, string thrDate) : base(null)
		{
            selectedFromDate = fromDate;
            selectedThrDate = thrDate;

            ShowDaily = true;
            ShowDetail = true;
            ShowTotals = true;
            OneEmployeePerPage = true;
            CalculatePayroll = true;

            _timecardService = DependencyService.Get<ITimeCard>();
            Option = "More";

            // Not awaited: the constructor returns while the list is still loading, and errors are
            // handled inside LoadEmailListAsync rather than reaching the caller.
            LoadEmailListAsync();
		}

        /// <summary>
        /// When offline it skips the request and shows the network alert instead. Any exception
        /// goes to ReportCrashAsync, so it stays inside the unawaited call.
        /// </summary>
        private async Task LoadEmailListAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    await GetTimeCardEmailListAsync();
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
        }
        private async Task GetTimeCardEmailListAsync()
        {
            // Uses the first entry of the stored account data. Convert.ToInt64 throws if the id
            // text is not numeric, and LoadEmailListAsync catches that.
            var accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            // RecipientCount is zeroed before the fetch and is not recomputed from the returned
            // list.
            RecipientCount = 0;
            IsLoading = true;
            var emailTimecard = await _timecardService.GetTimeCardEmailData(accountPid, accountKey);
            // Cleared before the null check, so a null result still ends the loading state.
            IsLoading = false;

            if (emailTimecard != null)
            {
                // A null response leaves the current list in place.
                EmailTimeCardListSource = new ObservableCollection<EmailItem>(emailTimecard.EmailList);

            }
        }
        /// <summary>
        /// Toggles the options panel. The button caption names the action the next tap will take,
        /// so it reads "Less" while the panel is open.
        /// </summary>
        /// <summary>
        /// A tap checks or unchecks a recipient; the row is replaced so the list shows its new icon.
        /// </summary>
        private void RecipientTapped(EmailItem item)
        {
            // IndexOf yields -1 when the list is still null or the item is not in it, and such
            // taps are ignored.
            var index = EmailTimeCardListSource?.IndexOf(item) ?? -1;
            if (index < 0)
                return;
            item.CheckedIcon = item.CheckedIcon == "check_ff621a" ? "" : "check_ff621a";
            // Assigning the item back to its own slot raises a replace notification on the
            // collection, even though the reference is unchanged.
            EmailTimeCardListSource[index] = item;
            // Recounted with a full scan on each tap. For example, checking a third row while two
            // are already checked gives 3.
            RecipientCount = EmailTimeCardListSource.Count(e => e.CheckedIcon == "check_ff621a");
        }

        private void MoreCommandAssetCommand()
		{
			if (!OptionVisible)
			{
				Option = "Less";
				OptionVisible = true;
			}
			else
			{
				Option = "More";
				OptionVisible = false;
			}
		}

        /// <summary>
        /// Empty or whitespace input is invalid; otherwise the shared CommonData.EmailRegex
        /// decides.
        /// </summary>
        public bool ValidateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            return CommonData.EmailRegex.IsMatch(email);
        }

        private async Task SendCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    // A saved recipient counts as chosen only when its icon name equals this exact
                    // string. Renaming the checked icon would silently drop every ticked
                    // recipient. If EmailTimeCardListSource is still null, no saved recipients
                    // are included.
                    var emailItems = string.Join(";", ((EmailTimeCardListSource ?? Enumerable.Empty<EmailItem>()).Where(e => e.CheckedIcon == "check_ff621a").Select(i => i.EmailAddress)));

                    // The typed address goes first. Typed "A" with checked "B" and "C" gives
                    // "A;B;C"; typed "A" with nothing checked gives "A;".
                    if (string.IsNullOrWhiteSpace(Email))
                        emailAddress = emailItems;
                    else
                        emailAddress = Email + ";" + emailItems;

                    // Empty only when nothing was typed and nothing is checked.
                    if (string.IsNullOrWhiteSpace(emailAddress))
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Please specify at least one recipient email address.", "Ok");
                        return;
                    }

                    // Only the typed address is matched against the pattern; saved recipients are
                    // sent as stored. This check runs after emailAddress is built, so a rejected
                    // send still leaves that field updated.
                    if (ValidateEmail(Email) == false && string.IsNullOrEmpty(Email) == false)
                    {
                        // Puts the bound entry into its error state.
                        EmailRequired = ExtendedEntryState.Error;
                        await Application.Current.MainPage.DisplayAlert("", "Valid email address required.", "Ok");
                        return;
                    }


                    // Relies on emailAddress having been set just above.
                    await SendEmailTimeCardAsync();


                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                // The crash alert's answer picks the path: true closes this modal page, false
                // opens the contact page.
                Crashes.TrackError(ex);
                var displayResponse = await App.ShowCrashAlert();
                if(displayResponse)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                // Runs on every exit, including the early returns for missing or invalid
                // addresses.
                IsLoading = false;
            }
        }
        /// <summary>
        /// Builds the request from the first stored account entry, the constructor's dates, the
        /// current report flags and the emailAddress field.
        /// </summary>
        private async Task SendEmailTimeCardAsync()
        {
            try
            {
                // JobName is sent empty. EmailedByName and UserRole come from the same account
                // entry as the ids.
                var timeCardItem = new EmailTimeCard
                {
                    AccountID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID),
                    AccountKey = SettingHelper.AccountAuthData[0].fldAccountKey,
                    AdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdminPID),
                    ManagerID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID),
                    EmployeeID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID),
                    EmailedByName = SettingHelper.AccountAuthData[0].UserName,

                    JobName = "",

                    FromDate = selectedFromDate,
                    ThruDate = selectedThrDate,

                    ShowDailyReport = ShowDaily,
                    ShowDetailReport = ShowDetail,
                    ShowTotalsReport = ShowTotals,
                    ShowOneEmployeePerPage = OneEmployeePerPage,
                    CalculatePayroll = CalculatePayroll,
                    EmailAddresses = emailAddress,
                    UserRole = SettingHelper.AccountAuthData[0].UserRole
                };


                IsLoading = true;
                var result = await _timecardService.SendEmailTimeCard(timeCardItem);
                // Cleared as soon as the call returns, so the result alerts show without the
                // loading state.
                IsLoading = false;
                // On success the user sees a confirmation and the modal closes. On a false result
                // the page stays open so the send can be tried again.
                if (result)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Email sent successfully.", "Ok");

                    await Application.Current.MainPage.Navigation.PopModalAsync();


                }
                else
                    await Application.Current.MainPage.DisplayAlert("", "There was a problem sending the timecards. Please try again later.", "Ok");
            }
            catch (Exception ex)
            {
                // Same crash handling as the send command: the alert's answer either closes the
                // modal or opens the contact page.
                Crashes.TrackError(ex);
                var displayResponse = await App.ShowCrashAlert();
                if(displayResponse)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
