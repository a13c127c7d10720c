/*
 * Merges the given surveys' questions into one list and numbers them in sort order. On submit it
 * checks every required question, builds one SurveyAnswer per question and saves them in a single
 * ISurvey call with the first stored account credentials. A successful save closes the modal page.
 * The title comes from the first survey, or is "Survey" when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.Survey
{
    /// <summary>
    /// The account's surveys shown to an employee after punching out; the answers are saved in one call.
    /// </summary>
    public class SurveyViewModel : BaseViewModel
    {
        private readonly ISurvey _surveyService;
        private readonly string _employeeId;

        public SurveyViewModel(List<Models.Entities.Survey> surveys, string employeeId) : base(null)
        {
            _surveyService = DependencyService.Get<ISurvey>();
            _employeeId = employeeId;
            Title = surveys.FirstOrDefault()?.Title ?? "Survey";
            // Questions from every survey share one list ordered by SortOrder. A survey whose
            // Questions is null adds nothing. OrderBy is stable, so questions with equal SortOrder
            // keep their survey order.
            foreach (var question in surveys.SelectMany(s => s.Questions ?? new List<SurveyQuestion>()).OrderBy(q => q.SortOrder))
            {
                // The numbered display text is built when QuestionText is set, which the JSON reader
                // may do before SortOrder; setting it again numbers it right.
                question.QuestionText = question.QuestionText;
                Questions.Add(question);
            }
        }

        public ObservableCollection<SurveyQuestion> Questions { get; } = new ObservableCollection<SurveyQuestion>();

        private Command _submitCommand;
        public Command SubmitCommand => _submitCommand ?? (_submitCommand = new Command(async () => await SubmitAsync()));

        private async Task SubmitAsync()
        {
            var answers = new List<SurveyAnswer>();
            var missing = false;
            foreach (var question in Questions)
            {
                // A freeform question answers with its text. Any other question answers with the
                // names of its picked answers joined by ", ", so picking "Yes" and "Other" gives
                // "Yes, Other". Picking nothing gives "", which fails the required check.
                var answer = question.QuestionTypeId == QuestionType.FreeformText
                    ? question.AnswerText
                    : string.Join(", ", question.Answers.Where(a => a.IsSelected).Select(a => a.Name));
                // Every question is checked, not just up to the first gap, so all unanswered
                // required questions are marked at once.
                question.ValidatableQuestionTextDisplay.IsValid = !(question.Required && string.IsNullOrWhiteSpace(answer));
                missing |= !question.ValidatableQuestionTextDisplay.IsValid;
                // The employee id passes 0 as TryConvert's fallback. The answer is flagged when a
                // picked answer's name matches any name in the question's flagged list.
                answers.Add(new SurveyAnswer
                {
                    EmployeeId = TryConvert.ToInt64(_employeeId, 0),
                    QuestionId = question.QuestionId,
                    AnswerDate = DateTime.Now,
                    Answer = answer ?? "",
                    OriginalQuestion = question.QuestionText,
                    OriginalQuestionPotentialAnswers = question.PotentialAnswers,
                    OriginalQuestionFlaggedAnswers = question.FlaggedAnswers,
                    Flagged = question.FlaggedAnswersList.Any(f => question.Answers.Any(a => a.IsSelected && a.Name == f.Name))
                });
            }

            // If any required answer is missing, the whole answer list is dropped and nothing is
            // sent.
            if (missing)
            {
                await Application.Current.MainPage.DisplayAlert("", "Please answer the required questions.", "OK");
                return;
            }

            try
            {
                IsLoading = true;
                var authData = SettingHelper.AccountAuthData[0];
                // True from the save closes the survey. False shows the crash alert and keeps the
                // page open. An exception is only tracked.
                if (await _surveyService.SaveSurveyAnswersAsync(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey, answers))
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    await App.ShowCrashAlert();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
