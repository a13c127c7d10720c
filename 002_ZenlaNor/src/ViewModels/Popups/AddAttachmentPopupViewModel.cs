/*
 * Backs a popup for viewing and adding photo attachments to one record, working directly on the
 * attachment collection and deleted list handed in by the caller, so every add or remove changes
 * the caller's own objects. The constructor reads the account and role IDs from the first stored
 * auth-data entry, and every new Attachment is stamped with them. Capture and pick commands check
 * the four-item limit and the platform permission, then append New attachments. After any photos
 * are returned, they call DoneCommandAssetCommand, which closes all popups and invokes SetFunction
 * so the caller can react to the changed collections. Removing an item asks for confirmation only
 * for Existing attachments, and it records stored ones in DeletedAttachments.
 */
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

using Microsoft.AppCenter.Crashes;
using NativeMedia;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;


namespace ZenlaNor.ViewModels.Popups
{
    public class AddAttachmentPopupViewModel : BaseViewModel
    {
        private Command _backCommand;
        private Command _doneCommand;
        private Command _capturePhotoCommand;
        private Command _pickPhotoCommand;
        private Command _removeItemCommand;
        private bool _isListSelected;
        private bool _isCapturePickButtonsVisible;
        private bool _isPickPhotoVisible;
        private Attachment _attachmentSelectedItem;
        private ObservableCollection<Attachment> _attachments;
        private double _attachmentListHeight;
        /// <summary>
        /// Parsed from fldAccountPID of the first auth-data entry and written as AccountFID on
        /// every attachment this model creates.
        /// </summary>
        private long _accountId;

        /// <summary>
        /// Role-dependent IDs set by the constructor. Each stays 0 unless the user's role selects
        /// its branch, so most of them are 0 for any given user.
        /// </summary>
        private long _additionalAdminID;
        private long _accountUserId;
        private long _administratorId;
        private long _managerId;
        private long _employeeId;

