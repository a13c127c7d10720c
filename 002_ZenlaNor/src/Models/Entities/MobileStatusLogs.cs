/*
 * Batches MobileStatusLog rows under one account ID and key so they can be sent together.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class MobileStatusLogs
    {
        public long AccountID { get; set; }
        public string AccountKey { get; set; }
        public List<MobileStatusLog> MobileStatusLogList { get; set; }
    }
}
