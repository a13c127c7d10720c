/*
 * Describes the device's app platform, operating system, hardware and installation identifier;
 * TimeCardSaveRequest embeds one in each save.
 */
namespace ZenlaNor.Models.Core
{
    public class DeviceInfo
    {
        public string AppPlatform { get; set; }        
        public string OSVersion { get; set; }        
        public string Version { get; set; }               
        public string Device { get; set; }    
        public string Model { get; set; }        
        public string Product { get; set; }            
        public string ReleaseVersion { get; set; }   
        public string AppInstallationGUID { get; set; }
        public string DeviceName { get; set; }
    }
}
