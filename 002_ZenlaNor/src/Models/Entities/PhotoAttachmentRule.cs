namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// Photo Attachment rule for the account
    /// </summary>
    public enum PhotoAttachmentRule
    {
        /// <summary>
        /// Photo Attachments are turned off for the account
        /// </summary>
        Off,
        /// <summary>
        /// Photo Attachments are turned on for the account, both in the
        /// camera and gallery, of course devices has to fulfill the 
        /// requirements
        /// </summary>
        On,
        /// <summary>
        /// Photo Attachment are turned on for the account, but can only
        /// use camera, gallery can be use for platforms and devices that
        /// doesn't have a camera
        /// </summary>
        OnCameraOnly

    }
}
