// Stand-in for the Syncfusion.DataSource.Portable package (not served here): only the members the app calls.
// A group of a grouped list: the key its items share.
namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult
    {
        public object Key { get; set; }
    }
}
