/*
 * Runs the GPS breadcrumb repository against a new SQLite file path under the temp folder. The
 * breadcrumb test saves four crumbs, checks they list back in save order with their stored fields,
 * deletes an id range, rereads through a second repository on the same file, and then truncates
 * the table. The settings test checks that the single settings row starts at defaults, keeps its
 * Id when updated, and returns to defaults on reset.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenlaNor.Models.Entities;
using ZenlaNor.Repositories;

namespace ZenlaNor.Tests
{
    /// <summary>The device's GPS store against a temporary SQLite file.</summary>
    public class RepositoryTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own database file
        /// name and starts from an empty store.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "zenlanor-tests", Guid.NewGuid().ToString("N") + ".db3");

        [Fact]
        public async Task BreadcrumbsAreSavedListedAndDeletedByRange()
        {
            var repository = new GPSBreadCrumbRepository(_file);
            foreach (var note in new[] { "n1", "n2", "n3", "n4" })
                await repository.SaveGPSBreadCrumbAsync(new GPSBreadCrumb(45.5, -122.6, DateTime.UtcNow, DateTime.UtcNow, punchLogFID: 9, accountID: 1, employeeID: 2, note: note));
            var saved = await repository.GetGPSBreadCrumbsAsync();
            Assert.Equal(new[] { "n1", "n2", "n3", "n4" }, saved.Select(c => c.Note));
            Assert.All(saved, c => Assert.Equal((9L, 2L, 45.5), (c.PunchLogFID, c.EmployeeID, c.Latitude)));

            // saved[1] and saved[2] are n2 and n3, and only n1 and n4 remain afterwards, so both
            // ends of the id range are deleted.
            await repository.DeleteRange<GPSBreadCrumb>(saved[1].Id, saved[2].Id);
            // A separate repository instance on the same file shows the deletion reached the
            // database rather than an in-memory copy.
            Assert.Equal(new[] { "n1", "n4" }, (await new GPSBreadCrumbRepository(_file).GetGPSBreadCrumbsAsync()).Select(c => c.Note));

            await repository.TruncateTableAsync<GPSBreadCrumb>();
            Assert.Empty(await repository.GetGPSBreadCrumbsAsync());
        }

        [Fact]
        public async Task SettingsAreOneRowThatIsUpdatedAndReset()
        {
            var repository = new GPSBreadCrumbRepository(_file);
            // Reading settings before any update still yields a row with 280 and "Off".
            var defaults = await repository.GetGPSBreadCrumbSettingsAsync();
            Assert.Equal((280.0, "Off"), (defaults.MinDistance, defaults.GpsTracking));

            await repository.UpdateGPSBreadCrumbSettingsAsync(new GPSBreadCrumbSettings { MinDistance = 50, GpsTracking = "On" });
            var read = await repository.GetGPSBreadCrumbSettingsAsync();
            // The unchanged Id shows the update overwrites the existing row instead of adding a
            // second one.
            Assert.Equal((defaults.Id, 50.0, "On"), (read.Id, read.MinDistance, read.GpsTracking));

            await repository.ResetGPSBreadcrumbSettingsAsync();
            var reset = await repository.GetGPSBreadCrumbSettingsAsync();
            Assert.Equal((280.0, "Off"), (reset.MinDistance, reset.GpsTracking));
        }
    }
}
