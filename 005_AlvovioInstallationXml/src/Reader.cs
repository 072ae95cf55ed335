using System;
using System.Globalization;
using System.Xml;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Reads typed attribute values, failing with XmlValidationException.
    /// </summary>
    public static class Reader
    {
        /// <summary>
        /// The value of an attribute of the reader's current element, converted to type
        /// (string, Guid, bool, numbers, DateTime, Version, enums). A missing attribute gives
        /// null (or the type's default) unless required.
        /// </summary>
        public static object GetAttributeValue(string name, XmlReader reader, Type type, bool required)
        {
            return ConvertValue(name, reader.GetAttribute(name), reader.Name, type, required);
        }

        internal static object ConvertValue(string name, string value, string element, Type type, bool required)
        {
            if (value == null)
            {
                if (required)
                {
                    XmlValidationException.RequiredValueMissing(name, element);
                }
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try
            {
                if (type == typeof(string))
                {
                    return value;
                }
                if (type == typeof(Guid))
                {
                    return new Guid(value);
                }
                if (type == typeof(Version))
                {
                    return new Version(value);
                }
                if (type == typeof(DateTime))
                {
                    return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
                }
                if (type == typeof(bool))
                {
                    return XmlConvert.ToBoolean(value.ToLowerInvariant());
                }
                if (type.IsEnum)
                {
                    // Flags may be listed with '|' or ','.
                    return Enum.Parse(type, value.Replace('|', ','), true);
                }
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                if (!(e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException))
                {
                    throw;
                }
                XmlValidationException.AttributeHasInvalidValue(name, value, e.Message, e);
                return null;
            }
        }
    }
}
