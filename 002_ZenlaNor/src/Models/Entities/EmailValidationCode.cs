/*
 * Enumerates email check outcomes with explicit codes one through five, starting at
 * EmailAvailable.
 */
namespace ZenlaNor.Models.Entities
{
    public enum EmailValidationCode
    {
        EmailAvailable = 1,

        EmailAlreadyInUse = 2,

        EmailAlreadyInUseNeedAccess = 3,

        EmailRolesWouldIntersect = 4,

        NonEmpRoleRequiresEmail = 5
    }
}
