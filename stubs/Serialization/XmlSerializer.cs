// Stand-in for the host application's serialization helpers: writes values as XAML attribute text.
using System;
using System.ComponentModel;

namespace MaxSerialization
{
    public static class XmlSerializer
    {
        /// <summary>
        /// True for the value types that a type converter writes as text and reads back:
        /// primitives, enums, and the framework's structs such as Color, Point or Thickness.
        /// </summary>
        public static bool IsConvertible(Type type)
        {
            if (!type.IsValueType)
            {
                return false;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string));
        }

        /// <summary>
        /// The value as text in the invariant culture, the form XAML reads back.
        /// </summary>
        public static string ConvertValue(object value)
        {
            return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
        }
    }
}
