/*
 * Backs the About popup, exposing version text and commands that close every popup or open the
 * privacy policy link. The constructor resolves a config fetcher and starts loading that link's
 * URL, which the privacy command later passes to the platform launcher. Navigation and launch
 * errors go to App Center Crashes instead of propagating.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZenlaNor.Interfaces;

namespace ZenlaNor.ViewModels.Popups
{
    public partial class AboutUsViewModel : BaseViewModel
    {
        #region Fields
        readonly IConfigFetcher _configFetcher;
        private Command _backCommand;
        private Command _doneCommand;
        private Command _privacyPolicyCommand;

        private string _privacyPolicyUrl;
        #endregion
        #region Properties
        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings reuse one
        /// instance.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(async () => await DoneCommandAssetCommand()));
        public Command PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand = new Command(async () => await PrivacyPolicyCommandAssetCommand()));
        /// <summary>
        /// Example: Version "1.2" and Build "5" give "Version: 1.2 (5)".
        /// </summary>
        public string VersionText => "Version: " + App.Version + " (" + App.Build + ")";
        #endregion
        #region Constructor


        public AboutUsViewModel() : base(null)
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // This call is not awaited, so the constructor returns before the URL arrives, and
            // _privacyPolicyUrl stays null until then.
            GetConfigAsync();
        }
        #endregion
        #region Methods
        private async Task DoneCommandAssetCommand()
        {
            try
            {
                // Passing false closes the popups without animation.
                await PopupNavigation.Instance.PopAllAsync(false);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        private async Task PrivacyPolicyCommandAssetCommand()
        {
            try
            {
                await Launcher.OpenAsync(_privacyPolicyUrl);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        private async Task GetConfigAsync()
        {            
            _privacyPolicyUrl = await _configFetcher.GetAsync("PrivacyPolicyUrl", false);
        }

        #endregion       
    }
}
