namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// This is used to decide action for PunchLog Attachment
    /// </summary>
    public enum AttachmentState
    {
        /// <summary>
        /// indicates that attachment is new and need to be added
        /// </summary>
        New,
        /// <summary>
        /// indicates that attachment already exits
        /// </summary>
        Existing,
        /// <summary>
        /// indicates that attachment need to deleted
        /// </summary>
        Deleted,
        /// <summary>
        /// Not sure of state of the attachment
        /// </summary>
        UnKnown
    }
}
