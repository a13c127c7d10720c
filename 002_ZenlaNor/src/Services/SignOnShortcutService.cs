/*
 * Builds sign-on shortcut URLs that open web pages for the signed-in user, and launches them in
 * the device browser. Both URL builders read the account and session from SettingHelper, map the
 * stored role string to a shortcut role, and ask the authentication service for a shortcut ID.
 * They then splice that ID into a URL taken from config; a user with no matching role gets the
 * plain configured URL. LaunchInBrowser resolves a LaunchEventKey through the static
 * LaunchEventMappings table, opens the resulting URL, then records the event in App Center
 * analytics and the event log service.
 */
using ZenlaNor.Interfaces;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using ZenlaNor.Enums;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Constants;
using ZenlaNor.Helpers;
using System.Collections.Generic;
using ZenlaNor.Models;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.SignOnShortcutService))]

namespace ZenlaNor.Services
{
    /// <summary>
    /// Unlike the API services, this class does not derive from BaseApi and prefetches no config;
    /// its three collaborators are taken from the DependencyService at construction.
    /// </summary>
    public class SignOnShortcutService : ISignOnShortcutService
    {
        private readonly IConfigFetcher _configFetcher;
        private readonly IAuthentication _authenticationService;
        private readonly IEventLog _eventLogService;

        public SignOnShortcutService()
        {
            _configFetcher = DependencyService.Get<IConfigFetcher>();
            _authenticationService = DependencyService.Get<IAuthentication>();
            _eventLogService = DependencyService.Get<IEventLog>();
        }

        public async Task<string> GetSignOnShortCutUrlAsync(string urlConfigKey)
        {
            try
            {
                // Only the first entry of AccountAuthData is used. If the list is empty or a PID
                // is not numeric, the exception is caught below and null is returned.
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var password = SettingHelper.SessionData.Password;
                var emailAddress = SettingHelper.SessionData.Email;
                var managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                var employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                string sosRole = "";

                // Both URLs are fetched on every call: urlConfigKey selects the target page, and
                // BaseAuthUrl is the shared authentication entry point.
                var baseSellatixLoginUrl = await _configFetcher.GetAsync(urlConfigKey);
                var baseAuthUrl = await _configFetcher.GetAsync("BaseAuthUrl");

                string url = "";
                string sosId = "";

                // Roles are matched as case-sensitive lowercase substrings of the stored role,
                // Admin first, so a role string containing both words becomes Administrator.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    sosRole = "Administrator";
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    sosRole = "Manager";
                }
                else
                {
                    // No shortcut role applies, so the target is returned without a shortcut ID.
                    return baseSellatixLoginUrl;
                }

                // If the authentication service did not resolve, url stays empty and the fallback
                // return below decides the result.
                if (_authenticationService != null)
                {
                    sosId = (await _authenticationService.GetSignOnShortCut(accountId, accountKey, password, emailAddress, managerId, employeeId, sosRole)).SignOnShortCut;
                    if (baseSellatixLoginUrl.StartsWith("https://app."))
                    {
                        url = $"{baseAuthUrl}?soscid={sosId}&returnurl={baseSellatixLoginUrl}";
                    }
                    else
                    {
                        url = $"{baseSellatixLoginUrl}?signonshortcut={sosId}";
                    }
                }

                return !string.IsNullOrWhiteSpace(url) ? url : string.IsNullOrWhiteSpace(baseSellatixLoginUrl) ? baseSellatixLoginUrl : null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Employee-site variant: it also accepts the Employee role and always goes through the
        /// auth page, tagging the request with source=mobile-app-webview.
        /// </summary>
        public async Task<string> GetEmployeeSiteSignOnShortCutUrlAsync(string urlConfigKey)
        {
            try
            {
                var accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);
                var accountKey = SettingHelper.AccountAuthData[0].fldAccountKey;
                var password = SettingHelper.SessionData.Password;
                var emailAddress = SettingHelper.SessionData.Email;
                var managerId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldManagerPID);
                var employeeId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldEmployeePID);
                string sosRole = "";

                var targetUrl = await _configFetcher.GetAsync(urlConfigKey);
                var baseAuthUrl = await _configFetcher.GetAsync("BaseAuthUrl");

                var url = "";
                var sosId = "";

