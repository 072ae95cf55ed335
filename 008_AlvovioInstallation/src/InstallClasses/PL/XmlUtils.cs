using System.Xml;

namespace Alvovio.Installation.InstallClasses.PL
{
	/// <summary>
	/// Reads values of a product's configuration file (the vbr files DependencyWalker loads).
	/// </summary>
	internal static class XmlUtils
	{
		/// <summary>
		/// The text of the child element named name, or defaultValue when the element is absent (older
		/// files lack some elements).
		/// </summary>
		public static string GetXmlNodeText(XmlNode node, string name, string defaultValue)
		{
			XmlNode child = node.SelectSingleNode(name);
			return child != null ? child.InnerText : defaultValue;
		}
	}
}
