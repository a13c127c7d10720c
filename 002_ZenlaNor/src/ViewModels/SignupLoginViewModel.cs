/*
 * Runs one screen that switches between four modes: login, business sign-up, invited-employee
 * joining, and finishing email verification. Boolean page flags select the mode, and each Init
 * method turns one flag on and the others off. Each mode loads its own rules into a shared entry
 * list, and Validate walks that list to fill a shared error list that the command handlers show in
 * alerts. Handlers then call the authentication or employee service and do one of three things:
 * log in and reset to the app root, open a multi-account popup whose callback runs login again, or
 * show an alert. The remember-me choice, the selected account and the pending registration
 * credentials are kept across sessions in SettingHelper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services;
using ZenlaNor.Views;
using ZenlaNor.Views.Popups;
using Rg.Plugins.Popup.Services;
using RulesEngine.Base;
using RulesEngine.Rules;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// View model for the combined sign-up and login page; the constructor arguments pick the
    /// starting mode, and the Select commands can switch it later.
    /// </summary>
    public class SignupLoginViewModel : BaseViewModel
    {
        /// <summary>
        /// All three services are resolved once in the constructor through DependencyService. Every
        /// network call in this class goes through them.
        /// </summary>
        IEmployee _employeeService;
        /// <summary>
        /// Public, unlike the other services, so code outside this class can reach the same
        /// authentication service.
        /// </summary>
        public IAuthentication AuthenticationService;
        IAppSetting _appSettingService;
        /// <summary>
        /// Each command is created on first read and cached, so bindings that read the property
        /// again get the same instance.
        /// </summary>
        Command _resendEmailCommand;
        public Command ResendEmailCommand =>
        _resendEmailCommand ??
        (_resendEmailCommand = new Command(async () => await ResendVerificationEmail()));
        Command _joinCommand;
        public Command JoinCommand =>
       _joinCommand ??
       (_joinCommand = new Command(async () => await JoinAccountAsync()));
        Command _selectLoginCommand;
        public Command SelectLoginCommand =>
       _selectLoginCommand ??
       (_selectLoginCommand = new Command(() => Login()));
        Command _backCommand;
        public Command BackCommand
        {
            get
            {
                return _backCommand ??
                (_backCommand =
                new Command(async () => await BackCommandAssetCommand()));
            }
        }
        Command _selectCreateAccountCommand;
        public Command SelectCreateAccountCommand =>
       _selectCreateAccountCommand ??
       (_selectCreateAccountCommand = new Command(() => SelectCreateAccount()));
        Command _createAccountCommand;
        public Command CreateAccountCommand =>
       _createAccountCommand ??
       (_createAccountCommand = new Command(async () => await CreateAccount()));
        Command _logInCommand;
        public Command LogInCommand =>
        _logInCommand ??
        (_logInCommand = new Command(async () => await LogInCommandAssetCommand()));
        Command _verifyEmailAccessCommand;
        /// <summary>
        /// Opens the email-access popup with the invite's account id, key and the current email.
        /// The popup's callback runs CheckEmailAccessValidation, which clears the locked state once
        /// the email has an unexpired permission. AccountInviteInfo is dereferenced when the
        /// command runs, so it needs a non-null invite, which only the joining flow provides.
        /// </summary>
        public Command VerifyEmailAccessCommand =>
       _verifyEmailAccessCommand ??
       (_verifyEmailAccessCommand = new Command(async () =>
       await PopupNavigation.Instance.PushAsync(new VerifyEmailAccessPopup(AccountInviteInfo.AccountId, AccountInviteInfo.AccountKey, Email.Value, ()=> { CheckEmailAccessValidation(); }))));


        /// <summary>
        /// Raised by JoinAccountAsync just before the server's rejection message is shown, so the
        /// view can react to a refused email.
        /// </summary>
        public event EventHandler<EventArgs> EmailValidationFailed;
        /// <summary>
        /// Set to true when the need-access branch loads other roles. While it is true, the next
        /// Join attempt skips the role-update confirmation, because these roles have already been
        /// shown.
        /// </summary>
        bool _isUserRoleAttenionVisible;
        public bool IsUserRoleAttenionVisible
        {
            get => _isUserRoleAttenionVisible;
            set
            {
                _isUserRoleAttenionVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled together with UserRolesBeingEditedText in the need-access branch of
        /// JoinAccountAsync, and only when other roles exist.
        /// </summary>
        string _roleIsLockedText;
        public string RoleIsLockedText
        {
            get => _roleIsLockedText;
            set
            {
                _roleIsLockedText = value;
                OnPropertyChanged();
            }
        }

        string _userRolesBeingEditedText;
        public string UserRolesBeingEditedText
        {
            get => _userRolesBeingEditedText;
            set
            {
                _userRolesBeingEditedText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Hidden at the start of every non-available email result, shown only for
        /// EmailAlreadyInUseNeedAccess, and hidden again when CheckEmailAccessValidation finds a
        /// valid permission.
        /// </summary>
        bool _isVerifyAccessUnlockButtonVisible;
        public bool IsVerifyAccessUnlockButtonVisible
        {
            get => _isVerifyAccessUnlockButtonVisible;
            set
            {
                _isVerifyAccessUnlockButtonVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read by RememberCommandAssetCommand to decide what to persist, and restored by
        /// InitLoginPage from the saved setting.
        /// </summary>
        bool _isRememberMeChecked;
        public bool IsRememberMeChecked
        {
            get => _isRememberMeChecked;
            set
            {
                _isRememberMeChecked = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The validatable fields are all created in the constructor. Their setters only matter if
        /// a caller swaps in a new object, because the rule lists are attached to the backing
        /// fields.
        /// </summary>
        ValidatableObject<string> _employeeNumber;
        public ValidatableObject<string> EmployeeNumber
        {
            get => _employeeNumber;
            set
            {
                _employeeNumber = value;
                OnPropertyChanged();
            }
        }
        ValidatableObject<string> _mobilePhoneNumber;
        public ValidatableObject<string> MobilePhoneNumber
        {
            get => _mobilePhoneNumber;
            set
            {
                _mobilePhoneNumber = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _accountPhoneNumber;
        public ValidatableObject<string> AccountPhoneNumber
        {
            get => _accountPhoneNumber;
            set
            {
                _accountPhoneNumber = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _contactName;
        public ValidatableObject<string> ContactName
        {
            get => _contactName;
            set
            {
                _contactName = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _firstName;
        public ValidatableObject<string> FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                OnPropertyChanged();
            }
        }
        ValidatableObject<string> _lastName;
        public ValidatableObject<string> LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                OnPropertyChanged();
            }
        }
        ValidatableObject<string> _email;
        public ValidatableObject<string> Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged();
            }
        }
        ValidatableObject<string> _password;
        public ValidatableObject<string> Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged();
            }
        }


        ValidatableObject<string> _timeZone;
        public ValidatableObject<string> TimeZone
        {
            get => _timeZone;
            set
            {
                _timeZone = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Rebuilt by every Validate call. It holds one message for each entry that fails, in the
        /// order of _validatableEntries, and the handlers join it with newlines for alerts.
        /// </summary>
        readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Decides which fields Validate checks. Each Add*Validations method clears the list and
        /// refills it, so it always matches the last mode that was initialized.
        /// </summary>
        readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();
        bool _isJoinEnabled;
        public bool IsJoinEnabled
        {
            get => _isJoinEnabled;
            set
            {
                _isJoinEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the stored UserHasLoggedIn setting reads "false". The verification-link
        /// path and a completed sign-up also hide it. When it is false, BackCommandAssetCommand
        /// returns true without navigating.
        /// </summary>
        bool _isBackButtonVisible;
        public bool IsBackButtonVisible
        {
            get => _isBackButtonVisible;
            set
            {
                _isBackButtonVisible = value;
                OnPropertyChanged();
            }
        }
        bool _pageHasUnsavedChanges;
        public bool PageHasUnsavedChanges
        {
            get => _pageHasUnsavedChanges;
            set
            {
                _pageHasUnsavedChanges = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The four page flags below are kept mutually exclusive by the Init methods; the view
        /// presumably binds each section's visibility to one of them.
        /// </summary>
        bool _isLoginPage;
        public bool IsLoginPage
        {
            get => _isLoginPage;
            set
            {
                _isLoginPage = value;
                OnPropertyChanged();
            }
        }
        bool _isFirstTimeEmployee;
        public bool IsFirstTimeEmployee
        {
            get => _isFirstTimeEmployee;
            set
            {
                _isFirstTimeEmployee = value;
                OnPropertyChanged();
            }
        }
        bool _isEmployeeJoiningPage;
        public bool IsEmployeeJoiningPage
        {
            get => _isEmployeeJoiningPage;
            set
            {
                _isEmployeeJoiningPage = value;
                OnPropertyChanged();
            }
        }
        bool _isCreateAccountPage;
        public bool IsCreateAccountPage
        {
            get => _isCreateAccountPage;
            set
            {
                _isCreateAccountPage = value;
                OnPropertyChanged();
            }
        }
        bool _isCompleteRegistrationPage;
        public bool IsCompleteRegistrationPage
        {
            get => _isCompleteRegistrationPage;
            set
            {
                _isCompleteRegistrationPage = value;
                OnPropertyChanged();
            }
        }
        string _verifiyAccessText;
        public string VerifiyAccessText
        {
            get => _verifiyAccessText;
            set
            {
                _verifiyAccessText = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set after a successful Signup to tell the user which address was sent the confirmation
        /// link.
        /// </summary>
        string _emailVerificationText;
        public string EmailVerificationText
        {
            get => _emailVerificationText;
            set
            {
                _emailVerificationText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the constructor was reached from an email verification link; this is the
        /// page that shows the completion progress titles.
        /// </summary>
        bool _isVerifyEmailClickedPage;
        public bool IsVerifyEmailClickedPage
        {
            get => _isVerifyEmailClickedPage;
            set
            {
                _isVerifyEmailClickedPage = value;
                OnPropertyChanged();
            }
        }
        string _emailVerifiedTitle;
        public string EmailVerifiedTitle
        {
            get => _emailVerifiedTitle;
            set
            {
                _emailVerifiedTitle = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Turned on only when CompleteRegistration gets a response whose Success is false.
        /// </summary>
        bool _isEmailVerificationWarningVisible;
        public bool IsEmailVerificationWarningVisible
        {
            get => _isEmailVerificationWarningVisible;
            set
            {
                _isEmailVerificationWarningVisible = value;
                OnPropertyChanged();
            }
        }
        string _emailVerifiedSubTitle;
        public string EmailVerifiedSubTitle
        {
            get => _emailVerifiedSubTitle;
            set
            {
                _emailVerifiedSubTitle = value;
                OnPropertyChanged();
            }
        }
        bool _isSentConfirmationVisible;
        public bool IsSentConfirmationVisible
        {
            get => _isSentConfirmationVisible;
            set
            {
                _isSentConfirmationVisible = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set after a successful resend; this class does not reset it.
        /// </summary>
        bool _isVerificationEmailResentVisible;
        public bool IsVerificationEmailResentVisible
        {
            get => _isVerificationEmailResentVisible;
            set
            {
                _isVerificationEmailResentVisible = value;
                OnPropertyChanged();
            }
        }
        string _accessCode;
        public string AccessCode
        {
            get => _accessCode;
            set
            {
                _accessCode = value;
                OnPropertyChanged();
            }
        }
        string _pageTitle;
        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                _pageTitle = value;
                OnPropertyChanged();
            }
        }
        string _inviteWelcomeDescription;
        public string InviteWelcomeDescription
        {
            get => _inviteWelcomeDescription;
            set
            {
                _inviteWelcomeDescription = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Null unless the constructor received an invite. JoinAccountAsync and CreateEmployeeAsync
        /// read its fields without a null check, so those paths need the joining flow.
        /// </summary>
        AccountInviteInfo _accountInviteInfo;
        public AccountInviteInfo AccountInviteInfo
        {
            get => _accountInviteInfo;
            set
            {
                _accountInviteInfo = value;
                OnPropertyChanged();
            }
        }
        string _hearAboutUsOther;
        public string HearAboutUsOther
        {
            get => _hearAboutUsOther;
            set
            {
                _hearAboutUsOther = value;
                OnPropertyChanged();
            }
        }
        bool _isHearAboutUsOtherVisible;
        public bool IsHearAboutUsOtherVisible
        {
            get => _isHearAboutUsOtherVisible;
            set
            {
                _isHearAboutUsOtherVisible = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Signup sends the chosen employee count only when this is true; otherwise the count is
        /// blanked before the request.
        /// </summary>
        bool _isEmployeeTrackingSelected;
        public bool IsEmployeeTrackingSelected
        {
            get => _isEmployeeTrackingSelected;
            set
            {
                _isEmployeeTrackingSelected = value;
                OnPropertyChanged();
            }
        }

        bool _signupQuestionsEnabled;
        public bool IsSignupQuestionsEnabled
        {
            get => _signupQuestionsEnabled;
            set
            {
                _signupQuestionsEnabled = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _employeeCount;
        public ValidatableObject<string> EmployeeCount
        {
            get => _employeeCount;
            set
            {
                _employeeCount = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _signupPurpose;
        public ValidatableObject<string> SignupPurpose
        {
            get => _signupPurpose;
            set
            {
                _signupPurpose = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _payrollProvider;
        public ValidatableObject<string> PayrollProvider
        {
            get => _payrollProvider;
            set
            {
                _payrollProvider = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _hearAboutSELLATIX;
        public ValidatableObject<string> HearAboutSELLATIX
        {
            get => _hearAboutSELLATIX;
            set
            {
                _hearAboutSELLATIX = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _industry;
        public ValidatableObject<string> Industry
        {
            get => _industry;
            set
            {
                _industry = value;
                OnPropertyChanged();
            }
        }

        ValidatableObject<string> _workType;
        public ValidatableObject<string> WorkType
        {
            get => _workType;
            set
            {
                _workType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Initialized inline because the constructor's InitializeNewAccountQuestions adds to these
        /// collections before anything else could assign them.
        /// </summary>
        ObservableCollection<SignupSurveyChoice> _empCountRangeChoices = new ObservableCollection<SignupSurveyChoice>();
        public ObservableCollection<SignupSurveyChoice> EmpCountRangeChoices
        {
            get => _empCountRangeChoices;
            set
            {
                _empCountRangeChoices = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<SignupSurveyChoice> _signupPurposeChoices = new ObservableCollection<SignupSurveyChoice>();
        public ObservableCollection<SignupSurveyChoice> SignupPurposeChoices
        {
            get => _signupPurposeChoices;
            set
            {
                _signupPurposeChoices = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Stays null until InitHowDidYouHearChoices builds it. Each rebuild replaces the whole
        /// collection through the setter, so bindings are notified.
        /// </summary>
        ObservableCollection<SignupSurveyChoice> _howDidYouHearChoices;
        public ObservableCollection<SignupSurveyChoice> HowDidYouHearChoices
        {
            get => _howDidYouHearChoices;
            set
            {
                _howDidYouHearChoices = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<SignupSurveyChoice> _employeeWorkCategories;
        public ObservableCollection<SignupSurveyChoice> EmployeeWorkCategories
        {
            get => _employeeWorkCategories;
            set
            {
                _employeeWorkCategories = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Created by InitPayrollProviders with 1-based IDs assigned in the order of the source
        /// choices.
        /// </summary>
        ObservableCollection<PayrollProvider> _payrollProviders;
        public ObservableCollection<PayrollProvider> PayrollProviders
        {
            get => _payrollProviders;
            set
            {
                _payrollProviders = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<Industry> _industries;
        public ObservableCollection<Industry> Industries
        {
            get => _industries;
            set
            {
                _industries = value;
                OnPropertyChanged();
            }
        }

        int _payrollProviderSelectedIndex;
        public int PayrollProviderSelectedIndex
        {
            get => _payrollProviderSelectedIndex;
            set
            {
                _payrollProviderSelectedIndex = value;
                OnPropertyChanged();
            }
        }

        int _industrySelectedIndex;
        public int IndustrySelectedIndex
        {
            get => _industrySelectedIndex;
            set
            {
                _industrySelectedIndex = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaulted in the constructor to a store name chosen by platform and sent to
        /// BeginRegistrationAsync as the referral answer.
        /// </summary>
        string _howDidYouHearAboutUs;
        public string HowDidYouHearAboutUs
        {
            get => _howDidYouHearAboutUs;
            set
            {
                _howDidYouHearAboutUs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Roles returned by the server on an EmailAlreadyInUseNeedAccess result. Later
        /// confirmation messages list these first, then the newest server list, and add both
        /// counts.
        /// </summary>
        ObservableCollection<OtherRoleItem> _otherRoles = new ObservableCollection<OtherRoleItem>();
        public ObservableCollection<OtherRoleItem> OtherRoles
        {
            get => _otherRoles;
            set
            {
                _otherRoles = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Must be assigned before InitPayrollProviders, InitHowDidYouHearChoices,
        /// InitEmployeeWorkCategories or InitIndustries runs. Each of them loops over one of its
        /// lists and throws on null.
        /// </summary>
        public SignUpQuestionChoices SignUpQuestionChoices { get; set; }
        /// <summary>
        /// Set to the invite's account after the employee is saved. Authenticate(true) copies it
        /// into SettingHelper.SelectedAccountId only when no account is already stored and the
        /// value is positive.
        /// </summary>
        long _selectedAccountId;
        /// <summary>
        /// Raised after OtherRoles has been refilled from a need-access response, so the view can
        /// refresh the role list.
        /// </summary>
        public event EventHandler<EventArgs> OtherRolesLoaded;

        /// <summary>
        /// The flags are applied in a fixed order, and each Init method clears the others. For
        /// example, with isLoginPage and isCreateAccount both true, InitLoginPage sets
        /// IsCreateAccountPage to false before it is tested, so the page opens in login mode. A
        /// verification link runs after that and overrides the titles and the back button.
        /// </summary>
        public SignupLoginViewModel(bool isLoginPage, bool isCreateAccount = false, bool isFirstTimeEmployee = false, bool isEmployeeJoining = false, AccountInviteInfo accountInviteInfo = null, bool isFromEmailVerificationLink = false, string signupToken = "")
        {
            _employeeService = DependencyService.Get<IEmployee>();
            AuthenticationService = DependencyService.Get<IAuthentication>();
            _appSettingService = DependencyService.Get<IAppSetting>();

            // The back button shows only before the first successful login, which sets this
            // setting to "True".
            if (SettingHelper.UserHasLoggedIn.ToLower() == "false")
            {
                IsBackButtonVisible = true;
            }
            else
            {
                IsBackButtonVisible = false;
            }
            IsLoginPage = isLoginPage;
            IsEmployeeJoiningPage = isEmployeeJoining;
            IsCreateAccountPage = isCreateAccount;
            IsFirstTimeEmployee = isFirstTimeEmployee;
            AccountInviteInfo = accountInviteInfo;

            // Name, email and password start with IsValid true, so they don't report invalid
            // before the first Validate call. The other fields keep the default from
            // ValidatableObject.
            _employeeNumber = new ValidatableObject<string>();
            _mobilePhoneNumber = new ValidatableObject<string>();
            _accountPhoneNumber = new ValidatableObject<string>();
            _contactName = new ValidatableObject<string>
            {
                IsValid = true
            };
            _firstName = new ValidatableObject<string>
            {
                IsValid = true
            };
            _lastName = new ValidatableObject<string>
            {
                IsValid = true
            };
            _email = new ValidatableObject<string>
            {
                IsValid = true
            };
            _password = new ValidatableObject<string>
            {
                IsValid = true
            };
            _timeZone = new ValidatableObject<string>();
            _employeeCount = new ValidatableObject<string>();
            _signupPurpose = new ValidatableObject<string>();
            _payrollProvider = new ValidatableObject<string>();
            _hearAboutSELLATIX = new ValidatableObject<string>();
            _industry = new ValidatableObject<string>();
            _workType = new ValidatableObject<string>();

            // Device.RuntimePlatform gives "iOS" on Apple devices; every other platform is
            // reported as the Play Store.
            HowDidYouHearAboutUs = Device.RuntimePlatform == "iOS" ? "AppStore" : "PlayStore";
            // Only the whole-hour part of the local offset is used. For example, +05:30 gives
            // Hours 5 and the string "5", and -03:30 gives -3. CommonData maps that string to the
            // stored time zone value.
            TimeSpan currentTimeZone = DateTimeOffset.Now.Offset;
            TimeZone.Value = CommonData.GetTimeZoneFromValue(currentTimeZone.Hours.ToString());

            // Runs in every mode; each view model instance starts with empty chip collections, so
            // the choices are added once per page.
            InitializeNewAccountQuestions();

            if (IsLoginPage)
            {
                InitLoginPage();
            }
            if (IsCreateAccountPage)
            {
                InitCreateAccountPage();
            }
            if (IsEmployeeJoiningPage)
            {
                InitEmployeeJoiningPage();
            }
            // CompleteRegistration is started without await, so the constructor returns at once.
            // The outcome reaches the page later through the title, subtitle and warning
            // properties.
            if (isFromEmailVerificationLink)
            {
                EmailVerifiedTitle = "Thank you for verifying your email";
                EmailVerifiedSubTitle = "Please be patient while we setup up your account";
                IsEmailVerificationWarningVisible = false;
                IsVerifyEmailClickedPage = true;
                IsBackButtonVisible = false;
                CompleteRegistration(signupToken);
            }
        }
        /// <summary>
        /// Switches to business sign-up and replaces the validation list with the sign-up rules.
        /// Login() and SelectCreateAccount() can call it again on the same instance.
        /// </summary>
        private void InitCreateAccountPage()
        {
            PageTitle = "Setup My Business";
            IsEmployeeJoiningPage = false;
            IsCreateAccountPage = true;
            IsVerifyEmailClickedPage = false;
            IsCompleteRegistrationPage = false;
            IsLoginPage = false;
            IsSignupQuestionsEnabled = false;
            AddCreateAccountValidations();
        }

        /// <summary>
        /// Switches to login mode, installs the login rules and restores the remember-me state from
        /// settings.
        /// </summary>
        private void InitLoginPage()
        {
            PageTitle = "Login";
            IsEmployeeJoiningPage = false;
            IsCreateAccountPage = false;
            IsVerifyEmailClickedPage = false;
            IsCompleteRegistrationPage = false;
            IsLoginPage = true;
            AddLoginValidations();
            // Only null, empty or "RememberMeOff" count as off; any other stored value, such as
            // "RememberMeOn", checks the box and fills the saved email.
            if (SettingHelper.RememberMe == null || SettingHelper.RememberMe == "" || SettingHelper.RememberMe == "RememberMeOff")
            {
                IsRememberMeChecked = false;
                Email.Value = "";
            }
            else
            {
                IsRememberMeChecked = true;
                Email.Value = SettingHelper.RememberEmail;
            }
        }
        /// <summary>
        /// Switches to invited-employee mode. It pre-fills the employee number from the invite and
        /// builds the welcome line from the inviter and the company name.
        /// </summary>
        private void InitEmployeeJoiningPage()
        {
            PageTitle = "New Employee";
            IsJoinEnabled = true;
            IsEmployeeJoiningPage = true;
            IsCreateAccountPage = false;
            IsVerifyEmailClickedPage = false;
            IsCompleteRegistrationPage = false;
            IsLoginPage = false;
            AddNewEmployeeValidations();
            // The null-conditional leaves the field null when there is no invite, and the welcome
            // text is then left unset.
            EmployeeNumber.Value = AccountInviteInfo?.EmployeeNumber;
            if (AccountInviteInfo != null)
            {

                // Without a company name the text falls back to a generic "their organization"
                // phrasing.
                if (!string.IsNullOrWhiteSpace(AccountInviteInfo.CompanyName))
                {
                    InviteWelcomeDescription = $"You have been invited by {AccountInviteInfo.InviterUserName} to join {AccountInviteInfo.CompanyName}.";
                }
                else
                {
                    InviteWelcomeDescription = $"You have been invited by {AccountInviteInfo.InviterUserName} to join their organization.";
                }
            }
        }

        /// <summary>
        /// Replaces the entry list so that only the sign-up purpose field is validated.
        /// </summary>
        private void AddIndustryQuestionValidations()
        {
            _signupPurpose.Validations.Clear();
            _signupPurpose.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please select how many employees." });
            _validatableEntries.Clear();
            _errors.Clear();
            _validatableEntries.Add(_signupPurpose);
        }

        /// <summary>
        /// Sign-up rules. Entries are added in the order email, name, phone, password, and that
        /// order decides which message becomes _errors[0] in CreateAccount.
        /// </summary>
        private void AddCreateAccountValidations()
        {
            _contactName.Validations.Clear();
            _contactName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Name is required." });
            _email.Validations.Clear();
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email is required." });
            _email.Validations.Add(new EmailRule<string> { ValidationMessage = "Valid email address required." });
            _accountPhoneNumber.Validations.Add(new PhoneRule<string> { ValidationMessage = "Phone number is invalid." });
            _password.Validations.Clear();
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Password is required." });
            _password.Validations.Add(new PasswordStrengthRule<string> { ValidationMessage = "Password must be 6-15 characters and contain at least one uppercase letter, one lowercase letter, and one number." });
            _validatableEntries.Clear();
            _errors.Clear();
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_contactName);
            _validatableEntries.Add(_accountPhoneNumber);
            _validatableEntries.Add(_password);
        }

        /// <summary>
        /// Login requires only non-empty values; the email field also accepts a user name, so no
        /// format rule is applied.
        /// </summary>
        private void AddLoginValidations()
        {
            _email.Validations.Clear();
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email address or user name is required." });
            _password.Validations.Clear();
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Password is required." });
            _validatableEntries.Clear();
            _errors.Clear();
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_password);
        }
        /// <summary>
        /// Returns false for null, empty or whitespace input without running the regex; otherwise
        /// the result is the CommonData email regex match.
        /// </summary>
        public bool ValidateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return CommonData.EmailRegex.IsMatch(email);
        }
        /// <summary>
        /// Fills the two sign-up chip groups; the server-driven choice lists are built by the
        /// separate protected Init methods.
        /// </summary>
        private void InitializeNewAccountQuestions()
        {
            InitEmployeeCount();
            InitSignupPurpose();
        }
        /// <summary>
        /// The chip Text itself is the answer that SetSurveyAnswers copies into EmployeeCount, so
        /// "101+" is sent exactly as shown.
        /// </summary>
        void InitEmployeeCount()
        {
            EmpCountRangeChoices.Add(new SignupSurveyChoice { Text = "1-15", ChipCornerRadius = new Thickness(15, 15, 15, 15) });
            EmpCountRangeChoices.Add(new SignupSurveyChoice { Text = "16-25", ChipCornerRadius = new Thickness(15, 15, 15, 15) });
            EmpCountRangeChoices.Add(new SignupSurveyChoice { Text = "26-100", ChipCornerRadius = new Thickness(15, 15, 15, 15) });
            EmpCountRangeChoices.Add(new SignupSurveyChoice { Text = "101+", ChipCornerRadius = new Thickness(15, 15, 15, 15) });
        }
        /// <summary>
        /// Shown text and sent value differ: picking "Just Mine" stores "Personal", and "My
        /// Employees" stores "Business".
        /// </summary>
        void InitSignupPurpose()
        {
            SignupPurposeChoices.Add(new SignupSurveyChoice { Text = "Just Mine", BackendValue = "Personal", ChipCornerRadius = new Thickness(15, 15, 15, 15) });
            SignupPurposeChoices.Add(new SignupSurveyChoice { Text = "My Employees", BackendValue = "Business", ChipCornerRadius = new Thickness(15, 15, 15, 15) });
        }

        /// <summary>
        /// Rebuilds the collection so that IDs run 1, 2, 3 and so on in choice order. For example,
        /// three provider names get IDs 1, 2 and 3.
        /// </summary>
        protected void InitPayrollProviders()
        {
            PayrollProviders = new ObservableCollection<PayrollProvider>();
            int i = 1;
            foreach (var item in SignUpQuestionChoices.PayrollProviderChoices)
            {
                PayrollProviders.Add(new PayrollProvider() { ID = i++, Name = item });
            }
        }

        /// <summary>
        /// Uses a smaller corner radius (5) than the count and purpose chips (15).
        /// </summary>
        protected void InitHowDidYouHearChoices()
        {
            HowDidYouHearChoices = new ObservableCollection<SignupSurveyChoice>();
            foreach (var item in SignUpQuestionChoices.HearAboutSELLATIXChoices)
            {
                HowDidYouHearChoices.Add(new SignupSurveyChoice() { Text = item, ChipCornerRadius = new Thickness(5, 5, 5, 5) });
            }
        }

        void InitEmployeeWorkCategories()
        {
            EmployeeWorkCategories = new ObservableCollection<SignupSurveyChoice>();
            foreach (var item in SignUpQuestionChoices.WorkTypeChoices)
            {
                EmployeeWorkCategories.Add(new SignupSurveyChoice() { Text = item, ChipCornerRadius = new Thickness(5, 5, 5, 5) });
            }
        }

        protected void InitIndustries()
        {
            Industries = new ObservableCollection<Industry>();
            int i = 1;
            foreach (var item in SignUpQuestionChoices.IndustryChoices)
            {
                Industries.Add(new Industry { ID = i++, Name = item });
            }
        }

        /// <summary>
        /// Stores the checkbox state as "RememberMeOn" or "RememberMeOff". Email is saved only when
        /// on, and cleared when off, so InitLoginPage will not pre-fill it.
        /// </summary>
        public void RememberCommandAssetCommand()
        {
            if (!IsRememberMeChecked)
            {
                SettingHelper.RememberMe = "RememberMeOff";
                SettingHelper.RememberEmail = "";
            }
            else
            {
                SettingHelper.RememberMe = "RememberMeOn";
                SettingHelper.RememberEmail = Email.Value;
            }
        }

        /// <summary>
        /// Login flow: hide the keyboard, check connectivity, validate, authenticate, then route by
        /// result. The crash handler either pops the modal or opens the contact page, depending on
        /// the alert answer.
        /// </summary>
        async Task LogInCommandAssetCommand()
        {
            try
            {
                DependencyService.Get<ICustomToast>().HideKeyboard();
                if (App.IsConnected)
                {
                    // A failed validation lists every collected error under a generic
                    // missing-fields line and stops before any network call.
                    if (!Validate())
                    {
                        await Application.Current.MainPage.DisplayAlert("", string.Format("{0}\n\n{1}",
                            "Looks like you missed one or more required fields.", string.Join("\n", _errors)), "Ok");
                        return;
                    }
                    else
                    {
                        // IsBusy guards against a second tap starting an overlapping login while
                        // the first is awaiting.
                        if (!IsBusy)
                        {
                            IsLoading = true;
                            IsBusy = true;
                            LogInCommand.ChangeCanExecute();
                            // Passing false means a stored SelectedAccountId is used if present,
                            // but _selectedAccountId is never copied into settings here.
                            LoginResponse result = await Authenticate(false);
                            if (result.LoginResult == LoginResult.LoginSuccessful)
                            {
                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Login clicked (on Login page)");
                                // Email is written to RememberEmail on every successful login, but
                                // InitLoginPage uses it only when RememberMe is not off.
                                SettingHelper.RememberEmail = Email.Value;
                                SettingHelper.UserHasLoggedIn = "True";
                                IsLoading = false;
                                App.GoToRoot(false);
                            }
                            else if (result.LoginResult == LoginResult.MultiAccountSelect)
                            {
                                // More than one account matched; the popup's callback runs this
                                // method again. IsBusy is cleared as soon as PushAsync returns, so
                                // the later run passes the guard.
                                await PopupNavigation.Instance.PushAsync(new MultiAccountPopup(result.UserAccounts, async () =>
                                {
                                    await LogInCommandAssetCommand();
                                }));
                            }
                            else
                            {
                                IsLoading = false;
                                await Application.Current.MainPage.DisplayAlert("", "Username or password is invalid.", "Ok");
                            }
                            IsBusy = false;
                            LogInCommand.ChangeCanExecute();
                        }
                    }
                }
                else
                {
                    IsLoading = false;
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                // Runs on every exit, including the early return after failed validation, so the
                // loading indicator never stays on.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns the service's login response. If anything throws, it returns a response preset
        /// to InvalidUserNamePassword, so callers always get a non-null result.
        /// </summary>
        private async Task<LoginResponse> Authenticate(bool shouldCheckSelectedAccountId, string emailAddress = "", string password = "")
        {
            string email = Email.Value;
            string pass = Password.Value;

            // Explicit credentials replace the field values only when both are non-blank. For
            // example, an email with an empty password falls back to Email.Value and
            // Password.Value.
            if (!string.IsNullOrWhiteSpace(emailAddress) && !string.IsNullOrWhiteSpace(password))
            {
                email = emailAddress;
                pass = password;
            }

            LoginResponse respUserAccounts = new LoginResponse { LoginResult = LoginResult.InvalidUserNamePassword };

            try
            {
                long selectedAccountID = 0;
                if (shouldCheckSelectedAccountId)
                {
                    // Seeds the stored account choice from _selectedAccountId only when settings
                    // have none, so a choice already in settings wins.
                    if (string.IsNullOrWhiteSpace(SettingHelper.SelectedAccountId) && _selectedAccountId > 0)
                    {
                        SettingHelper.SelectedAccountId = _selectedAccountId.ToString();
                    }
                }

                // The stored string is parsed as a long, and a non-numeric value throws into the
                // catch below. A blank setting leaves the ID at 0.
                if (!string.IsNullOrWhiteSpace(SettingHelper.SelectedAccountId))
                    selectedAccountID = Convert.ToInt64(SettingHelper.SelectedAccountId);

                respUserAccounts = await AuthenticationService.AuthenticateAsync(email, pass, false, selectedAccountID, true, true);
            }
            catch (Exception ex)
            {
                // Shows the same crash flow as the public handlers; the preset invalid response is
                // still returned afterwards.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                IsLoading = false;
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }

            return respUserAccounts;
        }

        /// <summary>
        /// Mode switch bound to the login selector; errors are only tracked, leaving the page as it
        /// was.
        /// </summary>
        private void Login()
        {
            try
            {
                InitLoginPage();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Mode switch bound to the create-account selector, with the same error handling as Login.
        /// </summary>
        private void SelectCreateAccount()
        {
            try
            {
                InitCreateAccountPage();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Sign-up flow: copy the chip answers, validate, check whether the email is already
        /// registered, then begin registration and show the check-your-email page.
        /// </summary>
        async Task CreateAccount()
        {
            try
            {
                if (App.IsConnected)
                {
                    // Runs before Validate so the survey values are current, although the sign-up
                    // rule list does not include the survey fields.
                    SetSurveyAnswers();

                    if (!Validate())
                    {
                        // Only the first error decides the alert text. If it mentions the email
                        // format or the password strength, the errors are shown alone; otherwise
                        // they get the missing-fields preamble. For example, "abc" as the email
                        // makes _errors[0] "Valid email address required." and drops the preamble.
                        if (_errors[0].Contains("Password must be") && _errors[0].Contains("Valid email"))
                        {
                            await Application.Current.MainPage.DisplayAlert("", string.Format("{0}",string.Join("\n", _errors)), "Ok");
                        }
                        else if (_errors[0].Contains("Valid email") && !_errors[0].Contains("Password must be"))
                        {
                            await Application.Current.MainPage.DisplayAlert("", string.Format("{0}", string.Join("\n", _errors)), "Ok");
                        }
                        else if (_errors[0].Contains("Password must be") && !_errors[0].Contains("Valid email"))
                        {
                            await Application.Current.MainPage.DisplayAlert("", string.Format("{0}", string.Join("\n", _errors)), "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", string.Format("{0}\n\n{1}", "Looks like you missed one or more required fields.", string.Join("\n", _errors)), "Ok");
                        }
                        return;
                    }

                    else
                    {
                        // Set only after validation passes, so the early return above leaves
                        // IsBusy untouched.
                        IsBusy = true;
                        IsLoading = true;
                        CreateAccountCommand.ChangeCanExecute();
                        // An address that already exists gets its own message, and no registration
                        // request is sent.
                        if (!await AuthenticationService.CheckAccountExists(Email.Value))
                        {
                            if (await Signup())
                            {
                                // Hides the form and shows the confirmation page, with no back
                                // button, because the next step happens through the emailed link.
                                PageTitle = "";
                                EmailVerificationText = $"To continue, click the account confirmation link we just emailed to {Email.Value}";
                                IsCreateAccountPage = false;
                                IsCompleteRegistrationPage = true;
                                IsBackButtonVisible = false;
                                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Get Started clicked - Begin Registration (on Create Company page)");
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("", "Username or password is invalid.", "Ok");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", "The email address provided is already in use.", "Ok");
                        }
                    }
                    // Reached after both the success and the failure alerts; an exception skips it
                    // and goes to the catch.
                    IsBusy = false;
                    CreateAccountCommand.ChangeCanExecute();
                }
                else
                {
                    await App.ShowNetworkConnectionAlert();
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Sends the registration request and reports the service's Success flag. Any exception
        /// leaves it false after the crash flow.
        /// </summary>
        async Task<bool> Signup()
        {
            bool success = false;
            try
            {
                // Turns the time zone chosen in the constructor back into the string the server
                // expects.
                string timeZone = CommonData.GetTimeZonefromRegion(TimeZone.Value);
                IsLoading = true;
                string employeeCount = "";
                string signupPurpose = "";
                string appPlatform = Global.DeviceInfo.AppPlatform;
                // The employee count is cleared unless tracking is selected, even if a chip was
                // picked. Every other null answer becomes an empty string.
                if (!IsEmployeeTrackingSelected || EmployeeCount.Value == null)
                {
                    EmployeeCount.Value = "";
                }
                if (SignupPurpose.Value == null)
                {
                    SignupPurpose.Value = "";
                }
                if (PayrollProvider.Value == null)
                {
                    PayrollProvider.Value = "";
                }
                if (HearAboutSELLATIX.Value == null)
                {
                    HearAboutSELLATIX.Value = "";
                }
                if (Industry.Value == null)
                {
                    Industry.Value = "";
                }
                if (WorkType.Value == null)
                {
                    WorkType.Value = "";
                }
                if (AccountPhoneNumber.Value == null)
                {
                    AccountPhoneNumber.Value = "";
                }
                employeeCount = EmployeeCount.Value;
                signupPurpose = SignupPurpose.Value;
                // The referral answer sent is the platform store name set in the constructor.
                RegistrationResponse resp = await AuthenticationService.BeginRegistrationAsync(Email.Value, Password.Value, ContactName.Value, AccountPhoneNumber.Value, appPlatform, HowDidYouHearAboutUs, signupPurpose, employeeCount, timeZone);
                success = resp.Success;
                if (success)
                {
                    // The token and credentials are saved so that a later launch from the
                    // verification link can call CompleteRegistration and log in with them.
                    if(!string.IsNullOrEmpty(resp.SignupToken.ToString()))
                    {
                        SettingHelper.SignupToken = resp.SignupToken.ToString();
                        SettingHelper.RegistrationEmail = Email.Value;
                        SettingHelper.RegistrationPassword = Password.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {
                IsLoading = false;
            }

            return success;
        }

        /// <summary>
        /// Back handling. It returns true when leaving is allowed or the button is hidden, and
        /// false when the user cancels or navigation throws.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            try
            {
                if (!IsBackButtonVisible)
                    return true;

                // Joining can only restart from a new QR scan, so it always asks for confirmation,
                // whatever was typed.
                if (IsEmployeeJoiningPage)
                {
                    if (await Application.Current.MainPage.DisplayAlert("", "If you go back, you will have to rescan a QR Code provided by an admin or manager to join using QR Code again. Continue?", "Ok", "Cancel"))
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        return true;
                    }
                    return false;
                }
                // Only the create-account page can report unsaved changes; login leaves without
                // asking.
                if (HasUnsavedChanges())
                {
                    if (await Application.Current.MainPage.DisplayAlert("", "Your unsaved changes will be lost if you go back. Are you sure?", "Ok", "Cancel"))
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
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// True only on the create-account page when the name or the email has non-whitespace text.
        /// A password alone, for example, does not count.
        /// </summary>
        private bool HasUnsavedChanges()
        {
            if (IsCreateAccountPage)
            {
                if (!string.IsNullOrWhiteSpace(ContactName.Value) || !string.IsNullOrWhiteSpace(Email.Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the first selected chip in each group. If none is selected, the previously stored
        /// value stays.
        /// </summary>
        private void SetSurveyAnswers()
        {
            try
            {
                var employeeCount = EmpCountRangeChoices.FirstOrDefault(x => x.IsSelected);
                if (employeeCount != null)
                {
                    EmployeeCount.Value = employeeCount.Text;
                }

                var signupPurpose = SignupPurposeChoices.FirstOrDefault(x => x.IsSelected);
                if (signupPurpose != null)
                {
                    SignupPurpose.Value = signupPurpose.BackendValue;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Joining rules: both names are required and limited to 30 characters, the password needs
        /// at least 4 characters, and the mobile phone is checked only for format. The email rule
        /// accepts a user name, so it only requires a value.
        /// </summary>
        private void AddNewEmployeeValidations()
        {
            _employeeNumber.Validations.Clear();
            _employeeNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Employee number is required" });
            _firstName.Validations.Clear();
            _firstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "First name is required" });
            _firstName.Validations.Add(new StringLengthRule<string> { ValidationMessage = "First name should not exceed 30 characters.", Length = 30 });
            _lastName.Validations.Clear();
            _lastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Last name is required" });
            _lastName.Validations.Add(new StringLengthRule<string> { ValidationMessage = "Last name should not exceed 30 characters.", Length = 30 });

            _email.Validations.Clear();
            _email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email address or user name is required." });
            _password.Validations.Clear();
            _password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Password is required." });
            _password.Validations.Add(new StringMinimumLengthRule<string> { ValidationMessage = "Password must be at least 4 characters.", Length = 4 });
            _mobilePhoneNumber.Validations.Clear();
            _mobilePhoneNumber.Validations.Add(new PhoneRule<string> { ValidationMessage = "Phone number is invalid." });

            _validatableEntries.Clear();
            _errors.Clear();
            _validatableEntries.Add(_employeeNumber);
            _validatableEntries.Add(_firstName);
            _validatableEntries.Add(_lastName);
            _validatableEntries.Add(_email);
            _validatableEntries.Add(_password);
            _validatableEntries.Add(_mobilePhoneNumber);
        }
        /// <summary>
        /// Runs every entry instead of stopping at the first failure, so each field shows its own
        /// state. The result comes from IsValid after validation. For example, with the email and
        /// password blank, _errors gets two messages and the method returns false.
        /// </summary>
        public bool Validate()
        {
            _errors.Clear();
            foreach (ValidatableObject<string> validatableEntry in _validatableEntries)
            {
                if (!validatableEntry.Validate())
                {
                    _errors.Add(validatableEntry.Errors.FirstOrDefault());
                }
            }
            return !_validatableEntries.Any(a => !a.IsValid);
        }

        /// <summary>
        /// Join flow: check that the employee number is free, check whether the email can take the
        /// Employee role, and on success confirm any other roles before creating the employee.
        /// Access-locked emails show the unlock state instead, and the user taps Join again after
        /// verifying.
        /// </summary>
        private async Task JoinAccountAsync()
        {
            try
            {
                // Disabled for the whole attempt; the finally block re-enables it on every exit.
                IsJoinEnabled = false;
                if (App.IsConnected)
                {
                    if (!Validate())
                    {
                        await Application.Current.MainPage.DisplayAlert("", string.Format("{0}", string.Join("\n", _errors)), "Ok");
                        return;
                    }
                    long accountId = AccountInviteInfo.AccountId;
                    string accountKey = AccountInviteInfo.AccountKey;
                    // The string "-1" is the employee ID for the number check, and its long form
                    // -1 goes to the email check.
                    string empID = "-1";

                    if (!await _employeeService.CheckEmployeeNumberExist(accountId, empID, EmployeeNumber.Value))
                    {
                        CheckEmailAvailibilityResponse resp = await AuthenticationService.CheckEmailAvailibility(accountId, accountKey, Email.Value, SELLATIXRole.Employee, Convert.ToInt64(empID), "", SELLATIXRole.Employee, 0, false, true);

                        // Both codes are compared by enum name, lower-cased, so the comparison
                        // ignores case.
                        if (resp.EmailValidationCode.ToString().ToLower() == EmailValidationCode.EmailAvailable.ToString().ToLower())
                        {
                            string otherRolesInfo = "";
                            // The list starts with roles already loaded into OtherRoles, then adds
                            // the roles returned now. Each line reads "• name (role)", plus " at
                            // company" for cross-account roles, with "another company" when the
                            // name is blank.
                            if (resp.OtherRoles.Count > 0)
                            {
                                string uniqueRole = "";
                                foreach (var item in OtherRoles)
                                {
                                    if (item.IsCrossAccount)
                                    {
                                        var crossAccountCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                                        uniqueRole = "• " + item.UserName + " (" + item.RoleText + " at " + crossAccountCompanyName + ")";
                                    }
                                    else
                                    {
                                        uniqueRole = "• " + item.UserName + " (" + item.RoleText + ")";
                                    }
                                    otherRolesInfo = otherRolesInfo + uniqueRole + "\n";
                                }
                                foreach (var item in resp.OtherRoles)
                                {
                                    if (item.IsCrossAccount)
                                    {
                                        var crossAccountCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                                        uniqueRole = "• " + item.UserName + " (" + item.RoleText + " at " + crossAccountCompanyName + ")";
                                    }
                                    else
                                    { 
                                        uniqueRole = "• " + item.UserName + " (" + item.RoleText + ")";
                                    }
                                    otherRolesInfo = otherRolesInfo + uniqueRole + "\n";
                                }
                                // The plural is chosen from the combined count. For example, one
                                // server role and no loaded roles gives "1 other role", while one
                                // of each gives "2 other roles".
                                var rolesOrRole = resp.OtherRoles.Count + OtherRoles.Count > 1 ? "roles" : "role";
                                var otherRoleString = $"When saving this record, {resp.OtherRoles.Count + OtherRoles.Count} other {rolesOrRole}" +
                                            $" will be updated...{Environment.NewLine}{Environment.NewLine}" +
                                            $"{otherRolesInfo}{Environment.NewLine}" +
                                            $"Click OK to save and update the related {rolesOrRole}.";

                                // Cancelling returns without saving; Join is re-enabled by the
                                // finally block.
                                if (!await Application.Current.MainPage.DisplayAlert("", otherRoleString, "Ok", "Cancel"))
                                    return;
                            }
                            await CreateEmployeeAsync();
                            return;
                        }
                        else
                        {
                            // Every non-available result starts here, marking the email invalid
                            // before the code-specific handling.
                            IsVerifyAccessUnlockButtonVisible = false;
                            Email.IsValid = false;
                            switch (resp.EmailValidationCode)
                            {
                                // These three codes can't be unlocked, so the view is notified and
                                // the server's message is shown as given.
                                case EmailValidationCode.NonEmpRoleRequiresEmail:
                                case EmailValidationCode.EmailAlreadyInUse:
                                case EmailValidationCode.EmailRolesWouldIntersect:
                                    EmailValidationFailed?.Invoke(this, new EventArgs());
                                    await Application.Current.MainPage.DisplayAlert("", resp.ValidationMessage, "Ok");
                                    return;
                                case EmailValidationCode.EmailAlreadyInUseNeedAccess:
                                    // The email counts as unlocked only while
                                    // VerifiedEmailEditPermission holds an expiry later than the
                                    // current UTC time for this exact address.
                                    if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                                    {
                                        string otherRolesInfo = "";
                                        // The confirmation is skipped when the role banner is
                                        // visible, because the user already saw these roles on the
                                        // earlier attempt.
                                        if (resp.OtherRoles.Count > 0 && !IsUserRoleAttenionVisible)
                                        {
                                            string uniqueRole = "";
                                            foreach (var item in OtherRoles)
                                            {
                                                if (item.IsCrossAccount)
                                                {
                                                    var crossAccountCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                                                    uniqueRole = "• " + item.UserName + " (" + item.RoleText + " at " + crossAccountCompanyName + ")";
                                                }
                                                else
                                                {
                                                    uniqueRole = "• " + item.UserName + " (" + item.RoleText + ")";
                                                }
                                                otherRolesInfo = otherRolesInfo + uniqueRole + "\n";
                                            }
                                            foreach (var item in resp.OtherRoles)
                                            {
                                                if (item.IsCrossAccount)
                                                {
                                                    var crossAccountCompanyName = string.IsNullOrWhiteSpace(item.CompanyName) ? "another company" : item.CompanyName;
                                                    uniqueRole = "• " + item.UserName + " (" + item.RoleText + " at " + crossAccountCompanyName + ")";
                                                }
                                                else
                                                {
                                                    uniqueRole = "• " + item.UserName + " (" + item.RoleText + ")";
                                                }
                                                otherRolesInfo = otherRolesInfo + uniqueRole + "\n";
                                            }
                                            var rolesOrRole = resp.OtherRoles.Count + OtherRoles.Count > 1 ? "roles" : "role";
                                            var otherRoleString = $"When saving this record, {resp.OtherRoles.Count + OtherRoles.Count} other {rolesOrRole}" +
                                                        $" will be updated...{Environment.NewLine}{Environment.NewLine}" +
                                                        $"{otherRolesInfo}{Environment.NewLine}" +
                                                        $"Click OK to save and update the related {rolesOrRole}.";

                                            if (!await Application.Current.MainPage.DisplayAlert("", otherRoleString, "Ok", "Cancel"))
                                                return;
                                        }
                                        await CreateEmployeeAsync();
                                        return;
                                    }

                                    // Replaces the local roles with the server's list so the
                                    // banner and later confirmations reflect this response.
                                    OtherRoles.Clear();

                                    foreach (var item in resp.OtherRoles)
                                    {
                                        OtherRoles.Add(item);
                                    }

                                    if (OtherRoles.Count > 0)
                                    {
                                        IsUserRoleAttenionVisible = true;
                                        var xRoles = OtherRoles.Count > 1 ? "roles" : "role";
                                        RoleIsLockedText = $"This user is locked because the email address is being used in another role and or in a separate ZenlaNor " +
                                        $"account. To unlock, a code must be sent to {Email.Value}. Click “Unlock Now” to send the code.";
                                        UserRolesBeingEditedText = $"This user is merged with {OtherRoles.Count} other {xRoles}. These roles will be updated when saved.";
                                    }
                                    // OtherRolesLoaded fires before EmailValidationFailed, and
                                    // both fire before the alert is awaited.
                                    OtherRolesLoaded?.Invoke(this, new EventArgs());
                                    EmailValidationFailed?.Invoke(this, new EventArgs());

                                    IsVerifyAccessUnlockButtonVisible = true;
                                    await Application.Current.MainPage.DisplayAlert("", resp.ValidationMessage, "Ok");
                                    return;
                                // Any other code returns silently, leaving the email marked
                                // invalid and the unlock button hidden.
                                default:
                                    return;
                            }
                        }
                    }
                    else
                    {
                        // A taken employee number stops the flow before any email check.
                        IsJoinEnabled = true;
                        await Application.Current.MainPage.DisplayAlert("Error", "Employee number already in use.", "Ok");
                        return;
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
                if (await App.ShowCrashAlert())
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
            finally
            {

                IsLoading = false;
                IsJoinEnabled = true;
            }
        }
        /// <summary>
        /// Runs on the UI thread because it is called from the popup callback and changes bound
        /// properties. With no unexpired permission for the current email, nothing changes.
        /// </summary>
        public void CheckEmailAccessValidation()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.VerifiedEmailEditPermission.ContainsKey(Email.Value) && App.VerifiedEmailEditPermission[Email.Value] > DateTime.UtcNow)
                {
                    Email.IsValid = true;
                    IsVerifyAccessUnlockButtonVisible = false;
                }
            });
        }
        /// <summary>
        /// Builds the new employee from the form and the invite, saves it, then logs in to the
        /// invited account. Exceptions propagate to JoinAccountAsync's catch.
        /// </summary>
        private async Task CreateEmployeeAsync()
        {
            long accountId = AccountInviteInfo.AccountId;
            long localEmpId = 0;
            long managerId = AccountInviteInfo.ManagerId;
            long additionalAdminId = AccountInviteInfo.AdditionalAdminId;
            string inviterUserName = AccountInviteInfo.InviterUserName;
            string accountKey = AccountInviteInfo.AccountKey;
            Employee employeeToCreate = new Employee();
            // Fixed defaults for a self-joined employee: ID "-1", transfer and job selection
            // "Off", department "0" and the inviter's manager.
            employeeToCreate.EmployeeID = "-1";
            employeeToCreate.EmployeeNumber = EmployeeNumber.Value;
            employeeToCreate.FirstName = FirstName.Value;
            employeeToCreate.LastName = LastName.Value;
            employeeToCreate.EmailAddress = Email.Value;
            employeeToCreate.Password = Password.Value;
            // A blank mobile number is sent as an empty string rather than null or whitespace.
            employeeToCreate.MobilePhoneNumber = string.IsNullOrWhiteSpace(MobilePhoneNumber.Value) ? "" : MobilePhoneNumber.Value;
            employeeToCreate.EmployeeDepartmentTransfering = "Off";
            employeeToCreate.AllowJobSelection = "Off";
            employeeToCreate.LocalGMT = CommonData.GetTimeZonefromRegion(TimeZone.Value);
            employeeToCreate.DefaultDepartmentID = "0";
            employeeToCreate.ManagerID = AccountInviteInfo.ManagerId.ToString();

            IsLoading = true;
            
            // Both invite flags are false, so the save does not send email or text invites.
            var resp = await _employeeService.SaveNewEmployeeFromInviteAsync(accountId, accountKey, employeeToCreate, localEmpId, managerId, additionalAdminId, inviterUserName, shouldSendEmailInvite: false, shouldSendTextInvite: false, accountInviteInfo: AccountInviteInfo);
            IsLoading = false;
            
            if (resp)
            {
                // Recording the account first lets Authenticate(true) select it when settings hold
                // no account.
                _selectedAccountId = accountId;
                var loginResult = await Authenticate(true);
                if (loginResult.LoginResult == LoginResult.LoginSuccessful)
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("You've successfully joined.");
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Join clicked (on Join As Employee page)");
                    SettingHelper.UserHasLoggedIn = "True";
                    SettingHelper.IsLogout = false;
                    IsLoading = false;
                    App.GoToRoot(false);
                }
                else if (loginResult.LoginResult == LoginResult.MultiAccountSelect)
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("You've successfully joined.");
                    // The join has already been saved, so success is reported before the user
                    // picks an account.
                    await PopupNavigation.Instance.PushAsync(new MultiAccountPopup(loginResult.UserAccounts, async () =>
                    {
                        await LogInCommandAssetCommand();
                    }));
                }
                else
                {
                    IsLoading = false;
                    await Application.Current.MainPage.DisplayAlert("", "Error. Please try again later.", "Ok");
                }
            }
            else
            {
                // A false save result shows a generic retry message and leaves the user on the
                // page.
                await Application.Current.MainPage.DisplayAlert("", "Error. Please try again later.", "Ok");
            }
        }
        /// <summary>
        /// Asks the service for an email access code and stores it, marked unverified, with an
        /// expiry in UserProfileEditPermission under the address. For example, a setting of "10"
        /// makes the expiry 10 minutes from now. A non-numeric setting throws and is only tracked.
        /// </summary>
        async Task SendEmail()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Email.Value))
                    return;

                IsLoading = true;

                var resp = await AuthenticationService.SendEmailAddressAccessProofCode(0, "", Email.Value, true);
                if (resp != null && !string.IsNullOrWhiteSpace(resp.AccessCode))
                {
                    App.UserProfileEditPermission[Email.Value] = new UserAccessCodeInfo { UserAccessCode = resp.AccessCode, Expiration = DateTime.UtcNow.AddMinutes(int.Parse(SettingHelper.UserAccessCodeRequestExpireMinutes)), Verified = false };
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Resends the registration email to the current address, and does nothing while the email
        /// is blank.
        /// </summary>
        async Task ResendVerificationEmail()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Email.Value))
                    return;

                IsLoading = true;

                var resp = await AuthenticationService.ResendRegistrationEmail(Email.Value);
                if (resp)
                {
                    IsVerificationEmailResentVisible = true;
                    DependencyService.Get<ICustomToast>().ShortAlert("Email Resent!");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("", "Error resending email, please try again later.", "Ok");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Finishes sign-up from the emailed token. A null response and a failed response get
        /// different messages; on success it logs in with the credentials saved by Signup.
        /// </summary>
        async Task CompleteRegistration(string signupToken)
        {
            try
            {
                IsLoading = true;
                var resp = await AuthenticationService.CompleteRegistration(signupToken);
                if (resp != null)
                {
                    if (!resp.Success)
                    {
                        EmailVerifiedTitle = "We’re Sorry, something went wrong.";
                        EmailVerifiedSubTitle = "Please try to sign up again. Or login if you've already completed email verification.";
                        IsEmailVerificationWarningVisible = true;
                    }
                    else
                    {
                        // Uses the email and password that Signup stored in settings, so this
                        // works when the page was opened fresh from the link.
                        LoginResponse loginResult = await Authenticate(false, SettingHelper.RegistrationEmail, SettingHelper.RegistrationPassword);

                        if (loginResult.LoginResult == LoginResult.LoginSuccessful)
                        {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Registration Completed - (Email Verified)");
                            SettingHelper.RememberEmail = Email.Value;
                            SettingHelper.UserHasLoggedIn = "True";
                            SettingHelper.IsLogout = false;
                            
                            // A successful first login opens the new-account follow-up page as a
                            // modal instead of going to the app root.
                            App.PushModalPage(new NewAccountFollowUpPage(), new NewAccountFollowUpViewModel(), true, true);
                        }
                        else if (loginResult.LoginResult == LoginResult.MultiAccountSelect)
                        {
                            await PopupNavigation.Instance.PushAsync(new MultiAccountPopup(loginResult.UserAccounts, async () =>
                            {
                                await LogInCommandAssetCommand();
                            }));
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("", "Username or password is invalid.", "Ok");
                        }
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("", "Error completing registration. Please try again later.", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Errors are only tracked, so the titles set by the constructor stay on screen.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
