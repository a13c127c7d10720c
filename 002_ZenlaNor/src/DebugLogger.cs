/*
 * Writes one console line tagged with local time, page and method for debugging.
 */
using System;

namespace ZenlaNor
{
    public static class DebugLogger
    {
        public static void Log(string page, string method, string message)
        {
            // DateTime.Now gives local time, not UTC.
            Console.WriteLine($"Time: {DateTime.Now}*************Page: {page} | Method: {method} | {message}*************");
        }
    }
}
