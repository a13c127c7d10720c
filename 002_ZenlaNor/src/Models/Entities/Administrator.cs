/*
 * Describes one administrator of an account and derives a display name from AdministratorName.
 */
using System;
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Administrator
    {
        public string AdministratorID { get; set; }
        public string AdministratorName { get; set; }
        public string AccountID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string MobilePhone { get; set; }
        public bool IsSelected { get; set; }
        public bool IsPrimaryAdmin { get; set; }
        public bool AllowPersonalEdit { get; set; }
        public string DisplayUserName
        {
            get
            {
                return DisplayGetUserName();
            }
        }

        public List<OtherRoleItem> OtherRoles {get; set;}

        /// <summary>
        /// Reorders a "Last, First" name: "Doe, Jane" splits into "Doe" and " Jane", which gives
        /// "Jane Doe". A name with no comma comes back unchanged, and with more than one comma only
        /// the first two parts are used. A null AdministratorName makes the Split call throw.
        /// </summary>
        private string DisplayGetUserName()
        {
            string strName = "";
            string[] temp = this.AdministratorName.Split(',');
            if (temp.Length > 1)
            {
                strName = temp[1].Trim() + " " + temp[0].Trim();
            }
            else
            {
                strName = this.AdministratorName;
            }

            return strName;
        }

    }
}
