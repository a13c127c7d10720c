/*
 * Groups an account's administrators under its account ID as one list.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Administrators
    {
        public string AccountID { get; set; }
        public List<Administrator> AdministratorList { get; set; }
    }
}
