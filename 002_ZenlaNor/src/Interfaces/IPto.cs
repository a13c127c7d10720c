/*
 * Declares async paid time off operations: load all PTO, a filtered request list, one request,
 * detail rows for a request over start and end date strings with hours per day, saving a request
 * with its detail list, and a dashboard summary. Dates, types and statuses travel as strings and
 * hours per day as a float; isRequestFromDashboard has no default wherever it appears.
 */
using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IPto
    {
        Task<Ptos> GetAllPTO(long accountID, string accountKey, long managerId, long employeeId, bool loademployeeList, bool isRequestFromDashboard);

        Task<PtoRequest> GetPTORequestList(long accountID, string accountKey, long managerId, long employeeId, string ptotype, string ptostatus, string ptostartdate, string ptoenddate, bool isRequestFromDashboard);

        Task<PtoRequestIndividual> GetPTORequest(long accountID, string accountKey, long ptoRequestID, long managerId, long employeeId);

        Task<PtoRequestIndividual> GetPTODetailListUsingDates(long accountID, string accountKey, long ptoRequestID, string startDate, string endDate, float hoursPerDay);

        Task<PtoRequestIndividual> SavePTORequest(long accountID, string accountKey, long ptoRequestID, long administrator, long managerId, long employeeId, string pTOType, string status, string requestdate, string fromdate, string thrudate, string notetomanager, string notetoemployee, float hoursperday, string approveddeniedby, string approvedenieddate, List<PtoRequestDetail> ptorequestdetail, bool notifyEmployee);

        Task<PTODashboardSummary> GetPTODashboardSummary(long accountID, string accountKey, long managerId, bool isRequestFromDashboard);
    }
}
