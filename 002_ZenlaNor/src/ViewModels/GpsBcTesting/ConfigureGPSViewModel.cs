/*
 * Edits the three GPS breadcrumb settings shown on a page. The constructor reads the stored values
 * into MinTime, MinDistance and UploadFrequency. The save and restore commands each ask for
 * confirmation, write to the repository, then read the settings back so the bound fields show what
 * was stored. The back command closes the modal page.
 */
using System;
using System.Threading.Tasks;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Repositories;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.GpsBcTesting
{
    public class ConfigureGPSViewModel : BaseViewModel
    {
        private IGPSBreadCrumbRepository _gpsBreadCrumbRepository;
        /// <summary>
        /// Created on first read and cached, so bindings get the same Command instance each time;
        /// the other commands follow the same pattern.
        /// </summary>
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private double _minTime;
        private double _minDistance;
        private double _uploadFrequency;
        private Command? _saveCommand;
        private Command? _restoreCommand;
        private Command? _backCommand;

        public double MinTime
        {
            get => _minTime;
            // Raises PropertyChanged on every set, even when the value is unchanged; the load,
            // save and restore methods rely on these setters to refresh the view.
            set
            {
                _minTime = value;
                RaisePropertyChanged(nameof(MinTime));
            }
        }
        public double MinDistance
        {
            get => _minDistance;
            set
            {
                _minDistance = value;
                RaisePropertyChanged(nameof(MinDistance));
            }
        }
        public double UploadFrequency
        {
            get => _uploadFrequency;
            set
            {
                _uploadFrequency = value;
                RaisePropertyChanged(nameof(UploadFrequency));
            }
        }
        public Command SaveCommand => _saveCommand ??= new Command(async () => await SaveCommandAssetCommand());
        public Command RestoreCommand => _restoreCommand ??= new Command(async () => await RestoreCommandAssetCommand());


        public ConfigureGPSViewModel()
        {
            _gpsBreadCrumbRepository = new GPSBreadCrumbRepository();
            // Not awaited, so the constructor returns at once and the three properties are filled,
            // with change notifications, when the repository read completes.
            LoadSettings();

        }

        private async Task SaveCommandAssetCommand()
        {
            // DisplayAlert returns true only for Yes; choosing No leaves both the stored settings
            // and the current fields untouched.
            if (await Application.Current.MainPage.DisplayAlert("Confirm", "Are you sure you want to save GPS Settings?", "Yes", "No"))
            {
                var settings = new GPSBreadCrumbSettings()
                {
                    MinDistance = MinDistance,
                    MinTime = MinTime,
                    UploadFrequency = UploadFrequency
                };
                await _gpsBreadCrumbRepository.UpdateGPSBreadCrumbSettingsAsync(settings);
                // Reading back after the update replaces the edited values with whatever the
                // repository actually stored.
                var settingsRetrieved = await _gpsBreadCrumbRepository.GetGPSBreadCrumbSettingsAsync();
                MinDistance = settingsRetrieved.MinDistance;
                MinTime = settingsRetrieved.MinTime;
                UploadFrequency = settingsRetrieved.UploadFrequency;

            }
        }
        public async Task BackCommandAssetCommand()
        {
            // Requires MainPage to be a NavigableElement, because the result of the cast is
            // dereferenced without a null check.
            await (Application.Current.MainPage as NavigableElement)!.Navigation!.PopModalAsync();
        }
        private async Task RestoreCommandAssetCommand()
        {
            if (await Application.Current.MainPage.DisplayAlert("Confirm", "Are you sure you want to restore default GPS Settings?", "Yes", "No"))
            {
                // The reset's result is not used, so the defaults reach the view only through the
                // read that follows.
                await _gpsBreadCrumbRepository.ResetGPSBreadcrumbSettingsAsync();
                var settings = await _gpsBreadCrumbRepository.GetGPSBreadCrumbSettingsAsync();
                MinDistance = settings.MinDistance;
                MinTime = settings.MinTime;
                UploadFrequency = settings.UploadFrequency;
            }

        }
        public async Task LoadSettings()
        {
            var settings = await _gpsBreadCrumbRepository.GetGPSBreadCrumbSettingsAsync();
            MinTime = settings.MinTime;
            MinDistance = settings.MinDistance;
            UploadFrequency = settings.UploadFrequency;

        }

    }
}
