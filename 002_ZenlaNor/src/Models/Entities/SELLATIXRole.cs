namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// Different roles of the users
    /// </summary>
    public enum SELLATIXRole
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a role.
        /// </summary>
        Owner = 1,
        Administrator = 2,
        Manager = 3,
        Employee = 4,
    }
}
