// Stand-in for the NativeMedia package (not served here): only the members the app calls (its iOS branches).
// The gallery is a setting of the stand-in: MediaGallery.PickFiles in code, or the environment variable
// ZENLANOR_PICK_FILES (paths separated by the platform's path separator; if unset, ZENLANOR_PHOTO_FILE).
// PickAsync returns at most selectionLimit of them; with none named the user cancelled and the result is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NativeMedia
{
    public static class MediaGallery
    {
        public static IList<string> PickFiles { get; set; } = ReadPickFiles();

        public static Task<MediaPickResult> PickAsync(int selectionLimit, params MediaFileType[] types)
        {
            var files = PickFiles;
            if (files == null || files.Count == 0 || selectionLimit < 1)
                return Task.FromResult<MediaPickResult>(null);
            var picked = files.Take(selectionLimit).Select(f =>
            {
                if (!File.Exists(f))
                    throw new FileNotFoundException("The file named for the gallery stand-in does not exist.", f);
                return (IMediaFile)new GalleryFile(f);
            }).ToArray();
            return Task.FromResult(new MediaPickResult(picked));
        }

        static IList<string> ReadPickFiles()
        {
            var text = Environment.GetEnvironmentVariable("ZENLANOR_PICK_FILES");
            if (string.IsNullOrWhiteSpace(text))
                text = Environment.GetEnvironmentVariable("ZENLANOR_PHOTO_FILE");
            if (string.IsNullOrWhiteSpace(text))
                return null;
            return text.Split(Path.PathSeparator).Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }

        class GalleryFile : IMediaFile
        {
            readonly string _path;

            public GalleryFile(string path)
            {
                _path = path;
            }

            public string NameWithoutExtension => Path.GetFileNameWithoutExtension(_path);

            public string Extension => Path.GetExtension(_path).TrimStart('.');

            public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(_path));
        }
    }

    public class MediaPickResult
    {
        internal MediaPickResult(IEnumerable<IMediaFile> files)
        {
            Files = files;
        }

        public IEnumerable<IMediaFile> Files { get; }
    }

    public interface IMediaFile
    {
        string NameWithoutExtension { get; }
        string Extension { get; }
        Task<Stream> OpenReadAsync();
    }

    public enum MediaFileType
    {
        Image
    }
}
