// Stand-in for Plugin.Permissions (no registry here serves it): the phone's permission prompts. It
// keeps each permission's status and grants what is requested, as a user tapping Allow.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        private readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();

        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (statuses)
            {
                return Task.FromResult(statuses.TryGetValue(permission, out PermissionStatus status) ? status : PermissionStatus.Unknown);
            }
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            lock (statuses)
            {
                foreach (Permission permission in permissions)
                {
                    results[permission] = statuses[permission] = PermissionStatus.Granted;
                }
            }
            return Task.FromResult(results);
        }

        /// <summary>
        /// The stand-in phone has no settings app to open.
        /// </summary>
        public bool OpenAppSettings()
        {
            return false;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Location
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}
