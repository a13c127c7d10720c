using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using ZenlaNor.Services.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.AmazonWebService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Photo storage. The photos go to the app's own server (the paths named by the UploadPhoto,
    /// UploadTeamProfilePicPhoto and DeletePhoto keys, on BaseUrl) with the bucket names that the
    /// app settings give; no outside storage service is called. A file travels as base64 text in
    /// the JSON body (FileContent), beside its FileName and BucketName.
    /// </summary>
    public class AmazonWebService : BaseApi, IAmazonWebService
    {
        private readonly IConfigFetcher _configFetcher;
        private string _getOpenIdTokenPath;
        private string _uploadPhotoPath;
        private string _uploadTeamProfilePicPhotoPath;
        private string _deletePhotoPath;

        private string GetOpenIdTokenPath => BaseUrl + _getOpenIdTokenPath;
        private string UploadPhotoPath => BaseUrl + _uploadPhotoPath;
        private string UploadTeamProfilePicPhotoPath => BaseUrl + _uploadTeamProfilePicPhotoPath;
        private string DeletePhotoPath => BaseUrl + _deletePhotoPath;

        public AmazonWebService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _getOpenIdTokenPath = await _configFetcher.GetAsync("GetOpenIdTokenForDeveloperIdentity", false);
            _uploadPhotoPath = await _configFetcher.GetAsync("UploadPhoto", false);
            _uploadTeamProfilePicPhotoPath = await _configFetcher.GetAsync("UploadTeamProfilePicPhoto", false);
            _deletePhotoPath = await _configFetcher.GetAsync("DeletePhoto", false);
        }

        public async Task<AwsOpenIdToken> GetOpenIdTokenForDeveloperIdentity(long accountId, string accountKey, long additionalAdminID, long managerID, long employeeID)
        {
            return await PostForDataAsync<AwsOpenIdToken>(GetOpenIdTokenPath, () => new { AccountID = accountId, AccountKey = accountKey, AdditionalAdminID = additionalAdminID, ManagerID = managerID, EmployeeID = employeeID, DeviceInfo = Global.DeviceInfoJson });
        }

        /// <summary>
        /// Stores the photo under fileName in the attachments bucket and returns that key (the
        /// attachment's AwsKey); null when it was not stored.
        /// </summary>
        public async Task<string> UploadPhoto(string fromFilePath, string fileName)
        {
            AmazonWebServiceResponse result = await UploadAsync(UploadPhotoPath, SettingHelper.AwsS3BucketName, 0, fromFilePath, fileName);
            return result == null ? null : fileName;
        }

        /// <summary>
        /// Stores an employee's profile picture and returns the address it can be read from; null
        /// when it was not stored.
        /// </summary>
        public async Task<string> UploadTeamProfilePicPhoto(long employeeId, string fromFilePath, string fileName)
        {
            AmazonWebServiceResponse result = await UploadAsync(UploadTeamProfilePicPhotoPath, SettingHelper.AwsS3TeamProfilePicsBucketName, employeeId, fromFilePath, fileName);
            return result?.TeamProfilePicUrl;
        }

        /// <summary>
        /// Removes the stored photo and returns its key; null when it was not removed.
        /// </summary>
        public async Task<string> DeletePhoto(string awsKey)
        {
            try
            {
                var response = await GetClient().PostAsync<APIResponse<AmazonWebServiceResponse>>(DeletePhotoPath, new
                {
                    AccountID = CurrentAccountId(),
                    AccountKey = CurrentAccountKey(),
                    BucketName = SettingHelper.AwsS3BucketName,
                    AwsKey = awsKey,
                    DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess)
                {
                    bool success = response.Value != null ? response.Value.Success : GetValueFromResponseSuccess(response.Content);
                    return success ? awsKey : null;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        private async Task<AmazonWebServiceResponse> UploadAsync(string url, string bucketName, long employeeId, string fromFilePath, string fileName)
        {
            try
            {
                byte[] bytes = await Task.Run(() => File.ReadAllBytes(fromFilePath));

                var response = await GetClient().PostAsync<APIResponse<AmazonWebServiceResponse>>(url, new
                {
                    AccountID = CurrentAccountId(),
                    AccountKey = CurrentAccountKey(),
                    EmployeeID = employeeId,
                    BucketName = bucketName,
                    FileName = fileName,
                    FileContent = Convert.ToBase64String(bytes),
                    DeviceInfo = Global.DeviceInfoJson
                });

                if (response.IsRemoteSuccess && response.Value != null && response.Value.Success)
                {
                    return response.Value.Data ?? new AmazonWebServiceResponse();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return null;
        }

        private static long CurrentAccountId()
        {
            return Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
        }

        private static string CurrentAccountKey()
        {
            return SettingHelper.AccountAuthData[0].fldAccountKey;
        }
    }
}
