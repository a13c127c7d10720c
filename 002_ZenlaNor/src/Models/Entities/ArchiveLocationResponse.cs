namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// Result of archiving (deleting) a location.
    /// </summary>
    public class ArchiveLocationResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
