/*
 * Small general helpers: default and empty checks, and JSON deserialization moved onto the thread
 * pool.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CalKj.Core.Extensions
{
    public static class GeneralExtensions
    {
        public static bool IsDefault<T>(this T value) where T : struct
        {
            // For example DateTime.MinValue, 0 and Guid.Empty all count as default.
            return value.Equals(default(T));
        }

        public static bool IsNullOrDefault<T>(this T value) where T : class
        {
            return value == null || value.Equals(null);
        }

        public static bool IsNullOrEmpty(this Guid value)
        {
            return value.Equals(Guid.Empty);
        }

        public static async Task<T> FromJson<T>(this string json)
        {
            // Malformed JSON faults the returned task.
            return await Task.Run(() => JsonConvert.DeserializeObject<T>(json));
        }
    }
}
