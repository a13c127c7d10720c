/*
 * A job's ID, name and code, all held as strings.
 */
namespace ZenlaNor.Models.Entities
{
    public class Job
    {
        public string JobID { get; set; }
        public string JobName { get; set; }
        public string JobCode { get; set; }
    }
}
