// Stand-in for Xamarin.Essentials' SecureStorage: values kept in <device.data>/secure_storage.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(AppContext.GetData("device.data") as string ?? Path.GetFullPath("device-data"), "secure_storage.json");

        static Dictionary<string, string> Load()
            => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        /// <summary>
        /// Writes the value as plain JSON text, where Xamarin.Essentials encrypts it with the
        /// platform key store and rejects a null value.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }
    }
}
