using System;
using ZenlaNor.Enums;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// File attached to a record, kept with its storage key, local path and display sources so it
    /// can be shown before or after upload.
    /// </summary>
    public class Attachment : BindableObject
    {
        public long AttachmentPID { get; set; }
        public long AccountFID { get; set; }

        public string AccountKey { get; set; }
        public long AdministratorFID { get; set; }
        public long ManagerFID { get; set; }
        public long EmployeeFID { get; set; }
        public AttachmentCategoryType CategoryType { get; set; }
        public long RecordFID { get; set; }
        public string AwsKey { get; set; }
        public string LocalFilePath { get; set; }
        public string OriginalFileName { get; set; }
        public string FileName { get; set; }
        public string OriginalFileExtension { get; set; }
        /// <summary>
        /// Null when the size is not known.
        /// </summary>
        public int? OriginalFileSize { get; set; }
        public DateTime AttachedDateTime { get; set; }
        public string Description { get; set; }

        //Either image uploaded succesfully or not.
        public bool IsUploadToAwsSuccess { get; set; }
        /// <summary>
        /// Presigned urls for aws storage, to get image as stream.
        /// </summary>
        public string PreSignedUrl { get; set; }
        /// <summary>
        /// Presigned url for the thumbnail, kept apart from the full image url.
        /// </summary>
        public string PreSignedUrlThumb { get; set; }
        /// <summary>
        /// Actual image source is based on requirement, at times, we may need to show attachment before server update
        /// or from local blob, server or from Aws storage.
        /// </summary>
        public string DisplayImageSource { get; set; }
        /// <summary>
        /// Thumbnail counterpart of DisplayImageSource.
        /// </summary>
        public string DisplayImageSourceThumb { get; set; }

        /// <summary>
        /// Deletebutton Visibility.
        /// Added this as A temporary variale as we don't have any other way to hide so he X button
        /// For View or Approve Employee Time in management View Summary or Approve Journal.
        /// </summary>
        private bool _isDeleteButtonVisible;
        /// <summary>
        /// Only this property raises change notifications, so it is the only one that refreshes a
        /// bound view when changed.
        /// </summary>
        public bool IsDeleteButtonVisible
        {
            get => _isDeleteButtonVisible;
            set
            {
                _isDeleteButtonVisible = value;
                OnPropertyChanged(nameof(IsDeleteButtonVisible));
            }
        }

        /// <summary>
        /// Starts as UnKnown until the attachment's state is set.
        /// </summary>
        public AttachmentState AttachmentState { get; set; } = AttachmentState.UnKnown;

        public Attachment() { }

        /// <summary>
        /// Field by field copy so the copy can be edited without touching the original. Any new
        /// property must be added here or it will be lost in copies. Throws if original is null.
        /// </summary>
        public static Attachment CreateAttachmentCopy(Attachment original)
        {
            var copy = new Attachment();
            copy.AttachmentPID = original.AttachmentPID;
            copy.AccountFID = original.AccountFID;
            copy.AccountKey = original.AccountKey;
            copy.AdministratorFID = original.AdministratorFID;
            copy.ManagerFID = original.ManagerFID;
            copy.EmployeeFID = original.EmployeeFID;
            copy.CategoryType = original.CategoryType;
            copy.RecordFID = original.RecordFID;
            copy.AwsKey = original.AwsKey;
            copy.LocalFilePath = original.LocalFilePath;
            copy.OriginalFileName = original.OriginalFileName;
            copy.FileName = original.FileName;
            copy.OriginalFileExtension = original.OriginalFileExtension;
            copy.OriginalFileSize = original.OriginalFileSize;
            copy.AttachedDateTime = original.AttachedDateTime;
            copy.Description = original.Description;
            copy.IsUploadToAwsSuccess = original.IsUploadToAwsSuccess;
            copy.PreSignedUrl = original.PreSignedUrl;
            copy.PreSignedUrlThumb = original.PreSignedUrlThumb;
            copy.DisplayImageSource = original.DisplayImageSource;
            copy.DisplayImageSourceThumb = original.DisplayImageSourceThumb;
            copy.AttachmentState = original.AttachmentState;
            copy.IsDeleteButtonVisible = original.IsDeleteButtonVisible;
            return copy;
        }
    }
}
