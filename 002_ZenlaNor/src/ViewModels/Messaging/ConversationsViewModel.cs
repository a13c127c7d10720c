/*
 * Loads the signed-in user's conversations from IMessaging, most recent activity first, and sets
 * NoData when there are none. Choosing one pushes a ConversationPage with a new
 * ConversationViewModel, then clears the selection; the new-conversation command opens
 * NewConversationPage. The list loads in the constructor without awaiting, and the refresh command
 * runs the same load again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views.Messaging;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Messaging
{
    /// <summary>
    /// The user's conversations, newest first; opens one or starts a new one.
    /// </summary>
    public class ConversationsViewModel : BaseViewModel
    {
        private readonly IMessaging _messagingService;
        private ObservableCollection<Conversation> _conversations = new ObservableCollection<Conversation>();
        private Conversation _selectedConversation;
        private bool _noData;

        public ConversationsViewModel() : base(null)
        {
            _messagingService = DependencyService.Get<IMessaging>();
            LoadConversationsAsync();
        }

        public ObservableCollection<Conversation> Conversations { get => _conversations; set { _conversations = value; OnPropertyChanged(); } }
        public bool NoData { get => _noData; set { _noData = value; OnPropertyChanged(); } }

        public Conversation SelectedConversation
        {
            get => _selectedConversation;
            set
            {
                _selectedConversation = value;
                OnPropertyChanged();
                // Clearing the selection below raises a change that can send null back into this
                // setter. The null check stops that from opening a page again.
                if (value != null)
                {
                    // A new view model is built for each tap, and it loads its own messages.
                    App.PushModalPage(new ConversationPage(), new ConversationViewModel(value));
                    _selectedConversation = null;
                    OnPropertyChanged();
                }
            }
        }

        private Command _backCommand;
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private Command _newConversationCommand;
        public Command NewConversationCommand => _newConversationCommand ??= new Command(() => App.PushModalPage(new NewConversationPage(), new NewConversationViewModel()));
        private Command _refreshCommand;
        public Command RefreshCommand => _refreshCommand ??= new Command(async () => await LoadConversationsAsync());

        public async Task LoadConversationsAsync()
        {
            if (!App.IsConnected)
            {
                // When offline the alert is shown and the current list stays as it is.
                await App.ShowNetworkConnectionAlert();
                return;
            }

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                var conversations = await _messagingService.GetConversations(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, authData.fldAdminPID,
                    authData.fldAdditionalAdminPID, authData.fldManagerPID, authData.fldEmployeePID);
                // Sorted by UpdatedOn, or by CreatedOn when a conversation was never updated; one
                // created at 11:00 and never updated comes before one last updated at 10:00. A
                // null result gives an empty list. The collection is replaced rather than cleared,
                // so the setter raises the change.
                Conversations = new ObservableCollection<Conversation>((conversations ?? Enumerable.Empty<Conversation>()).OrderByDescending(c => c.UpdatedOn ?? c.CreatedOn));
                NoData = Conversations.Count == 0;
            }
            catch (Exception ex)
            {
                // On failure the previous list and NoData stay as they were.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
