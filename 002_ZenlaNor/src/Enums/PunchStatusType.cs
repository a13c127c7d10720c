namespace ZenlaNor.Enums
{
    /// <summary>
    /// Status to indicate punch state
    /// </summary>
    public enum PunchStatusType
    {
        /// <summary>
        /// IN is 0, so an unset punch status reads as IN.
        /// </summary>
        IN,
        INPRIORDAY,
        OUT
    }
} 
