/*
 * Roles are numbered 0 to 2, so a default UserRoles value is Admin, not Employee.
 */
namespace ZenlaNor.Enums
{
    public enum UserRoles
    {
        Admin,
        Manager,
        Employee
    };
}
