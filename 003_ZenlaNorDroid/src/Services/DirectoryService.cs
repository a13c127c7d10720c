/*
 * Text file store in the app's private files directory, registered with DependencyService; each
 * file name is combined with that directory's path.
 */
using System.IO;
using ZenlaNor.Droid.Services;
using ZenlaNor.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(DirectoryService))]
namespace ZenlaNor.Droid.Services
{
    public class DirectoryService : IDirectory
    {
        private static string PathOf(string filename) =>
            Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, filename);

        public void WriteFile(string filename, string text)
        {
            File.WriteAllText(PathOf(filename), text);
        }

        public string ReadFile(string filename)
        {
            var path = PathOf(filename);
            // A missing file reads as null rather than throwing.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void DeleteFile(string filename)
        {
            // File.Delete does not throw when the file is absent.
            File.Delete(PathOf(filename));
        }
    }
}
