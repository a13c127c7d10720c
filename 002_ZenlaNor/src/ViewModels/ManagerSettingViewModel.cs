/*
 * Loads one manager from IManager into the personal fields of the base PersonSettingViewModel and
 * keeps two permission choices beside them. The base drives the screen and is given this role's
 * names, record id and save and delete calls. The constructor hands OpenRecord whether an id
 * exists and a delegate that runs GetManagerAsync. GetManagerAsync fills the fields and the
 * permissions, then sets IsEditingSelf from the loaded e-mail, which hides the permission pickers
 * when a manager edits their own record. SaveRecordAsync and DeleteRecordAsync send the current
 * values back, and a record without an id is saved with id 0.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Add or edit a manager: name, e-mail, password, phone, the two permissions, invites and the
    /// merged-roles handling, loaded and saved through IManager.
    /// </summary>
    public class ManagerSettingViewModel : PersonSettingViewModel
    {
        private readonly IManager _managerService;
        private string _selectedManagerID;
        /// <summary>
        /// These defaults are what a new manager starts with, and GetManagerAsync keeps them when
        /// the server returns a blank permission.
        /// </summary>
        private string _employeePermission = "All";
        private string _timeCardPermission = "Full";
        private bool _isManagerEdit;

        public string SelectedManagerID
        {
            get { return _selectedManagerID; }
            set { _selectedManagerID = value; OnPropertyChanged("SelectedManagerID"); }
        }

        public List<string> EmployeePermissionChoices { get; } = new List<string> { "All", "Assigned" };

        public List<string> TimeCardPermissionChoices { get; } = new List<string> { "Full", "Read Only" };

        /// <summary>
        /// Which employees the manager sees: "All" or "Assigned".
        /// </summary>
        public string EmployeePermission
        {
            get { return _employeePermission; }
            set { _employeePermission = value; OnPropertyChanged("EmployeePermission"); }
        }

        /// <summary>
        /// What the manager may do with timecards: "Full" or "Read Only".
        /// </summary>
        public string TimeCardPermission
        {
            get { return _timeCardPermission; }
            set { _timeCardPermission = value; OnPropertyChanged("TimeCardPermission"); }
        }

        /// <summary>
        /// A manager changing their own login cannot change their own permissions.
        /// </summary>
        public bool IsPermissionEditable => !IsEditingSelf;

        public bool IsManagerEdit
        {
            get { return _isManagerEdit; }
            set { _isManagerEdit = value; OnPropertyChanged("IsManagerEdit"); }
        }

        /// <summary>
        /// Maps the base class's edit flag onto IsManagerEdit, so the change notification is raised
        /// under the name this screen binds to.
        /// </summary>
        public override bool IsEdited
        {
            get { return IsManagerEdit; }
            set { IsManagerEdit = value; }
        }

        /// <summary>
        /// IsPermissionEditable is derived from this flag, so its change is raised here too;
        /// otherwise the pickers would keep their old enabled state.
        /// </summary>
        public override bool IsEditingSelf
        {
            get { return base.IsEditingSelf; }
            set { base.IsEditingSelf = value; OnPropertyChanged("IsPermissionEditable"); }
        }

        protected override string RoleName => "Manager";

        protected override string InviteRole => "Manager";

        protected override SELLATIXRole EditedRole => SELLATIXRole.Manager;

        protected override string EditedRecordID => SelectedManagerID;

        public ManagerSettingViewModel(Manager manager, string managerId, bool isEditingSelf = false)
        {
            _managerService = DependencyService.Get<IManager>();
            // A manager from the list or a manager id opens the record for editing; neither opens an
            // empty form for a new manager.
            string id = manager?.ManagerID ?? managerId;
            // Set before the record opens so the pickers start right; GetManagerAsync replaces the
            // value once the loaded record has an e-mail address.
            IsEditingSelf = isEditingSelf;
            OpenRecord(!string.IsNullOrWhiteSpace(id), () => GetManagerAsync(id));
        }

        private async Task GetManagerAsync(string managerId)
        {
            try
            {
                // Uses the first entry of the signed-in account's auth data; a non-numeric account
                // id makes Convert throw, and the catch below reports it.
                long accountPID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                string accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;

                // administrator info
                string accessingUserEmailAddress = SettingHelper.SessionData.Email;
                var (accessingUserRole, accessingUserPID) = GetAccessingUser(accountPID);

                long managerID = TryConvert.ToInt64(managerId, 0);
                IsLoading = true;
                var result = await _managerService.GetManagerByIdAsync(accountPID, accountKey, managerID, accessingUserEmailAddress, accessingUserRole, accessingUserPID);
                // Cleared right after the call so the fields below fill with the indicator off;
                // the finally block clears it again when the call throws.
                IsLoading = false;
                if (result != null)
                {
                    ShowPersonalFields(result.EmailAddress, result.FirstName, result.LastName, result.Password, result.MobilePhoneNumber);
                    SelectedManagerID = result.ManagerID;
                    // A blank server value keeps the current choice; for example an empty
                    // EmployeePermission leaves "All" in place.
                    EmployeePermission = string.IsNullOrWhiteSpace(result.EmployeePermission) ? EmployeePermission : result.EmployeePermission;
                    TimeCardPermission = string.IsNullOrWhiteSpace(result.TimeCardPermission) ? TimeCardPermission : result.TimeCardPermission;

                    ShowPersonalEditAccess(result.AllowPersonalEdit, result.EmailAddress);

                    if (!string.IsNullOrWhiteSpace(result.EmailAddress))
                    {
                        // Both addresses are trimmed and lower-cased before comparing, so two
                        // addresses that differ only in case or surrounding spaces count as the
                        // signed-in user, and IsPermissionEditable becomes false.
                        IsEditingSelf = result.EmailAddress?.Trim().ToLower() == SettingHelper.SessionData.Email?.Trim().ToLower() ? true : false;
                    }

                    // A null role list is passed on as an empty one.
                    ShowOtherRoles(result.OtherRoles ?? new List<OtherRoleItem>());
                }
            }
            catch (Exception ex)
            {
                await ReportCrashAsync(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected override async Task<bool> SaveRecordAsync(long accountPID, string accountKey)
        {
            // A new manager has no id yet; "0" lets Convert.ToInt64 below produce 0 instead of
            // failing on null.
            if (SelectedManagerID == null)
            {
                SelectedManagerID = "0";
            }

            var managerID = Convert.ToInt64(SelectedManagerID);
            IsLoading = true;
            // IsLoading is set here and not cleared by this method. The invite checkboxes,
            // IsPersonalFieldsEnabled, IsUnlinking and OldEmailAddress all come from the base
            // class.
            return await _managerService.SaveManagerAsync(accountPID, accountKey, managerID, FirstName.Value, LastName.Value, Email.Value, Password.Value, EmployeePermission, TimeCardPermission, MobilePhoneNumber.Value, IsSendEmailInviteChecked, IsSendTextInviteChecked, IsPersonalFieldsEnabled, IsUnlinking, OldEmailAddress);
        }

        protected override async Task<bool> DeleteRecordAsync(long accountPID, string accountKey)
        {
            // Here the id goes through TryConvert with -1 as the fallback, while loading passes 0.
            return await _managerService.DeleteManagerAsync(accountPID, accountKey, TryConvert.ToInt64(SelectedManagerID, -1), FirstName.Value, LastName.Value);
        }
    }
}
