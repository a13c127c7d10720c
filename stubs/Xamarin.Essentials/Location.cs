// Stand-in for Xamarin.Essentials (reference build only for this target): only the members the app calls.
// CalculateDistance is the great-circle (haversine) distance on a sphere of the Earth's mean radius, 6371 km.
using System;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public class Location
    {
        const double MeanEarthRadiusInKilometers = 6371.0;
        const double MilesPerKilometer = 0.621371192237334;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            if (locationStart == null)
                throw new ArgumentNullException(nameof(locationStart));
            if (locationEnd == null)
                throw new ArgumentNullException(nameof(locationEnd));

            var lat1 = ToRadians(locationStart.Latitude);
            var lat2 = ToRadians(locationEnd.Latitude);
            var dLat = lat2 - lat1;
            var dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var kilometers = MeanEarthRadiusInKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            return units == DistanceUnits.Miles ? kilometers * MilesPerKilometer : kilometers;
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }
}
