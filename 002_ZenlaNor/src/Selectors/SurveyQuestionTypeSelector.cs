using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.Selectors
{
    /// <summary>
    /// Maps each survey question's type to the ListView resource template with the matching key:
    /// FreeformText, RadioButtons or Checkboxes.
    /// </summary>
    public class SurveyQuestionTypeSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var lv = (ListView)container;
            // Any other question type gives null. Each key must be present in the list's
            // Resources, and the container must be a ListView, or the lookup throws.
            return ((SurveyQuestion)item).QuestionTypeId == QuestionType.FreeformText
                   ? (DataTemplate)lv.Resources["FreeformText"]
                   : ((SurveyQuestion)item).QuestionTypeId == QuestionType.RadioButtons
                   ? (DataTemplate)lv.Resources["RadioButtons"]
                   : ((SurveyQuestion)item).QuestionTypeId == QuestionType.Checkboxes
                   ? (DataTemplate)lv.Resources["Checkboxes"]
                   : null;
        }
    }
}
