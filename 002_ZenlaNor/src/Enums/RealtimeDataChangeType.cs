namespace ZenlaNor.Enums
{
    /// <summary>
    /// Data change types for specifying refresh method
    /// </summary> 
    public enum RealtimeDataChangeType
    {
        /// <summary>
        /// All is 0, so an unset change type reads as All.
        /// </summary>
        All,
        PunchIn,
        PunchOut,
        TimecardsCRUD,
        PTOCRUD
    }
} 
