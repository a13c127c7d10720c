/*
 * Models one survey question for Xamarin.Forms binding. Some properties raise change
 * notifications, and the question builds a numbered display text. It also splits pipe-delimited
 * answer strings into selectable answer objects. Setting QuestionText writes "SortOrder. text"
 * into a validatable wrapper, and setting PotentialAnswers or FlaggedAnswers fills the matching
 * collection.
 */
using Newtonsoft.Json;
using ZenlaNor.Enums;
using RulesEngine.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ZenlaNor.Models.Entities
{
    public class SurveyQuestion : BindableObject
    {
        public long QuestionId { get; set; }
        public long SurveyId { get; set; }
        private bool _required;
        /// <summary>
        /// Notifies bindings when set; QuestionId, AnswerText and the other auto-properties raise
        /// no notification.
        /// </summary>
        public bool Required
        {
            get => _required;
            set
            {
                _required = value;
                OnPropertyChanged();
            }
        }

        public QuestionType QuestionTypeId { get; set; }
        private string _questionText;
        public string QuestionText
        {
            get => _questionText;
            set
            {
                // The display text uses SortOrder at assignment time, so SortOrder must already be
                // set: SortOrder 3 with "Your role?" gives "3. Your role?", while assigning the
                // text first shows "0. Your role?". The wrapper is written even when the text is
                // unchanged.
                ValidatableQuestionTextDisplay.Value = $"{SortOrder}. {value}";
                if (_questionText != value)
                    _questionText = value;
            }
        }

        private ValidatableObject<string> _validatableQuestionTextDisplay;
        public ValidatableObject<string> ValidatableQuestionTextDisplay
        {
            get => _validatableQuestionTextDisplay;
            set
            {
                // Setting this to null makes the next QuestionText assignment throw.
                _validatableQuestionTextDisplay = value;
                OnPropertyChanged();
            }
        }

        private string _potentialAnswers;
        public string PotentialAnswers
        {
            get => _potentialAnswers;
            set
            {
                // Only a changed value is parsed, and the parsed entries are added to Answers,
                // which this path does not clear.
                if (_potentialAnswers != value)
                {
                    _potentialAnswers = value;
                    SetAnswersList();
                }
            }
        }

        private string _flaggedAnswers;
        public string FlaggedAnswers
        {
            get => _flaggedAnswers;
            set
            {
                if (_flaggedAnswers != value)
                {
                    _flaggedAnswers = value;
                    SetFlaggedAnswerList();
                }
            }
        }

        public bool Enabled { get; set; }
        public string AnswerText { get; set; }
        public SurveyAnswer SurveyAnswer { get; set; }
        public int SortOrder { get; set; }
        public ObservableCollection<MultiSelectAnswer> Answers { get; set; } = new ObservableCollection<MultiSelectAnswer>();

        public ObservableCollection<MultiSelectAnswer> FlaggedAnswersList { get; set; } = new ObservableCollection<MultiSelectAnswer>();

        /// <summary>
        /// Creates the wrapper up front because the QuestionText setter writes into it.
        /// </summary>
        public SurveyQuestion()
        {
            _validatableQuestionTextDisplay = new ValidatableObject<string>();
        }

        private void SetAnswersList()
        {
            // Splits on '|' and trims each piece: "Yes | No" gives "Yes" and "No", "a||b" also
            // yields an entry with an empty name, and null or blank input adds nothing.
            if (!string.IsNullOrWhiteSpace(PotentialAnswers))
            {
                var anList = PotentialAnswers.Split('|').ToList();
                foreach (var s in anList)
                {
                    var answer = new MultiSelectAnswer
                    {
                        Name = s.Trim()
                    };
                    Answers.Add(answer);
                }
            }
        }

        private void SetFlaggedAnswerList()
        {
            // Same parsing as SetAnswersList, but into FlaggedAnswersList.
            if (!string.IsNullOrWhiteSpace(FlaggedAnswers))
            {
                var anList = FlaggedAnswers.Split('|').ToList();
                foreach (var s in anList)
                {
                    var answer = new MultiSelectAnswer
                    {
                        Name = s.Trim()
                    };
                    FlaggedAnswersList.Add(answer);
                }
            }
        }
    }

    public class MultiSelectAnswer
    {       
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }
}
