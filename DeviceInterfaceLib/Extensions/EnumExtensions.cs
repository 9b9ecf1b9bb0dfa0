/*
 * Reads an enum value's EnumMember attribute text by reflection, returning null when the value has
 * no attribute or no member of that name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DeviceInterfaceLib.Extensions
{
    public static class EnumExtensions
    {
        public static string GetEnumMemberAttrValue<T>(this T enumVal)
            where T : Enum
        {
            var enumMemInfo = typeof(T).GetMember(enumVal.ToString()).FirstOrDefault();

            var enumMemberAttr = enumMemInfo?.GetCustomAttributes(false)
                .OfType<EnumMemberAttribute>().FirstOrDefault();

            return enumMemberAttr?.Value;
        }
    }
    
}
