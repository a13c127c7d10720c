// Stand-in for the Xamarin.Forms.Maps package (not served here): only the members the app calls.
// No outside geocoding service is called. An address resolves, in this order:
//   1. through Geocoder.AddressLookup, if code has set one;
//   2. through the table in the file named by ZENLANOR_GEOCODE_FILE: one "address = lat,lon" per line,
//      the address matched whole, ignoring case and surrounding spaces ('#' starts a comment line);
//   3. an address that is itself "lat,lon" (decimal degrees) resolves to that point, as map search boxes do.
// Anything else finds nothing (an empty list).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public class Geocoder
    {
        public static Func<string, Task<IEnumerable<Position>>> AddressLookup { get; set; }

        public async Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));
            var lookup = AddressLookup;
            if (lookup != null)
                return (await lookup(address).ConfigureAwait(false)) ?? Enumerable.Empty<Position>();

            var key = address.Trim();
            var file = Environment.GetEnvironmentVariable("ZENLANOR_GEOCODE_FILE");
            if (!string.IsNullOrWhiteSpace(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var text = line.Trim();
                    var split = text.LastIndexOf('=');
                    if (text.Length == 0 || text.StartsWith("#") || split < 0)
                        continue;
                    if (string.Equals(text.Substring(0, split).Trim(), key, StringComparison.OrdinalIgnoreCase)
                        && TryParse(text.Substring(split + 1), out var found))
                        return new[] { found };
                }
            }

            return TryParse(key, out var position) ? new[] { position } : Enumerable.Empty<Position>();
        }

        static bool TryParse(string text, out Position position)
        {
            position = default;
            var parts = text.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                || latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
                return false;
            position = new Position(latitude, longitude);
            return true;
        }
    }
}
