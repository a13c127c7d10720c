using ZenlaNor.Extensions;
using ZenlaNor.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfBusyIndicator.XForms;
using ZenlaNor.Models.Entities;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeCardDetailPage : TimeCardDetailPageXaml
    {
        private ListView lstView;
        private ContentView loading2;
        private SfBusyIndicator busyindicator;

        public TimeCardDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the time card summary for the page's dates (after an entry was saved or deleted).
        /// </summary>
        public void RefreshList()
        {
            ViewModel?.LoadTimeCardSummaryAsync(ViewModel.FromDate, ViewModel.ThruDate);
        }

        /// <summary>
        /// The subtotal row that ends each employee group.
        /// </summary>
        private static object LoadFooterTemplate()
        {
            var subTotalLabel = new Label
            {
                Style = (Style)Application.Current.Resources["LabelSecondary"],
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(10, 5, 10, 10)
            };
            subTotalLabel.SetBinding(Label.TextProperty, "SubTotal");
            return new ViewCell { View = subTotalLabel };
        }
    }

    /// <summary>
    /// Picks the subtotal template for footer rows and the entry template for the others.
    /// </summary>
    public class TimeCardDetailDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTemplate { get; set; }

        public DataTemplate FooterTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is TimeCardItem timeCardItem && timeCardItem.IsFooter ? FooterTemplate : ItemTemplate;
        }
    }
}
