/*
 * Defines two Xamarin.Forms maps. CustomMap holds punch pins and proximity circles supplied by the
 * caller. Toggling Refreshed rebuilds the map's circle elements from CustomCircles, while
 * CustomPins is not drawn by this class. CustomBreadCrumbMap rebuilds one pin per stored
 * breadcrumb each time MapLocations changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNor.Models.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZenlaNor.Controls
{
    /// <summary>
    /// Punch map: pins carrying the punch text and bearing, and proximity circles around locations.
    /// Setting Refreshed redraws the circles (and tells a renderer to redraw the pins).
    /// </summary>
    public class CustomMap : Map
    {
        /// <summary>
        /// The property-changed callback fires only when the value actually changes, which is why
        /// the Refreshed setter resets to false first.
        /// </summary>
        public static readonly BindableProperty RefreshedProperty =
            BindableProperty.Create(nameof(Refreshed), typeof(bool), typeof(CustomMap), false,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomMap)bindable).UpdateCircles());

        public List<CustomPin> CustomPins { get; set; }

        public List<CustomCircle> CustomCircles { get; set; }

        public bool Refreshed
        {
            get => (bool)GetValue(RefreshedProperty);
            set
            {
                // Setting true again must still redraw, so the value is cleared first.
                SetValue(RefreshedProperty, false);
                // Trace: from false, setting true redraws once; from true, setting true redraws
                // twice, once for each SetValue.
                SetValue(RefreshedProperty, value);
            }
        }

        private void UpdateCircles()
        {
            // Only Circle elements are removed, so other map elements stay. The ToList copy avoids
            // changing MapElements while iterating it.
            foreach (var circle in MapElements.OfType<Circle>().ToList())
            {
                MapElements.Remove(circle);
            }

            // A null list leaves the map with no circles at all.
            if (CustomCircles == null)
                return;

            // Radius is taken as metres, and every circle gets the same translucent orange stroke
            // and fill.
            foreach (var customCircle in CustomCircles)
            {
                MapElements.Add(new Circle
                {
                    Center = customCircle.Position,
                    Radius = Distance.FromMeters(customCircle.Radius),
                    StrokeColor = Color.FromHex("#88FF621A"),
                    StrokeWidth = 2,
                    FillColor = Color.FromHex("#22FF621A")
                });
            }
        }
    }

    public class CustomPin
    {
        public Pin Pin { get; set; }
        public string PunchInOut { get; set; }
        public string PinId { get; set; }
        public double Bearing { get; set; }
        public DateTime LocalDateTime { get; set; }
    }

    public class CustomCircle
    {
        public Position Position { get; set; }
        public double Radius { get; set; }
    }

    /// <summary>
    /// Breadcrumb test map: one pin per stored breadcrumb in MapLocations.
    /// </summary>
    public class CustomBreadCrumbMap : Map
    {
        public static readonly BindableProperty MapLocationsProperty =
            BindableProperty.Create(nameof(MapLocations), typeof(List<GpsBcLocalCopy>), typeof(CustomBreadCrumbMap), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomBreadCrumbMap)bindable).UpdatePins());

        public List<GpsBcLocalCopy> MapLocations
        {
            get => (List<GpsBcLocalCopy>)GetValue(MapLocationsProperty);
            set => SetValue(MapLocationsProperty, value);
        }

        private void UpdatePins()
        {
            // Pins are cleared before the null check, so a null or empty list leaves the map with
            // no pins.
            Pins.Clear();
            if (MapLocations == null)
                return;

            foreach (var location in MapLocations)
            {
                Pins.Add(new Pin
                {
                    Label = $"{location.LocalDateTime:M-d-yyyy h:mm:ss tt}",
                    Type = PinType.SavedPin,
                    Position = new Position(location.Latitude, location.Longitude),
                    MarkerId = location.Id
                });
            }
        }
    }
}
