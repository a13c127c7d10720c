/*
 * Holds the text of a punch-in note for a modal editor page. The constructor fills PunchNotes and
 * TxtPunchIn. Save broadcasts TxtPunchIn through MessagingCenter under "PunchInNote" and then
 * closes the modal page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenlaNor.ViewModels
{
    [Preserve(AllMembers =true)]
    public class PunchinNoteViewModel : BaseViewModel
    {
        #region Public Attributes

        /// <summary>
        /// Both commands are created on first read and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        private Command _backCommand;
        private Command _saveCommand;

        public Command BackCommand
        {
            get
            {
                return _backCommand ??
                       (_backCommand = new Command(async () => await BackCommandAssetCommand()));
            }
        }
        public Command SaveCommand
        {
            get
            {
                return _saveCommand ??
                       (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync()));
            }
        }
        #endregion

        #region Private And Protected Instances
        String txtPunchIn;
        String _punchNotes;
        public string TxtPunchIn
        {
            get { return txtPunchIn; }
            set
            {
                txtPunchIn = value;
                OnPropertyChanged(nameof(TxtPunchIn));
            }
        }
        public string PunchNotes
        {
            get { return _punchNotes; }
            set
            {
                _punchNotes = value;
                OnPropertyChanged(nameof(PunchNotes));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The first argument fills PunchNotes and the second fills TxtPunchIn. Only TxtPunchIn is
        /// sent when saving.
        /// </summary>
        public PunchinNoteViewModel(string punchnote, string punchNoteText) : base(null)
        {
            PunchNotes = punchnote;
            TxtPunchIn = punchNoteText;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The message is sent before the pop, so subscribers receive the note even if closing the
        /// page then throws. A failure is reported to App Center, and the crash alert's answer
        /// picks between popping the modal stack and opening Contact Us.
        /// </summary>
        async Task SaveCommandAssetCommandAsync()
        {
            try
            {
                MessagingCenter.Send(this, "PunchInNote", txtPunchIn);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel(), true, true);
                }
            }
        }
        #endregion
    }
}
