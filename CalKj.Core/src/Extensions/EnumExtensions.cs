/*
 * Enum helpers that convert between enum values and their names, Description texts, resource
 * strings, sort orders and numbers, most of them reading custom attributes through
 * GetAttributeOfType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalKj.Core.Attributes;

namespace CalKj.Core.Extensions
{
    public static class EnumExtensions
    {
        public static Enum GetEnumFromValue<T>(this string stringEnum)
        {
            foreach (var e in Enum.GetValues(typeof(T)))
            {
                // Match is by exact, case-sensitive member name; no match returns null.
                if (e.ToString() == stringEnum)
                    return e as Enum;
            }

            return null;
        }

        public static Enum GetEnumFromDescription<T>(string stringEnum)
        {
            foreach (var e in Enum.GetValues(typeof(T)))
            {
                if (GetDescription(e as Enum) == stringEnum)
                    return e as Enum;
            }

            return null;
        }

        public static List<string> GetListOfEnumValues<T>()
        {
            List<string> returnValues = new List<string>();
            foreach (var e in Enum.GetValues(typeof(T)))
            {
                // Members without a Description attribute fall back to their name.
                if (GetDescription(e as Enum) != null)
                {
                    returnValues.Add(GetDescription(e as Enum));
                }
                else
                {
                    returnValues.Add(e.ToString());
                }
            }

            return returnValues;
        }

        public static IEnumerable<int> GetIntValues<T>()
        {
            // Cast<int> unboxes each value, which works only for enums whose underlying type is
            // int.
            return Enum.GetValues(typeof(T)).Cast<int>();
        }

        public static string GetDescription(this Enum enumVal)
        {
            DescriptionAttribute att = enumVal.GetAttributeOfType<DescriptionAttribute>();
            return att?.DescriptionText;
        }

        public static string GetFromResx(this Enum enumVal, string defaultDescription = "")
        {
            if (defaultDescription.IsNullOrEmpty())
            {
                Logging.Log("Default enum Resx description is being used. Are you sure you shouldn't specify a default for nullable types here?", LogLevel.Warning);
                // Only a null or empty default is replaced, and this happens before the null
                // check, so a null enum then returns the Unknown text.
                defaultDescription = Resources.AppText.Unknown;
            }

            if (enumVal == null) return defaultDescription;
            var resxAttr = enumVal.GetAttributeOfType<ResxDescriptionAttribute>();
            var key = resxAttr?.ResxKey;

            // A member without a ResxDescription key is an error here rather than being given the
            // default.
            if (key.IsNullOrEmpty())
                throw new ArgumentException($"Enum value '{enumVal}' ResxDescription was null or empty");

            var resxValue = Resources.AppText.ResourceManager.GetString(key);
            if (resxValue.IsNullOrEmpty())
                throw new KeyNotFoundException($"Enum value '{enumVal}' ResxDescription '{key}' wasn't found  in resources");

            return resxValue;
        }

        public static int GetSortOrder(this Enum enumVal)
        {
            // A member without an Order attribute throws NullReferenceException here.
            return enumVal.GetAttributeOfType<OrderAttribute>().Order;
        }

        public static List<string>ToDescriptionList(this Enum[] enumArray)
        {
            return enumArray.Select(x => x.GetDescription()).ToList();
        }

        public static string GetValueString(this Enum enumValue)
        {
            // Format "d" gives the underlying number as text, so a member with value 3 gives "3".
            return enumValue.ToString("d");
        }

        public static List<string> GetListOfEnumValuesWithOrder<T>()
        {
            var dict = new Dictionary<int, string>();
            foreach (Enum e in Enum.GetValues(typeof(T)))
            {
                // Keys are sort orders, so two members with the same Order make Add throw
                // ArgumentException; the result lists descriptions by ascending order.
                dict.Add(e.GetSortOrder(), e.GetDescription());
            }

            return dict.OrderBy(i => i.Key).Select(i => i.Value).ToList();
        }

        public static int ToInteger(this Enum enumVal)
        {
            // Parsing the "d" text throws OverflowException for values outside the int range, such
            // as large long-based members.
            return int.Parse(enumVal.ToString("d"));
        }

        public static string ToFormat(this Enum value)
        {
            var attr = value.GetAttributeOfType<FormatAttribute>();
            // Without a Format attribute the member name is returned.
            return attr != null ? attr.Format : value.ToString();
        }
    }
}
