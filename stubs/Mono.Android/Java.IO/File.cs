// Stand-in for Android's java.io.File (Mono.Android binding): a path, as Context.FilesDir hands it out.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string _path;

        public File(string pathname)
        {
            _path = pathname ?? throw new System.ArgumentNullException(nameof(pathname));
        }

        public File(File? parent, string child)
            : this(parent == null ? child : System.IO.Path.Combine(parent._path, child))
        {
        }

        public string Path => _path;
        public string AbsolutePath => System.IO.Path.GetFullPath(_path);
        public string Name => System.IO.Path.GetFileName(_path.TrimEnd('/', '\\'));

        public bool Exists() => System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);

        public bool IsDirectory => System.IO.Directory.Exists(_path);

        /// <summary>
        /// On failure Directory.CreateDirectory throws here, while Java's mkdirs returns false
        /// instead of throwing.
        /// </summary>
        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(_path))
                return false;
            System.IO.Directory.CreateDirectory(_path);
            return true;
        }

        public override string ToString() => _path;
    }
}
