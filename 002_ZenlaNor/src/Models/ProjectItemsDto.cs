/*
 * Bundles a list of project items with the CustomerReName, ProjectReName and TaskReName strings.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models
{
    public class ProjectItemsDto
    {
        public List<ProjectItem> ProjectItems { get; set; }
        public string CustomerReName { get; set; }
        public string ProjectReName { get; set; }
        public string TaskReName { get; set; }
    }
}
