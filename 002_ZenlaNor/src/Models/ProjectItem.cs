/*
 * Represents a project item as a bindable row for list UIs. The fld-prefixed properties hold
 * record data, while the rest hold view state such as visibility, focus, expansion and sizes. Most
 * view-state setters raise PropertyChanged so bound controls refresh, but the plain
 * auto-properties do not notify. An item nests its children in ProjectSubItems, an observable
 * collection that starts empty, and may point to a parent through fldParentProjectItemID.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ZenlaNor.Models
{
    public class ProjectItem : BindableObject
    {
        public long fldProjectItemPID { get; set; }

        public long fldAccountFID { get; set; }

        public long fldProjectGroupFID { get; set; }

        public string fldType { get; set; }

        /// <summary>
        /// fldCode starts as an empty string rather than null, unlike fldName.
        /// </summary>
        public String fldCode { get; set; } = "";

        public string fldName { get; set; }

        /// <summary>
        /// Null means no parent item is recorded, and the class does not keep this value in step
        /// with ProjectSubItems.
        /// </summary>
        public long? fldParentProjectItemID { get; set; }

        private bool _fldActive;
        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged, and the other
        /// notifying setters here behave the same way.
        /// </summary>
        public bool fldActive
        {
            get => _fldActive;
            set
            {
                _fldActive = value;
                OnPropertyChanged(nameof(fldActive));
            }
        }

        private bool _shouldHideActiveCheckbox;
        public bool ShouldHideActiveCheckbox
        {
            get => _shouldHideActiveCheckbox;

            set
            {
                _shouldHideActiveCheckbox = value;
                OnPropertyChanged(nameof(ShouldHideActiveCheckbox));
            }
        }

        //This is for Style binding but we are also using to show/Hide add new button in customerlistpage & projectlistpage from constants in viewModel
        public string CategoryType { get; set; }


        private bool _isNewItemPlaceholder;
        public bool IsNewItemPlaceholder
        {
            get => _isNewItemPlaceholder;
            set
            {
                _isNewItemPlaceholder = value;
                OnPropertyChanged(nameof(IsNewItemPlaceholder));
            }
        }

        private bool _IsSubItemsExpanded;
        public bool IsSubItemsExpanded
        {
            get => _IsSubItemsExpanded;
            set
            {
                _IsSubItemsExpanded = value;
                OnPropertyChanged(nameof(IsSubItemsExpanded));
            }
        }

        private bool _shouldHide;
        public bool ShouldHide
        {
            get => _shouldHide;
            set
            {
                _shouldHide = value;
                OnPropertyChanged(nameof(ShouldHide));
            }
        }

        //This is for focusing entry when clicked add customer when detail of selectedcustomer is open.
        private bool _shouldFocus;
        public bool ShouldFocus
        {
            get => _shouldFocus;
            set
            {
                _shouldFocus = value;
                OnPropertyChanged(nameof(ShouldFocus));
            }
        }

        private bool _ShouldShowDeactivateOption;

        //This is for showing Deactivate and Delete Items when a customer is tapped.
        public bool ShouldShowDeactivateOption
        {
            get => _ShouldShowDeactivateOption;

            set
            {
                _ShouldShowDeactivateOption = value;
                OnPropertyChanged(nameof(ShouldShowDeactivateOption));
            }
        }

        //This is for hiding subitems.
        private bool _manuallyDisabled;
        /// <summary>
        /// Besides its own notification, this setter raises PropertyChanged for fldActive, so
        /// anything bound to fldActive re-reads it whenever ManuallyDisabled is set, even though
        /// fldActive's value is not touched.
        /// </summary>
        public bool ManuallyDisabled
        {
            get => _manuallyDisabled; set
            {
                _manuallyDisabled = value;
                OnPropertyChanged(nameof(ManuallyDisabled));
                OnPropertyChanged(nameof(fldActive));
            }
        }

        //This is for dynamic subItemsListViewHeight.
        private double _subItemsListViewHeight = 90;
        /// <summary>
        /// Starts at 90 until a caller sets a new height.
        /// </summary>
        public double SubItemsListViewHeight
        {
            get => _subItemsListViewHeight; set
            {
                _subItemsListViewHeight = value;
                OnPropertyChanged(nameof(SubItemsListViewHeight));
            }
        }

        //This is for for placeholder on Entry
        public String PlaceholderText { get; set; }

        /// <summary>
        /// Unlike SubItemsListViewHeight, this height starts at zero.
        /// </summary>
        private double _activeCheckBoxLayoutHeight;
        public double ActiveCheckBoxLayoutHeight
        {
            get => _activeCheckBoxLayoutHeight;
            set
            {
                _activeCheckBoxLayoutHeight = value;
                OnPropertyChanged(nameof(ActiveCheckBoxLayoutHeight));
            }
        }

        /// <summary>
        /// Starts as an empty collection, so callers can add children without a null check.
        /// Assigning a new collection raises a ProjectSubItems change, while adding to the existing
        /// one raises only the collection's own events.
        /// </summary>
        private ObservableCollection<ProjectItem> _projectSubItems = new ObservableCollection<ProjectItem>();
        public ObservableCollection<ProjectItem> ProjectSubItems
        {
            get => _projectSubItems;
            set
            {
                _projectSubItems = value;
                OnPropertyChanged(nameof(ProjectSubItems));
            }
        }

        public ProjectItem() { }
    }
}
