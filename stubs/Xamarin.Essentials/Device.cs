// Device stand-in for Xamarin.Essentials: the package is served, but its netstandard build throws
// for SecureStorage, Connectivity and Geolocation, which are the phone's keystore, network and GPS.
// This assembly takes its place with only what the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The keystore: values kept in a file in the user's local data folder, so that they last
    /// from one start to the next.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object fileLock = new object();

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PrisaTec", "securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (fileLock)
            {
                return Task.FromResult(Read().TryGetValue(key, out string value) ? value : null);
            }
        }

        /// <summary>
        /// A null value forgets the key.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (fileLock)
            {
                var values = Read();
                values.Remove(key);
                if (value != null)
                {
                    values[key] = value;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (fileLock)
            {
                File.Delete(FilePath);
            }
        }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }
    }

    public enum NetworkAccess
    {
        None,
        Local,
        Internet
    }

    /// <summary>
    /// The network, read from this machine's network interfaces.
    /// </summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = UpInterfaces().ToList();
                if (up.Any(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    return NetworkAccess.Internet;
                }
                return up.Any() ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        private static IEnumerable<NetworkInterface> UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up);
        }
    }

    public enum GeolocationAccuracy
    {
        Low,
        Medium,
        High
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }

        public TimeSpan Timeout { get; }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }
    }

    /// <summary>
    /// The GPS: the position comes from the setting PHONE_LOCATION ("latitude,longitude", in
    /// degrees); without it there is no fix and the position is null, and "off" is location
    /// switched off, which throws as on a phone.
    /// </summary>
    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            string setting = Environment.GetEnvironmentVariable("PHONE_LOCATION");
            if (string.IsNullOrEmpty(setting))
            {
                return Task.FromResult<Location>(null);
            }
            if (setting == "off")
            {
                return Task.FromException<Location>(new FeatureNotEnabledException());
            }
            string[] parts = setting.Split(',');
            return Task.FromResult(new Location
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
