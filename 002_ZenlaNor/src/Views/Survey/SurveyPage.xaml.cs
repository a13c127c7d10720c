/*
 * Loads the survey page's compiled XAML; behaviour comes from its base class.
 */
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Survey
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage : SurveyPageXaml
    {
        public SurveyPage()
        {
            InitializeComponent();
        }
    }
}
