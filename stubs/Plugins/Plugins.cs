// Stand-in for the device plugins Xam.Plugin.Connectivity, Xam.Plugin.Geolocator and
// Plugin.Permissions (no registry serves them): the network state, the position and the location
// permission of a phone, each settable.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Connectivity
{
    public class Connectivity
    {
        /// <summary>
        /// This is settable and true until changed; in the plugin it is read-only and reports the
        /// device's network.
        /// </summary>
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public class Geolocator
    {
        public double DesiredAccuracy { get; set; }

        /// <summary>
        /// Where the phone is; null while it has no fix.
        /// </summary>
        public Position Position { get; set; }

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Position != null ? Task.FromResult(Position) : Task.FromException<Position>(new TimeoutException("No position fix"));
    }

    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class Permissions
    {
        public Dictionary<Permission, PermissionStatus> Granted { get; } = new Dictionary<Permission, PermissionStatus>();

        PermissionStatus Status(Permission permission) => Granted.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        /// <summary>
        /// This returns the stored status, or Unknown if none is stored, without asking; the plugin
        /// shows the system prompt for permissions not yet decided.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
                results[permission] = Status(permission);
            return Task.FromResult(results);
        }
    }

    public static class CrossPermissions
    {
        public static Permissions Current { get; } = new Permissions();
    }
}
