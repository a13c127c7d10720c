/*
 * Groups an account's jobs into one list under its AccountID.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Jobs
    {
        public string AccountID { get; set; }
        public List<Job> JobList { get; set; }
    }
}
