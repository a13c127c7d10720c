/*
 * Builds the data for a modal drop-down of PtoTypeList items, with a title chosen from the
 * DropDownTypes value. The constructor copies every item that has a non-blank label into a fresh
 * list, marks the ones whose label equals the current selection, and sets NoData when nothing is
 * left. Picking an item goes through SelectedItem, which passes the item to the caller's callback
 * and then closes the modal. The callback is the only route by which the choice reaches the
 * calling screen.
 */
using ZenlaNor.Enums;
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Core
{
    public class DropDownPTOTypeListViewModel : BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Set once in the constructor and used only to pick Title.
        /// </summary>
        private readonly DropDownTypes dropDownType;
        private List<PtoTypeList> _itemsList;
        private bool _noData;
        private string _title;
        private Command _backCommand;
        private PtoTypeList _selectedItem;
        #endregion

        #region Command Methods
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () =>
        {
            await BackCommandAssetCommand();
        }));
        #endregion

        #region Properties
        public List<PtoTypeList> ItemsList
        {
            get { return _itemsList; }
            set
            {
                _itemsList = value;
                OnPropertyChanged("ItemsList");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(TitlePropertyName);
            }
        }

        public bool NoData
        {
            get { return _noData; }
            set
            {
                _noData = value;
                OnPropertyChanged("NoData");
            }
        }

        public PtoTypeList SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // The handler runs with the value passed in; a null value, as when the list
                // deselects, does nothing.
                ListviewItemSelected(value);
                // Clearing the field means the binding is told the selection is empty, so no row
                // stays selected; the chosen item survives only through the callback.
                _selectedItem = null;
                OnPropertyChanged("SelectedItem");
            }
        }
        #endregion

        #region  Constructors  
        /// <summary>
        /// listItem must not be null because it is enumerated directly; setFunction may be null.
        /// </summary>
        public DropDownPTOTypeListViewModel(List<PtoTypeList> listItem, DropDownTypes type, string SelectedType, Action<PtoTypeList> setFunction):base()
        {
            dropDownType = type;
            if (dropDownType == DropDownTypes.EmployeePermission)
            {
                Title = "Employee Permission";
            }
            else if (dropDownType == DropDownTypes.PayPeriod)
            {
                Title = "Pay Period";
            }
            else if (dropDownType == DropDownTypes.PTOType)
            {
                Title = "PTO Type";
            }
            else if (dropDownType == DropDownTypes.PunchRounding)
            {
                Title = "Punch Rounding";
            }
            else if (dropDownType == DropDownTypes.TimeCardPermission)
            {
                Title = "Time Card Permission";
            }
            else if (dropDownType == DropDownTypes.TimeZone)
            {
                Title = "Time Zone";
            }
            else if (dropDownType == DropDownTypes.PayPeriodSecondStartDay)
            {
                Title = "1st Day, 2nd Period";
            }
            else if (dropDownType == DropDownTypes.PayPeriodFirstStartDay)
            {
                Title = "Day Of Month";
            }
            else if (dropDownType == DropDownTypes.StartDayOfWeek)
            {
                Title = "Start Day Of Week";
            }
            else if (dropDownType == DropDownTypes.PayPeriodFromThru)
            {
                Title = "Pay Period From Thru";
            }
            else if (dropDownType == DropDownTypes.ScheduleFromThru)
            {
                Title = "Schedule From Thru";
            }
            else
            {
                // Any type not listed above uses the enum member's name as its title.
                Title = dropDownType.ToString();
            }
            SetFunction = setFunction;
            List<PtoTypeList> newList = new List<PtoTypeList>();
            foreach (PtoTypeList item in listItem)
            {
                // Items with null, empty or whitespace labels are dropped, since selection is
                // matched on the label.
                if (!string.IsNullOrWhiteSpace(item.PTOTypeLabel))
                {
                    // Fresh copies are used, so setting SelectedValue here leaves the caller's
                    // items in listItem unchanged.
                    PtoTypeList newitem = new PtoTypeList();
                    newitem.AccountID = item.AccountID;
                    newitem.PTOType = item.PTOType;
                    newitem.PTOTypeLabel = item.PTOTypeLabel;
                    newitem.PTOMode = item.PTOMode;
                    // The comparison is exact and case-sensitive. If several items share the
                    // selected label, each is marked. A null SelectedType marks none, because
                    // blank labels were already filtered out.
                    if (item.PTOTypeLabel == SelectedType)
                    {
                        newitem.SelectedValue = true;
                    }
                    else
                    {
                        newitem.SelectedValue = false;
                    }
                    newList.Add(newitem);
                }

            }
            ItemsList = newList;
            // NoData is true when the input was empty or every label was blank; for example,
            // labels "A", " " and null leave one item, so NoData is false.
            if (ItemsList.Count == 0)
            {
                NoData = true;
            }
            else
            {
                NoData = false;
            }
        }
        #endregion
        #region Protected Properties
        protected Action<PtoTypeList> SetFunction
        {
            get;
            set;
        }

        #endregion  
        #region Private Methods
        /// <summary>
        /// Runs as async void from the property setter, so the setter returns without waiting for
        /// the modal to close.
        /// </summary>
        async void ListviewItemSelected(PtoTypeList value)
        {
            if (value != null)
            {
                // With no callback the choice is discarded, but the modal still closes.
                SetFunction?.Invoke(value);
                await App.Current.MainPage.Navigation.PopModalAsync();
            }
        }
        #endregion  
    }
}
