/*
 * Lets the user set a profile photo from the camera or the gallery. The chosen file is written
 * into the shared ProfilePicFile object instead of being returned. The camera path and the gallery
 * path both follow the same order: check support, ask for permission, show the busy flag, get the
 * file, close all popups and then call DoneCommandAssetCommand. The caller's SetFunction callback
 * runs only when a new photo was stored. Errors are reported to App Center and are not passed on.
 */
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using NativeMedia;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace ZenlaNor.ViewModels.Popups
{
	/// <summary>
	/// Receives the photo target, user id and callback from its creator and passes null to the base
	/// constructor.
	/// </summary>
	public class AddProfilePicPopupViewModel : BaseViewModel
	{
		#region -- Public helpers --

		/// <summary>
		/// Each command is built the first time it is read and kept in its field, so bindings reuse
		/// the same instance.
		/// </summary>
		public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

		/// <summary>
		/// Passes false, so closing the popup through this command skips SetFunction.
		/// </summary>
		public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(async () => await DoneCommandAssetCommand(false)));

		public Command CapturePhotoCommand => _capturePhotoCommand ?? (_capturePhotoCommand = new Command(async () => await CapturePhotoCommandAssetCommandAsync()));

		public Command PickPhotoCommand => _pickPhotoCommand ?? (_pickPhotoCommand = new Command(async () => await PickPhotoCommandAssetCommandAsync()));

		/// <summary>
		/// Runs after a new photo path has been written to ProfilePicFile, letting the caller pick
		/// up the change.
		/// </summary>
		public Action SetFunction { get; set; }

		public string UserRole { get; set; }

		public long UserId { get; set; }

		/// <summary>
		/// Changed in place, so any caller holding the same instance sees the new FileName and
		/// LocalFilePath.
		/// </summary>
		public ProfilePicFile ProfilePicFile { get; set; }

		#endregion

		#region -- Private helpers --

		private Command _backCommand;

		private Command _doneCommand;

		private Command _capturePhotoCommand;

		private Command _pickPhotoCommand;

		/// <summary>
		/// Extensions are compared lowercase and without a leading dot.
		/// </summary>
		private List<string> supportedImageTypes = new List<string>() { "jpg", "jpeg", "png" };

	#endregion

		#region -- Constructor --

		public AddProfilePicPopupViewModel(ProfilePicFile profilePicFile, string userRole, long userId, Action setFunction) : base(null)
		{
			ProfilePicFile = profilePicFile;
			UserRole = userRole;
			UserId = userId;
			SetFunction = setFunction;
			// Sets up the media plugin before any command reads its support flags or calls its
			// take or pick methods.
			CrossMedia.Current.Initialize();
		}

		#endregion

		#region -- Private helpers --
		private async Task CapturePhotoCommandAssetCommandAsync()
		{
			try
			{
				// The camera must be present and must support taking photos, or the method only
				// shows an alert.
				if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
				{
					await Application.Current.MainPage.DisplayAlert("", "No Camera available. Please check camera settings for ZenlaNor.", "Ok");
					return;
				}
				// Asks for permission only when it is not already granted, and any result other
				// than Granted stops here.
				if (await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>() != PermissionStatus.Granted)
				{
					var cameraPermissionRequestResult = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
					if (cameraPermissionRequestResult != PermissionStatus.Granted)
					{
						await Application.Current.MainPage.DisplayAlert("", "Unable to access camera. Please go to your device's camera settings and ensure that permission is granted to ZenlaNor.", "Ok");
						return;
					}
				}

				// Set only after the checks pass, and the finally block clears it on every exit.
				IsLoading = true;

				// The photo is scaled so that its larger side is at most 140 pixels.
				var mediaOptions = new StoreCameraMediaOptions()
				{
					PhotoSize = PhotoSize.MaxWidthHeight,
					MaxWidthHeight = 140
				};

				MediaFile file = await CrossMedia.Current.TakePhotoAsync(mediaOptions);
				// If no file comes back, nothing changes and the popup stays open.
				if (file != null) {
					await PopupNavigation.Instance.PopAllAsync(false);
					var info = new FileInfo(file.Path);
					info.Refresh();
					// The stored name is always the user id with .jpg, whatever the source format,
					// so UserId 42 gives "42.jpg".
					ProfilePicFile.FileName = string.Format("{0}.jpg", UserId); 
					ProfilePicFile.LocalFilePath = file.Path;
					await DoneCommandAssetCommand(true); 
				}
			}
			catch (Exception ex)
			{
				// Reported and swallowed, so the command never throws to the UI.
				Crashes.TrackError(ex);
			}
			finally
			{
				IsLoading = false;
			}
		}

		private async Task PickPhotoCommandAssetCommandAsync()
		{
			try
			{
				if (!CrossMedia.Current.IsPickPhotoSupported)
				{
					await Application.Current.MainPage.DisplayAlert("", "Selecting photo from gallery not supported. Please check settings.", "Ok");
					return;
				}

				if (await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>() != PermissionStatus.Granted)
				{
					var photoPermissionRequestResult = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
					if (photoPermissionRequestResult != PermissionStatus.Granted)
					{
						await Application.Current.MainPage.DisplayAlert("", "Unable to access Photos. Please go to your device's Photos settings and ensure that permission is granted to ZenlaNor.", "Ok");
						return;
					}
				}

				bool isInvalidFilePicked = false;

				IsLoading = true;

				// iOS uses the MediaGallery picker, and every other platform uses the media
				// plugin.
				if (Device.RuntimePlatform == "iOS")
                {
					//iOS
					MediaPickResult result = await MediaGallery.PickAsync(1);

					// The null-conditional calls make a cancelled pick give null, so the block
					// below is skipped.
					IMediaFile[] files = result?.Files?.ToArray();

					if (files != null && files.Length > 0)
					{
						await PopupNavigation.Instance.PopAllAsync(false);


						foreach (var file in files)
						{
							if (file != null)
							{
								// Lowercased before the check, so "PNG" becomes "png" and is
								// accepted.
								string fileExtension = file.Extension.ToLower();
								if (!supportedImageTypes.Contains(fileExtension))
								{
									isInvalidFilePicked = true;
									continue;
								}

								// The picked stream is copied into the app cache so that a plain
								// file path can be stored, and File.Create overwrites a file with
								// the same name.
								var tempPath = Path.Combine(FileSystem.CacheDirectory, $"{file.NameWithoutExtension}.{file.Extension}");
								using (var picFileStream = await file.OpenReadAsync())
								using (var newFileStream = File.Create(tempPath))
									await picFileStream.CopyToAsync(newFileStream);

								var path = tempPath;

								var info = new FileInfo(tempPath);
								ProfilePicFile.FileName = string.Format("{0}.jpg", UserId);
								ProfilePicFile.LocalFilePath = path;
							}
						}

						bool isFilePickSuccessful = true;

						// An invalid pick shows an alert and passes false, so SetFunction is not
						// run.
						if (isInvalidFilePicked)
						{
							isFilePickSuccessful = false;
							await Application.Current.MainPage.DisplayAlert("", "One of more files rejected. Invalid file type. (Valid types include .jpg, .jpeg, .png)", "Ok");
						}

						await DoneCommandAssetCommand(isFilePickSuccessful);
					}
				}
				else
				{
					//Android
					var files = await CrossMedia.Current.PickPhotosAsync(new PickMediaOptions { PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = 140 }, new MultiPickerOptions { MaximumImagesCount = 1 });

					if (files != null)
					{
						IsLoading = true;

						foreach (var file in files)
						{
							if (file != null)
							{
								var info = new FileInfo(file.Path);
								info.Refresh();
								// FileInfo.Extension includes the dot, so ".JPG" becomes "jpg"
								// before the lookup.
								string fileExtension = info.Extension.Replace(".", "").ToLower();

								if (!supportedImageTypes.Contains(fileExtension))
								{
									isInvalidFilePicked = true;
									continue;
								}

								ProfilePicFile.FileName = string.Format("{0}.jpg", UserId);
								ProfilePicFile.LocalFilePath = file.Path;
							}
						}

						bool isFilePickSuccessful = true;

						if (isInvalidFilePicked)
						{
							isFilePickSuccessful = false;
							await Application.Current.MainPage.DisplayAlert("", "One of more files rejected. Invalid file type. (Valid types include .jpg, .jpeg, .png)", "Ok");
						}

						await DoneCommandAssetCommand(isFilePickSuccessful);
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
		/// Closes any open popups, then runs SetFunction only when newPhotoSelected is true.
		/// </summary>
		private async Task DoneCommandAssetCommand(bool newPhotoSelected)
		{
			try
			{
				// Pops only when the stack is not empty, because the capture and pick paths may
				// already have closed it.
				if (PopupNavigation.Instance.PopupStack.Count > 0)
				{
					await PopupNavigation.Instance.PopAllAsync(false);
				}

				if (newPhotoSelected)
				{
					SetFunction?.Invoke();
				}
			}
			catch (Exception ex)
			{
				// Clears the busy flag here as well, because this method has no finally block of
				// its own.
				IsLoading = false;
				Crashes.TrackError(ex);
			}
		}
		#endregion
	}
}
