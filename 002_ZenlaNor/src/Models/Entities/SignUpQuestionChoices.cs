/*
 * Holds the sign-up question options: a flag that enables them, and string choice lists for each
 * question.
 */
using System.Collections.Generic;

namespace ZenlaNor.Models.Entities
{
    public class SignUpQuestionChoices
    {
        public bool SignupQuestionsEnabled { get; set; }
        public List<string> EmployeeCountChoices { get; set; }
        public List<string> PayrollProviderChoices { get; set; }
        public List<string> HearAboutSELLATIXChoices { get; set; }
        public List<string> IndustryChoices { get; set; }
        public List<string> WorkTypeChoices { get; set; }
    }
}
