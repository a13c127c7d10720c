/*
 * Carries a time-card email request: the sender, the job and date range, the report sections to
 * include, whether to calculate payroll, and the recipients. Dates and addresses are plain
 * strings, so their format depends on the code that fills them.
 */
namespace ZenlaNor.Models.Entities
{
    public class EmailTimeCard
    {
        public long AccountID { get; set; }
        public string AccountKey { get; set; }
        public long AdminID { get; set; }
        public long ManagerID { get; set; }
        public long EmployeeID { get; set; }
        public string EmailedByName { get; set; }
        public string JobName { get; set; }
        public string FromDate { get; set; }
        public string ThruDate { get; set; }
        public bool ShowDailyReport { get; set; }
        public bool ShowDetailReport { get; set; }
        public bool ShowTotalsReport { get; set; }
        public bool ShowOneEmployeePerPage { get; set; }
        public bool CalculatePayroll { get; set; }
        public string EmailAddresses { get; set; }
        public string UserRole { get; set; }
    }
}
