// Stands in for Brareza.NS.Utilities.XmlHelper, the NS platform's XML reading helpers.
using System.Xml;

namespace Brareza.NS.Utilities
{
	public static class XmlHelper
	{
		/// <summary>
		/// The value of the node's attribute, or def when the node or the attribute is missing.
		/// </summary>
		public static string GetAttr(XmlNode node, string name, string def)
		{
			XmlAttribute attr = node == null || node.Attributes == null ? null : node.Attributes[name];
			return attr == null ? def : attr.Value;
		}
	}
}
