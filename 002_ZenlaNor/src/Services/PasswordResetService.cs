/*
 * Holds plain data classes for password reset and registration replies; they carry only settable
 * properties and no behaviour.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using ZenlaNor.Api;
using Xamarin.Forms;
using ZenlaNor.Helpers;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Constants;
using ZenlaNor.Interfaces;

namespace ZenlaNor.Services
{
    public class PasswordResetResponse
    {
        public long AccountID { get; set; }

        public long AdditionalAdministratorID { get; set; }

        public long ManagerID { get; set; }

        public long EmployeeID { get; set; }

        /// <summary>
        /// String members are set to null explicitly, which is also their default value.
        /// </summary>
        public string UserRole { get; set; } = null;

        public DateTime DateTimeStamp { get; set; }

        public string EmailAddress { get; set; } = null;
        public string ResetMessage { get; set; } = null;
        public bool IsResetTokenValid { get; set; }
    }

    public class RegistrationResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// Token returned by the first registration step; Guid is a value type, so this property is
        /// never null.
        /// </summary>
        public Guid SignupToken { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class CompleteRegistrationResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// Unlike RegistrationResponse, this reply returns an account ID and an email address
        /// instead of a token.
        /// </summary>
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
        public long AccountId { get; set; }
        public string EmailAddress { get; set; }
    }
}
