namespace ZenlaNor.Helpers
{
    /// <summary>
    /// The signed-in user's session, saved as JSON in SELLATIXSession.dat so the app can sign in
    /// again on the next start.
    /// </summary>
    public class SessionData
    {
        public string AccountID { get; set; }
        public string AdminPID { get; set; }
        public string ManagerPID { get; set; }
        public string EmployeePID { get; set; }
        public string AdditionalAdminPID { get; set; }
        public string UserRole { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string CompanyName { get; set; }
    }
}
