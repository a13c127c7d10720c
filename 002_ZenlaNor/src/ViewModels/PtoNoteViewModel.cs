/*
 * Backs a modal note editor. The constructor picks a heading from the role string, then seeds both
 * the editable text and a baseline copy with the incoming note. Saving broadcasts the edited text
 * through MessagingCenter under a message name chosen by the same role, then closes the modal.
 * Going back compares the edited text with the baseline and asks before discarding changes. Both
 * paths report exceptions to App Center, then either close the modal or open a contact page,
 * depending on the answer to the crash alert.
 */
using ZenlaNor.Views;
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class PtoNoteViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are created on the first get and cached, so every binding reuses the same
        /// instance.
        /// </summary>
        private Command _backCommand;
        private Command _saveCommand;
        string _newNotes;

        public Command BackCommand
        {
            get { return _backCommand ?? (_backCommand = new Command(async () => await GoBack())); }
        }

        public Command SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandAssetCommandAsync())); }
        }
        
        public string NewNotes
        {
            get => _newNotes;
            set
            {
                _newNotes = value;
                OnPropertyChanged("NewNotes");
            }
        }

        /// <summary>
        /// Baseline captured once in the constructor; GoBack compares NewNotes against it to decide
        /// whether to prompt.
        /// </summary>
        public string OriginalNotes { get; set; }
        private string _punchNotes;
        public string PunchNotes
        {
            get => _punchNotes;
            set
            {
                _punchNotes = value;
                OnPropertyChanged("PunchNotes");
            }
        }

        private string _role;

        public string Role
        {
            get => _role;
            set
            {
                _role = value;
                OnPropertyChanged("Role");
            }
        }

        public PtoNoteViewModel(string punchnote, string roleText)
        {
            // A null note becomes an empty string, so the baseline and the edit text start out
            // equal and non-null.
            if (punchnote == null)
                punchnote = "";
            Role = roleText;
            
            // Role matching is exact and case-sensitive; a role outside these four leaves
            // PunchNotes null.
            if(Role=="employee")
                PunchNotes = "Note to Employee";
            else if (Role == "manager")
                PunchNotes = "Note to Manager";
            else if(Role=="TimeCardEntry")
                PunchNotes = "Time Card Note";
            else if (Role == "AddHoursNote")
                PunchNotes = "Punch Hours Note";
            OriginalNotes = punchnote;
            NewNotes = punchnote;
        }

        private async Task SaveCommandAssetCommandAsync()
        {
            try
            {
                // Subscribers receive the text by message name; a role matching none of these
                // sends nothing, yet the modal is still closed below.
                if(Role=="employee")
                    MessagingCenter.Send(this, "PTONoteEmployee", NewNotes);
                else if(Role=="manager")
                    MessagingCenter.Send(this, "PTONoteManager", NewNotes);
                else if (Role == "TimeCardEntry")
                    MessagingCenter.Send(this, "timecardnote", NewNotes);
                else if (Role == "AddHoursNote")
                    MessagingCenter.Send(this, "addhoursnote", NewNotes);

                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
                // When the crash alert returns true the modal is closed; otherwise the contact
                // page is pushed on top of it.
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
        }

        public async Task GoBack()
        {
            try
            {
                // Strings compare by value, so typing and then deleting back to the original text
                // counts as unchanged and closes without a prompt; choosing Cancel leaves the page
                // open.
                if (NewNotes != OriginalNotes)
                {
                    var result = await Application.Current.MainPage.DisplayAlert("", "Your changes have not been saved. Are you sure you want to discard them?", "Ok", "Cancel");
                    if (result)
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        return;
                    }
                }
                else
                    await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }
                App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
            }
        }

    }
}
