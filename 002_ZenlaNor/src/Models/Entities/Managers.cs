/*
 * Groups a list of Manager entries under one account ID.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Managers
    {
        public string AccountID { get; set; }

        public List<Manager> ManagerList { get; set; }
    }
}
