// Stands in for Brareza.NS.ProductManager, the registry of products installed on the NS. Here the
// installed products and their licences are kept in Products.xml in the NS configuration folder:
// <products><product guid="" name=""><license guid="" name="" type="Normal" trial="false"
// count="100" inUse="42" expires="2025-12-31"><instance type="OnlineLicensingSlicSerialNumber"
// serial="" /></license></product></products>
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
		internal static IEnumerable<XmlElement> Products()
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
