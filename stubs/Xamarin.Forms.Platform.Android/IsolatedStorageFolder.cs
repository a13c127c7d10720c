// Stand-in for the isolated store Xamarin.Forms.Platform.Android hands out (GetUserStoreForApplication): a
// folder in the app's files folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Maps each relative path under the root folder, which the constructor creates, and rejects
    /// any resolved path that does not start with that root. Every method finishes its work
    /// synchronously and returns an already completed task.
    /// </summary>
    sealed class IsolatedStorageFolder : IIsolatedStorageFile
    {
        readonly string _root;

        public IsolatedStorageFolder(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        string Full(string path)
        {
            var full = Path.GetFullPath(Path.Combine(_root, path));
            if (!full.StartsWith(Path.GetFullPath(_root), StringComparison.Ordinal))
                throw new UnauthorizedAccessException($"{path} is outside the application's store.");
            return full;
        }
    }
}
