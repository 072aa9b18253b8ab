/*
 * Date helpers: formatting with a DateTimeFormat enum whose format string comes from ToFormat,
 * invariant-culture parsing, setting the Kind of DateTime properties through reflection, and age
 * and age-bracket calculation against DateUtils.CurrentDateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using CalKj.Core.Utilities;

namespace CalKj.Core.Extensions
{
    public static class DateExtensions
    {

        public static string ToFormattedDateTime(this DateTime? date, DateTimeFormat format = DateTimeFormat.Date, string nullValue = "")
        {
            // A null date becomes default(DateTime), which the overload below renders as
            // nullValue.
            return date.GetValueOrDefault().ToFormattedDateTime(format, nullValue);
        }

        public static string ToFormattedDateTime(this DateTime date, DateTimeFormat format = DateTimeFormat.Date, string nullValue = "")
        {
            // DateTime.MinValue, the default, counts as no date; any other value is formatted with
            // the enum's Format attribute or, without one, the enum member name.
            return date.IsDefault() ? nullValue : date.ToString(format.ToFormat());
        }

        public static DateTime ToDateTime(this string date, DateTimeFormat format = DateTimeFormat.Date)
        {
            // Throws FormatException when the text does not match the format exactly.
            return DateTime.ParseExact(date, format.ToFormat(), CultureInfo.InvariantCulture);
        }

        public static void SpecifyUtcDateKind(this PropertyInfo dateProperty, object value)
        {
            var propVal = dateProperty.GetValue(value);
            if (dateProperty.PropertyType == typeof(DateTime))
            {
                // SpecifyKind relabels the value as UTC without shifting the clock time.
                propVal = DateTime.SpecifyKind((DateTime)propVal, DateTimeKind.Utc);
            }
            else if (dateProperty.PropertyType == typeof(DateTime?))
            {
                DateTime? val = (DateTime?)propVal;
                if (val == null)
                    return;

                propVal = DateTime.SpecifyKind(val.Value, DateTimeKind.Utc);
            }
            else
            {
                // Properties of any other type are left untouched, as are null nullable dates.
                return;
            }

            dateProperty.SetValue(value, propVal);
        }

        public static void SpecifyLocalDateKind(this PropertyInfo dateProperty, object value)
        {
            var propVal = dateProperty.GetValue(value);
            DateTime result;

            if (dateProperty.PropertyType == typeof(DateTime))
                result = (DateTime)propVal;
            else if (dateProperty.PropertyType == typeof(DateTime?))
            {
                var val = (DateTime?)propVal;
                if (val == null)
                    return;
                result = val.Value;
            }
            else
            {
                return;
            }

            // ToLocalTime shifts the clock time; a value of Unspecified kind is treated as UTC,
            // and one already Local comes back unchanged.
            propVal = result.ToLocalTime();

            dateProperty.SetValue(value, propVal);
        }

        public static int GetAgeFromDob(this DateTime dateOfBirth)
        {
            int age = DateUtils.CurrentDateTime().Year - dateOfBirth.Year;
            // Subtract one if this year's birthday has not come yet: born in June, a year
            // difference of 24 and today in March gives 23.
            if (DateUtils.CurrentDateTime().Date < dateOfBirth.Date.AddYears(age))
                age--;

            return age;
        }

        public static string GetAgeBracketFromDob(this DateTime dateOfBirth)
        {
            var ageInyears = dateOfBirth.GetAgeFromDob();
            if (ageInyears < 15)
                return "Under 15";
            if (ageInyears >= 85)
                return "Over 85";

            var dict = new Dictionary<int, int>
            {
                { 15, 19},
                { 20, 24},
                { 25, 29},
                { 30, 34},
                { 35, 39},
                { 40, 44},
                { 45, 49},
                { 50, 54},
                { 55, 59},
                { 60, 64},
                { 65, 69},
                { 70, 74},
                { 75, 79},
                { 80, 84}
            };

            var range = dict.FirstOrDefault(b => ageInyears >= b.Key && ageInyears <= b.Value);
            // Each pair is an inclusive five-year span and ages 15 to 84 are all covered, so a
            // match always exists; age 37 gives "35 - 39".
            return $"{range.Key} - {range.Value}";
        }
    }
}
