/*
 * Groups an account's email entries into one list under its AccountID.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class EmailData
    {
        public string AccountID { get; set; }
        public List<EmailItem> EmailList { get; set; }
    }
}
