/*
 * Reads a JSON array of countries, each with its regions, from a file embedded in the assembly.
 * The constructor does the read, so each new instance parses the file again. getRegions then
 * searches that array by short code. CountryData and Region are plain property holders that the
 * serializer fills.
 */
using System.IO;
using System.Linq;

namespace SELLATIX.Base
{
    public class CountryRegionData
    {
        public CountryData[] CountryData { get; set; }

        public CountryRegionData()
        {
            var assembly = GetType().Assembly;
            var resourceName = "SELLATIX.Base.Resources.CountryRegionData.json";

            // The resource name must match the embedded file's path exactly; a wrong name gives a
            // null stream, and ReadObject then throws.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // reference this: https://docs.microsoft.com/en-us/dotnet/framework/wcf/feature-details/how-to-read-and-write-data-using-data-contract-json-serializer
                CountryData = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(CountryData[])).ReadObject(stream) as CountryData[];
            }
        }

        public Region[] getRegions( string country)
        {
            // Short codes are compared with exact, case-sensitive equality; First throws
            // InvalidOperationException when no country matches, null input included.
            var countryObject = System.Linq.Enumerable.Where(CountryData, c => c.countryShortCode == country)
                .First();
            return countryObject.regions;
        }
    }

    public class CountryData
    {
        public string countryName { get; set; }
        public string countryShortCode { get; set; }
        public Region[] regions { get; set; }
    }

    public class Region
    {
        public string name { get; set; }
        public string shortCode { get; set; }
    }
}
