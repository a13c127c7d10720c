/*
 * Supplies the stored breadcrumb locations to a map view. Construction queues a read on the main
 * thread into GpsBcLocalCopy, and the back command closes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Repositories;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.GpsBcTesting
{
    public class MapViewModel : BaseViewModel
    {
        private IGPSBreadCrumbRepository _gpsBreadCrumbRepository;
        private List<GpsBcLocalCopy>? _gpsBcLocalCopy;
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private Command? _backCommand;

        public List<GpsBcLocalCopy>? GpsBcLocalCopy
        {
            get => _gpsBcLocalCopy;
            set
            {
                _gpsBcLocalCopy = value;
                RaisePropertyChanged(nameof(GpsBcLocalCopy));
            }
        }

        public MapViewModel()
        {
            _gpsBreadCrumbRepository = new GPSBreadCrumbRepository();
            // The constructor does not wait, so GpsBcLocalCopy is null until the read completes
            // and raises its change notification.
            MainThread.BeginInvokeOnMainThread(async () => await LoadMapData());
        }

        async Task LoadMapData()
        {
            try
            {
                // If the read throws, the exception is caught and GpsBcLocalCopy keeps its
                // previous value, which is null on the first load.
                GpsBcLocalCopy = await _gpsBreadCrumbRepository.GetGpsBcLocalCopyAsync();
            }
            catch (Exception)
            {

            }
        }

        public async Task BackCommandAssetCommand()
        {
            await (Application.Current.MainPage as NavigableElement)!.Navigation!.PopModalAsync();
        }
    }
}
