// Stand-in for the Syncfusion.SfChart.XForms package (not served here): only the members the app calls.
// The chart, its series, title, legend, data markers and colour model hold the values they are given;
// nothing is drawn. Series, title and legend share the chart's BindingContext.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Syncfusion's LegendPlacement also has Auto, Bottom and Left; this stub keeps only Top and
    /// Right.
    /// </summary>
    public enum LegendPlacement
    {
        Top,
        Right
    }

    public enum LabelContent
    {
        YValue,
        Percentage
    }

    /// <summary>
    /// Syncfusion's ChartColorPalette has more palettes, such as Natural and Pineapple; this stub
    /// keeps only Metro and Custom.
    /// </summary>
    public enum ChartColorPalette
    {
        Metro,
        Custom
    }

    public class ChartColorCollection : List<Color>
    {
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    [ContentProperty(nameof(Series))]
    public class SfChart : View
    {
        public static readonly BindableProperty SeriesProperty =
            BindableProperty.Create(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart), null,
                defaultValueCreator: b => new ChartSeriesCollection(),
                propertyChanged: (b, o, n) => ((SfChart)b).OnSeriesChanged((ChartSeriesCollection)o, (ChartSeriesCollection)n));

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(ChartTitle), typeof(SfChart), null,
                propertyChanged: (b, o, n) => ((SfChart)b).Adopt((Element)n));

        public static readonly BindableProperty LegendProperty =
            BindableProperty.Create(nameof(Legend), typeof(ChartLegend), typeof(SfChart), null,
                propertyChanged: (b, o, n) => ((SfChart)b).Adopt((Element)n));

        public SfChart()
        {
            Series.CollectionChanged += OnSeriesCollectionChanged;
        }

        public ChartSeriesCollection Series
        {
            get => (ChartSeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public ChartTitle Title
        {
            get => (ChartTitle)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ChartLegend Legend
        {
            get => (ChartLegend)GetValue(LegendProperty);
            set => SetValue(LegendProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
                SetInheritedBindingContext(series, BindingContext);
            if (Title != null)
                SetInheritedBindingContext(Title, BindingContext);
            if (Legend != null)
                SetInheritedBindingContext(Legend, BindingContext);
        }

        private void Adopt(Element element)
        {
            if (element != null)
                element.Parent = this;
        }

        private void OnSeriesChanged(ChartSeriesCollection oldSeries, ChartSeriesCollection newSeries)
        {
            if (oldSeries != null)
                oldSeries.CollectionChanged -= OnSeriesCollectionChanged;
            if (newSeries == null)
                return;
            newSeries.CollectionChanged += OnSeriesCollectionChanged;
            foreach (var series in newSeries)
                Adopt(series);
        }

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (ChartSeries series in e.NewItems)
                Adopt(series);
        }
    }

    public class ChartTitle : Element
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartTitle), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ChartTitle), 14d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartTitle), Color.Default);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }

    public class ChartLegend : Element
    {
        public static readonly BindableProperty DockPositionProperty =
            BindableProperty.Create(nameof(DockPosition), typeof(LegendPlacement), typeof(ChartLegend), LegendPlacement.Top);

        public LegendPlacement DockPosition
        {
            get => (LegendPlacement)GetValue(DockPositionProperty);
            set => SetValue(DockPositionProperty, value);
        }
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty XBindingPathProperty =
            BindableProperty.Create(nameof(XBindingPath), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty YBindingPathProperty =
            BindableProperty.Create(nameof(YBindingPath), typeof(string), typeof(ChartSeries), null);

        public static readonly BindableProperty DataMarkerProperty =
            BindableProperty.Create(nameof(DataMarker), typeof(ChartDataMarker), typeof(ChartSeries), null);

        public static readonly BindableProperty ColorModelProperty =
            BindableProperty.Create(nameof(ColorModel), typeof(ChartColorModel), typeof(ChartSeries), null);

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public ChartDataMarker DataMarker
        {
            get => (ChartDataMarker)GetValue(DataMarkerProperty);
            set => SetValue(DataMarkerProperty, value);
        }

        public ChartColorModel ColorModel
        {
            get => (ChartColorModel)GetValue(ColorModelProperty);
            set => SetValue(ColorModelProperty, value);
        }
    }

    public class DoughnutSeries : ChartSeries
    {
        /// <summary>
        /// This stub only stores the flag, unlike Syncfusion's doughnut, which pulls a tapped
        /// segment out from the ring when it is set.
        /// </summary>
        public static readonly BindableProperty ExplodeOnTouchProperty =
            BindableProperty.Create(nameof(ExplodeOnTouch), typeof(bool), typeof(DoughnutSeries), false);

        public bool ExplodeOnTouch
        {
            get => (bool)GetValue(ExplodeOnTouchProperty);
            set => SetValue(ExplodeOnTouchProperty, value);
        }
    }

    public class ChartDataMarker : BindableObject
    {
        public static readonly BindableProperty LabelContentProperty =
            BindableProperty.Create(nameof(LabelContent), typeof(LabelContent), typeof(ChartDataMarker), LabelContent.YValue);

        public LabelContent LabelContent
        {
            get => (LabelContent)GetValue(LabelContentProperty);
            set => SetValue(LabelContentProperty, value);
        }
    }

    public class ChartColorModel : BindableObject
    {
        public static readonly BindableProperty PaletteProperty =
            BindableProperty.Create(nameof(Palette), typeof(ChartColorPalette), typeof(ChartColorModel), ChartColorPalette.Metro);

        public static readonly BindableProperty CustomBrushesProperty =
            BindableProperty.Create(nameof(CustomBrushes), typeof(IList<Color>), typeof(ChartColorModel), null);

        public ChartColorPalette Palette
        {
            get => (ChartColorPalette)GetValue(PaletteProperty);
            set => SetValue(PaletteProperty, value);
        }

        // The colours used, in order, when Palette is Custom.
        public IList<Color> CustomBrushes
        {
            get => (IList<Color>)GetValue(CustomBrushesProperty);
            set => SetValue(CustomBrushesProperty, value);
        }
    }
}
