using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    /// <summary>
    /// A survey shown to an employee, with its questions.
    /// </summary>
    public class Survey
    {
        public string SurveyID { get; set; }
        public string Title { get; set; }
        public List<SurveyQuestion> Questions { get; set; }
    }
}
