// Stand-in for the Xam.Plugin.Media package (not served here): only the members the app calls.
// The camera and the gallery are settings of the stand-in (the device's hardware is not here):
//   - TakePhotoAsync "takes" the file CrossMedia.PhotoFile names (environment ZENLANOR_PHOTO_FILE): it is copied,
//     as a new photo, to Pictures/ in the app's data folder ($ZENLANOR_DATA_DIR, else LocalApplicationData/ZenlaNor)
//     and that copy is returned. With no file named the user cancelled: null.
//   - PickPhotosAsync returns the files CrossMedia.PickFiles names (environment ZENLANOR_PICK_FILES, paths separated
//     by the platform's path separator, ':' on Linux; if unset, the ZENLANOR_PHOTO_FILE file), at their own paths, all
//     of them (Android's multi-picker does not enforce MaximumImagesCount). With none named: null (cancelled).
// A named file that does not exist is an error, not a cancel. Images are not resized (PhotoSize is kept, not applied).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly Lazy<IMedia> _current = new Lazy<IMedia>(() => new MediaImplementation());

        public static IMedia Current => _current.Value;

        /// <summary>The photo the camera takes; null means the user cancels.</summary>
        public static string PhotoFile { get; set; } = Environment.GetEnvironmentVariable("ZENLANOR_PHOTO_FILE") is string f && f.Trim().Length > 0 ? f.Trim() : null;

        /// <summary>The photos the user picks in the gallery; null or empty means the user cancels.</summary>
        public static IList<string> PickFiles { get; set; } = ReadPickFiles();

        static IList<string> ReadPickFiles()
        {
            var text = Environment.GetEnvironmentVariable("ZENLANOR_PICK_FILES");
            if (string.IsNullOrWhiteSpace(text))
                text = Environment.GetEnvironmentVariable("ZENLANOR_PHOTO_FILE");
            if (string.IsNullOrWhiteSpace(text))
                return null;
            return text.Split(Path.PathSeparator).Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }
    }

    internal class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = CrossMedia.PhotoFile;
            if (source == null)
                return Task.FromResult<MediaFile>(null);
            EnsureExists(source);
            var folder = Path.Combine(DataDirectory, "Pictures");
            Directory.CreateDirectory(folder);
            var extension = Path.GetExtension(source);
            var target = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}_{Guid.NewGuid().ToString("N").Substring(0, 8)}{extension}");
            File.Copy(source, target);
            return Task.FromResult(new MediaFile(target));
        }

        public Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null, MultiPickerOptions pickerOptions = null, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var files = CrossMedia.PickFiles;
            if (files == null || files.Count == 0)
                return Task.FromResult<List<MediaFile>>(null);
            foreach (var file in files)
                EnsureExists(file);
            return Task.FromResult(files.Select(f => new MediaFile(Path.GetFullPath(f))).ToList());
        }

        static void EnsureExists(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("The photo file named for the camera/gallery stand-in does not exist.", path);
        }

        static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ZENLANOR_DATA_DIR");
                if (!string.IsNullOrWhiteSpace(dir))
                    return dir;
                var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(local))
                    local = AppContext.BaseDirectory;
                return Path.Combine(local, "ZenlaNor");
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<List<MediaFile>> PickPhotosAsync(PickMediaOptions options = null, MultiPickerOptions pickerOptions = null, CancellationToken token = default);
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int? MaxWidthHeight { get; set; }
    }

    public class MultiPickerOptions
    {
        public int MaximumImagesCount { get; set; }
    }
}
