/*
 * Declares synchronous write, read and delete of text files by filename.
 */
namespace ZenlaNor.Interfaces
{
    public interface IDirectory
    {
        void WriteFile(string filename, string text);
        string ReadFile(string filename);
        void DeleteFile(string filename);
    }
}
