/*
 * Counts attachments added and deleted, each split into separate in and out totals.
 */
namespace ZenlaNor.Models.Entities
{
    public class AttachmentLogInfo
    {
        public int AddedInCount { get; set; }
        public int AddedOutCount { get; set; }
        public int DeletedInCount { get; set; }
        public int DeletedOutCount { get; set; }
    }
}
