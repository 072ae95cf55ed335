// Stands in for Brareza.NS.StandardItems.Product.Product, the NS item that describes an installed
// product; its state keeps the product's name: <name>...</name>.
using System.Runtime.InteropServices;
using System.Xml;
using Brareza.NS.ItemManagement;

namespace Brareza.NS.StandardItems.Product
{
	[Guid("6b0c4a3e-2f52-4c1e-9d55-0a1b7c3e8f21")]
	public class Product : Item
	{
		public string Name { get; private set; }

		protected override void OnFromXml(XmlNode itemNode)
		{
			base.OnFromXml(itemNode);
			XmlNode name = itemNode.SelectSingleNode("name");
			Name = name == null ? string.Empty : name.InnerText;
		}

		protected override void OnToXml(XmlTextWriter xmlBuilder)
		{
			base.OnToXml(xmlBuilder);
			xmlBuilder.WriteElementString("name", Name);
		}
	}
}
