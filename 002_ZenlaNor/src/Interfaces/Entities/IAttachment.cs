using ZenlaNor.Enums;
using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    /// <summary>
    /// Attachment calls keyed by category type and the record they belong to.
    /// </summary>
    public interface IAttachment
    {
        /// <summary>
        /// Add/Update any attachment passed in
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="accountKey"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        Task<bool> SaveAttachmentsAsync(long accountId, string accountKey, List<Attachment> attachments);

        /// <summary>
        /// delete all the Attachment whose ids are passed in
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="accountKey"></param>
        /// <param name="attachmentIds"></param>
        /// <returns></returns>
        Task<bool> DeleteAttachmentsAsync(long accountId, string accountKey, List<long> attachmentIds);

        /// <summary>
        /// Get all attachments for a given RecordType. Task will include all attachments regardless of state.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="accountKey"></param>
        /// <param name="categoryType"></param>
        /// <param name="recordFID"></param>
        /// <returns></returns>
        Task<List<Attachment>> GetAttachments(long accountId, string accountKey, AttachmentCategoryType categoryType, long recordFID);
    }
}
