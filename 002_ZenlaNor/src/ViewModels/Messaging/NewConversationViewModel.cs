/*
 * Builds a participant picker and creates a new messaging conversation from it. The constructor
 * attaches the subject rules, then starts three loads that fetch administrators, managers and
 * employees using the account id and key from the first stored auth record. Each load adds
 * unselected ConversationParticipant rows to one shared collection and leaves out the signed-in
 * user. The create command checks the subject, requires at least one selected participant, and
 * turns the signed-in user and each selected row into ConversationUser entries with a single id
 * set. It saves these through the messaging service, and a returned conversation replaces this
 * modal with the conversation page; load and create exceptions go to crash tracking instead of the
 * screen.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using ZenlaNor.Views.Messaging;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Messaging
{
    public class NewConversationViewModel : BaseViewModel
    {
        Command _backCommand;
        Command _createConversationCommand;

        /// <summary>
        /// Filled by Validate with one message per failing entry; the create command reads its
        /// first element to choose the alert text.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Entries that Validate walks. Only the subject is added, by AddValidations.
        /// </summary>
        private readonly List<ValidatableObject<string>> _validatableEntries = new List<ValidatableObject<string>>();

        /// <summary>
        /// Resolved once per view model as global instances. Each load method skips its fetch when
        /// its own service is null.
        /// </summary>
        private readonly IMessaging _messagingService = DependencyService.Get<IMessaging>(DependencyFetchTarget.GlobalInstance);
        private readonly IAdministrator _administratorService = DependencyService.Get<IAdministrator>(DependencyFetchTarget.GlobalInstance);
        private readonly IManager _managerService = DependencyService.Get<IManager>(DependencyFetchTarget.GlobalInstance);
        private readonly IEmployee _employeeService = DependencyService.Get<IEmployee>(DependencyFetchTarget.GlobalInstance);

        Conversation _conversation;
        ValidatableObject<string> _conversationSubject;

        public List<ConversationUser> ConversationUsers = new List<ConversationUser>();

        /// <summary>
        /// The one list all three load methods append to and the create command filters by
        /// IsSelected. Being observable, bound views pick up each row as it is added.
        /// </summary>
        public ObservableCollection<ConversationParticipant> ConversationParticipants { get; } = new ObservableCollection<ConversationParticipant>();
        
        /// <summary>
        /// Both commands are created on first read and then reused from the backing field.
        /// </summary>
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        public Command CreateConversationCommand => _createConversationCommand ??= new Command(async () => await CreateConversationCommandAssetCommand());
        
        /// <summary>
        /// Raises a change only when a different instance is assigned; the create command assigns a
        /// fresh one before filling it.
        /// </summary>
        public Conversation Conversation { get => _conversation; set { if (_conversation != value) { _conversation = value; OnPropertyChanged("Conversation"); } } }
        public ValidatableObject<string> ConversationSubject { get => _conversationSubject; set { _conversationSubject = value; OnPropertyChanged("ConversationSubject"); } }

        /// <summary>
        /// The subject must exist before AddValidations attaches rules to it. The three loads are
        /// not awaited, so each runs to its first await and finishes later. Rows therefore arrive
        /// as blocks in whatever order the fetches complete, and each block is sorted by name only
        /// within itself.
        /// </summary>
        public NewConversationViewModel() : base(null)
        {
            ConversationSubject = new ValidatableObject<string>();
            AddValidations();

            LoadAdministratorsAsync();
            LoadManagersAsync();
            LoadEmployees();
        }

        #region Additional Methods
        /// <summary>
        /// Attaches a required rule and a 150-character limit. The create command recognises these
        /// messages by their text, so rewording them means changing its Contains checks too.
        /// </summary>
        void AddValidations()
        {
            ConversationSubject.Validations.Add(new  IsNotNullOrEmptyRule<string> { ValidationMessage = "Subject is required." });
            ConversationSubject.Validations.Add(new  StringLengthRule<string>() { ValidationMessage = "Subject should not exceed 150 characters.", Length = 150 });
            _validatableEntries.Add(ConversationSubject);
        }
        /// <summary>
        /// Clearing first makes _errors hold only this run's messages, not those of an earlier
        /// attempt.
        /// </summary>
        public bool Validate()
        {
            _errors.Clear();

            foreach (var entry in _validatableEntries)
            {
                if (!entry.Validate())
                {
                    // Only the first message of a failing entry is kept.
                    _errors.Add(entry.Errors.FirstOrDefault());
                }
            }

            // Read from each entry's IsValid after the loop rather than from the loop itself; an
            // empty entry list returns true.
            return !_validatableEntries.Any(a => a.IsValid == false);
        }
        #endregion
        #region LoadData Method        
        public async Task LoadAdministratorsAsync()
        {
            try
            {
                // Every value comes from the first auth record; an empty record list throws here,
                // and the catch below leaves the participant list without administrators.
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                var additionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

                long accountUserId = 0;
                long administratorId = 0;

                // The role is matched by substring against the lowercased enum name, with Admin
                // tested first. An additional admin gets administratorId, which filters them out
                // below. The primary admin gets accountUserId, which stops the primary entry from
                // being added.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (additionalAdminId > 0)
                    {
                        administratorId = additionalAdminId;
                    }
                    else
                    {
                        accountUserId = accountId;
                    }
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    var managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    var employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                }

                if (_administratorService != null)
                {
                    IsLoading = true;

                    var administrators = await _administratorService.GetAllAdministratorAsync(accountId, accountKey);
                    // The server's list may hold the primary admin too (the Administrators page shows it); it is added below only once, and not for itself.
                    administrators.AdministratorList.RemoveAll(x => x.IsPrimaryAdmin);

                    // Example: additional admin 7 signs in, so accountUserId stays 0. A primary
                    // entry whose ID is the account id is added, and the row with ID 7 is skipped.
                    // When the primary admin signs in, no primary entry is added and every other
                    // administrator is listed.
                    if (accountUserId == 0)
                    {
                        Models.Entities.Administrator administrator = new Models.Entities.Administrator()
                        {
                            AdministratorID = accountId.ToString(),
                            AdministratorName = SettingHelper.AccountAuthData[0].PrimaryAdminUserName,
                            IsPrimaryAdmin = true
                        };

                        administrators.AdministratorList.Add(administrator);
                    }

                    // Sorting happens after the primary entry is added, so it takes its
                    // alphabetical place among the others.
                    foreach (var item in administrators.AdministratorList.OrderBy(x => x.AdministratorName))
                    {
                        if (administratorId > 0)
                        {
                            // A non-numeric ID makes Convert throw. The catch then stops the
                            // remaining rows from being added.
                            if (Convert.ToInt64(item.AdministratorID) != administratorId)
                                ConversationParticipants.Add(new ConversationParticipant { Role = UserRoles.Admin, ID = item.AdministratorID, IsPrimaryAdmin=item.IsPrimaryAdmin, DisplayUserName= item.DisplayUserName, IsSelected=false });
                        }
                        else
                        {
                            ConversationParticipants.Add(new ConversationParticipant { Role = UserRoles.Admin, ID = item.AdministratorID, IsPrimaryAdmin = item.IsPrimaryAdmin, DisplayUserName = item.DisplayUserName, IsSelected = false });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                // Runs even when the fetch throws, so the loading flag never stays set after a
                // failure here.
                IsLoading = false;
            }
        }
        public async Task LoadManagersAsync()
        {
            try
            {
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                var additionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

                long managerId = 0;

                // Only the Manager branch sets managerId, so admins and employees see the full
                // manager list.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (additionalAdminId > 0)
                    {
                    }
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    var employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                }

                if (_managerService != null)
                {
                    IsLoading = true;

                    var managers = await _managerService.GetAllManagersAsync(accountId, accountKey);

                    // Example: a manager with ID 5 signs in, so the row whose ManagerID is 5 is
                    // left out and every other manager is listed.
                    foreach (var item in managers.ManagerList.OrderBy(x => x.ManagerName))
                    {
                        if (managerId > 0)
                        {
                            if (Convert.ToInt64(item.ManagerID) != managerId)
                                ConversationParticipants.Add(new ConversationParticipant { Role = UserRoles.Manager, ID = item.ManagerID, DisplayUserName = item.DisplayUserName, IsSelected = false });
                        }
                        else
                        {
                            ConversationParticipants.Add(new ConversationParticipant { Role = UserRoles.Manager, ID = item.ManagerID, DisplayUserName = item.DisplayUserName, IsSelected = false });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task LoadEmployees()
        {
            try
            {
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                var additionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

                long employeeId = 0;

                // Only the Employee branch sets employeeId, so admins and managers see every
                // employee.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (additionalAdminId > 0)
                    {
                    }
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                   var managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                }

                if (_employeeService != null)
                {
                    IsLoading = true;

                    var employees = await _employeeService.GetAllEmployeesAsync(accountId, accountKey,0, false, false);

                    // Example: employee 9 signs in, so every employee except ID 9 is added, in
                    // name order.
                    foreach (var item in employees.EmployeeList.OrderBy(x => x.EmployeeName))
                    {
                        if (employeeId > 0)
                        {
                            if (Convert.ToInt64(item.EmployeeID) != employeeId)
                                ConversationParticipants.Add(new ConversationParticipant { Role = UserRoles.Employee, ID = item.EmployeeID, DisplayUserName = item.DisplayUserName, IsSelected = false });
                        }
                        else
                        {
                            ConversationParticipants.Add(new ConversationParticipant { Role = UserRoles.Employee, ID = item.EmployeeID, DisplayUserName = item.DisplayUserName, IsSelected = false });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Validates, builds the user list, saves, and navigates. Nothing is sent when validation
        /// fails or no participant is selected.
        /// </summary>
        async Task CreateConversationCommandAssetCommand()
        {
            try
            {
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var userRole = SettingHelper.AccountAuthData[0].UserRole;
                var additionalAdminId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

                long accountUserId = 0;
                long administratorId = 0;
                long managerId = 0;
                long employeeId = 0;

                // Counted before validation but used only once the subject passes.
                var participantCount = ConversationParticipants.Where(x => x.IsSelected == true).Count();

                // Same role mapping as the loads, so for admin, manager and employee exactly one
                // of the four ids is non-zero. A role matching none leaves all four at 0.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    if (additionalAdminId > 0)
                    {
                        administratorId = additionalAdminId;
                    }
                    else
                    {
                        accountUserId = accountId;
                    }
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                }

                // Subject problems are reported before the participant check, so only one alert
                // appears per tap.
                if (!Validate())
                {
                    // The alert is chosen by the text of the first message. A missing subject gets
                    // an extra lead line, the length message is shown alone, and any other message
                    // shows no alert.
                    if (_errors[0].Contains("Subject is required"))
                    {
                        await Application.Current.MainPage.DisplayAlert(string.Empty, $"{"Looks like you missed one or more required fields."}\n\n{string.Join("\n", _errors)}", "Ok");
                    }
                    else if (_errors[0].Contains("Subject should not"))
                    {
                        await Application.Current.MainPage.DisplayAlert(string.Empty, $"{string.Join("\n", _errors)}", "Ok");
                    }
                }
                else if (participantCount == 0)
                {
                    await Application.Current.MainPage.DisplayAlert(string.Empty, $"{"Please select at least one participant."}", "Ok");
                }
                else
                {
                    // A new Conversation on each attempt keeps users from an earlier failed save
                    // out of this one.
                    Conversation = new Conversation();

                    Conversation.CurrentUser = new ConversationUser();
                    Conversation.Users = new ObservableCollection<ConversationUser>();

                    Conversation.Subject = ConversationSubject.Value;

                    // The signed-in user goes in first, with the ids from the role mapping.
                    // Example: additional admin 7 becomes AdministratorID 7 with the rest 0, while
                    // the primary admin becomes AccountID equal to the account id.
                    Conversation.Users.Add(new ConversationUser { AccountID = accountUserId, AdministratorID = administratorId, ManagerID = managerId, EmployeeID = employeeId });

                    foreach (var item in ConversationParticipants.Where(cp => cp.IsSelected == true).ToList())
                    {
                        switch (item.Role)
                        {
                            case UserRoles.Admin:

                                // The primary admin row's ID was set from the account id in
                                // LoadAdministratorsAsync, so it maps to AccountID. For example,
                                // ID "12" gives AccountID 12 and zeros elsewhere.
                                if (item.IsPrimaryAdmin)
                                {
                                    Conversation.Users.Add(new ConversationUser { AccountID = Convert.ToInt64(item.ID), AdministratorID = 0, ManagerID = 0, EmployeeID = 0 });
                                }
                                else
                                {
                                    Conversation.Users.Add(new ConversationUser { AccountID =0, AdministratorID = Convert.ToInt64(item.ID), ManagerID = 0, EmployeeID = 0 });
                                }
                                break;
                            // Managers and employees each fill only their own id field, so the
                            // receiving side can tell roles apart by which id is non-zero.
                            case UserRoles.Manager:
                                Conversation.Users.Add(new ConversationUser { AccountID = 0, AdministratorID = 0, ManagerID = Convert.ToInt64(item.ID), EmployeeID = 0 });
                                break;
                            case UserRoles.Employee:
                                Conversation.Users.Add(new ConversationUser { AccountID = 0, AdministratorID = 0, ManagerID = 0, EmployeeID = Convert.ToInt64(item.ID) });
                                break;
                        }
                    }

                    // Passes the signed-in user's ids alongside the conversation, whose user list
                    // already starts with that same user.
                    Conversation newConversation = await _messagingService.SaveConversation(accountId, accountKey, accountUserId, administratorId, managerId, employeeId, Conversation);

                    // A null result leaves this page open with no alert. On success this modal is
                    // popped before the conversation page is pushed, so the new page takes its
                    // place on the modal stack.
                    if (newConversation != null)
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        App.PushModalPage(new ConversationPage(), new ConversationViewModel(newConversation), animated: true, modal: true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as a bad participant ID or a failed save are tracked, not shown,
                // and the page stays as it was.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                // Clears the loading flag even though this method never sets it.
                IsLoading = false;
            }
        }
        #endregion
    }
}
