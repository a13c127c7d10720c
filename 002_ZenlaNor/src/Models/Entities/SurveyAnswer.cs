/*
 * Records one employee's answer to a survey question. It keeps the question text, its potential
 * answers and its flagged answers as they were, along with a Flagged result.
 */
using System;

namespace ZenlaNor.Models.Entities
{
    public class SurveyAnswer
    {
        public long EmployeeId { get; set; }
        public long QuestionId { get; set; }
        public DateTime AnswerDate { get; set; }
        public string Answer { get; set; }
        public string OriginalQuestion { get; set; }
        public string OriginalQuestionPotentialAnswers { get; set; }
        public string OriginalQuestionFlaggedAnswers { get; set; }
        public bool Flagged { get; set; }
    }
}
