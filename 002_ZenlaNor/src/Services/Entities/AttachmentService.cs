using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Enums;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.AttachmentService))]

namespace ZenlaNor.Services.Entities
{
    /// <summary>
    /// Attachment records (a photo and the punch, time card or request it belongs to) on the app's server.
    /// </summary>
    public class AttachmentService : BaseApi, IAttachment
    {
        private readonly IConfigFetcher _configFetcher;
        private string _saveAttachmentsPath;
        private string _deleteAttachmentsPath;
        private string _getAttachmentsPath;

        private string SaveAttachmentsPath => BaseUrl + _saveAttachmentsPath;
        private string DeleteAttachmentsPath => BaseUrl + _deleteAttachmentsPath;
        private string GetAttachmentsPath => BaseUrl + _getAttachmentsPath;

        public AttachmentService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            // Not awaited, as in the other services: a call made before the paths arrive goes to
            // BaseUrl alone and is refused.
            Initialize();
        }

        public async Task Initialize()
        {
            await GetConfigAsync();
        }

        private async Task GetConfigAsync()
        {
            _saveAttachmentsPath = await _configFetcher.GetAsync("SaveAttachments", false);
            _deleteAttachmentsPath = await _configFetcher.GetAsync("DeleteAttachments", false);
            _getAttachmentsPath = await _configFetcher.GetAsync("GetAttachments", false);
        }

        /// <summary>
        /// The records only: each photo itself is uploaded first (AmazonWebService.UploadPhoto) under its AwsKey.
        /// </summary>
        public async Task<bool> SaveAttachmentsAsync(long accountId, string accountKey, List<Attachment> attachments)
        {
            return await PostForBoolAsync(SaveAttachmentsPath, () => new { AccountID = accountId, AccountKey = accountKey, Attachments = attachments, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<bool> DeleteAttachmentsAsync(long accountId, string accountKey, List<long> attachmentIds)
        {
            return await PostForBoolAsync(DeleteAttachmentsPath, () => new { AccountID = accountId, AccountKey = accountKey, AttachmentIDs = attachmentIds, DeviceInfo = Global.DeviceInfoJson });
        }

        public async Task<List<Attachment>> GetAttachments(long accountId, string accountKey, AttachmentCategoryType categoryType, long recordFID)
        {
            return await PostForDataAsync<List<Attachment>>(GetAttachmentsPath, () => new { AccountID = accountId, AccountKey = accountKey, CategoryType = categoryType, RecordFID = recordFID, DeviceInfo = Global.DeviceInfoJson });
        }
    }
}
