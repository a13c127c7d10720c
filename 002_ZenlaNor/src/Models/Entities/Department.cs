/*
 * A department's ID, name and code, all held as strings.
 */
namespace ZenlaNor.Models.Entities
{
    public class Department
    {
        public string DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentCode { get; set; }
    }
}
