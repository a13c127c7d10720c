namespace ZenlaNor.Enums
{
    /// <summary>
    /// Specifies the status of a ZenlaNor feature
    /// </summary>
    public enum AppFeatureStatus
    {
        /// <summary>
        /// Off is 0, so an unset field of this type reads as Off.
        /// </summary>
        Off,
        On,
        Personal,
        Required,
        Full,
        All
    }
} 
