/*
 * Backs the app-update popup, whose title, description and required flag are read once from
 * SettingHelper in the constructor. The store command fetches a platform-specific store address
 * through IConfigFetcher and opens it only if one came back. It then closes the popup unless the
 * update is required, so a required update stays on screen after the store opens. Skip closes the
 * popup directly.
 */
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;

namespace ZenlaNor.ViewModels.Popups
{
    /// <summary>
    /// The "new version available" popup: its texts and whether the update is required come from the app settings.
    /// </summary>
    public class UpdateAppPopupViewModel : BaseViewModel
    {
        private readonly IConfigFetcher _configFetcher;
        private Command _launchPlayStoreCommand;
        private Command _skipUpdateSuggestionCommand;

        public Command LaunchPlayStoreCommand => _launchPlayStoreCommand ?? (_launchPlayStoreCommand = new Command(async () => await LaunchPlayStoreAsync()));
        /// <summary>
        /// ClosePopup is passed as the command's action; its own try/catch keeps errors from
        /// escaping.
        /// </summary>
        public Command SkipUpdateSuggestionCommand => _skipUpdateSuggestionCommand ?? (_skipUpdateSuggestionCommand = new Command(ClosePopup));

        public string PopupTitle { get; }
        public string PopupDescription { get; }

        /// <summary>A required update cannot be skipped or dismissed.</summary>
        public bool UpdateRequired { get; }

        public UpdateAppPopupViewModel() : base(null)
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            PopupTitle = SettingHelper.AppUpdateTitle;
            PopupDescription = SettingHelper.AppUpdateDescription;
            // Only "required", in any letter case, makes the update required; any other value,
            // including null, leaves it optional.
            UpdateRequired = string.Equals(SettingHelper.ForceAppUpdateStatus, "required", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Declared async void so it can serve as a plain Command action; the pop is skipped when
        /// the popup stack is empty.
        /// </summary>
        public async void ClosePopup()
        {
            try
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync(false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task LaunchPlayStoreAsync()
        {
            try
            {
                // iOS uses the iOS key, and every other platform uses the Android key.
                var storeUrl = await _configFetcher.GetAsync(Device.RuntimePlatform == Device.iOS ? "IosAppReviewUrl" : "AndroidAppReviewUrl", false);
                if (!string.IsNullOrWhiteSpace(storeUrl))
                {
                    // An empty or blank address opens nothing, but the popup below still closes
                    // when the update is optional.
                    await Launcher.OpenAsync(new Uri(storeUrl));
                }
                if (!UpdateRequired)
                {
                    ClosePopup();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
