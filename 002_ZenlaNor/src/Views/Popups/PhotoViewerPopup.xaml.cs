/*
 * Shows one attachment's image in a popup, hands the attachment collections, read-only flag and
 * caller callback to its view model, and runs that callback when the popup is dismissed by a
 * background tap or the back button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaNor.Models.Entities;
using ZenlaNor.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;

namespace ZenlaNor.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewerPopup : PopupPage
    {
        public PhotoViewerPopup(ObservableCollection<Attachment> attachments, Attachment selectedAttachment, List<Attachment> deletedAttachments, bool isReadonly, Action setFunction) {
            InitializeComponent();
            BindingContext = new PhotoViewerPopupViewModel(attachments, selectedAttachment, deletedAttachments, isReadonly, setFunction);
            // Existing attachments load from their pre-signed URL; any other state uses the
            // attachment's own display image source.
            photo.Source = selectedAttachment.AttachmentState == AttachmentState.Existing
                ? selectedAttachment.PreSignedUrl
                : selectedAttachment.DisplayImageSource;
        }
        protected override void OnAppearing() {
            // Ties the image's loading state to the view model's IsLoading.
            photo.SetBinding(Image.IsLoadingProperty, nameof(PhotoViewerPopupViewModel.IsLoading));
            base.OnAppearing();
        }

        /// <summary>
        /// Runs the caller's callback, if one was given, before the base background-tap handling.
        /// </summary>
        protected override bool OnBackgroundClicked() {
            ((PhotoViewerPopupViewModel)Content.BindingContext).SetFunction?.Invoke();
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed() {
            ((PhotoViewerPopupViewModel)Content.BindingContext).SetFunction?.Invoke();
            // After the callback, every open popup is popped without animation; the task is not
            // awaited.
            _ = PopupNavigation.Instance.PopAllAsync(false);
            return base.OnBackButtonPressed();
        }
    }
}
