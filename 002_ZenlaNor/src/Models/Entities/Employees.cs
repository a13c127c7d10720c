/*
 * Groups an account's employees into one list under its AccountID.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class Employees
    {
        public string AccountID { get; set; }
        public List<Employee> EmployeeList { get; set; }
    }
}
