/*
 * Declares an async save of an EventLog object and an async log call built from three strings.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface IEventLog
    {
        Task<bool> SaveEventLogAsync(EventLog eventLog);

        Task LogEventAsync(string title, string body, string logTablesList);
    }
}
