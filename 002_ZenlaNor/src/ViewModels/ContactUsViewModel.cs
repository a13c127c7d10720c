/*
 * Backs a contact-support form. Six ValidatableObject<string> fields are created and given rules
 * in the constructor, registered in one list, and checked together by Validate before
 * SaveContactAsync sends them through the IContact service. The constructor also fills the
 * issue-type choices, preselecting the ID 0 entry, and starts a config fetch of two store review
 * URLs, which ReviewUsCommandAssetCommand later picks by platform. A help action sheet offers
 * links, and which links it offers depends on the stored user role. Failures in the save and
 * review commands are sent to App Center Crashes and then to App.ShowCrashAlert, whose answer
 * either closes the modal or reopens a fresh contact page.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Views;
using Plugin.DeviceInfo;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class ContactUsViewModel : BaseViewModel
    {
        #region Services
        /// <summary>
        /// Resolved from DependencyService in the constructor and used only by SaveContactAsync.
        /// </summary>
        readonly IContact _contactService;
        /// <summary>
        /// Used at construction for the two review URLs, and again each time the demo option is
        /// picked in the help menu.
        /// </summary>
        readonly IConfigFetcher _configFetcher;
        #endregion
        #region Properties 
        Command _backCommand;
        /// <summary>
        /// Each command is created on first access and cached, so bindings keep getting the same
        /// instance.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        Command _saveCommand;
        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));
        Command _reviewUsCommand;
        public Command ReviewUsCommand => _reviewUsCommand ?? (_reviewUsCommand = new Command(async () => await ReviewUsCommandAssetCommand()));

        ValidatableObject<string> _name;
        public ValidatableObject<string> Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        ValidatableObject<string> _description;
        public ValidatableObject<string> Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        ValidatableObject<string> _email;
        public ValidatableObject<string> Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        ValidatableObject<string> _subject;
        public ValidatableObject<string> Subject
        {
            get { return _subject; }
            set
            {
                _subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }
        ValidatableObject<string> _phone;
        public ValidatableObject<string> Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }
        /// <summary>
        /// Both are filled by GetConfigAsync and stay null until it completes;
        /// ReviewUsCommandAssetCommand treats null as no URL and returns without doing anything.
        /// </summary>
        string iOSAppUrl;
        string androidAppUrl;
        /// <summary>
        /// When true, BackCommandAssetCommand asks before discarding; when false, it closes the
        /// page straight away.
        /// </summary>
        bool _isContactUsEdit;
        public bool IsContactUsEdit
        {
            get { return _isContactUsEdit; }
            set
            {
                _isContactUsEdit = value;
                OnPropertyChanged(nameof(IsContactUsEdit));
            }
        }
        Command _helpButtonCommand;
        public Command HelpButtonCommand => _helpButtonCommand ?? (_helpButtonCommand = new Command(async () => await OpenHelpMenu()));
        ValidatableObject<string> _issueType;
        public ValidatableObject<string> IssueType
        {
            get { return _issueType; }
            set { _issueType = value; OnPropertyChanged(nameof(IssueType)); }
        }

        /// <summary>
        /// Holds every field that Validate checks, in the order AddValidations adds them, and that
        /// order decides which message lands first in _errors.
        /// </summary>
        List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        /// <summary>
        /// Holds at most one message per failing field. Each Validate call rebuilds it, and
        /// SaveCommandAssetCommandAsync reads it.
        /// </summary>
        List<string> _errors = new List<string>();
        ObservableCollection<IssueType> _issueTypes;
        public ObservableCollection<IssueType> IssueTypes
        {
            get
            {
                return _issueTypes;
            }
            set
            {
                _issueTypes = value;
                OnPropertyChanged(nameof(IssueTypes));
            }
        }

        int _selectedIssueTypeIndex;

        public int SelectedIssueTypeIndex
        {
            get { return _selectedIssueTypeIndex; }
            set { _selectedIssueTypeIndex = value; OnPropertyChanged(nameof(SelectedIssueTypeIndex)); }
        }
        #endregion



        #region Constructor 
        /// <summary>
        /// The fields must exist before AddValidations and InitIssueTypes run, because both write
        /// to them; InitIssueTypes goes through the IssueType property, which would otherwise still
        /// be null. GetConfigAsync is started without being awaited, so the constructor returns
        /// before the review URLs arrive.
        /// </summary>
        public ContactUsViewModel() : base(null)
        {
            _name = new ValidatableObject<string>();
            _email = new ValidatableObject<string>();
            _phone = new ValidatableObject<string>();
            _subject = new ValidatableObject<string>();
            _description = new ValidatableObject<string>();
            _issueType = new ValidatableObject<string>();
            AddValidations();
            InitIssueTypes();
            _contactService = DependencyService.Get<IContact>();
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            GetConfigAsync();
        }

        /// <summary>
        /// Fills the picker choices and preselects ID 0. It also writes that entry's name into
        /// IssueType.Value, so the required rule on that field passes even if the user never
        /// touches the picker.
        /// </summary>
        private void InitIssueTypes()
        {
            IssueTypes = new ObservableCollection<IssueType>()
            {
                new IssueType(){ID=0, Name="Interested, have questions" },
                new IssueType(){ID=1, Name="Need Support (account setup)" },
                new IssueType(){ID=2, Name="Have billing question" },
                new IssueType(){ID=3, Name="I am a Accountant/Bookkeeper/Payroll professional" },
                new IssueType(){ID=4, Name="Report something not working (bug or discrepancy)"}
            };
            SelectedIssueTypeIndex = 0;
            IssueType.Value = IssueTypes.FirstOrDefault(i => i.ID == 0).Name;

        }
        /// <summary>
        /// Each field gets a required rule. Email also gets an address-format rule, and phone also
        /// gets a StringMinimumLengthRule with Length 7. Every field is then registered for
        /// Validate.
        /// </summary>
        private void AddValidations()
        {
            _name.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Name is required" });

            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email is required." });
            _email.Validations.Add(new EmailRule<string> { ValidationMessage = "Valid email address required." });

            _phone.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Phone is required" });
            _phone.Validations.Add(new StringMinimumLengthRule<string> { ValidationMessage = "Please enter a valid phone number", Length = 7 });

            _subject.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Subject is required" });
            _description.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Description is required" });
            _issueType.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please tell us how we may assist you." });


            _validatableEntries.Add(_name);
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_phone);
            _validatableEntries.Add(_subject);
            _validatableEntries.Add(_description);
            _validatableEntries.Add(_issueType);
        }
        #endregion
        #region Validation

        /// <summary>
        /// Runs the rules of every field instead of stopping at the first failure, so each field
        /// refreshes its own errors. Only the first message of each failing field is kept. The
        /// result is true only when no registered field reports IsValid as false.
        /// </summary>
        public bool Validate()
        {
            _errors.Clear();
            foreach (var val in _validatableEntries)
            {
                if (!val.Validate())
                {
                    _errors.Add(val.Errors.FirstOrDefault());
                }

            }
            return !_validatableEntries.Any(a => !a.IsValid);
        }
        #endregion
        #region Private Methods 
        /// <summary>
        /// The two awaits run one after the other, so the Android URL is requested only after the
        /// iOS one has arrived.
        /// </summary>
        private async Task GetConfigAsync()
        {
            iOSAppUrl = await _configFetcher.GetAsync("IosAppReviewUrl", false);
            androidAppUrl = await _configFetcher.GetAsync("AndroidAppReviewUrl", false);
        }
        /// <summary>
        /// Shows the help action sheet and logs the choice to App Center Analytics. Reading
        /// AccountAuthData[0] throws when there is no stored entry; the catch then only records the
        /// error, and no sheet appears.
        /// </summary>
        private async Task OpenHelpMenu()
        {
            try
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Help menu clicked (on Contact Us page)");
                string userRole = SettingHelper.AccountAuthData[0].UserRole;
                // The role text is searched for the lowercase enum name with a case-sensitive
                // Contains. For example, a role of 'admin' matches, but 'Admin' does not.
                bool isAdmin = userRole.Contains(UserRoles.Admin.ToString().ToLower());
                bool isManager = userRole.Contains(UserRoles.Manager.ToString().ToLower());
                string command = "";
                // Admins and managers get an extra 'Request A Demo' option.
                if (isAdmin || isManager)
                {
                    command = await Application.Current.MainPage.DisplayActionSheet("Help",
                        "Cancel", null, "Questions? 555-010-0199", "Contact Us", "Help Directory", "Webinars", "Request A Demo");
                }
                else
                {
                    command = await Application.Current.MainPage.DisplayActionSheet("Help",
                        "Cancel", null, "Questions? 555-010-0199", "Contact Us", "Help Directory", "Webinars");
                }

                // A blank result or Cancel is not logged as a click.
                if (!string.IsNullOrWhiteSpace(command) && command != "Cancel")
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(command + " clicked (on Contact Us page)");
                }

                // Only the three link options act here; picking the phone entry or 'Contact Us' is
                // logged but leads to nothing further.
                switch (command)
                {
                    case "Help Directory":
                        await Launcher.OpenAsync("https://www.timeclockapp.example/help.aspx");
                        break;
                    case "Webinars":
                        await Launcher.OpenAsync("https://www.timeclockapp.example/webinars.aspx");
                        break;
                    case "Request A Demo":
                        // Fetched at the moment of the click rather than cached with the review
                        // URLs.
                        var requestDemoUrl = await _configFetcher.GetAsync("RequestDemoUrl", false);
                        await Launcher.OpenAsync(
                            requestDemoUrl);
                        break;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        #endregion
        #region Methods 

        /// <summary>
        /// Connectivity is checked first; when offline, nothing is validated and only the network
        /// alert is shown.
        /// </summary>
        private async Task SaveCommandAssetCommandAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    if (!Validate())
                    {
                        // Only the first message is inspected. If it contains 'valid' or 'Valid',
                        // as the email-format and phone-length messages do, the errors are shown
                        // without the missed-fields lead-in. For example, an empty name puts 'Name
                        // is required' first, so the lead-in is added even when later fields have
                        // format errors.
                        if (_errors[0].Contains("Valid") || _errors[0].Contains("valid"))
                        {
                            await Application.Current.MainPage.DisplayAlert("",
                            $"{string.Join("\n", _errors)}", "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("",
                            $"Looks like you missed one or more required fields.\n\n{string.Join("\n", _errors)}", "Ok");
                        }
                    }
                    else
                    {
                        // The loading flag wraps the send, and the finally clears it again if
                        // anything throws.
                        IsLoading = true;

                        await SaveContactAsync();
                        IsLoading = false;
                    }
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }

            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;

                
                // SaveContactAsync catches its own failures, so this path sees errors from
                // validation, the alerts or the connectivity check. A true answer closes the
                // modal. A false answer pushes a new ContactUsPage with a fresh view model, so the
                // typed input is not carried over.
                var isAdded = await App.ShowCrashAlert();
                if (isAdded)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        private async Task SaveContactAsync()
        {
            try
            {
                // Account id and session token come from the first stored auth entry.
                // Convert.ToInt64 throws on non-numeric text.
                // Before login (the crash alert's "Report Issue") there is no account to name.
                var authData = SettingHelper.AccountAuthData?.FirstOrDefault();
                var accountId = authData == null ? 0 : Convert.ToInt64(authData.fldAccountPID);
                var sessionToken = authData?.fldAccountKey ?? "";
                
                // The values are sent as they are held in the fields, and the issue type is sent
                // as its display name, not its ID.
                var response = await _contactService.SaveContactUSAsync(accountId, sessionToken, Name.Value, Email.Value, Phone.Value, Subject.Value, Description.Value, IssueType.Value);

                // On success the confirmation is awaited before the modal is popped. On failure
                // the form stays open so the user can try again.
                if (response)
                {
                    await Application.Current.MainPage.DisplayAlert("",
                        "Your request has been submitted. Our support team will reach out to you as soon as possible.", "Ok");
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("", "Error", "Ok");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                var isAdded = await App.ShowCrashAlert();
                if (isAdded)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Returns true when the page was closed and false when the user chose Cancel on the
        /// discard prompt.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            if (IsContactUsEdit)
            {
                var ans = await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel");
                if (ans)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return true;
                }
                return false;
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }
        }

        /// <summary>
        /// Picks the URL by platform. On any other platform appUrl stays empty and the method
        /// returns quietly, as it also does when the config value is blank or not yet loaded.
        /// </summary>
        private async Task ReviewUsCommandAssetCommand()
        {
            try
            {

                string appUrl = "";
                if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
                {
                    appUrl = iOSAppUrl;
                }
                else if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                {
                    appUrl = androidAppUrl;
                }

                if (string.IsNullOrWhiteSpace(appUrl))
                {
                    return;
                }
                // new Uri throws on a malformed value, which lands in the catch below and brings
                // up the crash alert.
                await Launcher.OpenAsync(new Uri(appUrl));
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;

                var isAdded = await App.ShowCrashAlert();
                if (isAdded)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// A plain ID/name pair listed in IssueTypes; ID defaults to 0.
    /// </summary>
    public class IssueType
    {
        int _id = 0;
        string _name;
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
