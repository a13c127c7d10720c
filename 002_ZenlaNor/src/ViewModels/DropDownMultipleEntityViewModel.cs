/*
 * Builds a single-choice list of ProjectCostingSubListItem entries, identified by ID and shown by
 * Name, for a modal picker page. The constructor chooses a title from the drop-down type, copies
 * the named items with SelectedValue flagged for the current choice, can prepend a "no selection"
 * entry, and sets NoData. Setting SelectedItem passes the item to the caller's callback once and
 * then closes the top modal page. The _itemChosen flag blocks repeat handling.
 */
using ZenlaNor.Enums;
using ZenlaNor.Models;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels;
using ZenlaNor.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class DropDownMultipleEntityViewModel:BaseViewModel
    {
        #region Global
        /// <summary>
        /// Assigned once in the constructor and used only to pick the title.
        /// </summary>
        private readonly DropDownTypes dropDownType;

        #endregion

        #region Constructor
        /// <summary>
        /// SublistItem must not be null because it is enumerated directly. A non-null
        /// selectedItemId takes priority and matches by ID. Otherwise selectedItemValue is matched
        /// against Name.
        /// </summary>
        public DropDownMultipleEntityViewModel(List<ZenlaNor.Models.Entities.ProjectCostingSubListItem> SublistItem,
            DropDownTypes type,
            string selectedItemId,
            string selectedItemValue, bool allowClear,
            Action<ZenlaNor.Models.Entities.ProjectCostingSubListItem> setFunction) : base(null)
        {
            this.dropDownType = type;

            // Recognised types map to fixed titles. Any other type shows its enum member name.
            if (this.dropDownType == DropDownTypes.EmployeePermission)
            {
                this.Title = "Employee Permission";
            }
            else if (this.dropDownType == DropDownTypes.PayPeriod)
            {
                this.Title = "Pay Period";
            }
            else if (this.dropDownType == DropDownTypes.PTOType)
            {
                this.Title = "PTO Type";
            }
            else if (this.dropDownType == DropDownTypes.PunchRounding)
            {
                this.Title = "Punch Rounding";
            }
            else if (this.dropDownType == DropDownTypes.TimeCardPermission)
            {
                this.Title = "Time Card Permission";
            }
            else if (this.dropDownType == DropDownTypes.TimeZone)
            {
                this.Title = "Time Zone";
            }
            else if (this.dropDownType == DropDownTypes.PayPeriodSecondStartDay)
            {
                this.Title = "1st Day, 2nd Period";
            }
            else if (this.dropDownType == DropDownTypes.PayPeriodFirstStartDay)
            {
                this.Title = "Day Of Month";
            }
            else if (this.dropDownType == DropDownTypes.StartDayOfWeek)
            {
                this.Title = "Start Day Of Week";
            }
            else if (this.dropDownType == DropDownTypes.PayPeriodFromThru)
            {
                this.Title = "Pay Period From Thru";
            }
            else if (dropDownType == DropDownTypes.ScheduleFromThru)
            {
                this.Title = "Schedule From Thru";
            }
            else
            {
                this.Title = this.dropDownType.ToString();
            }

            this.SetFunction = setFunction;
            List<ZenlaNor.Models.Entities.ProjectCostingSubListItem> lstListItem = new List<ZenlaNor.Models.Entities.ProjectCostingSubListItem>();
            // Each item with a non-blank Name is copied into a new object holding only ID, Name
            // and SelectedValue. Items with a null, empty or whitespace Name are skipped.
            foreach (var item in SublistItem)
            {
                ZenlaNor.Models.Entities.ProjectCostingSubListItem listItemObj = new ZenlaNor.Models.Entities.ProjectCostingSubListItem();
                if (!string.IsNullOrWhiteSpace(item.Name))
                {
                    if (selectedItemId != null)
                    {
                        listItemObj.ID = item.ID;
                        listItemObj.Name = item.Name;
                        // This is an exact, case-sensitive string comparison. Duplicate IDs would
                        // all be flagged as selected.
                        if (item.ID == selectedItemId)
                        {
                            listItemObj.SelectedValue = true;
                        }
                        else
                        {
                            listItemObj.SelectedValue = false;
                        }

                        lstListItem.Add(listItemObj);
                    }
                    else
                    {
                        listItemObj.ID = item.ID;
                        listItemObj.Name = item.Name;
                        // Names are compared as given, with no suffix added, for every drop-down
                        // type including the pay-period start-day ones. A null selectedItemValue
                        // matches nothing, since every kept Name has text.
                        if (item.Name == selectedItemValue)
                        {
                            listItemObj.SelectedValue = true;
                        }
                        else
                        {
                            listItemObj.SelectedValue = false;
                        }
                        lstListItem.Add(listItemObj);
                    }
                }
            }
            // The clear entry goes first, with the string form of int.MinValue as its ID. Its
            // SelectedValue is not set.
            if (allowClear == true)
            {
                lstListItem.Insert(0, new ZenlaNor.Models.Entities.ProjectCostingSubListItem { ID = int.MinValue.ToString(), Name = "no selection" });
            }
            ItemsList = lstListItem;

            // The count includes any clear entry. An empty source with allowClear therefore gives
            // a Count of 1 and NoData false.
            if (ItemsList.Count == 0) { NoData = true; return; }
            NoData = false;

        }
        #endregion

        #region Commands
        Command _backCommand;
        /// <summary>
        /// Built lazily on first read and cached in _backCommand.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        #endregion

        #region Properties
        private List<ZenlaNor.Models.Entities.ProjectCostingSubListItem> _itemsList;
        public List<ZenlaNor.Models.Entities.ProjectCostingSubListItem> ItemsList
        {
            get
            {
                return _itemsList;
            }
            set
            {
                _itemsList = value;
                OnPropertyChanged("ItemsList");
            }
        }

        private string _title;
        public string Title
        {
            get => _title; set
            {
                _title = value;
                OnPropertyChanged(TitlePropertyName);
            }
        }

        private bool _noData;
        public bool NoData
        {
            get => _noData;
            set
            {
                _noData = value;
                OnPropertyChanged("NoData");
            }
        }
        private ZenlaNor.Models.Entities.ProjectCostingSubListItem _selectedItem = null;

        public ZenlaNor.Models.Entities.ProjectCostingSubListItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            // ListviewItemSelected runs synchronously until its first await, so the callback has
            // already fired when the field is reset. The property then reports null to the view.
            set
            {
                _selectedItem = value;
                ListviewItemSelected(value);
                this._selectedItem = null;
                OnPropertyChanged("SelectedItem");
            }
        }
        /// <summary>
        /// Receives the chosen copy. When it is null, the selection still closes the page.
        /// </summary>
        protected Action<ZenlaNor.Models.Entities.ProjectCostingSubListItem> SetFunction
        {
            get;
            set;
        }
        /// <summary>
        /// Starts false and is set once, never reset, so each instance handles at most one
        /// selection.
        /// </summary>
        private bool _itemChosen;
        /// <summary>
        /// Only the first non-null selection is handled. It calls SetFunction and then
        /// pops the topmost modal page.
        /// </summary>
        private async void ListviewItemSelected(ZenlaNor.Models.Entities.ProjectCostingSubListItem value)
        {
            // The flag is set before the callback and the awaited pop. A second selection arriving
            // while the pop is still pending is therefore ignored.
            if (value != null && !_itemChosen)
            {
                _itemChosen = true;
                this.SetFunction?.Invoke(value);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        #endregion
    }
}
