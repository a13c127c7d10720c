/*
 * Android ILocationTrackingService registered with DependencyService. StartTracking runs one
 * background loop on the thread pool, and the static cancellation source it stores is the only
 * running flag, shared by every instance. StopTracking cancels that source; the loop then ends
 * after its current step and uploads one last time. Each upload reads all queued breadcrumbs and
 * sends them. On success, it deletes them by id range and records the last uploaded one both
 * locally and on the server.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Xamarin.Essentials;
using ZenlaNor.Droid.Services;
using ZenlaNor.Interfaces;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(LocationTrackingService))]
namespace ZenlaNor.Droid.Services
{
    /// <summary>
    /// Background GPS breadcrumbs while the employee is punched in: every GpsTrackingMinTime seconds
    /// (at least one) it reads the device position, keeps a breadcrumb in the local repository when it
    /// is accurate enough and GpsTrackingMinDistance metres or more from the last one, and every
    /// GpsTrackingUploadFrequency seconds uploads the kept ones and drops them locally. A local copy of
    /// each breadcrumb and a log line per upload stay on the device for the GPS tools pages.
    /// </summary>
    public class LocationTrackingService : ILocationTrackingService
    {
        /// <summary>
        /// Null when not tracking. StopTracking clears it right after cancelling, so a
        /// StartTracking that follows begins a new loop even while the old one is still doing its
        /// final upload.
        /// </summary>
        private static CancellationTokenSource _tracking;

        public double GpsTrackingMinDistance { get; set; }
        public double GpsTrackingMinTime { get; set; }
        public double GpsTrackingUploadFrequency { get; set; }
        public double GpsTrackingLastUpdated { get; set; }
        public double GpsTrackingAutoStopFilter { get; set; }
        public double GpsTrackingMinAccuracy { get; set; }
        public double GPSPunchStatusRecheckInterval { get; set; }

        public long EmployeeID { get; set; }
        public long AccountID { get; set; }
        public string AccountKey { get; set; }
        public long PunchLogID { get; set; }

        public void StartTracking()
        {
            if (IsLocationTrackingServiceRunning())
                return;
            _tracking = new CancellationTokenSource();
            var token = _tracking.Token;
            // The token is captured before Task.Run, so clearing _tracking later does not affect
            // the running loop.
            Task.Run(() => TrackAsync(token));
        }

        public void StopTracking()
        {
            _tracking?.Cancel();
            _tracking = null;
        }

        public bool IsLocationTrackingServiceRunning() => _tracking != null;

        private async Task TrackAsync(CancellationToken token)
        {
            // last and lastUpload are local to one run, so a restart begins with no previous
            // breadcrumb and a fresh upload timer.
            var repository = Xamarin.Forms.DependencyService.Get<IGPSBreadCrumbRepository>();
            GPSBreadCrumb last = null;
            var lastUpload = DateTime.UtcNow;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Waits up to 10 seconds for a fix.
                    var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                    // CalculateDistance returns kilometres, so multiplying by 1000 gives metres:
                    // 0.035 km is 35 m. The first fix has no previous point and gets 0.
                    var distance = last == null ? 0 : 1000 * Location.CalculateDistance(new Location(last.Latitude, last.Longitude),
                        new Location(position.Latitude, position.Longitude), DistanceUnits.Kilometers);
                    // A minimum accuracy of zero or less turns the filter off. With a minimum of
                    // 20, a fix reported at 35 m accuracy is skipped and does not replace last.
                    bool accurate = GpsTrackingMinAccuracy <= 0 || position.Accuracy <= GpsTrackingMinAccuracy;
                    // The first accurate fix is always kept. Later fixes are kept only when they
                    // lie at least GpsTrackingMinDistance metres away; for example, 35 m passes a
                    // 30 m minimum.
                    if (accurate && (last == null || distance >= GpsTrackingMinDistance))
                    {
                        var now = DateTime.UtcNow;
                        last = new GPSBreadCrumb(position.Latitude, position.Longitude, now, now, PunchLogID, AccountID, EmployeeID,
                            position.Accuracy, durationSinceLast: last == null ? 0 : (now - last.LocalDateTime).TotalSeconds, distanceSinceLast: distance);
                        // Two stores get the breadcrumb: the queue that UploadAsync empties, and a
                        // local copy that nothing here deletes.
                        await repository.SaveGPSBreadCrumbAsync(last);
                        await repository.SaveGpsBcLocalCopyAsync(new GpsBcLocalCopy(last));
                    }
                    // Runs even on passes that kept no breadcrumb; UploadAsync returns at once
                    // when the queue is empty.
                    if ((DateTime.UtcNow - lastUpload).TotalSeconds >= GpsTrackingUploadFrequency)
                    {
                        await UploadAsync(repository);
                        lastUpload = DateTime.UtcNow;
                    }
                    // Clamped to at least one second, so a zero or negative setting cannot spin
                    // the loop. The token lets StopTracking end this wait at once.
                    await Task.Delay(TimeSpan.FromSeconds(Math.Max(GpsTrackingMinTime, 1)), token);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Other failures are reported and retried after the same pause. This pause
                    // ignores the token, so a stop that arrives during it waits for the pause to
                    // end.
                    Crashes.TrackError(ex);
                    await Task.Delay(TimeSpan.FromSeconds(Math.Max(GpsTrackingMinTime, 1)));
                }
            }
            // A final upload after a stop, so breadcrumbs kept in this run are not left in the
            // queue.
            await UploadAsync(repository);
        }

        private async Task UploadAsync(IGPSBreadCrumbRepository repository)
        {
            var kept = await repository.GetGPSBreadCrumbsAsync();
            // An empty queue sends no request and writes no log line.
            if (kept.Count == 0)
                return;
            var service = Xamarin.Forms.DependencyService.Get<IGPSBreadCrumb>();
            var response = await service.SaveGPSBreadCrumbsAsync(new GPSBreadCrumbs
            {
                AccountID = AccountID,
                AccountKey = AccountKey,
                EmployeeID = EmployeeID,
                PunchLogFID = PunchLogID,
                GPSBreadCrumbList = kept
            });
            // A null response counts as failure: nothing is deleted, so these breadcrumbs go out
            // again, together with new ones, in the next upload.
            if (response == null)
            {
                await repository.SaveLocalLogEntryAsync(new LocalLogEntry { DateTime = DateTime.UtcNow, Message = $"Upload of {kept.Count} breadcrumbs failed; kept for the next upload." });
                return;
            }
            // Deletes by id from the smallest to the largest uploaded id; for example, ids 7, 8
            // and 9 remove 7 through 9.
            await repository.DeleteRange<GPSBreadCrumb>(kept.Min(x => x.Id), kept.Max(x => x.Id));
            // Pairs the server's last breadcrumb id with the last item of the list, in the order
            // the repository returned it. The record replaces the previous local one and is then
            // sent to the server.
            var lastUpdated = new LastUpdatedGpsBC(response.LastGPSBreadCrumbID, kept.Last());
            await repository.InsertOrReplaceLastUpdatedGpsBc(lastUpdated);
            await service.SaveGpsBcLastUpdatedAsync(lastUpdated, AccountKey);
            await repository.SaveLocalLogEntryAsync(new LocalLogEntry { DateTime = DateTime.UtcNow, Message = $"{kept.Count} breadcrumbs uploaded (last {response.LastGPSBreadCrumbID})." });
        }
    }
}
