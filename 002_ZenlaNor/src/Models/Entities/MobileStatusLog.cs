/*
 * Stores a mobile status event as a sqlite-net table row, keyed by an auto-incremented Id, with
 * account, employee, status and the local time of the event.
 */
using System;
using ZenlaNor.Enums;
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class MobileStatusLog
    {
        /// <summary>
        /// sqlite-net fills this in when the row is inserted, so it stays 0 until then.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long AccountID { get; set; }
        public string AccountKey { get; set; }
        public long EmployeeID { get; set; }
        public MobileStatus StatusID { get; set; }
        public DateTime LocalDateTime { get; set; }
        /// <summary>
        /// sqlite-net needs a parameterless constructor to build rows when reading them.
        /// </summary>
        public MobileStatusLog()
        {
        }

        /// <summary>
        /// Sets every column except Id, which is left for the database to assign.
        /// </summary>
        public MobileStatusLog(long accountID, string accountKey, long employeeID, MobileStatus statusID, DateTime localDateTime)
        {
            AccountID = accountID;
            AccountKey = accountKey;
            EmployeeID = employeeID;
            StatusID = statusID;
            LocalDateTime = localDateTime;
        }
    }
}
