/*
 * Persists GPS breadcrumbs and related local records in one SQLite file through sqlite-net's async
 * connection, and registers itself with Xamarin's DependencyService through the assembly
 * attribute. Every public method first awaits GetDatabaseAsync, which runs table creation once and
 * returns the shared connection. Writes go through SaveAsync, which inserts or replaces depending
 * on the row's Id. The settings and last-updated methods first look up an existing row's Id, so a
 * save overwrites that row instead of adding a second one. The bulk deletes build their SQL from
 * the table mapping, so they work for any mapped type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Repositories.GPSBreadCrumbRepository))]

namespace ZenlaNor.Repositories
{
    /// <summary>
    /// The device's own store (SQLite, in the app's data folder): breadcrumbs waiting for upload,
    /// their local copies, the last uploaded breadcrumb, log and status entries, and the GPS
    /// settings, one table per model.
    /// </summary>
    public class GPSBreadCrumbRepository : IGPSBreadCrumbRepository
    {
        /// <summary>
        /// The parameterless constructor joins this name with the app data folder; changing it
        /// makes the app open a different, empty database file.
        /// </summary>
        public const string DatabaseFileName = "ZenlaNorGps.db3";

        private readonly SQLiteAsyncConnection _database;
        /// <summary>
        /// Lazy so the constructor does no database work. The first caller starts table creation
        /// and every later caller awaits that same Task, including when it has faulted.
        /// </summary>
        private readonly Lazy<Task> _createTables;

        /// <summary>
        /// DependencyService needs this public parameterless constructor; the other overload lets a
        /// caller choose the database file.
        /// </summary>
        public GPSBreadCrumbRepository()
            : this(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, DatabaseFileName))
        {
        }

        public GPSBreadCrumbRepository(string databasePath)
        {
            // A bare file name such as "ZenlaNorGps.db3" has an empty directory part, so no folder
            // is created and the path stays relative. Directory.CreateDirectory does nothing when
            // the folder already exists.
            string folder = Path.GetDirectoryName(databasePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            _database = new SQLiteAsyncConnection(databasePath);
            // CreateTablesAsync creates whichever of the six tables are missing; tables that
            // already exist keep their rows.
            _createTables = new Lazy<Task>(() => _database.CreateTablesAsync(CreateFlags.None,
                typeof(GPSBreadCrumb), typeof(GpsBcLocalCopy), typeof(LocalLogEntry), typeof(MobileStatusLog),
                typeof(GPSBreadCrumbSettings), typeof(LastUpdatedGpsBC)));
        }

        private async Task<SQLiteAsyncConnection> GetDatabaseAsync()
        {
            // Awaiting the cached Task is immediate after the first time, and it means no query
            // can run before the tables exist.
            await _createTables.Value;
            return _database;
        }

        public async Task SaveGPSBreadCrumbAsync(GPSBreadCrumb gpsBreadCrumb)
        {
            await SaveAsync(gpsBreadCrumb, gpsBreadCrumb.Id);
        }

        public async Task SaveGpsBcLocalCopyAsync(GpsBcLocalCopy gpsBreadCrumb)
        {
            await SaveAsync(gpsBreadCrumb, gpsBreadCrumb.Id);
        }

        public async Task SaveLocalLogEntryAsync(LocalLogEntry localLogEntry)
        {
            await SaveAsync(localLogEntry, localLogEntry.Id);
        }

        public async Task SaveLocalStatusLogEntryAsync(MobileStatusLog mobileStatusLog)
        {
            await SaveAsync(mobileStatusLog, mobileStatusLog.Id);
        }

        /// <summary>
        /// A row without an Id is inserted and gets its Id from SQLite; one with an Id is replaced.
        /// </summary>
        private async Task SaveAsync(object item, long id)
        {
            var database = await GetDatabaseAsync();
            // Id 0 is the default of an unsaved row, so it marks new rows. A nonzero Id with no
            // stored row is inserted with that Id by InsertOrReplaceAsync.
            if (id == 0)
            {
                await database.InsertAsync(item);
            }
            else
            {
                await database.InsertOrReplaceAsync(item);
            }
        }

        public async Task<List<GPSBreadCrumb>> GetGPSBreadCrumbsAsync()
        {
            var database = await GetDatabaseAsync();
            // Ascending Id, so callers get the lowest Id first; an empty table gives an empty
            // list, not null.
            return await database.Table<GPSBreadCrumb>().OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<LastUpdatedGpsBC> GetLastUpdatedGpsBCAsync()
        {
            var database = await GetDatabaseAsync();
            // Returns the newest LastUpdatedDateTime across all accounts and employees, not for
            // one of them; an empty table returns null.
            return await database.Table<LastUpdatedGpsBC>().OrderByDescending(x => x.LastUpdatedDateTime).FirstOrDefaultAsync();
        }

        public async Task<List<GpsBcLocalCopy>> GetGpsBcLocalCopyAsync()
        {
            var database = await GetDatabaseAsync();
            return await database.Table<GpsBcLocalCopy>().OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<List<LocalLogEntry>> GetLocalLogEntriesAsync()
        {
            var database = await GetDatabaseAsync();
            return await database.Table<LocalLogEntry>().OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<List<MobileStatusLog>> GetMobileStatusLogEntriesAsync()
        {
            var database = await GetDatabaseAsync();
            return await database.Table<MobileStatusLog>().OrderBy(x => x.Id).ToListAsync();
        }

        public async Task TruncateTableAsync<T>()
        {
            var database = await GetDatabaseAsync();
            TableMapping mapping = await database.GetMappingAsync(typeof(T));
            // Removes every row but keeps the table and its schema. The table name comes from
            // sqlite-net's mapping, so it matches the name the table was created under.
            await database.ExecuteAsync($"DELETE FROM \"{mapping.TableName}\"");
        }

        /// <summary>
        /// The settings are one row; when there is none yet, the defaults are stored and returned.
        /// </summary>
        public async Task<GPSBreadCrumbSettings> GetGPSBreadCrumbSettingsAsync()
        {
            var database = await GetDatabaseAsync();
            // If several rows exist, the one with the smallest Id is used, which is the same row
            // UpdateGPSBreadCrumbSettingsAsync targets.
            GPSBreadCrumbSettings settings = await database.Table<GPSBreadCrumbSettings>().OrderBy(x => x.Id).FirstOrDefaultAsync();
            if (settings == null)
            {
                settings = new GPSBreadCrumbSettings();
                // The defaults are stored straight away, so the next read returns this same row
                // instead of building new defaults.
                await database.InsertAsync(settings);
            }
            return settings;
        }

        public async Task UpdateGPSBreadCrumbSettingsAsync(GPSBreadCrumbSettings gpsBreadCrumbsettings)
        {
            var database = await GetDatabaseAsync();
            // Taking the stored row's Id turns a fresh object's save into a replacement. Example:
            // the stored row has Id 3 and the new settings have Id 0, so the Id becomes 3 and row
            // 3 is overwritten. With an empty table the Id stays 0 and the settings are inserted.
            if (gpsBreadCrumbsettings.Id == 0)
            {
                GPSBreadCrumbSettings current = await database.Table<GPSBreadCrumbSettings>().OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (current != null)
                {
                    gpsBreadCrumbsettings.Id = current.Id;
                }
            }
            await SaveAsync(gpsBreadCrumbsettings, gpsBreadCrumbsettings.Id);
        }

        public async Task ResetGPSBreadcrumbSettingsAsync()
        {
            var database = await GetDatabaseAsync();
            // Deleting before inserting leaves exactly one default row, however many rows existed
            // before.
            await database.DeleteAllAsync<GPSBreadCrumbSettings>();
            await database.InsertAsync(new GPSBreadCrumbSettings());
        }

        /// <summary>
        /// One row per account and employee: a new record replaces the one stored for them.
        /// </summary>
        public async Task InsertOrReplaceLastUpdatedGpsBc(LastUpdatedGpsBC lastUpdatedGpsBc)
        {
            var database = await GetDatabaseAsync();
            // Only an unsaved record (Id 0) is matched by account and employee. A record that
            // already has an Id is replaced by that Id, even if its account or employee differ
            // from the stored row's.
            if (lastUpdatedGpsBc.Id == 0)
            {
                long accountId = lastUpdatedGpsBc.AccountID;
                long employeeId = lastUpdatedGpsBc.EmployeeID;
                LastUpdatedGpsBC current = await database.Table<LastUpdatedGpsBC>()
                    .Where(x => x.AccountID == accountId && x.EmployeeID == employeeId)
                    .FirstOrDefaultAsync();
                // Example: account 5 with employee 9 is stored as row 12. A new record for 5 and 9
                // takes Id 12 and replaces that row, while one for 5 and 10 keeps Id 0 and is
                // inserted as a new row.
                if (current != null)
                {
                    lastUpdatedGpsBc.Id = current.Id;
                }
            }
            await SaveAsync(lastUpdatedGpsBc, lastUpdatedGpsBc.Id);
        }

        /// <summary>
        /// Deletes the rows whose key lies between the two IDs, both included.
        /// </summary>
        public async Task DeleteRange<T>(long minBreadCrumbId, long maxBreadCrumbId)
        {
            var database = await GetDatabaseAsync();
            TableMapping mapping = await database.GetMappingAsync(typeof(T));
            // The key column comes from the mapping, so T must have a primary key, and the bounds
            // are passed as parameters. Example: 10 and 20 remove every row whose key is 10
            // through 20. If the minimum is above the maximum, nothing matches and nothing is
            // deleted.
            await database.ExecuteAsync($"DELETE FROM \"{mapping.TableName}\" WHERE \"{mapping.PK.Name}\" >= ? AND \"{mapping.PK.Name}\" <= ?",
                minBreadCrumbId, maxBreadCrumbId);
        }
    }
}
