/*
 * Declares async config lookup by element name, optionally from a sensitive config, plus reading
 * and creating an install GUID.
 */
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public interface IConfigFetcher
    {
        Task<string> GetAsync(string configElementName, bool readFromSensitiveConfig = false);
        string GetInstallGuid();
        string CreateInstallGuid();
    }
}
