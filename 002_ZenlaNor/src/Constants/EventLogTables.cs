namespace ZenlaNor.Constants
{
    /// <summary>
    /// Log tables named in IEventLog.LogEventAsync; most callers pass "EventLog" as a literal.
    /// </summary>
    public static class EventLogTables
    {
        public const string RAW_LOG_TABLE = "RawEventLog";
    }
}
