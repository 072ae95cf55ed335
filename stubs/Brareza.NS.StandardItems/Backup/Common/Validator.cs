// Stands in for Brareza.NS.StandardItems.Backup.Common.Validator, which reads required and typed
// values out of the backup XML.
using System;
using System.Globalization;
using System.Xml;

namespace Brareza.NS.StandardItems.Backup.Common
{
	public static class Validator
	{
		/// <summary>
		/// The attribute; throws when the node or the attribute is missing.
		/// </summary>
		public static XmlAttribute GetRequiredAttribute(XmlNode node, string name)
		{
			XmlAttribute attribute = node == null || node.Attributes == null ? null : node.Attributes[name];
			if (attribute == null)
			{
				throw new FormatException(string.Format("The required attribute '{0}' is missing.", name));
			}
			return attribute;
		}

		/// <summary>
		/// The node's text as T; an empty or missing text gives defaultValue, or throws when required.
		/// </summary>
		public static T GetInnerTextType<T>(XmlNode node, bool required, T defaultValue)
		{
			string text = node == null ? null : node.InnerText;
			if (string.IsNullOrEmpty(text))
			{
				if (required)
				{
					throw new FormatException("A required value is missing.");
				}
				return defaultValue;
			}
			Type type = typeof(T);
			if (type == typeof(Guid))
			{
				return (T)(object)new Guid(text);
			}
			if (type == typeof(DateTime))
			{
				return (T)(object)XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
			}
			return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
