// Stand-in for the Xamarin.Forms.Maps package (not served here): only the members the app calls.
// Nothing is drawn: Pins and MapElements are real collections, MoveToRegion sets VisibleRegion, and the
// platform's tap on the map is SendMapClicked, which raises MapClicked.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        readonly ObservableCollection<MapElement> _mapElements = new ObservableCollection<MapElement>();

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public IList<Pin> Pins => _pins;

        public IList<MapElement> MapElements => _mapElements;

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }

        /// <summary>The platform's entry for a tap on the map.</summary>
        public void SendMapClicked(Position position) => MapClicked?.Invoke(this, new MapClickedEventArgs(position));
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin : Element
    {
        public string Label { get; set; }

        public Position Position { get; set; }

        public PinType Type { get; set; } = PinType.Generic;

        public object MarkerId { get; set; }
    }

    public class MapElement : Element
    {
        public Color StrokeColor { get; set; } = Color.Default;

        public float StrokeWidth { get; set; }
    }

    public class Circle : MapElement
    {
        public Position Center { get; set; }

        public Distance Radius { get; set; }

        public Color FillColor { get; set; } = Color.Default;
    }
}
