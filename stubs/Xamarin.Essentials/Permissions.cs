// Stand-in for Xamarin.Essentials (reference build only for this target): only the members the app calls.
// The user's answer is a setting of the stand-in, Granted unless set: Permissions.DefaultStatus and
// Permissions.Statuses[typeof(Permissions.Camera)] in code, or the environment (read at first use):
// ZENLANOR_PERMISSION=Denied for all, ZENLANOR_PERMISSION_CAMERA for the camera (the same variables Plugin.Permissions reads).
// CheckStatusAsync and RequestAsync both answer the configured status.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        static PermissionStatus _defaultStatus = ReadStatus("ZENLANOR_PERMISSION") ?? PermissionStatus.Granted;

        /// <summary>The answer for every permission without its own entry in Statuses.</summary>
        public static PermissionStatus DefaultStatus
        {
            get => _defaultStatus;
            set => _defaultStatus = value;
        }

        /// <summary>Answers for single permissions, keyed by permission type; they win over DefaultStatus.</summary>
        public static IDictionary<Type, PermissionStatus> Statuses { get; } = ReadStatuses();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(StatusOf(GetType()));

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(StatusOf(GetType()));
        }

        public class Camera : BasePermission
        {
        }

        static PermissionStatus StatusOf(Type permission) =>
            Statuses.TryGetValue(permission, out var status) ? status : DefaultStatus;

        static IDictionary<Type, PermissionStatus> ReadStatuses()
        {
            var statuses = new ConcurrentDictionary<Type, PermissionStatus>();
            var camera = ReadStatus("ZENLANOR_PERMISSION_CAMERA");
            if (camera.HasValue)
                statuses[typeof(Camera)] = camera.Value;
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
}
