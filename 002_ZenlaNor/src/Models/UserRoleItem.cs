using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.Models
{
    /// <summary>
    /// Model used for role list items present on management modules select roles screens.
    /// This model is used in Children list of Database.
    /// </summary>
    public class UserRoleItem  
    {
        /// <summary>
        /// Plain model with no change notification, so edits after binding do not refresh the UI.
        /// </summary>
        public long AccountId { get; set; }
        public string UserName { get; set; }
        public string OriginalName { get; set; } // Names fetched from parent admin, main admin
        public string UpdatedName { get; set; } //Name taken from database
        /// <summary>
        /// Role as an SELLATIXRole value; RoleText holds its display text alongside it.
        /// </summary>
        public SELLATIXRole SELLATIXRole { get; set; }
        public string RoleText { get; set; }
        public long SupportFid { get; set; }
        public bool IsCrossAccount { get; set; }
        public bool IsPrimaryUserRole { get; set; } // Means User role in child collection of primary user role, but not exact children

    }
}
