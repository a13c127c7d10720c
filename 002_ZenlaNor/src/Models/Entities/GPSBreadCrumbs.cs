/*
 * Bundles a list of breadcrumbs with the account, account key, employee and punch log that they
 * share.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class GPSBreadCrumbs
    {
        public long AccountID { get; set; }
        public string AccountKey { get; set; }
        public long EmployeeID { get; set; }
        public long PunchLogFID { get; set; }
        public List<GPSBreadCrumb> GPSBreadCrumbList { get; set; }
    }
}
