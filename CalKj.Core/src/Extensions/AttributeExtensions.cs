/*
 * Reflection helpers that read a custom attribute from an enum member or from a type, returning
 * null when the attribute is absent.
 */
using System;
using System.Linq;
using System.Reflection;

namespace CalKj.Core.Extensions
{
   public static class AttributeExtensions
    {

        public static T GetAttributeOfType<T>(this Enum enumVal) where T : System.Attribute
        {
            if (enumVal == null) return null;

            var type = enumVal.GetType();
            // Enum member attributes sit on the member's public static field, found here by the
            // value's name.
            var memInfo = type.GetRuntimeField(enumVal.ToString());
            var attributes = memInfo.GetCustomAttributes(typeof(T), false);
            return (attributes != null && attributes.Any()) ? (T)attributes.ElementAt(0) : null;
        }

        public static T GetAttribute<T>(this Type value) where T : System.Attribute
        {
            var type = value.GetTypeInfo();
            return Attribute.GetCustomAttribute(type, typeof(T)) as T;
        }

    }
}
