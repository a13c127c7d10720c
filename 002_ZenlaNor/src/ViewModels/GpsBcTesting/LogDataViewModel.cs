/*
 * Shows the locally stored log entries. Construction queues a load on the main thread that reads
 * the entries from the repository into LocalLogEntryList, and the back command closes the modal
 * page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Repositories;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.GpsBcTesting
{
    public class LogDataViewModel : BaseViewModel
    {
        private IGPSBreadCrumbRepository _gpsBreadCrumbRepository;
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private List<LocalLogEntry>? _localLogEntryList;
        private Command? _backCommand;

        /// <summary>
        /// Replaced as a whole, so the view learns only of a new list and not of edits to the items
        /// inside it.
        /// </summary>
        public List<LocalLogEntry>? LocalLogEntryList
        {
            get => _localLogEntryList;
            set
            {
                _localLogEntryList = value;
                RaisePropertyChanged(nameof(LocalLogEntryList));
            }
        }

        public LogDataViewModel()
        {
            _gpsBreadCrumbRepository = new GPSBreadCrumbRepository();
            // Not awaited by the constructor, so LocalLogEntryList stays null until the read
            // finishes and its change notification updates the view.
            MainThread.BeginInvokeOnMainThread(async () => await LoadLocationData());
        }

        private async Task LoadLocationData()
        {
            LocalLogEntryList = await _gpsBreadCrumbRepository.GetLocalLogEntriesAsync();
        }

        public async Task BackCommandAssetCommand()
        {
            await (Application.Current.MainPage as NavigableElement)!.Navigation!.PopModalAsync();
        }
    }
}
