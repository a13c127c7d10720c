/*
 * Manages departments by reading four endpoint paths from the config fetcher and sending
 * account-scoped POST requests to list, fetch, save and delete. Each path is joined onto BaseUrl
 * when it is used, and every request carries the account ID, account key and device info JSON.
 * Replies are judged by the typed payload's Success flag, or by the raw content when no payload
 * was deserialized. A failed remote call or a caught exception gives null or false, and the
 * exception is reported to App Center Crashes.
 */
using ZenlaNor.Api;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

[assembly: Xamarin.Forms.Dependency(typeof(ZenlaNor.Services.Entities.DataService))]

namespace ZenlaNor.Services.Entities
{
	public class DataService : BaseApi, IDepartment
	{
		private readonly IConfigFetcher _configFetcher;
		/// <summary>
		/// These relative paths are set by GetConfigAsync and stay null until it finishes, so the
		/// properties below give BaseUrl alone before then.
		/// </summary>
		private string _getAllDepartmentsPath;
		private string _getDepartmentByIdPath;
		private string _saveDepartmentPath;
		private string _deleteDepartmentPath;

		string GetAllDepartmentsPath => BaseUrl + _getAllDepartmentsPath;
		string GetDepartmentByIdPath => BaseUrl + _getDepartmentByIdPath;
		string SaveDepartmentPath => BaseUrl + _saveDepartmentPath;
		string DeleteDepartmentPath => BaseUrl + _deleteDepartmentPath;

		public DataService()
		{
			_configFetcher = DependencyService.Get<IConfigFetcher>();
			// Initialize is started but not awaited, so the constructor returns before the paths
			// are read; a caller that needs them set can await Initialize itself.
			Initialize();

		}
		public async Task Initialize()
		{
			await GetConfigAsync();
		}
		private async Task GetConfigAsync()
		{

			// The four lookups run one after another, each awaited before the next starts.
			_getAllDepartmentsPath = await _configFetcher.GetAsync("GetAllDepartments", false);
			_getDepartmentByIdPath = await _configFetcher.GetAsync("GetDepartmentById", false);
			_saveDepartmentPath = await _configFetcher.GetAsync("SaveDepartment", false);
			_deleteDepartmentPath = await _configFetcher.GetAsync("DeleteDepartment", false);

		}
		public async Task<Departments> GetAllDepartmentsAsync(long accountID, string accountKey)
		{
			try
			{
				var response = await GetClient().PostAsync<APIResponse<Departments>>(GetAllDepartmentsPath, new { AccountID = accountID, AccountKey = accountKey, DeviceInfo = Global.DeviceInfoJson });

				// When the remote call fails, control falls past this block and the method returns
				// null.
				if (response.IsRemoteSuccess)
				{
					//Handling response if compatabilty issue.
					if (response.Value != null)
					{
						// A deserialized reply counts only when Success is set; otherwise the
						// result is null even if Data holds a value.
						return response.Value.Success ? response.Value.Data : null;
					}
					else
					{
						return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
					}
				}
			}
			catch (Exception e)
			{
				// The error is reported rather than rethrown, so callers get null here just as for
				// a failed request.
				Crashes.TrackError(e);
			}
			return null;
		}
		public async Task<Models.Entities.Department> GetDepartmentByIdAsync(long accountID, string accountKey, long departmentID)
		{
			try
			{
				var response = await GetClient().PostAsync<APIResponse<Models.Entities.Department>>(GetDepartmentByIdPath, new { AccountID = accountID, AccountKey = accountKey, DepartmentID = departmentID, DeviceInfo = Global.DeviceInfoJson });
				if (response.IsRemoteSuccess)
				{
					//Handling response if compatabilty issue.
					if (response.Value != null)
					{
						return response.Value.Success ? response.Value.Data : null;
					}
					else
					{
						return GetValueFromResponseSuccess(response.Content) ? response.Value.Data : null;
					}
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
			return null;
		}
		public async Task<bool> SaveDepartmentAsync(long accountId, string accountKey, long departmentID, string departmentName, string departmentCode)
		{
			try
			{
				// The request has the same shape as the reads plus the name and code, and the
				// result comes from Success rather than Data.
				var response = await GetClient().PostAsync<APIResponse<bool>>(SaveDepartmentPath, new { AccountID = accountId, AccountKey = accountKey, DepartmentID = departmentID, DepartmentName = departmentName, DepartmentCode = departmentCode, Deviceinfo = Global.DeviceInfoJson});

				if (response.IsRemoteSuccess)
				{
					if (response.Value != null)
					{
						return response.Value.Success;
					}
					else
					{
						// With no typed payload, the success flag is read from the raw response
						// content.
						return GetValueFromResponseSuccess(response.Content);
					}
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
			return false;
		}
		public async Task<bool> DeleteDepartmentAsync(long accountId, string accountKey, long departmentId)
		{
			try
			{
				// Delete returns false for a failed remote call, an unsuccessful reply or a caught
				// exception.
				var response = await GetClient().PostAsync<APIResponse<bool>>(DeleteDepartmentPath, new { AccountID = accountId, AccountKey = accountKey, DepartmentID = departmentId, DeviceInfo = Global.DeviceInfoJson });
				if (response.IsRemoteSuccess)
				{
					if (response.Value != null)
					{
						return response.Value.Success;
					}
					else
					{
						return GetValueFromResponseSuccess(response.Content);
					}
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
			return false;
		}
	}
}
