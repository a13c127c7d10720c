// Stand-in for the Xam.Plugin.Geolocator package (not served here): only the members the app calls.
// The device position is a setting of the stand-in: CrossGeolocator.DevicePosition in code, or the environment
// variable ZENLANOR_GPS="lat,lon" or "lat,lon,accuracyMeters" (read at first use; accuracy defaults to 10 m).
// With no position set, location services count as switched off: IsGeolocationEnabled is false (the app's
// Location.CheckAvailable then takes its "unable to obtain GPS location" path), GetPositionAsync fails as a
// device without a fix does, and GetLastKnownLocationAsync returns null. No position is ever made up.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> _current = new Lazy<IGeolocator>(() => new GeolocatorImplementation());

        public static IGeolocator Current => _current.Value;

        public static bool IsSupported => true;

        /// <summary>Where the device is; null means location services are off.</summary>
        public static Position DevicePosition { get; set; } = ReadPosition();

        static Position ReadPosition()
        {
            var text = Environment.GetEnvironmentVariable("ZENLANOR_GPS");
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                || latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
                throw new InvalidOperationException($"ZENLANOR_GPS={text} is not \"lat,lon\" or \"lat,lon,accuracy\" in degrees.");
            double accuracy = 10;
            if (parts.Length == 3 && !double.TryParse(parts[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out accuracy))
                throw new InvalidOperationException($"ZENLANOR_GPS={text}: the accuracy is not a number of meters.");
            return new Position(latitude, longitude) { Accuracy = accuracy };
        }
    }

    internal class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => CrossGeolocator.DevicePosition != null;

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (token?.IsCancellationRequested == true)
                return Task.FromCanceled<Position>(token.Value);
            var position = CrossGeolocator.DevicePosition;
            if (position == null)
                return Task.FromException<Position>(new InvalidOperationException("No position: location services are off (set ZENLANOR_GPS or CrossGeolocator.DevicePosition)."));
            return Task.FromResult(Copy(position));
        }

        public Task<Position> GetLastKnownLocationAsync()
        {
            var position = CrossGeolocator.DevicePosition;
            return Task.FromResult(position == null ? null : Copy(position));
        }

        static Position Copy(Position position) =>
            new Position(position.Latitude, position.Longitude) { Accuracy = position.Accuracy };
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>Meters.</summary>
        public double Accuracy { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<Position> GetLastKnownLocationAsync();
    }
}
