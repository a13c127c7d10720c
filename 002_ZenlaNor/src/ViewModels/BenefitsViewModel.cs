/*
 * Drives the benefits introduction screen. The constructor resolves a config fetcher and fills
 * Benefits with fixed slides, and the view binds to that collection and to a set of commands. The
 * login, employee-login, join and create-account commands each open a different modal page paired
 * with a new view model through App.PushModalPageAsync. They report any exception to App Center
 * instead of rethrowing it. A language command flips the stored language and the localization
 * culture, and a demo command opens a URL read from remote configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Services;
using ZenlaNor.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Each command is created on its first get and cached in its backing field, so every binding
    /// to a command gets the same instance.
    /// </summary>
    public class BenefitsViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved once in the constructor; RequestDemoCommand is the only member here that uses
        /// it.
        /// </summary>
        private readonly IConfigFetcher _configFetcher;
        private Command _loginCommand;
        private Command _loginAsEmployeeCommand;
        private Command _joinAsEmployeeCommand;
        private Command _createAccountCommand;
        private Command _toggleLanguageCommand;
        private Command _requestDemoCommand;
        public Command LoginCommand
        {
            get { return _loginCommand ?? (_loginCommand = new Command(async () => await Login()));}
        }

        public Command LoginAsEmployeeCommand
        {
            // Reuses Login with loginAsEmployee set to true, which reaches SignupLoginViewModel as
            // isFirstTimeEmployee.
            get { return _loginAsEmployeeCommand ?? (_loginAsEmployeeCommand = new Command(async () => await Login(true))); }
        }

        public Command JoinAsEmployeeCommand
        {
            get
            {
                return _joinAsEmployeeCommand ?? (_joinAsEmployeeCommand = new Command(async () => await JoinAsEmployee()));
            }
        }

        public Command CreateAccountCommand
        {
            get { return _createAccountCommand ?? (_createAccountCommand = new Command(async () => await CreateAccount())); }
        }

        private ObservableCollection<SELLATIXBenefit> _benefits = new ObservableCollection<SELLATIXBenefit>();

        public ObservableCollection<SELLATIXBenefit> Benefits
        {
            get => _benefits;
            // Replacing the whole collection raises a change for Benefits. Adding or removing
            // items in the existing collection is reported by the ObservableCollection itself.
            set
            {
                _benefits = value;
                OnPropertyChanged(nameof(Benefits));
            }
        }

        public Command ToggleLanguageCommand
        {
            // Any stored value other than "en" becomes "en", so "en" gives "es" and "es" gives
            // "en". The setting is written first because the new CultureInfo is built from it. The
            // culture is then set on the toolkit's LocalizationResourceManager, from which
            // localized bindings take their culture.
            get => _toggleLanguageCommand ?? (_toggleLanguageCommand = new Command(() =>
            {
                SettingHelper.CurrentLanguage = SettingHelper.CurrentLanguage == "en" ? "es" : "en";
                LocalizationResourceManager.Current.CurrentCulture = new CultureInfo(SettingHelper.CurrentLanguage);
            }));
        }
        public Command RequestDemoCommand
        {
            // The URL is fetched each time the command runs and then handed to the
            // Xamarin.Essentials Launcher. Exceptions from the fetch or the launch are not caught
            // here.
            get => _requestDemoCommand ?? (_requestDemoCommand = new Command(async () => await Launcher.OpenAsync(await _configFetcher.GetAsync("RequestDemoUrl", false))));
        }

        #region DataBinding
        #endregion //DataBinding
        #region Constructor
        public BenefitsViewModel() :base()
        {
            // The fetcher must be resolved before RequestDemoCommand can run, and resolving it
            // here keeps one instance for the view model's lifetime.
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            InitBenefits();
        }

        private void InitBenefits()
        {
            // Clearing first means a repeated call leaves exactly seven slides, in display order,
            // rather than appending them again.
            Benefits.Clear();
            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Welcome to ZenlaNor!",
                TitleLine2 = "ZenlaNor!",
                HasTitleLine2 = true,
                SubTitle = "Make employee time tracking easy for your small business",
                ImageSource = "benefits_welcome.jpg"
            });
            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Save Time",
                TitleLine2 = "",
                HasTitleLine2 = false,
                SubTitle = "Save time with automatic calculations and send hours to payroll",
                ImageSource = "benefits_savetime.jpg"
            });
            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Eliminate Time Theft",
                TitleLine2 = "",
                HasTitleLine2 = false,
                SubTitle = "Make sure employees are actually working while ZenlaNor",
                ImageSource = "benefits_timetheft.jpg"
            });
            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Stay In Compliance",
                TitleLine2 = "",
                HasTitleLine2 = false,
                SubTitle = "Tracking time keeps you out of legal trouble",
                ImageSource = "benefits_compliance.jpg"
            });
            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Pay Accuracy",
                TitleLine2 = "",
                HasTitleLine2 = false,
                SubTitle = "Make sure your employees get paid properly",
                ImageSource = "benefits_accuracy.jpg"
            });
            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Trusted By 15,000\nSmall Businesses",
                TitleLine2 = "Small Businesses",
                HasTitleLine2 = true,
                SubTitle = "Join over 15K small businesses who\ntrust ZenlaNor",
                ImageSource = "benefits_trustedby.jpg"
            });

            Benefits.Add(new SELLATIXBenefit()
            {
                TitleLine1 = "Additional Benefits",
                TitleLine2 = "",
                HasTitleLine2 = false,
                SubTitle = "GPS, payroll, live customer support, and more starting at $4 per employee.",
                ImageSource = "benefits_additional.jpg"
            });
        }
        #endregion
        #region Command Methods
        /// <summary>
        /// The fixed true argument and the loginAsEmployee flag configure the new
        /// SignupLoginViewModel. Failures are only reported to App Center, so the user sees no
        /// alert and stays on this page.
        /// </summary>
        private async Task Login(bool loginAsEmployee = false)
        {
            try
            {
                await App.PushModalPageAsync(new SignupLoginPage(), new SignupLoginViewModel(true, isFirstTimeEmployee: loginAsEmployee), animated: true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as Login, but opens the WhoAreYou page with a fresh view model.
        /// </summary>
        private async Task JoinAsEmployee()
        {
            try
            {
                await App.PushModalPageAsync(new WhoAreYouPage(), new WhoAreYouViewModel(), animated: true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Opens the user-type selection page; errors are tracked and not shown to the user.
        /// </summary>
        private async Task CreateAccount()
        {
            try
            {
                await App.PushModalPageAsync(new UserTypeSelectionPage(), new UserTypeSelectionViewModel(), animated: true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion
        #region Helper Methods
        #endregion
    }

    /// <summary>
    /// Plain data for one slide. HasTitleLine2 is set by hand next to TitleLine2 rather than
    /// derived from it, so each slide has to keep the two in step.
    /// </summary>
    public class SELLATIXBenefit
    {
        public string TitleLine1 { get; set; }
        public string TitleLine2 { get; set; }
        public bool HasTitleLine2 { get; set; }
        public string SubTitle { get; set; }
        public string ImageSource { get; set; }
    }
}
