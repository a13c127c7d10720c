/*
 * Wraps a single flag telling whether an email address already exists.
 */
namespace ZenlaNor.Models.Core
{
    public class EmailExist
    {
        public bool EmailExists { get; set; }
    }
}
