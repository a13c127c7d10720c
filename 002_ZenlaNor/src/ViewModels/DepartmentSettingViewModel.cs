/*
 * Connects the add-or-edit department form to the department service for the base class
 * CodeNameSettingViewModel. The constructor gets the service, then passes OpenRecord a flag for
 * whether a department was given and a deferred way to read its ID. The overrides give the base
 * class the name and code entries, the record ID, the edit flag, and the calls that fetch, show,
 * save and delete a department.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Interfaces;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views;
using RulesEngine.Base;
using RulesEngine.Rules;
using Xamarin.Forms;
namespace ZenlaNor.ViewModels
{
    
    /// <summary>
    /// View model for the add or edit department page. A non-null department opens it in edit mode and
    /// loads that department from the server; null opens an empty add form.
    /// </summary>
    public class DepartmentSettingViewModel : CodeNameSettingViewModel<Department>
    {
        private readonly IDepartment _departmentService;
        /// <summary>
        /// Both entries start as empty objects, so NameEntry and CodeEntry are never null, even
        /// before any department is shown.
        /// </summary>
        private ValidatableObject<string> _departmentName = new ValidatableObject<string>();
        private ValidatableObject<string> _departmentCode = new ValidatableObject<string>();
        /// <summary>
        /// This stays at its default of 0 until ShowRecord or a caller sets it, and SaveRecordAsync
        /// and DeleteRecordAsync send whatever it holds.
        /// </summary>
        private long _departmentID;
        private bool _isDepartmentEdit;
        public ValidatableObject<string> DepartmentName
        {
            get => _departmentName;
            set
            {
                _departmentName = value;
                OnPropertyChanged(nameof(DepartmentName));
            }
        }

        public ValidatableObject<string> DepartmentCode
        {
            get => _departmentCode;
            set
            {
                _departmentCode = value;
                OnPropertyChanged(nameof(DepartmentCode));
            }
        }

        public long DepartmentID
        {
            get => _departmentID;
            set
            {
                _departmentID = value;
                OnPropertyChanged(nameof(DepartmentID));
            }
        }

        public bool IsDepartmentEdit
        {
            get => _isDepartmentEdit;
            set
            {
                _isDepartmentEdit = value;
                OnPropertyChanged(nameof(IsDepartmentEdit));
            }
        }

        protected override string KindName => "Department";

        protected override ValidatableObject<string> NameEntry => DepartmentName;

        protected override ValidatableObject<string> CodeEntry => DepartmentCode;

        protected override long RecordID => DepartmentID;

        protected override bool IsEdited => IsDepartmentEdit;

        public DepartmentSettingViewModel(Department department)
        {
            _departmentService = DependencyService.Get<IDepartment>();
            // The ID is read inside a lambda, so a null department is not dereferenced while the
            // constructor runs.
            OpenRecord(department != null, () => TryConvert.ToInt64(department.DepartmentID));
        }

        protected override Task<Department> GetRecordByIdAsync(long companyPid, string rememberKey, long departmentId)
        {
            return _departmentService.GetDepartmentByIdAsync(companyPid, rememberKey, departmentId);
        }

        protected override void ShowRecord(Department result)
        {
            DepartmentName.Value = result.DepartmentName;
            DepartmentCode.Value = result.DepartmentCode;
            // Storing the fetched ID here means later save and delete calls use the server's ID
            // for this department.
            DepartmentID = TryConvert.ToInt64(result.DepartmentID);
        }

        protected override Task<bool> SaveRecordAsync(long companyPid, string rememberKey)
        {
            // The ID is sent together with the name and code values currently in the form.
            return _departmentService.SaveDepartmentAsync(companyPid, rememberKey, DepartmentID, DepartmentName.Value, DepartmentCode.Value);
        }

        protected override Task<bool> DeleteRecordAsync(long companyPid, string rememberKey)
        {
            return _departmentService.DeleteDepartmentAsync(companyPid, rememberKey, DepartmentID);
        }
    }
}
