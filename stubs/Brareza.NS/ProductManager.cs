// Stands in for Brareza.NS.ProductManager, the registry of products installed on the NS. Here the
// installed products are kept in Products.xml in the NS configuration folder:
// <products><product guid="" name="" /></products>. No licence is ever installed (see LicenseUtil).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Brareza.NS.Configuration;

namespace Brareza.NS
{
	public static class ProductManager
	{
		/// <summary>
		/// The GUIDs of the installed products.
		/// </summary>
		public static IEnumerable<Guid> InstalledProducts
		{
			get { return Products().Select(p => new Guid(p.GetAttribute("guid"))).ToList(); }
		}

		/// <summary>
		/// The product elements of Products.xml (none when the file does not exist).
		/// </summary>
		private static IEnumerable<XmlElement> Products()
		{
			string file = Path.Combine(Core.ConfigFolder, "Products.xml");
			if (!File.Exists(file))
			{
				return new XmlElement[0];
			}
			XmlDocument document = new XmlDocument();
			document.Load(file);
			return document.DocumentElement.SelectNodes("product").Cast<XmlElement>().ToList();
		}
	}
}
