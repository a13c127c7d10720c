/*
 * Defines three item-type names as readonly strings equal to their field names.
 */
namespace SELLATIX.Base
{
    public static class ProjectItemTypes
    {
        public static readonly string Customer = "Customer";
        public static readonly string Project = "Project";
        public static readonly string Task = "Task";
    }
}
