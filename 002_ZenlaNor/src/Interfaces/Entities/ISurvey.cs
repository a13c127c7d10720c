/*
 * Declares async retrieval of surveys for an employee at a given DateTime and an async save of a
 * survey answer list.
 */
using ZenlaNor.Models.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    public interface ISurvey
    {
        Task<List<Survey>> GetSurveysForAccount(long accountId, string accountKey, long employeeId, DateTime currentDateTime);

        Task<bool> SaveSurveyAnswersAsync(long accountID, string accountKey, List<SurveyAnswer> surveyAnswers);
    }
}
