// Stand-in for the Plugin.Permissions package (not served here): only the members the app calls.
// The user's answer is a setting of the stand-in, Granted unless set:
//   - in code: CrossPermissions.DefaultStatus (all permissions) and CrossPermissions.Statuses[Permission.X] (one);
//   - by environment, read at first use: ZENLANOR_PERMISSION=Denied (all), ZENLANOR_PERMISSION_CAMERA,
//     ZENLANOR_PERMISSION_PHOTOS, ZENLANOR_PERMISSION_LOCATION, ZENLANOR_PERMISSION_LOCATIONALWAYS (one each).
// Check and Request both answer the configured status (a request asks a user whose answer is that setting);
// the rationale is to be shown when the permission stands Denied, as Android says after a first refusal.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static readonly Lazy<IPermissions> _current = new Lazy<IPermissions>(() => new PermissionsImplementation());
        static PermissionStatus _defaultStatus = ReadStatus("ZENLANOR_PERMISSION") ?? PermissionStatus.Granted;

        public static IPermissions Current => _current.Value;

        /// <summary>The answer for every permission without its own entry in Statuses.</summary>
        public static PermissionStatus DefaultStatus
        {
            get => _defaultStatus;
            set => _defaultStatus = value;
        }

        /// <summary>Answers for single permissions; they win over DefaultStatus.</summary>
        public static IDictionary<Permission, PermissionStatus> Statuses { get; } = ReadStatuses();

        internal static PermissionStatus StatusOf(Permission permission) =>
            Statuses.TryGetValue(permission, out var status) ? status : DefaultStatus;

        static IDictionary<Permission, PermissionStatus> ReadStatuses()
        {
            var statuses = new ConcurrentDictionary<Permission, PermissionStatus>();
            foreach (Permission permission in Enum.GetValues(typeof(Permission)))
            {
                var status = ReadStatus("ZENLANOR_PERMISSION_" + permission.ToString().ToUpperInvariant());
                if (status.HasValue)
                    statuses[permission] = status.Value;
            }
            return statuses;
        }

        static PermissionStatus? ReadStatus(string variable)
        {
            var text = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrWhiteSpace(text))
                return null;
            if (Enum.TryParse<PermissionStatus>(text.Trim(), true, out var status))
                return status;
            throw new InvalidOperationException($"{variable}={text} is not a permission status ({string.Join(", ", Enum.GetNames(typeof(PermissionStatus)))}).");
        }
    }

    internal class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(CrossPermissions.StatusOf(new T().Permission));

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(CrossPermissions.StatusOf(new T().Permission));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(CrossPermissions.StatusOf(permission) == PermissionStatus.Denied);
    }

    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        internal Permission Permission { get; }
    }

    public class LocationPermission : BasePermission
    {
        public LocationPermission() : base(Permission.Location) { }
    }

    public class LocationAlwaysPermission : BasePermission
    {
        public LocationAlwaysPermission() : base(Permission.LocationAlways) { }
    }

    public class CameraPermission : BasePermission
    {
        public CameraPermission() : base(Permission.Camera) { }
    }

    public class PhotosPermission : BasePermission
    {
        public PhotosPermission() : base(Permission.Photos) { }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public enum Permission
    {
        Camera,
        Location,
        LocationAlways,
        Photos
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}
