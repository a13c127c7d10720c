/*
 * Carries an account's data for migration: owner details, the account name and version, and its
 * departments, jobs, locations, breaks and World, each as a single string. DeviceIDs wraps a list
 * of device ID strings.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models
{
    public class MigrationSourceData
    {
        public string OwnersName { get; set; }
        public string OwnersEmail { get; set; }
        public string OwnersPassword { get; set; }
        public string AccountName { get; set; }
        public string Version { get; set; }
        public string Departments { get; set; }
        public string Jobs { get; set; }
        public string Locations { get; set; }
        public string PaidBreaks { get; set; }
        public string UnpaidBreaks { get; set; }
        public string World { get; set; }
    }
    public class DeviceIDs
    {
        public List<string> DeviceList { get; set; }
    }
}