                // Role order is Admin, then Manager, then Employee, each tested as a lowercase
                // substring of the stored role.
                if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Admin.ToString().ToLower()))
                {
                    sosRole = "Administrator";
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Manager.ToString().ToLower()))
                {
                    sosRole = "Manager";
                }
                else if (SettingHelper.AccountAuthData[0].UserRole.Contains(UserRoles.Employee.ToString().ToLower()))
                {
                    sosRole = "Employee";
                }
                else
                {
                    return targetUrl;
                }

                if (_authenticationService != null)
                {
                    sosId = (await _authenticationService.GetSignOnShortCut(accountId, accountKey, password, emailAddress, managerId, employeeId, sosRole)).SignOnShortCut;
                    // With shortcut ID abc and target T, this gives
                    // BaseAuthUrl?soscid=abc&returnurl=T&source=mobile-app-webview, whatever host
                    // T has.
                    url = baseAuthUrl + "?soscid=" + sosId + "&returnurl=" + targetUrl + "&source=mobile-app-webview";
                }

                return !string.IsNullOrWhiteSpace(url) ? url : string.IsNullOrWhiteSpace(targetUrl) ? targetUrl : null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        /// <summary>
        /// Keys missing from LaunchEventMappings are ignored. A blank URL from the shortcut builder
        /// stops the method before anything is logged. So the event is recorded only after the
        /// browser launch, or when the mapping has no config key at all.
        /// </summary>
        public async Task LaunchInBrowser(LaunchEventKey launchEventKey)
        {
            if (!LaunchEventMappings.Mappings.TryGetValue(launchEventKey, out LaunchEvent launchEvent))
            {
                // Unsupported event fell into this function
                return;
            }

            if (!string.IsNullOrWhiteSpace(launchEvent.ConfigKey))
            {
                string shortCut = await GetSignOnShortCutUrlAsync(launchEvent.ConfigKey);
                if (string.IsNullOrWhiteSpace(shortCut))
                {
                    return;
                }

                // Hands the URL to the system's default handler through Xamarin.Essentials
                // Launcher.
                await Launcher.OpenAsync(shortCut);
            }

            if (!string.IsNullOrWhiteSpace(launchEvent.EventMessage))
            {
                // The same message goes to App Center analytics and to the event log service, with
                // an empty string and "EventLog" as the other arguments.
                Analytics.TrackEvent(launchEvent.EventMessage);
                await _eventLogService.LogEventAsync(launchEvent.EventMessage, "", "EventLog");
            }
        }
    }

    /// <summary>
    /// Static lookup table from each LaunchEventKey to its LaunchEvent, which holds the config key
    /// of the page to open and the message to record.
    /// </summary>
    public static class LaunchEventMappings
    {
        /// <summary>
        /// Filled once by the static constructor, before the type is first used.
        /// </summary>
        public static Dictionary<LaunchEventKey, LaunchEvent> Mappings { get; private set; }

        static LaunchEventMappings()
        {
            // A collection initializer calls Add, so a repeated key would throw when the type
            // initializes. Several keys can share a page: EnableJobCosting and AddMileageMore both
            // open EmployeeListUrl and differ only in the message recorded. Each entry also
            // repeats its key inside its LaunchEvent.
            Mappings = new Dictionary<LaunchEventKey, LaunchEvent>()
            {
                {
                    LaunchEventKey.ViewPTOCalendar, new LaunchEvent
                    (
                        LaunchEventKey.ViewPTOCalendar,
                        ConfigKeys.PTOCalendarUrl,
                        "Clicked View PTO Calendar on browser"
                    )
                },
                {
                    LaunchEventKey.RenewPTO, new LaunchEvent
                    (
                        LaunchEventKey.RenewPTO,
                        ConfigKeys.RenewPTOUrl,
                        "Clicked Renew PTO on browser"
                    )
                },
                {
                    LaunchEventKey.AddHolidays, new LaunchEvent
                    (
                        LaunchEventKey.AddHolidays,
                        ConfigKeys.AddHolidaysUrl,
                        "Clicked Add Holidays on browser"
                    )
                },
                 {
                    LaunchEventKey.EnableJobCosting, new LaunchEvent
                    (
                        LaunchEventKey.EnableJobCosting,
                        ConfigKeys.EmployeeListUrl,
                        "Clicked Enable Job & Costing on browser"
                    )
                },
                {
                    LaunchEventKey.AddMileageMore, new LaunchEvent
                    (
                        LaunchEventKey.AddMileageMore,
                        ConfigKeys.EmployeeListUrl,
                        "Clicked Add mileage & more on browser"
                    )
                },
                {
                    LaunchEventKey.CreateShifts, new LaunchEvent
                    (
                        LaunchEventKey.CreateShifts,
                        ConfigKeys.ScheduleSetupUrl,
                        "Clicked Create Shifts on browser"
                    )
                },
                {
                    LaunchEventKey.BuildSchedule, new LaunchEvent
                    (
                        LaunchEventKey.BuildSchedule,
                        ConfigKeys.ScheduleUrl,
                        "Clicked Build Schedule on browser"
                    )
                },
                {
                    LaunchEventKey.MoreBreaksOptions, new LaunchEvent
                    (
                        LaunchEventKey.MoreBreaksOptions,
                        ConfigKeys.FixedScheduleUrl,
                        "Clicked More breaks options on browser"
                    )
                },
                 {
                    LaunchEventKey.UpdateBillingInfo, new LaunchEvent
                    (
                        LaunchEventKey.UpdateBillingInfo,
                        ConfigKeys.BillingInfoUrl,
                        "Clicked Update billing info on browser"
                    )
                },
                  {
                    LaunchEventKey.CreateEmployeeGroups, new LaunchEvent
                    (
                        LaunchEventKey.CreateEmployeeGroups,
                        ConfigKeys.EmployeeGroupUrl,
                        "Clicked Create employee groups on browser"
                    )
                },
                {
                    LaunchEventKey.CloseAccount, new LaunchEvent
                    (
                        LaunchEventKey.CloseAccount,
                        ConfigKeys.ZenlaNorCloseAccountUrl,
                        "Clicked Close Account on browser"
                    )
                },
            };
        }
    }
}