        /// <summary>
        /// Each command is built on first access and cached in its backing field, so bindings
        /// always receive the same instance.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () =>
        {
            await BackCommandAssetCommand();
        }));

        public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(async () =>
        {
            await DoneCommandAssetCommand();
        }));

        public Command CapturePhotoCommand => _capturePhotoCommand ?? (_capturePhotoCommand = new Command(async () =>
        {
            await CapturePhotoCommandAssetCommandAsync();
        }));
        
        public Command PickPhotoCommand => _pickPhotoCommand ?? (_pickPhotoCommand = new Command(async () =>
        {
            await PickPhotoCommandAssetCommandAsync();
        }));

        /// <summary>
        /// The command parameter is passed through untyped and cast to Attachment inside the
        /// handler.
        /// </summary>
        public Command RemoveItemCommand => _removeItemCommand ?? (_removeItemCommand = new Command(async (attachment) =>
        {
            await RemoveItemCommandAssetCommandAsync(attachment);
        }));

        public bool IsListSelected
        {
            get => _isListSelected;
            set
            {
                // Notifies only on a real change, so assigning the current value raises no
                // PropertyChanged.
                if (value != _isListSelected)
                {
                    _isListSelected = value;
                    OnPropertyChanged(nameof(IsListSelected));
                }
            }
        }

        public bool IsCapturePickButtonsVisible
        {
            get => _isCapturePickButtonsVisible;
            set
            {
                if (value != _isCapturePickButtonsVisible)
                {
                    _isCapturePickButtonsVisible = value;
                    OnPropertyChanged(nameof(IsCapturePickButtonsVisible));
                }
            }
        }

        public bool IsPickPhotoVisible
        {
            get => _isPickPhotoVisible;
            set
            {
                if (value != _isPickPhotoVisible)
                {
                    _isPickPhotoVisible = value;
                    OnPropertyChanged(nameof(IsPickPhotoVisible));
                }
            }
        }
        
        /// <summary>
        /// The tapped item is handed to AttachmentListviewItemSelected and then the field is
        /// cleared before notifying. The value the view reads back after any selection is therefore
        /// null.
        /// </summary>
        public Attachment AttachmentSelectedItem
        {
            get => _attachmentSelectedItem;
            set
            {
                _attachmentSelectedItem = value;
                AttachmentListviewItemSelected(value);
                _attachmentSelectedItem = null;
                OnPropertyChanged(nameof(AttachmentSelectedItem));
            }
        }

        /// <summary>
        /// Unlike the bool properties, this setter notifies even when the same collection is
        /// assigned again.
        /// </summary>
        public ObservableCollection<Attachment> Attachments
        {
            get => _attachments;
            set
            {
                _attachments = value;
                OnPropertyChanged(nameof(Attachments));
            }

        }

        public double AttachmentListHeight
        {
            get => _attachmentListHeight;
            set
            {
                _attachmentListHeight = value;
                OnPropertyChanged(nameof(AttachmentListHeight));
            }

        }

        /// <summary>
        /// Holds attachments removed by the user that were already stored: state other than New and
        /// AttachmentPID greater than 0.
        /// </summary>
        public List<Attachment> DeletedAttachments { get; set; }
        public AttachmentCategoryType CategoryType { get; set; }
        public long RecordFID { get; set; }
        public bool IsReadonly { get; set; }
        public bool IsCaptureOnly { get; set; }
        public bool IsFromEditPunchPage { get; set; }

        /// <summary>
        /// Callback run by DoneCommandAssetCommand after popups close. A null value is skipped
        /// through the null-conditional call.
        /// </summary>
        public Action SetFunction { get; set; }

        private string _accountKey = "";

        private string _userRole = "";

        /// <summary>
        /// Extensions are lowercase and have no leading dot, so callers must lowercase and strip
        /// the dot before calling Contains.
        /// </summary>
        List<string> supportedImageTypes = new List<string>(new[] {"jpg", "jpeg", "png", "gif", "svg", "tiff", "avif", "webp"});

        /// <summary>
        /// The collections are stored by reference, not copied, so this model and its caller share
        /// them.
        /// </summary>
        public AddAttachmentPopupViewModel(ObservableCollection<Attachment> attachments,
                                            List<Attachment> deletedAttachments,
                                            AttachmentCategoryType categoryType,
                                            long recordFID,
                                            bool isReadonly,
                                            bool isCaptureOnly,
                                            Action setFunction,
                                            bool isFromEditPunchPage) : base(null)
        {
            Attachments = attachments;
            DeletedAttachments = deletedAttachments;
            CategoryType = categoryType;
            RecordFID = recordFID;
            IsReadonly = isReadonly;
            IsFromEditPunchPage = isFromEditPunchPage;
            SetFunction = setFunction;

            // Only consulted when the popup is not opened from the edit punch page.
            int attachmentRule = SettingHelper.PhotoAttachmentRule;

            // From the edit punch page both buttons always show. Otherwise the gallery button is
            // hidden when the rule equals OnCameraOnly: with that rule, capture stays visible and
            // pick is hidden.
            if (isFromEditPunchPage)
            {
                IsCapturePickButtonsVisible = true;
                IsPickPhotoVisible = true;
            }
            else
            {
                IsCapturePickButtonsVisible = true;
                IsPickPhotoVisible = attachmentRule == (int)PhotoAttachmentRule.OnCameraOnly ? false : true;
            }
            


            // Initializes the media plugin before the commands query IsCameraAvailable,
            // IsTakePhotoSupported or IsPickPhotoSupported.
            CrossMedia.Current.Initialize();
            
            // Only index 0 of AccountAuthData is read, so the auth data must hold at least one
            // entry when this popup is built.
            _accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
            _accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
            _userRole = SettingHelper.AccountAuthData[0].UserRole;

            _additionalAdminID = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAdditionalAdminPID);

            // Role matching uses a case-sensitive Contains against the lowercased enum name, so a
            // role such as "admin" matches Admin. Branches are tried in the order admin, manager,
            // employee, and the first match wins.
            if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
            {
                // An admin with an additional admin ID above 0 gets _administratorId. Otherwise
                // the account ID becomes _accountUserId, which is the value new attachments carry
                // as AdministratorFID.
                if (_additionalAdminID > 0)
                {
                    _administratorId = _additionalAdminID;
                }
                else
                {
                    _accountUserId = _accountId;
                }
            }
            else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
            {
                _managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
            }
            else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
            {
                _employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
            }

        }

        /// <summary>
        /// Checks the limit, camera availability and permission in that order, then takes one
        /// photo. A non-null result closes the popups, appends a New attachment and runs the done
        /// step; a null result leaves everything unchanged.
        /// </summary>
        private async Task CapturePhotoCommandAssetCommandAsync()
        {
            try
            {
                // The limit counts every item in the collection, stored or new. With 4 present,
                // the user is told and nothing further runs.
                if (Attachments.Count >= 4)
                {
                    await Application.Current.MainPage.DisplayAlert("",
                                      "Max 4 attachments allowed limit reached.", "Ok");
                    return;
                }

                


                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("", "No Camera available. Please check camera settings for ZenlaNor.", "Ok");
                    return;
                }

                // Permission is requested only when it is not already granted. A refusal after the
                // request ends the command with a message and no capture.
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                if(cameraStatus!=PermissionStatus.Granted)
                {   
                    var results = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                    if(results!=PermissionStatus.Granted)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Unable to access camera. Please go to your device's camera settings and ensure that permission is granted to ZenlaNor.", "Ok");
                        return;    
                    }
                }

                // Set only after all checks pass. The finally block clears it on every exit,
                // including early returns and exceptions.
                IsLoading = true;

                var capturePhotoFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                
                if (capturePhotoFile != null)
                {
                    // Popups close before the attachment is added. DoneCommandAssetCommand then
                    // finds an empty stack and skips its own pop.
                    await PopupNavigation.Instance.PopAllAsync(false);

                    // Refresh makes FileInfo read the file's current state, so Length reflects the
                    // photo the camera just wrote.
                    var path = new FileInfo(capturePhotoFile.Path);
                    path.Refresh();
                    // FileName is a fresh GUID plus FileInfo.Extension, which keeps its dot: a
                    // path ending ".jpg" gives "<guid>.jpg" and OriginalFileExtension "jpg".
                    // OriginalFileName is the fixed text "camera-app". The state is New, so
                    // removal later skips the confirmation dialog.
                    Attachments.Add(new Attachment
                    {
                        AccountFID = _accountId,
                        AccountKey = _accountKey,
                        AdministratorFID = _accountUserId,
                        ManagerFID = _managerId,
                        EmployeeFID = _employeeId,
                        CategoryType = CategoryType,
                        RecordFID = this.RecordFID,
                        DisplayImageSource = capturePhotoFile.Path,
                        DisplayImageSourceThumb = capturePhotoFile.Path, 
                        LocalFilePath = capturePhotoFile.Path,
                        FileName = String.Format("{0}{1}", Guid.NewGuid(), path.Extension),
                        OriginalFileName = "camera-app",
                        OriginalFileExtension = path.Extension.Replace(".", ""),
                        OriginalFileSize = (int)path.Length,
                        AttachedDateTime = DateTime.UtcNow,
                        AttachmentState = AttachmentState.New,
                        IsDeleteButtonVisible = !IsReadonly
                    });

                    await DoneCommandAssetCommand();
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center Crashes and swallowed, so the user sees no
                // message.
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
            
        }

        /// <summary>
        /// Existing attachments are removed only after the user confirms, while New ones are
        /// removed at once. Stored attachments that are removed also go into DeletedAttachments, so
        /// the caller sees them in both places.
        /// </summary>
        private async Task RemoveItemCommandAssetCommandAsync(object attachment)
        {
            try
            {
                Attachment att = null;
                var isConfirmed = false;
                if (attachment != null)
                {
                    att = (Attachment)attachment;
                }

                // For a state that is neither Existing nor New, isConfirmed stays false and the
                // item is kept.
                if (att.AttachmentState == AttachmentState.Existing)
                    isConfirmed = await Application.Current.MainPage.DisplayAlert("", "Are you sure you want to Delete?", "Yes", "Cancel");

                if (isConfirmed || att.AttachmentState == AttachmentState.New)
                {
                    // Contains guards the removal, so an item that is not in the collection
                    // changes neither list.
                    if (attachment != null && Attachments.Contains(att))
                    {
                        if (att.AttachmentState != AttachmentState.New && att.AttachmentPID > 0)
                        {
                            DeletedAttachments.Add(att);
                        }
                        Attachments.Remove(att);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs the same limit and permission checks as capture, then splits by platform. iOS uses
        /// MediaGallery and copies each file into the cache; other platforms use CrossMedia and
        /// keep the picked path.
        /// </summary>
        private async Task PickPhotoCommandAssetCommandAsync()
        {
            try
            {

                if (Attachments.Count >= 4)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Max 4 attachments allowed limit reached.", "Ok");
                    return;
                }

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("",
                                      "Selecting photo from gallery not supported. Please check settings.", "Ok");
                    return;
                }

                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
                if(cameraStatus!=PermissionStatus.Granted)
                {   
                    var results = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
                    if(results!=PermissionStatus.Granted)
                    {
                        await Application.Current.MainPage.DisplayAlert("", "Unable to access Photos. Please go to your device's Photos settings and ensure that permission is granted to ZenlaNor.", "Ok");
                        return;    
                    }
                }

                // Accumulates over the whole loop, so one rejection message covers every invalid
                // file.
                bool hasInvalidAttachmentType = false;
                IsLoading = true;
                
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The picker is capped at the remaining room: with 1 attachment already
                    // present, up to 3 can be chosen.
                    var result = await MediaGallery.PickAsync(4-Attachments.Count, MediaFileType.Image);
                    var files = result?.Files?.ToArray();

                    if (files != null && files.Length > 0)
                    {
                        await PopupNavigation.Instance.PopAllAsync(false);

                        foreach (var file in files)
                        {
                            // The limit is rechecked per file because only valid files are added.
                            // With 3 present and two valid files, the first is added and the
                            // second shows the message and ends the loop.
                            if (Attachments.Count >= 4)
                            {
                                await Application.Current.MainPage.DisplayAlert("",
                                                  "Max 4 attachments limit exceeded. First 4 selected.", "Ok");
                                break;
                            }

                            if (file != null)
                            {
                                // The extension is compared as given after lowercasing, with no
                                // dot stripping, so "PNG" becomes "png" and is accepted.
                                if (!supportedImageTypes.Contains(file.Extension.ToLower()))
                                {
                                    hasInvalidAttachmentType = true;
                                }
                                else
                                {
                                    // The cache copy is named from the original name and
                                    // extension. File.Create truncates any existing file with that
                                    // name, so a same-named pick overwrites the earlier copy.
                                    var localPath = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, $"{file.NameWithoutExtension}.{file.Extension}");

                                    // Both using blocks dispose their streams once the copy
                                    // finishes, so the file is complete before FileInfo reads its
                                    // length.
                                    using (var stream = await file.OpenReadAsync())
                                    using (var newStream = System.IO.File.Create(localPath))
                                        await stream.CopyToAsync(newStream);

                                    var path = localPath;
                                    var fileData = new FileInfo(localPath);

                                    // The attachment stores the cache copy's path for display and
                                    // upload. OriginalFileName is the text before the first dot,
                                    // so "IMG.1234.jpg" gives "IMG".
                                    Attachments.Add(new Attachment
                                    {
                                        AccountFID = _accountId,
                                        AccountKey = _accountKey,
                                        AdministratorFID = _accountUserId,
                                        ManagerFID = _managerId,
                                        EmployeeFID = _employeeId,
                                        CategoryType = CategoryType,
                                        RecordFID = this.RecordFID,
                                        LocalFilePath = path,
                                        DisplayImageSource = path,
                                        DisplayImageSourceThumb = path,
                                        FileName = String.Format("{0}{1}", Guid.NewGuid(), fileData.Extension),
                                        OriginalFileName = fileData.Name.Split('.')[0] ?? "",
                                        OriginalFileExtension = fileData.Extension.Replace(".", ""),
                                        OriginalFileSize = (int)fileData.Length,
                                        AttachedDateTime = DateTime.UtcNow,
                                        AttachmentState = AttachmentState.New,
                                        IsDeleteButtonVisible = !IsReadonly

                                    });
                                }
                            }

                        }

                        // Shown once after the loop, however many files were rejected.
                        if (hasInvalidAttachmentType)
                            await Application.Current.MainPage.DisplayAlert("", "One of more files rejected. Invalid file type. (Valid types include .jpg, .jpeg, .png, .gif, .svg, and .tiff)", "Ok");

                        // Runs whenever the picker returned any files, even if every one was
                        // rejected, so the popup still closes and the callback still fires.
                        await DoneCommandAssetCommand();
                    }

                }
                else
                {
                    // Here the popups stay open while photos are processed and are closed
                    // afterward by the done step.
                    var photos = await CrossMedia.Current.PickPhotosAsync(new PickMediaOptions(), new MultiPickerOptions(){MaximumImagesCount= 4-Attachments.Count},CancellationToken.None);

                    // A null result skips everything, while an empty list still reaches the done
                    // step.
                    if (photos != null)
                    {
                        IsLoading = true;
                        foreach (var photo in photos)
                        {
                            if (Attachments.Count >= 4)
                            {
                                await Application.Current.MainPage.DisplayAlert("",
                                                  "Max 4 attachments limit exceeded. First 4 selected.", "Ok");
                                break;
                            }

                            if (photo != null)
                            {
                                // The picked file's own path is stored; no copy is made on this
                                // branch.
                                var path = new FileInfo(photo.Path);
                                path.Refresh();

                                // The dot is stripped before comparing, so an extension of ".JPG"
                                // becomes "jpg" and is accepted.
                                if (!supportedImageTypes.Contains(path.Extension.Replace(".", "").ToLower()))
                                {
                                    hasInvalidAttachmentType = true;
                                }
                                else
                                {
                                    Attachments.Add(new Attachment
                                    {
                                        AccountFID = _accountId,
                                        AccountKey = _accountKey,
                                        AdministratorFID = _accountUserId,
                                        ManagerFID = _managerId,
                                        EmployeeFID = _employeeId,
                                        CategoryType = CategoryType,
                                        RecordFID = this.RecordFID,
                                        LocalFilePath = photo.Path,
                                        DisplayImageSource = photo.Path,
                                        DisplayImageSourceThumb = photo.Path,
                                        FileName = String.Format("{0}{1}", Guid.NewGuid(), path.Extension),
                                        OriginalFileName = path.Name.Split('.')[0] ?? "",
                                        OriginalFileExtension = path.Extension.Replace(".", ""),
                                        OriginalFileSize = (int)path.Length,
                                        AttachedDateTime = DateTime.UtcNow,
                                        AttachmentState = AttachmentState.New,
                                        IsDeleteButtonVisible = !IsReadonly

                                    });
                                }
                            }

                        }

                        if (hasInvalidAttachmentType)
                            await Application.Current.MainPage.DisplayAlert("", "One of more files rejected. Invalid file type. (Valid types include .jpg, .jpeg, .png, .gif, .svg, and .tiff)", "Ok");

                        await DoneCommandAssetCommand();
                    }

                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }



        }

        /// <summary>
        /// Only ever raises IsListSelected to true, on the first non-null selection; nothing in
        /// this method sets it back to false.
        /// </summary>
        private void AttachmentListviewItemSelected(Attachment value)
        {
            if (value == null) 
                return;

            if (!IsListSelected)
                IsListSelected = true;

            
        }

        /// <summary>
        /// Closes every popup when the stack is not empty, then runs the caller's callback. On
        /// failure it clears IsLoading itself, because the callers' finally blocks do not cover
        /// this path when it runs from DoneCommand.
        /// </summary>
        private async Task DoneCommandAssetCommand()
        {
            try
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAllAsync(false);
                }

                SetFunction?.Invoke();
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Crashes.TrackError(ex);
            }
        }
    }
}
