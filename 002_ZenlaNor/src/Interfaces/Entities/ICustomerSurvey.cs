/*
 * Declares one async save of a list of customer survey answers for an account, returning a success
 * flag.
 */
using ZenlaNor.Models.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface ICustomerSurvey
    {
        Task<bool> SaveCustomerSurveyAnswersAsync(long accountId, string accountKey, List<CustomerSurveyAnswer> answers);
    }
}
