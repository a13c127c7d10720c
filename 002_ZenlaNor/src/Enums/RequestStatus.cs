namespace ZenlaNor.Enums
{
    /// <summary>
    /// status of PTO request
    /// </summary>
    public enum RequestStatus
    {
        /// <summary>
        /// New is 0, so an unset request status reads as New.
        /// </summary>
        New,
        Pending,
        Approved,
        Denied
    }
} 
