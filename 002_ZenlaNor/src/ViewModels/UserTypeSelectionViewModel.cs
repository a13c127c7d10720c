/*
 * Offers the first choices on this screen: log in, set up a business, or switch the app language.
 * Both account paths open SignupLoginPage as a modal, each with a differently configured
 * SignupLoginViewModel. PayrollProvider and Industry are plain ID/name pairs whose ID defaults to
 * 0.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Views;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class PayrollProvider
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
    public class Industry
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

    public class UserTypeSelectionViewModel : BaseViewModel
    {
        #region Properties 
        Command _backCommand;
        /// <summary>
        /// BackCommandAssetCommand is not overridden here, so the base class behaviour applies.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        Command _loginCommand;
        public Command LoginCommand => _loginCommand ?? (_loginCommand = new Command(async () => await Login()));

        Command _setupBusinessCommand;
        public Command SetupBusinessCommand => _setupBusinessCommand ?? (_setupBusinessCommand = new Command(async () => await SetupBusiness()));

        Command _toggleLanguageCommand;
        public Command ToggleLanguageCommand => _toggleLanguageCommand ?? (_toggleLanguageCommand = new Command(() =>
        {
            // Flips between 'en' and 'es'; any other stored value becomes 'en', so 'fr' turns into
            // 'en'. The setting is written first because the new CultureInfo is built from it.
            SettingHelper.CurrentLanguage = SettingHelper.CurrentLanguage == "en" ? "es" : "en";
            LocalizationResourceManager.Current.CurrentCulture = new System.Globalization.CultureInfo(SettingHelper.CurrentLanguage);
        }));


        public UserTypeSelectionViewModel() : base(null)
        {
        }
        #endregion
        #region Commands 


        /// <summary>
        /// Navigation errors are recorded to App Center and swallowed, and the user sees no alert.
        /// </summary>
        private async Task Login()
        {
            try
            {
                await App.PushModalPageAsync(new SignupLoginPage(false, true), new SignupLoginViewModel(true, false, true, false, null, false, ""), true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Uses the same error handling as Login but opens the page with different page and
        /// view-model arguments.
        /// </summary>
        private async Task SetupBusiness()
        {
            try
            {
                await App.PushModalPageAsync(new SignupLoginPage(false), new SignupLoginViewModel(false, isCreateAccount: true), true);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        #endregion
        #region Methods 
        #endregion
    }


}
