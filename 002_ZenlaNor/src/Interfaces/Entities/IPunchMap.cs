/*
 * Declares async reads of punch map locations for an account, optionally filtered by manager,
 * employee, date strings and time card or punch log IDs that default to 0, plus saving and
 * deleting a location.
 */
using ZenlaNor.Models.Entities;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface IPunchMap
    {
        Task<PunchMaps> GetPunchLocation(long accountId, string accountKey);

        Task<PunchMaps> GetPunchMapLocationList(long accountId, string accountKey, long managerID, long employeeID, string fromDate, string thruDate, long timecardentryID = 0, long punchlogID = 0);

        Task<bool> SaveLocation(long accountId, string accountKey, PunchMap location);

        Task<ArchiveLocationResponse> DeleteLocation(long accountId, string accountKey, string locationID);
    }
}
