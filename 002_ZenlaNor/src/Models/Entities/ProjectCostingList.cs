/*
 * Carries the project costing choices in three levels: customers, projects and tasks. Each level
 * has its own label, its current selection and a list of options. Every option list uses
 * ProjectCostingSubListItem.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class ProjectCostingList
    {
        public string AccountID { get; set; }

        public string ProjectGroupID { get; set; }

        public string CustomerLabel { get; set; }

        public string ProjectLabel { get; set; }

        public string TaskLabel { get; set; }

        public string SelectedCustomer { get; set; }

        public string SelectedProject { get; set; }

        public string SelectedTask { get; set; }

        public List<ProjectCostingSubListItem> CustomerList { get; set; }

        public List<ProjectCostingSubListItem> ProjectList { get; set; }

        public List<ProjectCostingSubListItem> TaskList { get; set; }
    }

    /// <summary>
    /// A single option in one of the costing lists. SelectedValue marks whether it is chosen.
    /// ParentID and Type are stored exactly as received.
    /// </summary>
    public class ProjectCostingSubListItem
    {
        public string ID { get; set; }

        public string ParentID { get; set; }

        public string Type { get; set; }

        public bool SelectedValue { get; set; }

        public string Name { get; set; }
    }
}
