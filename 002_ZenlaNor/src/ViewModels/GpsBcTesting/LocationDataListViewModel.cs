/*
 * Loads the stored breadcrumb locations and, for each one, computes the time and straight-line
 * distance since the record whose Id is one less. It then publishes the whole list in one property
 * change for the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Repositories;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.GpsBcTesting
{
    public class LocationDataListViewModel : BaseViewModel
    {
        private IGPSBreadCrumbRepository _gpsBreadCrumbRepository;
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private List<GpsBcLocalCopy>? _gpsBreadCrumbList;
        private Command? _backCommand;

        public List<GpsBcLocalCopy>? GPSBreadCrumbList
        {
            get => _gpsBreadCrumbList;
            set
            {
                _gpsBreadCrumbList = value;
                RaisePropertyChanged(nameof(GPSBreadCrumbList));
            }
        }

        public LocationDataListViewModel()
        {
            _gpsBreadCrumbRepository = new GPSBreadCrumbRepository();
            // Loading is queued on the main thread, so the list arrives after construction.
            MainThread.BeginInvokeOnMainThread(async () => await LoadLocationData());
        }

        private async Task LoadLocationData()
        {
            var data = await _gpsBreadCrumbRepository.GetGpsBcLocalCopyAsync();
            foreach (var location in data)
            {
                // SingleOrDefault throws if two records share that Id. The first record, and any
                // record whose predecessor Id is missing, keeps its default duration and distance.
                var prevLocation = data.SingleOrDefault(x => x.Id == (location.Id - 1));
                if (prevLocation is not null)
                {
                    var pl = new Location(prevLocation!.Latitude, prevLocation.Longitude);
                    var nl = new Location(location.Latitude, location.Longitude);
                    // Whole seconds between the two local times, rounded to two decimals; for
                    // example, readings 1.5 seconds apart give 1.5.
                    location.DurationSinceLast = Math.Round((location.LocalDateTime - prevLocation.LocalDateTime).TotalSeconds, 2);
                    // CalculateDistance returns kilometres, so multiplying by 1000 gives metres;
                    // for example, 0.01234 km becomes 12.34.
                    var distance = Math.Round(Location.CalculateDistance(pl, nl, DistanceUnits.Kilometers) * 1000, 2);
                    location.DistanceSinceLast = distance;
                }
            }
            // The records were changed in place, so this single assignment notifies the view once,
            // with every value already filled in.
            GPSBreadCrumbList = data;
        }

        public async Task BackCommandAssetCommand()
        {
            await (Application.Current.MainPage as NavigableElement)!.Navigation!.PopModalAsync();
        }
    }
}
