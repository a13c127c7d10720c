/*
 * Backs the modal screen that adds or edits one punch location. The constructor copies a given
 * PunchMap into validatable fields and keeps their starting values; with a null location it stays
 * in add mode with defaults. The back command compares the current fields with those starting
 * values, or with the defaults, and asks before discarding changes. Save validates the fields,
 * builds a fresh PunchMap of strings and sends it through the map service. Delete archives the
 * location by id after confirmation. Save and delete read credentials from the first entry of
 * SettingHelper.AccountAuthData before they check connectivity, so that entry must exist.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services.Entities;
using ZenlaNor.Views;

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Linq;

using Xamarin.Forms;

using RulesEngine.Base;

namespace ZenlaNor.ViewModels
{
    public class LocationEditViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved once in the constructor through DependencyService. Save and delete both call it
        /// with the account id and key.
        /// </summary>
        private readonly ZenlaNor.Interfaces.Entities.IPunchMap _mapService;

        /// <summary>
        /// Each command is created on the first read of its property and then cached, so every
        /// binding gets the same instance.
        /// </summary>
        private Command _backCommand;
        private Command _saveLocationCommand;
        private Command _deleteLocationCommand;

        #region -- Member Variables --
        private ValidatableObject<string> _locationName = new ValidatableObject<string>();
        private long _locationId = 0;
        private ValidatableObject<bool> _punchRule = new ValidatableObject<bool>();
        private ValidatableObject<double> _latitude = new ValidatableObject<double>();
        private ValidatableObject<double> _longitude = new ValidatableObject<double>();
        private ValidatableObject<double> _proximity = new ValidatableObject<double>();
        private bool _isMapVisible = false;
        private ObservableCollection<ProximityChoice> _proximityChoices;
        private int _selectedProximityIndex;

        /// <summary>
        /// Values as loaded in edit mode, kept so BackCommandAssetCommand can detect unsaved edits.
        /// In add mode they stay at their defaults and are not read.
        /// </summary>
        private bool _originalPunchRule;
        private double _originalLatitude;
        private double _originalLongitude;
        private double _originalProximity;
        #endregion

        #region -- Public Properties -- 
        /// <summary>
        /// The entity passed to the constructor, which is null in add mode. DeleteLocation reads
        /// its Primary flag, and SaveLocation does not modify it.
        /// </summary>
        public PunchMap Location { get; set; }

        /// <summary>
        /// True only when the constructor received a non-null location. It selects which
        /// unsaved-change test the back command applies.
        /// </summary>
        public bool IsEdit { get; set; }

        public Command BackCommand
        {
            get
            {
                return _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
            }
        }

        public Command SaveLocationCommand
        {
            get
            {
                return _saveLocationCommand ?? (_saveLocationCommand = new Command(SaveLocation));
            }
        }

        public Command DeleteLocationCommand
        {
            get
            {
                return _deleteLocationCommand ?? (_deleteLocationCommand = new Command(DeleteLocation));
            }
        }

        public ValidatableObject<string> LocationName
        {
            get { return _locationName; }
            set
            {
                _locationName = value;
                OnPropertyChanged("LocationName");
            }
        }

        public long LocationId
        {
            get { return _locationId; } 
            set
            {
                _locationId = value;
                OnPropertyChanged("LocationId");
            }
        }

        public ValidatableObject<bool> PunchRule
        {
            get { return _punchRule; }
            set
            {
                _punchRule = value;
                OnPropertyChanged("PunchRule");
            }
        }

        public ValidatableObject<double> Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                OnPropertyChanged("Latitude");
            }
        }

        public ValidatableObject<double> Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                OnPropertyChanged("Longitude");
            }
        }

        public ValidatableObject<double> Proximity
        {
            get { return _proximity; }
            set
            {
                _proximity = value;
                OnPropertyChanged("Proximity");
            }
        }

        public bool IsMapVisible
        {
            get { return _isMapVisible; }
            set
            {
                _isMapVisible = value;
                OnPropertyChanged("IsMapVisible");
            }
        }

        public ObservableCollection<ProximityChoice> ProximityChoices
        {
            get { return _proximityChoices; }
            set
            {
                _proximityChoices = value;
                OnPropertyChanged("ProximityChoices");
            }
        }

        /// <summary>
        /// Position in ProximityChoices. The constructor sets it from the loaded proximity.
        /// </summary>
        public int SelectedProximityIndex
        {
            get { return _selectedProximityIndex; } 
            set
            {
                _selectedProximityIndex = value;
                OnPropertyChanged("SelectedProximityIndex");
            }
        }

        /// <summary>
        /// Stays an empty string in add mode because only the edit branch assigns it.
        /// </summary>
        private string _originalLocationName = "";

        #endregion

        #region -- Constructor --
        public LocationEditViewModel(PunchMap location) : base()
        {
            _mapService = DependencyService.Get<ZenlaNor.Interfaces.Entities.IPunchMap>();

            Location = location;

            // Must run before the edit branch below, because GetProximitySettingIndex searches
            // ProximityChoices and would have no list to search otherwise.
            InitProximityChoices();

            if (Location != null)
            {
                // Edit
                IsEdit = true;
                Title = "Edit Location";

                LocationId = Convert.ToInt64(location.LocationID);
                LocationName.Value = location.LocationName;
                _originalLocationName = LocationName.Value;
                // Only the exact string "1" turns the rule on. Any other value, including null,
                // gives false.
                PunchRule.Value = Convert.ToBoolean(location.PunchRule == "1" ? true : false);
                _originalPunchRule = PunchRule.Value;
                // Coordinates are parsed with the invariant culture, so the stored strings are
                // read with a '.' decimal separator whatever the device locale.
                Latitude.Value = Convert.ToDouble(location.Latitude, CultureInfo.InvariantCulture);
                _originalLatitude = Latitude.Value;
                Longitude.Value = Convert.ToDouble(location.Longitude, CultureInfo.InvariantCulture);
                _originalLongitude = Longitude.Value;
                Proximity.Value = Convert.ToDouble(location.Proximity);
                _originalProximity = Proximity.Value;

                // For example, a stored proximity of 500 selects choice ID 2. A value not in the
                // list, such as 300, falls back to index 0.
                SelectedProximityIndex = GetProximitySettingIndex(Proximity.Value);
            }


            else
            {
                // New
                Title = "Add Location";
            }
        }
        #endregion

        /// <summary>
        /// Matches by exact equality between the double proximity and the int choice values. It
        /// returns the matching choice's ID, which works as an index only because
        /// InitProximityChoices numbers the IDs 0 to 4 in list order.
        /// </summary>
        private int GetProximitySettingIndex(double proximity)
        {
            ProximityChoice first = ProximityChoices.Where(p => p.Value == proximity).FirstOrDefault();
            if (first == null)
            {
                return 0;
            }
            else
            {
                return first.ID;
            }
        }


        /// <summary>
        /// Five fixed radii: 100, 250, 500, 1,000 and 10,000 meters. Each ID equals the choice's
        /// position in the collection.
        /// </summary>
        private void InitProximityChoices()
        {
            ProximityChoices = new ObservableCollection<ProximityChoice>
            {
                new ProximityChoice()
                {
                    ID = 0,
                    Value = 100,
                    Name = "Near (100 meters)"
                },
                new ProximityChoice()
                {
                    ID = 1,
                    Value = 250,
                    Name = "Mid (250 meters)"
                },
                new ProximityChoice()
                {
                    ID = 2,
                    Value = 500,
                    Name = "Mid (500 meters)"
                },
                new ProximityChoice()
                {
                    ID = 3,
                    Value = 1000,
                    Name = "Mid (1,000 meters)"
                },
                new ProximityChoice()
                {
                    ID = 4,
                    Value = 10000,
                    Name = "Far (10,000 meters)"
                }
            };
        }

        #region -- Command Methods --
        /// <summary>
        /// Returns true on every path, whether it navigates or stays. In edit mode, a proximity
        /// change counts only if the new value is not 100 and differs from the original. For
        /// example, with an original of 250, a current value of 100 gives (100 != 100) false, so
        /// only the other fields can trigger the prompt.
        /// </summary>
        public override async Task<bool> BackCommandAssetCommand()
        {
            if (IsEdit == true)
            {
                if (LocationName.Value != _originalLocationName ||
                    PunchRule.Value != _originalPunchRule ||
                    Latitude.Value != _originalLatitude ||
                    Longitude.Value != _originalLongitude ||
                    ((Proximity.Value != 100) && (Proximity.Value != _originalProximity)))
                {
                    // DisplayAlert returns true for "Yes" and false for "Cancel". Cancel keeps the
                    // page open.
                    if (await Application.Current.MainPage.DisplayAlert("", "Your unsaved changes will be lost if you go back. Are you sure?", "Yes", "Cancel") == false)
                    {
                        return true;    // Don't back-navigate.
                    }
                }
            }
            else
            {
                // In add mode, any text in the name, the rule turned on, a positive latitude or
                // longitude, or a proximity above 100 counts as unsaved input. A coordinate that
                // is zero or negative on its own does not trigger the prompt.
                if (!string.IsNullOrWhiteSpace(LocationName.Value) ||
                        PunchRule.Value == true ||
                        Latitude.Value > 0 ||
                        Longitude.Value > 0 ||
                        Proximity.Value > 100)
                {

                    if (await Application.Current.MainPage.DisplayAlert("", "Your unsaved changes will be lost if you go back. Are you sure?", "Yes", "Cancel") == false)
                    {
                        return true;    // Don't back-navigate.
                    }
                }
            }

            // Reached when nothing changed or the user confirmed discarding. It closes this modal
            // page.
            await Application.Current.MainPage.Navigation.PopModalAsync();
            return true;
        }

        /// <summary>
        /// async void because it is bound to a Command. Exceptions inside the try are reported and
        /// handled there. The credential reads above the try are outside that handling.
        /// </summary>
        public async void SaveLocation()
        {
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            if (App.IsConnected == false)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                // Messages are accumulated so that one alert can show both the name problem and
                // the coordinate problem.
                bool validationError = false;
                string validationErrorString = "";
                if (string.IsNullOrWhiteSpace(LocationName.Value))
                {
                    LocationName.IsValid = false;
                    validationError = true;
                    validationErrorString = "Please enter a Location Name.\n";
                }
                if (PunchRule.Value == true)
                {
                    // A latitude or longitude of exactly 0 is treated as unset. Otherwise the
                    // values must lie within -90..90 and -180..180.
                    if (Latitude.Value == 0 || Longitude.Value == 0 || Latitude.Value < -90 || Latitude.Value > 90 || Longitude.Value < -180 || Longitude.Value > 180)
                    {
                        validationError = true;
                        validationErrorString += "Please use the map to define a punch location.";
                    }
                }

                if (validationError == true)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", validationErrorString, "Ok");
                    return;
                }





                // Set only after validation passes. The finally block clears it on every exit from
                // the try, including the early validation return.
                IsLoading = true;

                // A new object is sent instead of Location. When the rule is off, coordinates and
                // proximity go out as null. In add mode LocationId is still its default, so it is
                // sent as "0".
                PunchMap location = new PunchMap();
                if (PunchRule.Value == true)
                {
                    location.AccountID = accountId.ToString();
                    location.LocationID = LocationId.ToString();
                    location.LocationName = LocationName.Value;
                    location.Latitude = Latitude.Value.ToString();
                    location.Longitude = Longitude.Value.ToString();
                    location.Proximity = Proximity.Value.ToString();
                    location.PunchRule = PunchRule.Value == true ? "1" : "0";
                }
                else
                {
                    location.AccountID = accountId.ToString();
                    location.LocationID = LocationId.ToString();
                    location.LocationName = LocationName.Value;
                    location.Latitude = null;
                    location.Longitude = null;
                    location.Proximity = null;
                    location.PunchRule = PunchRule.Value == true ? "1" : "0";
                }
                

                // A false result keeps the page open with a toast, so the user can retry. Success
                // closes the modal.
                bool success = await _mapService.SaveLocation(accountId, accountKey, location);

                if (success == true)
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("An error occurred.");
                }
            }
            catch (Exception ex)
            {
                // Reports the exception to App Center. The answer to the crash alert then decides
                // between closing this page and opening the contact page.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                if (await App.ShowCrashAlert() == true)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Same connectivity and credential preconditions as SaveLocation.
        /// </summary>
        public async void DeleteLocation()
        {
            long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

            if (App.IsConnected == false)
            {
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                if (await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to archive this location? \n\nNote: Once archived, locations can only be managed using a web browser.", "Archive", "Cancel") == false)
                {
                    return;
                }
                else
                {
                    // Checked only after the user confirms. For the primary location, the refusal
                    // message therefore follows the confirmation dialog.
                    if (Location.Primary == true)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "The company's primary location cannot be archived. Please visit our website to further manage locations.", "Ok");
                        return;
                    }
                }

                IsLoading = true;

                // On failure, the message returned by the service is shown as it is and the page
                // stays open.
                ArchiveLocationResponse archiveResult = await _mapService.DeleteLocation(accountId, accountKey, LocationId.ToString());
                if (archiveResult.Success == true)
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("Archived successfully."); 
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("", archiveResult.Message, "Ok");
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                if (await App.ShowCrashAlert() == true)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion
    }
}
