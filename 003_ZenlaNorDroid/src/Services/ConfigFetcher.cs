/*
 * Reads named values from XML settings embedded in the assembly, and reads or creates an
 * installation identifier kept in a file through the IDirectory service. GetAsync picks the
 * ordinary or sensitive settings file and parses the whole document on every call.
 * CreateInstallGuid writes to the same file name that GetInstallGuid reads.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using ZenlaNor.Droid.Services;
using ZenlaNor.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(ConfigFetcher))]
namespace ZenlaNor.Droid.Services
{
    public class ConfigFetcher : IConfigFetcher
    {
        public async Task<string> GetAsync(string configElementName, bool readFromSensitiveConfig = false)
        {
            string resourceFileName = readFromSensitiveConfig ? "settings_sensitive.xml" : "settings.xml";

            Type type = GetType();

            // Configuration settings are embedded resources in the
            // ".Configurations" namespace next to this service
            string resourcePath = type.Namespace
                                        .Replace(".Services", ".Configurations.")
                                        + resourceFileName;

            // GetManifestResourceStream returns null when no resource has that name, and the
            // StreamReader constructor then throws.
            using (Stream stream = type.Assembly.GetManifestResourceStream(resourcePath))
            using (StreamReader reader = new StreamReader(stream))
            {
                string content = await reader.ReadToEndAsync();
                XDocument doc = XDocument.Parse(content);
                // Element returns null when the config root or the requested child is absent, so
                // reading Value then throws a NullReferenceException.
                return doc.Element("config").Element(configElementName).Value;
            }
        }

        private static readonly string _installationFile = "INSTALLATION";

        public string GetInstallGuid()
        {
            var dir = DependencyService.Get<IDirectory>();

            return dir.ReadFile(_installationFile);
        }

        public string CreateInstallGuid()
        {
            string installId = Guid.NewGuid().ToString();
            var dir = DependencyService.Get<IDirectory>();

            dir.WriteFile(_installationFile, installId);

            return (installId);
        }
    }
}
