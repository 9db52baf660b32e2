// Stand-in for the device calls of Xamarin.Essentials that the app makes: the served package's
// netstandard build throws on every one of them. SecureStorage keeps its values in a file of the
// device stand-in, so that they last from one start to the next. Launcher and Map stand for the
// device's other apps: no maps app is installed, and a map to open is written to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        public static string FilePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            Read().TryGetValue(key, out string value);
            return Task.FromResult(value);
        }

        public static Task SetAsync(string key, string value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            File.Delete(FilePath);
        }

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri)
        {
            return Task.FromResult(false);
        }

        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("open: " + uri);
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            Console.WriteLine("maps: " + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture) + " (" + options.Name + ")");
            return Task.CompletedTask;
        }
    }
}
