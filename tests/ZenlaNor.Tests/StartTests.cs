/*
 * Launches the app through AppDriver to check which page a fresh install lands on compared with a
 * returning user. It also scans the app's source for every interface requested through
 * DependencyService.Get and resolves each one on the main thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;
using ZenlaNor.Views;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// Sharing the app collection with TimeJobTests means xUnit never runs these tests in parallel
    /// with those.
    /// </summary>
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void FreshInstallShowsBenefitsAndALaterStartTheLoginPage()
        {
            AppDriver.Launch();
            Assert.IsType<BenefitsPage>(AppDriver.WaitFor<BenefitsPage>());

            // The login flag is stored as the string form of true, and the second launch keeps
            // data, so that launch starts as a returning user.
            ZenlaNor.Helpers.SettingHelper.UserHasLoggedIn = bool.TrueString;
            AppDriver.Launch(keepData: true);
            Assert.IsType<SignupLoginPage>(AppDriver.WaitFor<SignupLoginPage>());
        }

        [Fact]
        public void EveryServiceTheAppAsksForIsRegistered()
        {
            AppPlatform.EnsureStarted();
            var root = AppContext.BaseDirectory;
            // Climbs parent folders from the output folder until one holds ZenlaNor.sln, which is
            // the base of the source path.
            while (!File.Exists(Path.Combine(root, "ZenlaNor.sln")))
                root = Path.GetDirectoryName(root);
            // The optional prefix group drops any namespace, so a qualified Get<Ns.IFoo> and a
            // plain Get<IFoo> both give IFoo, and Distinct keeps one entry per name.
            var asked = Directory.GetFiles(Path.Combine(root, "002_ZenlaNor", "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"DependencyService\.Get<(?:[\w.]+\.)?(\w+)>").Select(m => m.Groups[1].Value))
                .Distinct().ToList();
            var get = typeof(DependencyService).GetMethod(nameof(DependencyService.Get));
            // Single throws if the app assembly has no interface with that name, or more than one.
            var missing = asked.Where(name => AppDriver.OnMain(() => get.MakeGenericMethod(typeof(App).Assembly.GetTypes().Single(t => t.IsInterface && t.Name == name))
                .Invoke(null, new object[] { DependencyFetchTarget.GlobalInstance })) == null);
            // Without this lower bound, a scan that found next to nothing would leave missing
            // empty and pass.
            Assert.True(asked.Count > 30);
            Assert.Empty(missing);
        }
    }
}
