/*
 * One log line kept in SQLite, with an auto-incremented Id, a time and a message.
 */
using System;
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class LocalLogEntry
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public DateTime DateTime { get; set; }
        public string Message { get; set; }
    }
}
