using System;
using System.Xml;
using Brareza.NS.ItemManagement;

namespace Brareza.NS.Installation.Bulk.Installers.Core
{
	/// <summary>
	/// Installs the core parts of a package (item classes, SQL objects, SQL scripts) through
	/// ItemHelper, each as a named install operation.
	/// </summary>
	public static class CoreInstaller
	{
		public static void InstallClassNodes(XmlNodeList nodes, Guid productGuid)
		{
			using (new InstallOperationContext("Installing classes of product " + productGuid))
			{
				ItemHelper.ImportClassNodes(nodes, productGuid);
			}
		}

		public static void InstallSqlObjectNodes(XmlNodeList nodes)
		{
			using (new InstallOperationContext("Installing SQL objects"))
			{
				ItemHelper.ImportSqlObjectNodes(nodes);
			}
		}

		public static void InstallSqlNodes(XmlNodeList nodes)
		{
			using (new InstallOperationContext("Installing SQL scripts"))
			{
				ItemHelper.ImportSqlNodes(nodes);
			}
		}
	}
}
