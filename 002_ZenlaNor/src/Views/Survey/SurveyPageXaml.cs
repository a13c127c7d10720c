/*
 * Abstract base for survey pages, typed through ModelBoundContentPage to a SurveyViewModel.
 */
using ZenlaNor.ViewModels.Survey;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Survey
{
    public abstract class SurveyPageXaml : Core.ModelBoundContentPage<SurveyViewModel>
    {
        protected SurveyPageXaml() {
        }
    }
}
