/*
 * Models a manager account with contact details, a password, permission strings, selection and
 * edit flags, and other roles. DisplayUserName is a computed display name built from ManagerName.
 */
using System;
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Manager
    {
        public long AccountID { get; set; }
        public string ManagerID { get; set; }

        public string ManagerName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }

        public string EmployeePermission { get; set; }

        public string TimeCardPermission { get; set; }

        public string MobilePhoneNumber { get; set; }

        public bool IsSelected { get; set; }

        public bool AllowPersonalEdit { get; set; }

        public string DisplayUserName => DisplayGetUserName();
        public List<OtherRoleItem> OtherRoles { get; set; }

        /// <summary>
        /// Turns a "Last, First" ManagerName into "First Last"; for example "Last , First" gives
        /// "First Last". Only the first two comma parts are used, so "A, B, C" gives "B A". A name
        /// with no comma is returned unchanged. ManagerName must be non-null, because Split is
        /// called on it directly.
        /// </summary>
        string DisplayGetUserName()
        {
            string UserName = "";
            String[] str = ManagerName.Split(',');
            if (str.Length > 1)
            {
                UserName = str[1].Trim() + " " + str[0].Trim();
            }
            else
            {
                UserName = ManagerName;
            }
            return UserName;
        }
    }
}
