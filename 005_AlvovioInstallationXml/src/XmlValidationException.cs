using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Thrown when an XML document lacks a value it must carry or carries one that cannot be
    /// read. The static methods build and throw it.
    /// </summary>
    public class XmlValidationException : Exception
    {
        public XmlValidationException(string message)
            : base(message) { }

        public XmlValidationException(string message, Exception innerException)
            : base(message, innerException) { }

        public static void ElementHasNoAttributes(string element)
        {
            throw new XmlValidationException(string.Format("Element <{0}> has no attributes.", element));
        }

        public static void AttributeHasInvalidValue(string attribute, string value, string message, Exception innerException)
        {
            throw new XmlValidationException(string.Format("Attribute '{0}' has the invalid value '{1}': {2}", attribute, value, message), innerException);
        }

        internal static void RequiredValueMissing(string name, string element)
        {
            throw new XmlValidationException(string.Format("Element <{0}> lacks the required value '{1}'.", element, name));
        }
    }
}
