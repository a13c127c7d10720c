/*
 * Stores a GPS point together with its ID in a remote database, kept in SQLite under its own local
 * Id.
 */
using System;
using SQLite;

namespace ZenlaNor.Models.Entities
{
    public class LastUpdatedGpsBC
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long AccountID { get; set; }
        public long EmployeeID { get; set; }
        public long IdFromRemoteDb { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime LocalDateTime { get; set; }
        public DateTime LastUpdatedDateTime { get; set; }

        public LastUpdatedGpsBC()
        {

        }

        /// <summary>
        /// The remote ID comes from the parameter, not from the breadcrumb's GPSBreadCrumbID. Only
        /// the position, both timestamps and the account and employee IDs are taken from the
        /// breadcrumb.
        /// </summary>
        public LastUpdatedGpsBC(long idFromRemoteDb, GPSBreadCrumb gpsBreadCrumb)
        {
            IdFromRemoteDb = idFromRemoteDb;
            Latitude = gpsBreadCrumb.Latitude;
            Longitude = gpsBreadCrumb.Longitude;
            LocalDateTime = gpsBreadCrumb.LocalDateTime;
            LastUpdatedDateTime = gpsBreadCrumb.LastUpdatedDateTime;
            AccountID = gpsBreadCrumb.AccountID;
            EmployeeID = gpsBreadCrumb.EmployeeID;
        }
    }
}
