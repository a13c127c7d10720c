/*
 * Code-behind whose constructor only builds the view from its XAML markup.
 */
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public partial class DropDownPTOTypeList : DropDownPTOTypeListXaml
    {
        public DropDownPTOTypeList()
        {
            InitializeComponent();
        }
    }
}
