/*
 * Records one answer to a survey question, with the account, each role's user ID, the answer date
 * and the platform it came from.
 */
using System;

namespace ZenlaNor.Models.Entities
{
    public class CustomerSurveyAnswer
    {
        public long AnswerId { get; set; }
        public string Survey { get; set; }
        public long AccountId { get; set; }
        public long PrimaryAdminId { get; set; }
        public long AdditionalAdminId { get; set; }
        public long ManagerId { get; set; }
        public long EmployeeId { get; set; }
        public DateTime AnswerDate { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public string Platform { get; set; }
    }
}
