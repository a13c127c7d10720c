/*
 * Adds string extensions for clamped prefix and suffix slicing and a strict email-format check.
 */
using System;
using System.Net.Mail;

namespace SELLATIX.Base
{
    public static class String_Extensions
    {
        public static string Left(this string self, int len)
        {
            return self.Substring(0, Math.Min(len, self.Length));
        }

        public static string Right(this string self, int len)
        {
            return self.Substring(Math.Max(self.Length - len, 0));
        }

        public static bool IsValidEmailFormat(this string self)
        {
            try
            {
                MailAddress addr = new MailAddress(self);
                return addr.Address == self;
            }
            catch
            {
                return false;
            }
        }
    }
}
