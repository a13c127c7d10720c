/*
 * Pairs a profile picture's file name with the path where it is stored on the device.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
namespace ZenlaNor.Models.Entities
{
    public class ProfilePicFile
    {
        public string FileName { get; set; }
        public string LocalFilePath { get; set; }

    }
}
