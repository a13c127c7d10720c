/*
 * Builds a single-choice list for a modal picker page. The constructor picks a title from the
 * drop-down type, copies the caller's items into new ListItem objects with SelectedValue flagged
 * for the current choice, can prepend a "no selection" entry, and sets NoData. The view binds to
 * ItemsList, Title, NoData and SelectedItem. Setting SelectedItem hands the item to the caller's
 * callback once and then pops the top modal page. ListTapped makes sure later taps are ignored.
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
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class DropDownMenuViewModel : BaseViewModel
    {
        #region Global
        /// <summary>
        /// Set once in the constructor and read only to choose the title; the item-matching logic
        /// uses the type parameter directly.
        /// </summary>
        private readonly DropDownTypes dropDownType;
        #endregion

        #region Constructor
        /// <summary>
        /// listItem must not be null because it is enumerated directly. When selectedItemId is not
        /// null, the current choice is matched by ID and selectedItemValue is ignored. When it is
        /// null, the match uses display text.
        /// </summary>
        public DropDownMenuViewModel(List<ZenlaNor.Models.Entities.ListItem> listItem,
            DropDownTypes type,
            string selectedItemId,
            string selectedItemValue,
            bool allowClear,
            Action<ZenlaNor.Models.Entities.ListItem> setFunction) : base(null)
        {
            this.dropDownType = type;

            // Known types get a readable title. Any other type falls back to its enum member name
            // through ToString.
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
            List<ZenlaNor.Models.Entities.ListItem> lstListItem = new List<ZenlaNor.Models.Entities.ListItem>();
            // Each kept source item is copied into a fresh ListItem that carries only ID,
            // DisplayValue and SelectedValue. The caller's objects are read but never written.
            foreach (var item in listItem)
            {
                ZenlaNor.Models.Entities.ListItem listItemObj = new ZenlaNor.Models.Entities.ListItem();
                // Items whose DisplayValue is null, empty or whitespace are dropped and never
                // shown.
                if (!string.IsNullOrWhiteSpace(item.DisplayValue))
                {
                    if (selectedItemId != null)
                    {
                        listItemObj.ID = item.ID;
                        listItemObj.DisplayValue = item.DisplayValue;
                        // The IDs are strings compared with ==, which is an exact, case-sensitive
                        // match. If several items share the selected ID, every one of them is
                        // flagged.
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
                        listItemObj.DisplayValue = item.DisplayValue;
                        // For the two day-of-month pickers the item text carries a suffix, so the
                        // suffix is added to the bare value before comparing. For example,
                        // selectedItemValue "15" matches an item displayed as "15 of the Month".
                        if (type == DropDownTypes.PayPeriodFirstStartDay || type == DropDownTypes.PayPeriodSecondStartDay)
                        {
                            if (item.DisplayValue == selectedItemValue + " of the Month")
                            {
                                listItemObj.SelectedValue = true;
                            }
                            else
                            {
                                listItemObj.SelectedValue = false;
                            }
                        }
                        else
                        {
                            // A null selectedItemValue matches nothing here, because every kept
                            // DisplayValue has visible text.
                            if (item.DisplayValue == selectedItemValue)
                            {
                                listItemObj.SelectedValue = true;
                            }
                            else
                            {
                                listItemObj.SelectedValue = false;
                            }
                        }
                        
                        lstListItem.Add(listItemObj);
                    }
                }

            }
            // The clear entry is inserted at index 0, ahead of all copied items, with ID set to
            // the string form of int.MinValue. Its SelectedValue is left unset.
            if (allowClear == true)
            {
                lstListItem.Insert(0, new ZenlaNor.Models.Entities.ListItem { ID = int.MinValue.ToString(), DisplayValue = "no selection" });
            }
            ItemsList = lstListItem;
            // NoData is computed after the clear entry is added. With allowClear it is therefore
            // false even for an empty source: 0 items plus the entry gives a Count of 1.
            NoData = ItemsList.Count == 0;
            // Arms the one-shot guard that ListviewItemSelected checks and clears.
            ListTapped = true;
        }
        #endregion

        #region Commands
        Command _backCommand;
        /// <summary>
        /// Created on first access and reused afterwards. The work is delegated to the base class's
        /// BackCommandAssetCommand.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));
        #endregion

        #region Properties
        private List<ZenlaNor.Models.Entities.ListItem> _itemsList;
        public List<ZenlaNor.Models.Entities.ListItem> ItemsList
        {
            get
            {
                return _itemsList;
            }
            set
            {
                _itemsList = value;
                // The change is raised under a literal name, so renaming the property means
                // updating this string as well.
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
        private bool _listTapped = false;

        public bool ListTapped
        {
            get
            {
                return _listTapped;
            }
            set
            {
                _listTapped = value;
                OnPropertyChanged("ListTapped");
            }
        }

        private ZenlaNor.Models.Entities.ListItem _selectedItem = null;

        public ZenlaNor.Models.Entities.ListItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            // The async handler runs synchronously up to its first await, so SetFunction has
            // already been called when the field is cleared. Raising the change after the reset
            // means a view bound to SelectedItem reads back null instead of the tapped row.
            set
            {
                _selectedItem = value;
                ListviewItemSelected(value);
                this._selectedItem = null;
                OnPropertyChanged("SelectedItem");
            }
        }
        /// <summary>
        /// Callback supplied by the caller that receives the chosen copy. If it is null, the call
        /// is skipped but the page is still popped.
        /// </summary>
        protected Action<ZenlaNor.Models.Entities.ListItem> SetFunction
        {
            get;
            set;
        }
        /// <summary>
        /// Only the first non-null selection after construction has any effect. ListTapped is
        /// cleared before the callback runs, so later or null selections do nothing. The pop
        /// happens after the callback returns and removes whatever page is on top of the modal
        /// stack.
        /// </summary>
        private async Task ListviewItemSelected(ZenlaNor.Models.Entities.ListItem value)
        {
            if (ListTapped == true)
            {
                if (value != null)
                {
                    this.ListTapped = false;
                    this.SetFunction?.Invoke(value);
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
        }

        #endregion
    }
}
