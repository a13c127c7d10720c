/*
 * Declares async push registration handling: look up or request a registration ID from a handle,
 * create or update a registration for a user role and device, send a titled message to a list of
 * tags, and delete a registration by ID.
 */
using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface IPushNotification
    {
        Task<GetPushRegistrationIDResponse> GetPushRegistrationIdOrRequestNewOne(long accountId, string accountKey, string handle);

        Task<bool> CreateOrUpdatePushRegistration(long accountId, string accountKey, string userRole, string registrationID, long additionalAdminID, long managerID, long employeeID, DeviceRegistration deviceRegistration);

        Task<bool> SendPushNotification(long accountId, string accountKey, string title, string message, List<string> tags);

        Task<bool> DeletePushRegistration(long accountId, string accountKey, string registrationID);
    }
}
