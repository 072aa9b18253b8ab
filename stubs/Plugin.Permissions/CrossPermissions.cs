// Stand-in for Plugin.Permissions: the device grants the storage permission and no other.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissions();

        class DevicePermissions : IPermissions
        {
            static PermissionStatus Status(Permission permission)
                => permission == Permission.Storage ? PermissionStatus.Granted : PermissionStatus.Denied;

            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

            /// <summary>
            /// Always false here; the plugin asks the platform whether a rationale should be shown.
            /// </summary>
            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

            /// <summary>
            /// Answers at once with the fixed statuses, where the plugin prompts the user.
            /// </summary>
            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
                => Task.FromResult(permissions.ToDictionary(p => p, Status));
        }
    }
}
