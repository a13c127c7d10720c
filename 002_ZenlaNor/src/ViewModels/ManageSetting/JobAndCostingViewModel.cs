/*
 * Backs a modal screen that edits an account's customer, project and task items and the display
 * titles for those three categories. The constructor starts a fetch through the IProjectItem
 * service and splits the result into three bound lists: customers nested three levels deep,
 * projects two levels deep, and tasks flat. Each list gets blank stub rows and ends with an
 * add-new placeholder row. User actions then change those same ProjectItem objects in place: they
 * flip activity and visibility flags, insert stub rows, or swap in rebuilt collections on the main
 * thread. Saving sends the top-level rows of all three lists back through the service and closes
 * the modal on success, while the settings panel saves only the titles. Every method that needs
 * the account ID or key reads it from the first entry of SettingHelper.AccountAuthData, so that
 * entry must exist before this view model is created.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using ZenlaNor.Enums;

namespace ZenlaNor.ViewModels.ManageSetting
{
    public class JobAndCostingViewModel : BaseViewModel
    {
        #region Fields, Properties and CommandBindings

        #region Fields

        /// <summary>
        /// Resolved from DependencyService in the constructor, then used for three things: the
        /// initial fetch, the item save and the title-only save.
        /// </summary>
        private readonly IProjectItem _projectItemService;
        /// <summary>
        /// Resolved in the constructor and used only by LaunchInBrowser.
        /// </summary>
        private readonly ISignOnShortcutService _signOnShortcutService;
        private Command _backCommand;
        private Command _addCustomerCommand;
        private Command _addProjectCommand;
        private Command _addTaskCommand;
        private Command _deactivateCommand;
        private Command _saveCommand;
        private Command _saveSettingsCommand;
        private Command _showSettingsCommand;
        /// <summary>
        /// Starts true so Save can be tapped at once. SaveProjectItems turns it off for the length
        /// of a save.
        /// </summary>
        private bool _isSaveButtonEnable = true;
        private Command _jobCostingHelpCommand;
        private Command _cancelSettingsCommand;
        private Command _cancelJobCostingHelpCommand;
        private Command _launchInBrowserCommand;
        /// <summary>
        /// Set only in the constructor, and only for admin or manager roles. Nothing else here
        /// changes it.
        /// </summary>
        private bool _isLaunchInBrowserLinksVisible;
        private bool _isSettingsVisible;
        private bool _isHelpVisible;
        /// <summary>
        /// Set true by AddCustomer, AddProject and AddTask, and never reset here.
        /// BackCommandAssetCommand reads it to decide whether to ask before leaving.
        /// </summary>
        private bool _isPageDirty;
        private string _toggleActiveText = "Show Inactive";
        /// <summary>
        /// Changing it through IsShowingInactive rebuilds the lists. DeactivateItem also reads it
        /// to decide whether a newly deactivated row stays on screen.
        /// </summary>
        private bool _isShowingInactive;
        /// <summary>
        /// These defaults show until the fetch returns. The same literals are used again whenever a
        /// blank title is replaced on load or save.
        /// </summary>
        private string _customerTitle = "Customer";
        private string _projectTitle = "Project";
        private string _taskTitle = "Task";
        private List<ProjectItem> _masterProjectItems = new List<ProjectItem>();
        /// <summary>
        /// The load and refresh methods replace these lists wholesale. The add, insert and
        /// deactivate flows edit the current instances in place, and RefreshProjectItems clears and
        /// refills them.
        /// </summary>
        private ObservableCollection<ProjectItem> _customerProjectItems = new ObservableCollection<ProjectItem>();
        private ObservableCollection<ProjectItem> _projectProjectItems = new ObservableCollection<ProjectItem>();
        private ObservableCollection<ProjectItem> _taskProjectItems = new ObservableCollection<ProjectItem>();
        #endregion

        #region Properties

        #region Command

        /// <summary>
        /// Created on first read and cached by the ?? assignment, so every later read returns the
        /// same Command that routes to BackCommandAssetCommand.
        /// </summary>
        public Command BackCommand => _backCommand
            ?? (_backCommand = new Command(async () => { await BackCommandAssetCommand(); }));
        #endregion
        public List<ProjectItem> MasterProjectItems
        {
            get { return _masterProjectItems; }
            set
            {
                _masterProjectItems = value;
                OnPropertyChanged(nameof(MasterProjectItems));
            }
        }
        /// <summary>
        /// Each setter raises PropertyChanged so that assigning a new collection rebinds the view.
        /// Adds and inserts on the current instance are reported by ObservableCollection's own
        /// change events instead.
        /// </summary>
        public ObservableCollection<ProjectItem> CustomerProjectItems
        {
            get { return _customerProjectItems; }
            set
            {
                _customerProjectItems = value;
                OnPropertyChanged(nameof(CustomerProjectItems));
            }
        }
        public ObservableCollection<ProjectItem> ProjectProjectItems
        {
            get { return _projectProjectItems; }
            set
            {
                _projectProjectItems = value;
                OnPropertyChanged(nameof(ProjectProjectItems));
            }
        }
        public ObservableCollection<ProjectItem> TaskProjectItems
        {
            get { return _taskProjectItems; }
            set
            {
                _taskProjectItems = value;
                OnPropertyChanged(nameof(TaskProjectItems));
            }
        }

        /// <summary>
        /// The command parameter is expected to be the tapped placeholder ProjectItem, because
        /// AddCustomer casts it straight to that type.
        /// </summary>
        public Command AddCustomerCommand => _addCustomerCommand
            ?? (_addCustomerCommand = new Command<object>((parameter) => AddCustomer(parameter)));

        public Command AddProjectCommand => _addProjectCommand
            ?? (_addProjectCommand = new Command<object>((parameter) => AddProject(parameter)));

        public Command AddTaskCommand => _addTaskCommand
            ?? (_addTaskCommand = new Command<object>((parameter) => AddTask(parameter)));

        /// <summary>
        /// Takes the row to deactivate as its parameter. DeactivateItem returns without doing
        /// anything when that parameter is null.
        /// </summary>
        public Command DeactivateCommand => _deactivateCommand
            ?? (_deactivateCommand = new Command<object>((parameter) => DeactivateItem(parameter)));

        /// <summary>
        /// SaveProjectItems is async void, so the command returns before the save finishes. Repeat
        /// taps are held off only through IsSaveButtonEnable.
        /// </summary>
        public Command SaveCommand => _saveCommand
            ?? (_saveCommand = new Command(() => SaveProjectItems()));

        /// <summary>
        /// Sends only the three titles, with an empty item list. The full flow is in SaveSettings.
        /// </summary>
        public Command SaveSettingsCommand => _saveSettingsCommand
            ?? (_saveSettingsCommand = new Command(() => SaveSettings()));

        /// <summary>
        /// Only shows the panel. The title properties it edits are the live ones, which is why
        /// CancelSettingsCommand has to copy the originals back.
        /// </summary>
        public Command ShowSettingsCommand => _showSettingsCommand
            ?? (_showSettingsCommand = new Command(() => IsSettingsVisible = true));

        /// <summary>
        /// Only raises the help overlay flag. While that flag is true, BackCommandAssetCommand does
        /// not leave the page.
        /// </summary>
        public Command JobCostingHelpCommand => _jobCostingHelpCommand
            ?? (_jobCostingHelpCommand = new Command(() => IsHelpVisible = true));

        public Command CancelSettingsCommand => _cancelSettingsCommand
            ?? (_cancelSettingsCommand = new Command(() =>
            {
                // Copies back the titles from the last load or successful settings save, undoing
                // edits made while the panel was open.
                CustomerTitle = OriginalCustomerTitle;
                ProjectTitle = OriginalProjectTitle;
                TaskTitle = OriginalTaskTitle;
                IsSettingsVisible = false;
            }));

        public Command CancelJobCostingHelpCommand => _cancelJobCostingHelpCommand
            ?? (_cancelJobCostingHelpCommand = new Command(() => IsHelpVisible = false));

        /// <summary>
        /// LaunchInBrowser is awaited inside the lambda and catches its own exceptions, so errors
        /// are handled there rather than surfacing through the command.
        /// </summary>
        public Command LaunchInBrowserCommand => _launchInBrowserCommand
            ?? (_launchInBrowserCommand = new Command<LaunchEventKey>(async (launchEventKey) => await LaunchInBrowser(launchEventKey)));

        public bool IsLaunchInBrowserLinksVisible
        {
            get { return _isLaunchInBrowserLinksVisible; }
            set
            {
                _isLaunchInBrowserLinksVisible = value;
                OnPropertyChanged(nameof(IsLaunchInBrowserLinksVisible));
            }
        }

        /// <summary>
        /// Shown by ShowSettingsCommand and hidden by CancelSettingsCommand. SaveSettings hides it
        /// whether the save succeeds, fails or throws.
        /// </summary>
        public bool IsSettingsVisible
        {
            get { return _isSettingsVisible; }
            set
            {
                _isSettingsVisible = value;
                OnPropertyChanged(nameof(IsSettingsVisible));
            }
        }

        /// <summary>
        /// Bound to the Save button. It is false only between the start of SaveProjectItems and a
        /// failed or throwing save.
        /// </summary>
        public bool IsSaveButtonEnable
        {
            get { return _isSaveButtonEnable; }
            set { _isSaveButtonEnable = value; OnPropertyChanged(nameof(IsSaveButtonEnable)); }
        }

        public bool IsHelpVisible
        {
            get { return _isHelpVisible; }
            set
            {
                _isHelpVisible = value;
                OnPropertyChanged(nameof(IsHelpVisible));
            }
        }

        public bool IsPageDirty
        {
            get { return _isPageDirty; }
            set
            {
                _isPageDirty = value;
                OnPropertyChanged(nameof(IsPageDirty));
            }
        }

        public string ToggleActiveText
        {
            get { return _toggleActiveText; }
            set
            {
                _toggleActiveText = value;
                OnPropertyChanged(nameof(ToggleActiveText));
            }
        }
        /// <summary>
        /// This is the live title. It is set from the fetch, replaced by the default when blank on
        /// save, and restored from OriginalCustomerTitle on cancel. ProjectTitle and TaskTitle
        /// follow the same rules.
        /// </summary>
        public string CustomerTitle
        {
            get { return _customerTitle; }
            set
            {
                _customerTitle = value;
                OnPropertyChanged(nameof(CustomerTitle));
            }
        }
        public string ProjectTitle
        {
            get { return _projectTitle; }
            set
            {
                _projectTitle = value;
                OnPropertyChanged(nameof(ProjectTitle));
            }
        }
        public string TaskTitle
        {
            get { return _taskTitle; }
            set
            {
                _taskTitle = value;
                OnPropertyChanged(nameof(TaskTitle));
            }
        }
        #endregion

        #region Original Value Properties
        /// <summary>
        /// These properties hold the ORIGINAL values of the TITLE properties (defined above) in case of user's cancellation 
        /// of process under JobCostingSettings: Reset to Intial Value.
        /// </summary>
        public string OriginalCustomerTitle { get; set; }
        public string OriginalProjectTitle { get; set; }
        public string OriginalTaskTitle { get; set; }
        #endregion

        public bool IsShowingInactive
        {
            get { return _isShowingInactive; }
            set
            {
                // The equality guard skips the rebuild when a binding writes back the value it
                // already holds.
                if (value != _isShowingInactive)
                {
                    var val = value;
                    _isShowingInactive = value;
                    OnPropertyChanged(nameof(IsShowingInactive));
                    // Called after PropertyChanged has been raised. The lists are rebuilt later,
                    // on queued main-thread work.
                    ToggleInactiveItems(val);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Passes null to the base constructor and takes both services from DependencyService
        /// instead.
        /// </summary>
        public JobAndCostingViewModel() : base(null)
        {
            _projectItemService = DependencyService.Get<IProjectItem>();
            _signOnShortcutService = DependencyService.Get<ISignOnShortcutService>();

            // The role string is searched for the lowercased enum names, and string.Contains is
            // case sensitive. For example, a role holding "admin" shows the browser links, but one
            // holding only "Admin" does not.
            var role = SettingHelper.AccountAuthData[0].UserRole;
            if (role.Contains(UserRoles.Admin.ToString().ToLower()) ||
                role.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                IsLaunchInBrowserLinksVisible = true;
            }

            // The task is discarded, so the constructor returns before any data arrives.
            // GetProjectItemsAsync catches its own exceptions and clears IsLoading itself.
            _ = GetProjectItemsAsync();
        }

        #endregion

        #region Methods

        #region API Calls

        /// <summary>
        /// Fetches items and renamed titles, then builds the three lists with inactive rows hidden
        /// and stubs added. Any exception is tracked and the crash alert is shown; this includes
        /// the null reference raised when the service returns no response object.
        /// </summary>
        private async Task GetProjectItemsAsync()
        {
            try
            {
                long accountPId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                // IsLoading is raised before the await and cleared in finally. It therefore drops
                // on success, on a null item list and on failure alike.
                IsLoading = true;
                var data = await _projectItemService.GetProjectItemsAsync(accountPId, accountKey);
                // When ProjectItems is null, no list is rebuilt and the titles and originals keep
                // whatever values they had.
                if (data.ProjectItems != null)
                {
                    // A null, empty or whitespace rename falls back to the default label. For
                    // example, a CustomerReName of two spaces shows "Customer".
                    CustomerTitle = string.IsNullOrWhiteSpace(data.CustomerReName) ? "Customer" : data.CustomerReName;
                    ProjectTitle = string.IsNullOrWhiteSpace(data.ProjectReName) ? "Project" : data.ProjectReName;
                    TaskTitle = string.IsNullOrWhiteSpace(data.TaskReName) ? "Task" : data.TaskReName;

                    // Remember the loaded titles so they can be restored on cancel.
                    OriginalCustomerTitle = CustomerTitle;
                    OriginalProjectTitle = ProjectTitle;
                    OriginalTaskTitle = TaskTitle;

                    // One collection is shared by all three loaders. Each loader picks out its own
                    // root type and finds child rows by parent ID within that same collection.
                    var localCollection = new ObservableCollection<ProjectItem>(data.ProjectItems);
                    // Arguments false and true give the screen's starting state: inactive rows
                    // hidden and stub rows added.
                    LoadCustomerProjectItems(localCollection, false, true);
                    LoadProjectProjectItems(localCollection, false, true);
                    LoadTaskProjectItems(localCollection, false, true);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                // The alert's answer picks the recovery: true closes this modal, false opens the
                // contact page.
                if (await App.ShowCrashAlert())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    App.PushModalPage(new ContactUsPage(), new ContactUsViewModel());
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion

        #region Local methods
        /// <summary>
        /// Builds the customer tree: root rows of type customer, their children as the second level
        /// and their grandchildren as the third, each matched by fldParentProjectItemID against the
        /// parent's fldProjectItemPID. The ProjectItem objects passed in are changed in place.
        /// Children are appended to ProjectSubItems without clearing it first, so the method
        /// expects rows that have not been through it before. With stubs on, each real customer
        /// gets three project stubs holding three task stubs each, each real second-level row gets
        /// three task stubs, and the list ends with one or two customer stubs.
        /// </summary>
        public void LoadCustomerProjectItems(ObservableCollection<ProjectItem> data, bool shouldShowInactive,
            bool shouldCreateNewStubs)
        {
            try
            {
                // A null input returns at once and leaves CustomerProjectItems as it was.
                if (data == null) return;

                long accountPId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var newOC = new ObservableCollection<ProjectItem>();
                // fldType is lowercased and trimmed, so " Customer " also matches. A null fldType
                // throws here; the exception is tracked by the catch below and the list stays as
                // it was.
                var customerProjectItems = data.Where(p => !p.fldParentProjectItemID.HasValue).ToList()
                    .Where(p => p.fldType.ToLower().Trim() == "customer").ToList();
                foreach (var item in customerProjectItems)
                {
                    // Every level uses the same visibility rule. When inactive rows are shown,
                    // nothing is hidden and each row gets a checkbox area of 50 if inactive or 0
                    // if active. Otherwise inactive rows are hidden and their height is left
                    // unchanged.
                    if (shouldShowInactive)
                    {
                        item.ShouldHide = false;
                        item.ActiveCheckBoxLayoutHeight = item.fldActive ? 0 : 50;
                    }
                    else
                    {
                        item.ShouldHide = !item.fldActive;
                    }
                    // Every row in this tree, at any depth, is tagged with the customer category.
                    item.CategoryType = "Customer";
                    // Deactivate is offered only on rows that are active and have a positive
                    // fldProjectItemPID. Stub rows are created with it turned off.
                    item.ShouldShowDeactivateOption = item.fldActive && item.fldProjectItemPID > 0;
                    // Children are matched by parent ID alone, whatever their fldType. Any row
                    // pointing at this customer therefore nests under it.
                    var levelTwoProjectItems = data.Where(p => p.fldParentProjectItemID == item.fldProjectItemPID).ToList();
                    if (levelTwoProjectItems != null)
                    {
                        foreach (var nested in levelTwoProjectItems)
                        {
                            if (shouldShowInactive)
                            {
                                nested.ShouldHide = false;
                                nested.ActiveCheckBoxLayoutHeight = nested.fldActive ? 0 : 50;
                            }
                            else
                            {
                                nested.ShouldHide = !nested.fldActive;
                            }
                            nested.ShouldShowDeactivateOption = nested.fldActive && nested.fldProjectItemPID > 0;
                            nested.CategoryType = "Customer";
                            // Rows pointing at the second-level row become its sub-items. The
                            // method looks no deeper than this third level.
                            var levelThreeProjectItems = data.Where(p => p.fldParentProjectItemID == nested.fldProjectItemPID).ToList();
                            if (levelThreeProjectItems != null)
                            {
                                foreach (var t in levelThreeProjectItems)
                                {
                                    if (shouldShowInactive)
                                    {
                                        t.ShouldHide = false;
                                        t.ActiveCheckBoxLayoutHeight = t.fldActive ? 0 : 50;
                                    }
                                    else
                                    {
                                        t.ShouldHide = !t.fldActive;
                                    }
                                    t.ShouldShowDeactivateOption = t.fldActive && t.fldProjectItemPID > 0;
                                    t.CategoryType = "Customer";
                                    nested.ProjectSubItems.Add(t);
                                }

                                // Adds three blank task rows under each real second-level row,
                                // each carrying that row's fldProjectItemPID as its parent ID.
                                if (shouldCreateNewStubs)
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        var stubLevelThreeProjectItem = new ProjectItem
                                        {
                                            PlaceholderText = "new task",
                                            fldType = "Task",
                                            fldAccountFID = accountPId,
                                            CategoryType = "Customer",
                                            fldActive = true,
                                            ShouldHideActiveCheckbox = true,
                                            IsNewItemPlaceholder = false,
                                            fldParentProjectItemID = nested.fldProjectItemPID,
                                            ShouldShowDeactivateOption = false
                                        };
                                        nested.ProjectSubItems.Add(stubLevelThreeProjectItem);
                                    }
                                }
                            }
                            else
                            {
                                if (shouldCreateNewStubs)
                                {
                                    for (int i = 0; i < 3; i++)
                                    {
                                        var stubLevelThreeProjectItem = new ProjectItem
                                        {
                                            PlaceholderText = "new task",
                                            fldType = "Task",
                                            fldAccountFID = accountPId,
                                            CategoryType = "Customer",
                                            fldActive = true,
                                            ShouldHideActiveCheckbox = true,
                                            IsNewItemPlaceholder = false,
                                            fldParentProjectItemID = nested.fldProjectItemPID,
                                            ShouldShowDeactivateOption = false
                                        };
                                        nested.ProjectSubItems.Add(stubLevelThreeProjectItem);
                                    }
                                }
                            }
                            // The second-level row joins the customer only after its own task
                            // stubs, so its sub-list is already complete at that point.
                            item.ProjectSubItems.Add(nested);
                        }

                        // Adds three project stubs per real customer, each holding three task
                        // stubs. The project stubs carry the customer's ID as parent ID. Their
                        // task stubs have no parent ID set, because the project stub itself has no
                        // fldProjectItemPID.
                        if (shouldCreateNewStubs)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                var stubLevelTwoProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new project",
                                    fldType = "Project",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Customer",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    fldParentProjectItemID = item.fldProjectItemPID,
                                    ShouldShowDeactivateOption = false
                                };
                                for (int j = 0; j < 3; j++)
                                {
                                    var stubLevelThreeProjectItem = new ProjectItem
                                    {
                                        PlaceholderText = "new task",
                                        fldType = "Task",
                                        fldAccountFID = accountPId,
                                        CategoryType = "Customer",
                                        fldActive = true,
                                        ShouldHideActiveCheckbox = true,
                                        IsNewItemPlaceholder = false,
                                        ShouldShowDeactivateOption = false
                                    };
                                    stubLevelTwoProjectItem.ProjectSubItems.Add(stubLevelThreeProjectItem);
                                }
                                item.ProjectSubItems.Add(stubLevelTwoProjectItem);
                            }
                        }
                    }
                    else
                    {
                        if (shouldCreateNewStubs)
                        {
                            for (var i = 0; i < 3; i++)
                            {
                                var stubLevelTwoProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new project",
                                    fldType = "Project",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Customer",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    fldParentProjectItemID = item.fldProjectItemPID,
                                    ShouldShowDeactivateOption = false
                                };
                                for (var j = 0; j < 3; j++)
                                {
                                    var stubLevelThreeProjectItem = new ProjectItem
                                    {
                                        PlaceholderText = "new task",
                                        fldType = "Task",
                                        fldAccountFID = accountPId,
                                        CategoryType = "Customer",
                                        fldActive = true,
                                        ShouldHideActiveCheckbox = true,
                                        IsNewItemPlaceholder = false,
                                        ShouldShowDeactivateOption = false
                                    };
                                    stubLevelTwoProjectItem.ProjectSubItems.Add(stubLevelThreeProjectItem);
                                }
                                item.ProjectSubItems.Add(stubLevelTwoProjectItem);
                            }
                        }
                    }
                    // Real customers keep the order they had in the incoming data. Every stub is
                    // added after all of them.
                    newOC.Add(item);
                }

                // Trailing stubs. With at least one active customer, the list ends with a single
                // add-new placeholder. With none, whether the list is empty or all inactive, it
                // ends with two customer stubs: a plain editable row, then the placeholder. Each
                // of these stubs holds three project stubs of three task stubs each.
                if (shouldCreateNewStubs)
                {
                    if (customerProjectItems.Any(p => p.fldActive))
                    {
                        // Add a new customer item stub.
                        var stubProjectItem = new ProjectItem
                        {
                            PlaceholderText = "new customer",
                            fldType = "Customer",
                            fldAccountFID = accountPId,
                            CategoryType = "Customer",
                            fldActive = true,
                            ShouldHideActiveCheckbox = true,
                            IsNewItemPlaceholder = true,
                            ShouldShowDeactivateOption = false
                        };
                        for (int i = 0; i < 3; i++)
                        {
                            var stubLevelTwoProjectItem = new ProjectItem
                            {
                                PlaceholderText = "new project",
                                fldType = "Project",
                                fldAccountFID = accountPId,
                                CategoryType = "Customer",
                                fldActive = true,
                                ShouldHideActiveCheckbox = true,
                                IsNewItemPlaceholder = false,
                                ShouldShowDeactivateOption = false
                            };
                            for (int j = 0; j < 3; j++)
                            {
                                var stubLevelThreeProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new task",
                                    fldType = "Task",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Customer",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    ShouldShowDeactivateOption = false
                                };
                                stubLevelTwoProjectItem.ProjectSubItems.Add(stubLevelThreeProjectItem);
                            }
                            stubProjectItem.ProjectSubItems.Add(stubLevelTwoProjectItem);
                        }

                        newOC.Add(stubProjectItem);
                    }
                    else
                    {
                        // Only i == 1 becomes the placeholder. Pass i = 0 gives an editable blank
                        // row, and pass i = 1 gives the row whose tap adds more.
                        for (int i = 0; i < 2; i++)
                        {
                            var stubProjectItem = new ProjectItem
                            {
                                PlaceholderText = "new customer",
                                fldType = "Customer",
                                fldAccountFID = accountPId,
                                CategoryType = "Customer",
                                fldActive = true,
                                ShouldHideActiveCheckbox = true,
                                IsNewItemPlaceholder = i == 1,
                                ShouldShowDeactivateOption = false
                            };
                            for (int j = 0; j < 3; j++)
                            {
                                var stubLevelTwoProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new project",
                                    fldType = "Project",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Customer",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    ShouldShowDeactivateOption = false
                                };
                                for (int k = 0; k < 3; k++)
                                {
                                    var stubLevelThreeProjectItem = new ProjectItem
                                    {
                                        PlaceholderText = "new task",
                                        fldType = "Task",
                                        fldAccountFID = accountPId,
                                        CategoryType = "Customer",
                                        fldActive = true,
                                        ShouldHideActiveCheckbox = true,
                                        IsNewItemPlaceholder = false,
                                        ShouldShowDeactivateOption = false
                                    };
                                    stubLevelTwoProjectItem.ProjectSubItems.Add(stubLevelThreeProjectItem);
                                }
                                stubProjectItem.ProjectSubItems.Add(stubLevelTwoProjectItem);
                            }
                            newOC.Add(stubProjectItem);
                        }
                    }
                }

                // The finished list is queued to the main thread because this method can run after
                // the await in GetProjectItemsAsync. Because the assignment is queued,
                // CustomerProjectItems still holds the old list when this method returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CustomerProjectItems = newOC;
                });
            }
            catch (Exception e)
            {
                // Failures are only tracked. The user sees no alert from here, and the bound list
                // keeps its previous contents.
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Follows the same pattern as LoadCustomerProjectItems, one level shallower. Root project
        /// rows get their children as tasks, each real project gets three task stubs, and the list
        /// ends with one or two project stubs, each holding three task stubs. Sub-items are
        /// appended without clearing, and failures are tracked without changing
        /// ProjectProjectItems.
        /// </summary>
        public void LoadProjectProjectItems(ObservableCollection<ProjectItem> data, bool shouldShowInactive,
            bool shouldCreateNewStubs)
        {
            try
            {
                if (data == null) return;

                long accountPId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var newOC = new ObservableCollection<ProjectItem>();
                var projectProjectItems = data.Where(p => !p.fldParentProjectItemID.HasValue).ToList().Where(p => p.fldType.ToLower().Trim() == "project").ToList();
                foreach (var item in projectProjectItems)
                {
                    if (shouldShowInactive)
                    {
                        item.ShouldHide = false;
                        item.ActiveCheckBoxLayoutHeight = item.fldActive ? 0 : 50;
                    }
                    else
                    {
                        item.ShouldHide = !item.fldActive;
                    }
                    item.CategoryType = "Project";
                    item.ShouldShowDeactivateOption = item.fldActive && item.fldProjectItemPID > 0;
                    // Children are matched by parent ID, but their own children are never looked
                    // up, so this tree is at most two levels deep.
                    var levelTwoProjectItems = data.Where(p => p.fldParentProjectItemID == item.fldProjectItemPID).ToList();
                    if (levelTwoProjectItems != null)
                    {
                        foreach (var nested in levelTwoProjectItems)
                        {
                            if (shouldShowInactive)
                            {
                                nested.ShouldHide = false;
                                nested.ActiveCheckBoxLayoutHeight = nested.fldActive ? 0 : 50;
                            }
                            else
                            {
                                nested.ShouldHide = !nested.fldActive;
                            }
                            nested.ShouldShowDeactivateOption = nested.fldActive && nested.fldProjectItemPID > 0;
                            nested.CategoryType = "Project";
                            item.ProjectSubItems.Add(nested);
                        }

                        // These task stubs carry the project's ID as parent ID. The task stubs
                        // under the trailing project stubs below carry none.
                        if (shouldCreateNewStubs)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                var stubLevelTwoProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new task",
                                    fldType = "Task",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Project",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    fldParentProjectItemID = item.fldProjectItemPID,
                                    ShouldShowDeactivateOption = false
                                };
                                item.ProjectSubItems.Add(stubLevelTwoProjectItem);
                            }
                        }
                    }
                    else
                    {
                        if (shouldCreateNewStubs)
                        {
                            for (var j = 0; j < 3; j++)
                            {
                                var stubLevelTwoProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new task",
                                    fldType = "Task",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Project",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    fldParentProjectItemID = item.fldProjectItemPID,
                                    ShouldShowDeactivateOption = false
                                };
                                item.ProjectSubItems.Add(stubLevelTwoProjectItem);
                            }
                        }
                    }
                    newOC.Add(item);
                }

                if (shouldCreateNewStubs)
                {
                    // With any active project, one placeholder stub is added. With none, two stubs
                    // are added, and only the second (i == 1) is the placeholder.
                    if (projectProjectItems.Any(p => p.fldActive))
                    {
                        // Add new project editable row.
                        var stubProjectItem = new ProjectItem
                        {
                            PlaceholderText = "new project",
                            fldType = "Project",
                            fldAccountFID = accountPId,
                            CategoryType = "Project",
                            fldActive = true,
                            ShouldHideActiveCheckbox = true,
                            IsNewItemPlaceholder = true,
                            ShouldShowDeactivateOption = false
                        };
                        for (int j = 0; j < 3; j++)
                        {
                            var stubLevelTwoProjectItem = new ProjectItem
                            {
                                PlaceholderText = "new task",
                                fldType = "Task",
                                fldAccountFID = accountPId,
                                CategoryType = "Project",
                                fldActive = true,
                                ShouldHideActiveCheckbox = true,
                                IsNewItemPlaceholder = false,
                                ShouldShowDeactivateOption = false
                            };
                            stubProjectItem.ProjectSubItems.Add(stubLevelTwoProjectItem);
                        }
                        newOC.Add(stubProjectItem);
                    }
                    else
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            var stubProjectItem = new ProjectItem
                            {
                                PlaceholderText = "new project",
                                fldType = "Project",
                                fldAccountFID = accountPId,
                                CategoryType = "Project",
                                fldActive = true,
                                ShouldHideActiveCheckbox = true,
                                IsNewItemPlaceholder = i == 1,
                                ShouldShowDeactivateOption = false
                            };
                            for (int j = 0; j < 3; j++)
                            {
                                var stubLevelTwoProjectItem = new ProjectItem
                                {
                                    PlaceholderText = "new task",
                                    fldType = "Task",
                                    fldAccountFID = accountPId,
                                    CategoryType = "Project",
                                    fldActive = true,
                                    ShouldHideActiveCheckbox = true,
                                    IsNewItemPlaceholder = false,
                                    ShouldShowDeactivateOption = false
                                };
                                stubProjectItem.ProjectSubItems.Add(stubLevelTwoProjectItem);
                            }
                            newOC.Add(stubProjectItem);
                        }
                    }
                }

                // Queued to the main thread like the customer list. The swap happens after this
                // method returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ProjectProjectItems = newOC;
                });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Builds a flat list of root task rows only, with no sub-items attached. With stubs on, it
        /// appends one placeholder if any task exists, or an editable blank row plus a placeholder
        /// if there are none.
        /// </summary>
        public void LoadTaskProjectItems(ObservableCollection<ProjectItem> data, bool shouldShowInactive,
            bool shouldCreateNewStubs)
        {
            try
            {
                if (data == null) return;

                long accountPId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var newOC = new ObservableCollection<ProjectItem>();
                var taskProjectItems = data.Where(p => !p.fldParentProjectItemID.HasValue).ToList().Where(p => p.fldType.ToLower().Trim() == "task").ToList();
                foreach (var item in taskProjectItems)
                {
                    if (shouldShowInactive)
                    {
                        item.ShouldHide = false;
                        item.ActiveCheckBoxLayoutHeight = item.fldActive ? 0 : 50;
                    }
                    else
                    {
                        item.ShouldHide = !item.fldActive;
                    }
                    item.ShouldShowDeactivateOption = item.fldActive && item.fldProjectItemPID > 0;
                    item.CategoryType = "Task";
                    newOC.Add(item);
                }

                if (shouldCreateNewStubs)
                {
                    // This counts every task row, active or not, while the customer and project
                    // loaders look for an active row. A list holding only inactive tasks therefore
                    // gets just the placeholder.
                    if (taskProjectItems.Count > 0)
                    {
                        // Add new task editable row.
                        var stubProjectItem = new ProjectItem
                        {
                            PlaceholderText = "new task",
                            fldType = "Task",
                            fldAccountFID = accountPId,
                            CategoryType = "Task",
                            fldActive = true,
                            ShouldHideActiveCheckbox = true,
                            IsNewItemPlaceholder = true,
                            ShouldShowDeactivateOption = false
                        };
                        newOC.Add(stubProjectItem);
                    }
                    else
                    {
                        // Add non-new task editable row.
                        var stubProjectItem = new ProjectItem
                        {
                            PlaceholderText = "new task",
                            fldType = "Task",
                            fldAccountFID = accountPId,
                            CategoryType = "Task",
                            fldActive = true,
                            ShouldHideActiveCheckbox = true,
                            IsNewItemPlaceholder = false,
                            ShouldShowDeactivateOption = false
                        };
                        newOC.Add(stubProjectItem);

                        // Add new task editable row.
                        stubProjectItem = new ProjectItem
                        {
                            PlaceholderText = "new task",
                            fldType = "Task",
                            fldAccountFID = accountPId,
                            CategoryType = "Task",
                            fldActive = true,
                            ShouldHideActiveCheckbox = true,
                            IsNewItemPlaceholder = true,
                            ShouldShowDeactivateOption = false
                        };
                        newOC.Add(stubProjectItem);
                    }
                }

                // Queued to the main thread like the other two lists.
                Device.BeginInvokeOnMainThread(() =>
                {
                    TaskProjectItems = newOC;
                });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// Refills the three current collections in place from a flat list. It keeps root rows
        /// only, drops inactive rows unless shouldShowInactive is true, and adds no nesting or
        /// stubs. It also leaves the ShouldHide and checkbox-height flags untouched. Clearing and
        /// adding raise collection-changed events on the bound instances as each call happens.
        /// </summary>
        public void RefreshProjectItems(List<ProjectItem> data, bool shouldShowInactive)
        {
            try
            {
                // Clear data so it can be re-populated.
                CustomerProjectItems.Clear();
                ProjectProjectItems.Clear();
                TaskProjectItems.Clear();

                // With shouldShowInactive false, inactive roots are removed before the parent-ID
                // filter runs. For example, an inactive root customer and every child row are
                // dropped; with true, only the child rows are dropped.
                var newData = (shouldShowInactive ? data : data.Where(p => p.fldActive).ToList()).Where(p =>
                    !p.fldParentProjectItemID.HasValue).ToList();
                // These are deferred queries over newData, and each one is enumerated once by the
                // loops below.
                var customerProjectItems = newData.Where(p => p.fldType.ToLower().Trim() == "customer");
                var projectProjectItems = newData.Where(p => p.fldType.ToLower().Trim() == "project");
                var taskProjectItems = newData.Where(p => p.fldType.ToLower().Trim() == "task");
                foreach (var item in customerProjectItems)
                {
                    CustomerProjectItems.Add(item);
                }
                foreach (var item in projectProjectItems)
                {
                    ProjectProjectItems.Add(item);
                }
                foreach (var item in taskProjectItems)
                {
                    TaskProjectItems.Add(item);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// The tapped add-new placeholder turns into an ordinary editable row and takes focus. A
        /// fresh placeholder is then appended, so the add-new row moves to the end of the list.
        /// </summary>
        private void AddCustomer(object parameter)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPageDirty = true;
                // The command parameter is cast without a type check, so it has to be the
                // ProjectItem row that was tapped.
                var item = (ProjectItem)parameter;
                item.IsNewItemPlaceholder = false;
                item.ShouldFocus = true;
                InsertNewCustomer(true);
            });
        }

        /// <summary>
        /// Builds a blank customer holding three project stubs of three task stubs each. With true,
        /// it becomes the new placeholder and is appended. With false, it is an editable row
        /// inserted just before the first placeholder, or at index 0 if there is none. For example,
        /// [A, B, placeholder] becomes [A, B, new, placeholder].
        /// </summary>
        private void InsertNewCustomer(bool isAddNewItemStub)
        {
            long accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            // Insert new customer editable row.
            var stubProjectItem = new ProjectItem
            {
                PlaceholderText = "new customer",
                fldType = "Customer",
                fldAccountFID = accountPid,
                CategoryType = "Customer",
                fldActive = true,
                ShouldHideActiveCheckbox = true,
                IsNewItemPlaceholder = isAddNewItemStub,
                ShouldShowDeactivateOption = false
            };
            // None of the nested stubs get a parent ID, because the new customer row has no
            // fldProjectItemPID set.
            for (int i = 0; i < 3; i++)
            {
                var stubLevelTwoProjectItem = new ProjectItem
                {
                    PlaceholderText = "new project",
                    fldType = "Project",
                    fldAccountFID = accountPid,
                    CategoryType = "Customer",
                    fldActive = true,
                    ShouldHideActiveCheckbox = true,
                    IsNewItemPlaceholder = false,
                    ShouldShowDeactivateOption = false
                };
                for (int j = 0; j < 3; j++)
                {
                    var stubLevelThreeProjectItem = new ProjectItem
                    {
                        PlaceholderText = "new task",
                        fldType = "Task",
                        fldAccountFID = accountPid,
                        CategoryType = "Customer",
                        fldActive = true,
                        ShouldHideActiveCheckbox = true,
                        IsNewItemPlaceholder = false,
                        ShouldShowDeactivateOption = false
                    };
                    stubLevelTwoProjectItem.ProjectSubItems.Add(stubLevelThreeProjectItem);
                }
                stubProjectItem.ProjectSubItems.Add(stubLevelTwoProjectItem);
            }
            if (isAddNewItemStub)
            {
                CustomerProjectItems.Add(stubProjectItem);
            }
            else
            {
                // FirstOrDefault yields null when no row is a placeholder. IndexOf then returns -1
                // unless the list holds a null entry, which sends the insert to index 0.
                var index = CustomerProjectItems.IndexOf(CustomerProjectItems.FirstOrDefault(c => c.IsNewItemPlaceholder));
                if (index >= 0)
                {
                    CustomerProjectItems.Insert(index, stubProjectItem);
                }
                else
                {
                    CustomerProjectItems.Insert(0, stubProjectItem);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as AddCustomer, acting on the project list and calling
        /// InsertNewProject.
        /// </summary>
        private void AddProject(object parameter)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPageDirty = true;
                var item = (ProjectItem)parameter;
                item.IsNewItemPlaceholder = false;
                item.ShouldFocus = true;
                InsertNewProject(true);
            });
        }
        /// <summary>
        /// Project counterpart of InsertNewCustomer: a blank project holding three task stubs with
        /// no parent ID. It is appended as the placeholder, or inserted before the existing
        /// placeholder, or at index 0 if there is none.
        /// </summary>
        private void InsertNewProject(bool isAddNewItemStub)
        {
            long accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            // Insert new project editable row.
            var stubProjectItem = new ProjectItem
            {
                PlaceholderText = "new project",
                fldType = "Project",
                fldAccountFID = accountPid,
                CategoryType = "Project",
                fldActive = true,
                ShouldHideActiveCheckbox = true,
                IsNewItemPlaceholder = isAddNewItemStub,
                ShouldShowDeactivateOption = false
            };
            for (int j = 0; j < 3; j++)
            {
                var stubLevelTwoProjectItem = new ProjectItem
                {
                    PlaceholderText = "new task",
                    fldType = "Task",
                    fldAccountFID = accountPid,
                    CategoryType = "Project",
                    fldActive = true,
                    ShouldHideActiveCheckbox = true,
                    IsNewItemPlaceholder = false,
                    ShouldShowDeactivateOption = false
                };
                stubProjectItem.ProjectSubItems.Add(stubLevelTwoProjectItem);
            }
            if (isAddNewItemStub)
            {
                ProjectProjectItems.Add(stubProjectItem);
            }
            else
            {
                // For example, [P1, placeholder] gives index 1, and the new editable project lands
                // between them.
                var index = ProjectProjectItems.IndexOf(ProjectProjectItems.FirstOrDefault(c => c.IsNewItemPlaceholder));
                if (index >= 0)
                {
                    ProjectProjectItems.Insert(index, stubProjectItem);
                }
                else
                {
                    ProjectProjectItems.Insert(0, stubProjectItem);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as AddCustomer, acting on the flat task list and calling
        /// InsertNewTask.
        /// </summary>
        private void AddTask(object parameter)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPageDirty = true;
                var item = (ProjectItem)parameter;
                item.IsNewItemPlaceholder = false;
                item.ShouldFocus = true;
                InsertNewTask(true);
            });
        }

        /// <summary>
        /// Task counterpart of the insert methods. It builds a single row with no sub-items, placed
        /// by the same rule: appended as a placeholder, or inserted before the first placeholder,
        /// or at index 0.
        /// </summary>
        private void InsertNewTask(bool isAddNewItemStub)
        {
            long accountPid = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            // Insert new task editable row.
            var stubProjectItem = new ProjectItem
            {
                PlaceholderText = "new task",
                fldType = "Task",
                fldAccountFID = accountPid,
                CategoryType = "Task",
                fldActive = true,
                ShouldHideActiveCheckbox = true,
                IsNewItemPlaceholder = isAddNewItemStub,
                ShouldShowDeactivateOption = false
            };
            if (isAddNewItemStub)
            {
                TaskProjectItems.Add(stubProjectItem);
            }
            else
            {
                // With no placeholder present, such as after the user replaced the task list
                // through RefreshProjectItems, the new row goes to the top.
                var index = TaskProjectItems.IndexOf(TaskProjectItems.FirstOrDefault(c => c.IsNewItemPlaceholder));
                if (index >= 0)
                {
                    TaskProjectItems.Insert(index, stubProjectItem);
                }
                else
                {
                    TaskProjectItems.Insert(0, stubProjectItem);
                }
            }
        }

        /// <summary>
        /// Sends the top-level rows of all three lists, customers first, then projects, then tasks,
        /// together with the three titles. Nested rows travel inside each parent's ProjectSubItems.
        /// Top-level stub and placeholder rows are included as they stand, and so are rows that are
        /// only hidden. The method is async void, so its catch block is the only place its
        /// exceptions are handled.
        /// </summary>
        private async void SaveProjectItems()
        {
            try
            {
                // The Save button stays disabled while the request runs. It is turned back on when
                // the server reports failure or an exception is thrown. On success the page closes.
                IsSaveButtonEnable = false;
                long accountPId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var updatedProjectItems = new List<ProjectItem>();
                var customers = CustomerProjectItems.Where(p => !p.fldParentProjectItemID.HasValue).ToList();
                var projects = ProjectProjectItems.Where(p => !p.fldParentProjectItemID.HasValue).ToList();
                var tasks = TaskProjectItems.Where(p => !p.fldParentProjectItemID.HasValue).ToList();

                // Blank titles are replaced with defaults before sending and also written back to
                // the bound properties. For example, an empty ProjectTitle is both saved and shown
                // as "Project".
                CustomerTitle = string.IsNullOrWhiteSpace(CustomerTitle) ? "Customer" : CustomerTitle;
                ProjectTitle = string.IsNullOrWhiteSpace(ProjectTitle) ? "Project" : ProjectTitle;
                TaskTitle = string.IsNullOrWhiteSpace(TaskTitle) ? "Task" : TaskTitle;
                foreach (var item in customers)
                {
                    updatedProjectItems.Add(item);
                }
                foreach (var item in projects)
                {
                    updatedProjectItems.Add(item);
                }
                foreach (var item in tasks)
                {
                    updatedProjectItems.Add(item);
                }

                // The final argument is false here. SaveSettings calls the same method with true
                // and an empty item list.
                if (await _projectItemService.SaveProjectItemsAsync(accountPId, accountKey,
                    CustomerTitle, ProjectTitle, TaskTitle, updatedProjectItems, false))
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");

                    // Close Modal.
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("An error occurred.");
                    IsSaveButtonEnable = true;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                DependencyService.Get<ICustomToast>().ShortAlert("An error occurred.");
                IsSaveButtonEnable = true;
            }
        }

        /// <summary>
        /// Sends the three titles with an empty item list and the last argument set to true.
        /// Success or failure is reported by a toast, while an exception is only tracked and shows
        /// no toast. Unlike SaveProjectItems, it does not close the modal.
        /// </summary>
        private async void SaveSettings()
        {
            try
            {
                long accountPId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var updatedProjectItems = new List<ProjectItem>();

                Device.BeginInvokeOnMainThread(() =>
                {
                    CustomerTitle = string.IsNullOrWhiteSpace(CustomerTitle) ? "Customer" : CustomerTitle;
                    ProjectTitle = string.IsNullOrWhiteSpace(ProjectTitle) ? "Project" : ProjectTitle;
                    TaskTitle = string.IsNullOrWhiteSpace(TaskTitle) ? "Task" : TaskTitle;
                });
                if (await _projectItemService.SaveProjectItemsAsync(accountPId, accountKey,
                    CustomerTitle, ProjectTitle, TaskTitle, updatedProjectItems, true))
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("Saved successfully.");
                    // Moving the originals forward means a later cancel on the panel restores
                    // these saved titles rather than the ones first loaded.
                    OriginalCustomerTitle = CustomerTitle;
                    OriginalProjectTitle = ProjectTitle;
                    OriginalTaskTitle = TaskTitle;
                }
                else
                {
                    DependencyService.Get<ICustomToast>().ShortAlert("An error occurred.");
                }

                // The panel closes after both a successful and a failed save. The catch block
                // closes it too, so it never stays open after an attempt.
                IsSettingsVisible = false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                IsSettingsVisible = false;
            }
        }

        /// <summary>
        /// All work is posted to the main thread because it may insert rows into bound collections.
        /// Only local state changes; nothing is sent until Save. For example, [A, placeholder]
        /// holds two active rows, so deactivating A first gives [A, new, placeholder], and A is
        /// then hidden or greyed out. This leaves an editable blank row where A was.
        /// </summary>
        private void DeactivateItem(object parameter)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var item = (ProjectItem)parameter;
                if (item == null)
                    return;

                // Just insert more rows
                if (!item.fldParentProjectItemID.HasValue)
                {
                    // CategoryType picks the list, and stubs and placeholders count as active,
                    // since they are created with fldActive true. Any other category inserts
                    // nothing, but the row is still deactivated below.
                    switch (item.CategoryType.Trim().ToLower())
                    {
                        case "customer":
                            if (CustomerProjectItems.Count(c => c.fldActive) == 2) InsertNewCustomer(false);
                            break;
                        case "project":
                            if (ProjectProjectItems.Count(c => c.fldActive) == 2) InsertNewProject(false);
                            break;
                        case "task":
                            if (TaskProjectItems.Count(c => c.fldActive) == 2) InsertNewTask(false);
                            break;
                    }
                }

                // Deactivate/Hide
                item.fldActive = false;
                // Shows the active checkbox and removes the deactivate option, so the row can only
                // be re-ticked, not deactivated again.
                item.ShouldHideActiveCheckbox = false;
                item.ShouldShowDeactivateOption = false;
                // When inactive rows are on screen, the row stays visible with a 50-high checkbox
                // area and is flagged ManuallyDisabled. Otherwise it is hidden and its height set
                // to 0.
                if (IsShowingInactive)
                {
                    item.ShouldHide = false;
                    item.ActiveCheckBoxLayoutHeight = 50;
                    item.ManuallyDisabled = true;
                }
                else
                {
                    item.ShouldHide = true;
                    item.ActiveCheckBoxLayoutHeight = 0;
                }
            });
        }
        #endregion
        /// <summary>
        /// Called from the IsShowingInactive setter. RefreshLocalItems is queued to the main thread
        /// and then queues its own collection swap, so the lists change two main-thread passes
        /// later.
        /// </summary>
        private void ToggleInactiveItems(bool showInactive)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                RefreshLocalItems(showInactive);
            });
        }
        /// <summary>
        /// Recomputes visibility, checkbox height and deactivate option for every row already in
        /// the three lists, stubs included. Customer rows are walked three levels deep, project
        /// rows two and tasks one. The same objects are then put into new collections and assigned.
        /// Unlike the loaders, hiding inactive rows here also resets their checkbox height to 0.
        /// Nothing is fetched or removed, so rows hidden here are still sent by SaveProjectItems.
        /// </summary>
        private void RefreshLocalItems(bool shouldShowInactive)
        {
            var newCustomerItems = new ObservableCollection<ProjectItem>();
            var newProjectItems = new ObservableCollection<ProjectItem>();
            var newTaskItems = new ObservableCollection<ProjectItem>();
            foreach (var item in CustomerProjectItems)
            {
                if (shouldShowInactive)
                {
                    item.ShouldHide = false;
                    item.ActiveCheckBoxLayoutHeight = item.fldActive ? 0 : 50;
                }
                else
                {
                    item.ShouldHide = !item.fldActive;
                    item.ActiveCheckBoxLayoutHeight = 0;
                }
                // A row deactivated earlier now has fldActive false, so it loses the option. Rows
                // whose fldProjectItemPID is not above zero never get it.
                item.ShouldShowDeactivateOption = item.fldActive && item.fldProjectItemPID > 0;
                foreach (var nested in item.ProjectSubItems)
                {
                    if (shouldShowInactive)
                    {
                        nested.ShouldHide = false;
                        nested.ActiveCheckBoxLayoutHeight = nested.fldActive ? 0 : 50;
                    }
                    else
                    {
                        nested.ShouldHide = !nested.fldActive;
                        nested.ActiveCheckBoxLayoutHeight = 0;
                    }
                    nested.ShouldShowDeactivateOption = nested.fldActive && nested.fldProjectItemPID > 0;
                    foreach (var t in nested.ProjectSubItems)
                    {
                        if (shouldShowInactive)
                        {
                            t.ShouldHide = false;
                            t.ActiveCheckBoxLayoutHeight = t.fldActive ? 0 : 50;
                        }
                        else
                        {
                            t.ShouldHide = !t.fldActive;
                            t.ActiveCheckBoxLayoutHeight = 0;
                        }
                        t.ShouldShowDeactivateOption = t.fldActive && t.fldProjectItemPID > 0;
                    }
                }
                newCustomerItems.Add(item);
            }
            foreach (var item in ProjectProjectItems)
            {
                if (shouldShowInactive)
                {
                    item.ShouldHide = false;
                    item.ActiveCheckBoxLayoutHeight = item.fldActive ? 0 : 50;
                }
                else
                {
                    item.ShouldHide = !item.fldActive;
                    item.ActiveCheckBoxLayoutHeight = 0;
                }
                item.ShouldShowDeactivateOption = item.fldActive && item.fldProjectItemPID > 0;
                foreach (var nested in item.ProjectSubItems)
                {
                    if (shouldShowInactive)
                    {
                        nested.ShouldHide = false;
                        nested.ActiveCheckBoxLayoutHeight = nested.fldActive ? 0 : 50;
                    }
                    else
                    {
                        nested.ShouldHide = !nested.fldActive;
                        nested.ActiveCheckBoxLayoutHeight = 0;
                    }
                    nested.ShouldShowDeactivateOption = nested.fldActive && nested.fldProjectItemPID > 0;
                }
                newProjectItems.Add(item);
            }
            foreach (var item in TaskProjectItems)
            {
                if (shouldShowInactive)
                {
                    item.ShouldHide = false;
                    item.ActiveCheckBoxLayoutHeight = item.fldActive ? 0 : 50;
                }
                else
                {
                    item.ShouldHide = !item.fldActive;
                    item.ActiveCheckBoxLayoutHeight = 0;
                }
                item.ShouldShowDeactivateOption = item.fldActive && item.fldProjectItemPID > 0;
                newTaskItems.Add(item);
            }
            // New collection instances are assigned so that each list property raises
            // PropertyChanged. The bound views then rebind to rows whose flags have just changed.
            Device.BeginInvokeOnMainThread(() =>
            {
                CustomerProjectItems = newCustomerItems;
                ProjectProjectItems = newProjectItems;
                TaskProjectItems = newTaskItems;
            });
        }
        #region Back Command

        /// <summary>
        /// Return logic of back command / hardware back button.
        /// </summary>
        public async override Task<bool> BackCommandAssetCommand()
        {
            // While the help or settings overlay is open, back does nothing here beyond returning
            // true. Every path of this method returns true.
            if (!IsHelpVisible && !IsSettingsVisible)
            {
                // A dirty page asks for confirmation first: Cancel keeps the page open and Yes
                // closes the modal. A clean page closes at once.
                if (IsPageDirty)
                {
                    var yesTapped = await Application.Current.MainPage.DisplayAlert("",
                        "Your unsaved changes will be lost if you go back. Are you sure?", "Yes", "Cancel");
                    if (!yesTapped)
                        return true;
                }

                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }

            return true;
        }

        #endregion

        #region Launch In Browser

        /// <summary>
        /// Without a connection, the network alert is shown and nothing is launched. Otherwise the
        /// key is passed to the sign-on shortcut service, and any error it throws is tracked
        /// without alerting the user.
        /// </summary>
        private async Task LaunchInBrowser(LaunchEventKey launchEventKey)
        {
            try
            {
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }
                await _signOnShortcutService.LaunchInBrowser(launchEventKey);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        #endregion

        #endregion
    }
}
