/*
 * Declares three nested sealed partial scope classes inside the page. The innermost holds an
 * object array and a page reference, and its empty constructor leaves both null.
 */
namespace ZenlaNor.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Xaml.XamlFilePath("Views\\ManageSetting\\JobAndCostingPage.xaml")]
    public partial class JobAndCostingPage : JobAndCostingPageXaml
    {
        private sealed partial class OuterScope
        {
            internal sealed partial class MiddleScope
            {
                internal sealed partial class InnerScope
                {
                    internal object[] parentValues;
                    /// <summary>
                    /// C# nested classes carry no implicit outer instance, so this field is this
                    /// scope's only link to a page.
                    /// </summary>
                    internal JobAndCostingPage root;
                    #region Constructors
                    public InnerScope()
                    {
                    }
                    #endregion
                }
            }
        }
    }
}
