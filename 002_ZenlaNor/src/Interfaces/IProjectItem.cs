/*
 * Declares an async load of ProjectItemsDto and an async save of project items with customer,
 * project and task rename strings.
 */
using ZenlaNor.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IProjectItem
    {
        Task<ProjectItemsDto> GetProjectItemsAsync(long accountID, string accountKey);

        Task<bool> SaveProjectItemsAsync(long accountId, string accountKey, string customerReName, string projectReName, string taskReName, List<ProjectItem> items, bool shouldSaveSettingsOnly);
    }
}
