/*
 * Drives a popup that explains location use and records whether background ("always") location
 * permission is held. The constructor seeds the caller's permission dictionary with a
 * HasAlwaysPermission entry set to false. The done and permission buttons then read or update that
 * entry, warn the user with an alert while it is still false, run the caller's callback and close
 * every open popup. Because the dictionary is the caller's own object, the flag written here is
 * what the caller sees once the callback runs.
 */
namespace ZenlaNor.ViewModels.Popups
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ZenlaNor.Helpers;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using ZenlaNor.Views;
    using Plugin.Geolocator;
    using Plugin.Permissions.Abstractions;
    using Plugin.Permissions;
    using Xamarin.Forms;
    using Microsoft.AppCenter.Crashes;

    public partial class LocationDisclosureViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for a lazily built command; the getter creates it on first access and
        /// returns the same instance afterwards, so bindings always get one command object.
        /// </summary>
        Command _backCommand;

        public Command BackCommand 
        {
            get
            {
                return _backCommand ??
                    (_backCommand = new Command(async () =>
                    {
                        await BackCommandAssetCommand();
                    }));
            }
        }

        Command _doneCommand;

        public Command DoneCommand
        {
            get
            {
                return _doneCommand ??
                    (_doneCommand = new Command(async () =>
                    {
                        await DoneCommandAssetCommand();
                    }));
            }
        }

        Command _locationPermissionCommand;

        public Command LocationPermissionCommand
        {
            get
            {
                return _locationPermissionCommand ??
                    (_locationPermissionCommand = new Command(async () =>
                    {
                        await LocationPermissionCommandAssetCommand();
                    }));
            }
        }

        private string _disclosureTitle;

        public string DisclosureTitle
        {
            get => _disclosureTitle;
            set
            {
                _disclosureTitle = value;
                OnPropertyChanged("DisclosureTitle");
            }
        }

        private string _disclosureDescription;

        public string DisclosureDescription
        {
            get => _disclosureDescription;
            set
            {
                _disclosureDescription = value;
                OnPropertyChanged("DisclosureDescription");
            }
        }

        private string _disclosureExplanation;

        public string DisclosureExplanation
        {
            get => _disclosureExplanation;
            set
            {
                _disclosureExplanation = value;
                OnPropertyChanged("DisclosureExplanation");
            }
        }

        /// <summary>
        /// Caller's callback, run after the permission outcome is recorded and before popups close;
        /// when null it is skipped.
        /// </summary>
        public Action SetFunction { get; set; }

        /// <summary>
        /// Shared with the caller by reference, so changes to HasAlwaysPermission made here are
        /// visible to whoever passed it in.
        /// </summary>
        public Dictionary<string, bool> LocationPermissions { get; set; }

        public LocationDisclosureViewModel(Action setFunction, Dictionary<string, bool> locationPermissions) : base(null)
        {
            this.SetFunction = setFunction;
            this.LocationPermissions = locationPermissions;
            // Add throws if the dictionary already holds HasAlwaysPermission, so one dictionary
            // cannot seed two instances; a null dictionary fails here as well.
            this.LocationPermissions.Add("HasAlwaysPermission", false);
            this.DisclosureTitle = "Use your location";
            this.DisclosureDescription = "ZenlaNor provides an optional GPS location feature to record punch locations, confirm Geo Locations (jobs sites) and routes traveled (breadcrumbs). Your employer can view location information to best coordinate daily activities.";
            this.DisclosureExplanation = "GPS Tracking will only be enabled while you are zenlanor.";
        }

        /// <summary>
        /// Handles closing without requesting permission: the flag stays at its seeded false unless
        /// the permission command set it true earlier, so the warning alert usually appears before
        /// the callback.
        /// </summary>
        async Task DoneCommandAssetCommand()
        {
            try
            {
                if (!LocationPermissions["HasAlwaysPermission"])
                {
                    // DisplayAlert touches the UI, so it is marshalled to the main thread and
                    // awaited before continuing.
                    await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => {
                        await Application.Current.MainPage.DisplayAlert(
                            "",
                            "Punched In, but unable to start GPS Tracking. Please go to your device's location settings and ensure permission is granted to ZenlaNor and re-open app.",
                            "Ok");
                    });
                }

                // The callback runs before popups are removed, so it executes while this popup is
                // still on the stack.
                SetFunction?.Invoke();
                await PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                // A failure in any step, including the callback or popup removal, skips the
                // remaining steps, clears IsLoading and reports the exception instead of
                // propagating it.
                IsLoading = false;
                Crashes.TrackError(ex);
            }
        }

        async Task LocationPermissionCommandAssetCommand()
        {
            try
            {
                // Checks the "always" level; any status other than Granted, such as denied or
                // unknown, leads to a request below.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationAlwaysPermission>();
                if (status != PermissionStatus.Granted)
                {
                    await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => {
                        // The request shows a system prompt, so it runs on the main thread; its
                        // result overwrites the status captured by the closure.
                        status = await CrossPermissions.Current.RequestPermissionAsync<LocationAlwaysPermission>();
                    });
                }

                // Only a Granted status sets the flag; any other status leaves its existing value,
                // and nothing here resets it to false.
                if (status == PermissionStatus.Granted)
                {
                    LocationPermissions["HasAlwaysPermission"] = true;
                }

                // Reached with a false flag when the user declined or the request failed to grant,
                // so the same warning as the done path is shown.
                if (!LocationPermissions["HasAlwaysPermission"])
                {
                    await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => {
                        await Application.Current.MainPage.DisplayAlert(
                            "",
                            "Punched In, but unable to start GPS Tracking. Please go to your device's location settings and ensure permission is granted to ZenlaNor and re-open app.",
                            "Ok");
                    });
                }

                SetFunction?.Invoke();
                await PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Crashes.TrackError(ex);
            }
        }
    }
}
