/*
 * Shows a popup for managing attachments, backed by a view model built from the constructor's
 * arguments. Closing it by a background tap or the back button first runs the view model's
 * SetFunction callback, if one was given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenlaNor.Enums;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAttachmentsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AddAttachmentsPopup(ObservableCollection<Attachment> attachments, List<Attachment> deletedAttachments,
            AttachmentCategoryType categoryType, long recordFID, bool isReadonly, bool isCaptureOnly,
            Action setFunction, bool isFromEditPunchPage)
        {
            InitializeComponent();
            // The view model takes the attachment collection, the deleted list and the callback as
            // passed in, and serves as the page's binding context.
            BindingContext = new AddAttachmentPopupViewModel(attachments, deletedAttachments, categoryType,
                recordFID, isReadonly, isCaptureOnly, setFunction, isFromEditPunchPage);
        }
        protected override bool OnBackgroundClicked()
        {
            ((AddAttachmentPopupViewModel)Content.BindingContext).SetFunction?.Invoke();
            return base.OnBackgroundClicked();
        }
        protected override bool OnBackButtonPressed()
        {
            ((AddAttachmentPopupViewModel)Content.BindingContext).SetFunction?.Invoke();
            // The task is discarded, so every open popup starts closing without animation and
            // without waiting before the base handler runs.
            _ = PopupNavigation.Instance.PopAllAsync(false);
            return base.OnBackButtonPressed();
        }
    }
}
