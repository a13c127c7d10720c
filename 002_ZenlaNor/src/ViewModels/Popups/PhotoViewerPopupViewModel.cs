/*
 * Backs a popup that shows one attachment and can remove it from a list the caller owns. The
 * caller passes in its attachment collection and its deleted list, and both are changed in place,
 * so the caller sees a removal without any return value. Closing through Done and finishing a
 * removal both run SetFunction and then pop the top popup. A removal that is cancelled or refused
 * returns before Done, so in those cases the popup stays open and the callback does not run.
 */
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Models.Entities;

namespace ZenlaNor.ViewModels.Popups
{
    /// <summary>
    /// Shows one attachment full size; unless read-only it can remove it from the list it came from.
    /// </summary>
    public class PhotoViewerPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// The caller's collection, edited in place; whatever is removed here is gone from the
        /// caller's view too.
        /// </summary>
        private readonly ObservableCollection<Attachment> _attachments;
        private readonly Attachment _selectedAttachment;
        /// <summary>
        /// May be null; then a saved attachment is still removed from the list but is not recorded
        /// anywhere.
        /// </summary>
        private readonly List<Attachment> _deletedAttachments;

        private Command _doneCommand;
        private Command _removeItemCommand;

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(async () => await DoneCommandAssetCommandAsync()));
        public Command RemoveItemCommand => _removeItemCommand ?? (_removeItemCommand = new Command(async () => await RemoveItemCommandAssetCommandAsync()));

        /// <summary>Runs when the viewer closes, so the caller can refresh its attachments.</summary>
        public Action SetFunction { get; }

        /// <summary>
        /// False when the viewer was opened read-only, so the view offers no removal.
        /// </summary>
        public bool ShowRemoveButton { get; }

        public PhotoViewerPopupViewModel(ObservableCollection<Attachment> attachments, Attachment selectedAttachment,
            List<Attachment> deletedAttachments, bool isReadonly, Action setFunction) : base(null)
        {
            _attachments = attachments;
            _selectedAttachment = selectedAttachment;
            _deletedAttachments = deletedAttachments;
            ShowRemoveButton = !isReadonly;
            SetFunction = setFunction;
            // IsLoading starts true only for an attachment in the Existing state; a new or null
            // attachment starts with it false.
            IsLoading = selectedAttachment?.AttachmentState == AttachmentState.Existing;
        }

        private async Task DoneCommandAssetCommandAsync()
        {
            try
            {
                // The callback runs before the pop; if it throws, the pop is skipped and the popup
                // stays open with the error only tracked.
                SetFunction?.Invoke();
                await PopupNavigation.Instance.PopAsync(false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task RemoveItemCommandAssetCommandAsync()
        {
            try
            {
                var att = _selectedAttachment;
                // A missing attachment, a missing list, or an attachment no longer in the list
                // stops here, so a second tap cannot remove or record the same item twice.
                if (att == null || _attachments == null || !_attachments.Contains(att))
                {
                    return;
                }

                // A saved attachment asks first and is remembered for deletion on the server; a new one just leaves the list.
                if (att.AttachmentState == AttachmentState.Existing
                    && !await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to Delete?", "Yes", "Cancel"))
                {
                    return;
                }
                // Only a non-New attachment with a positive AttachmentPID is recorded; for
                // example, a New photo with AttachmentPID 0 is simply dropped from the list.
                if (att.AttachmentState != AttachmentState.New && att.AttachmentPID > 0)
                {
                    _deletedAttachments?.Add(att);
                }
                // Removal happens before Done, so SetFunction already sees the shortened list.
                _attachments.Remove(att);
                await DoneCommandAssetCommandAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
