/*
 * Groups an account's departments into one list under its AccountID.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Departments
    {
        public string AccountID { get; set; }
        public List<Department> DepartmentList { get; set; }
    }
}
