using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Alvovio.Installation
{
    /// <summary>
    /// Reads an install history (the InstallHistory.xml that HistoryData writes).
    /// </summary>
    internal static class PLReader
    {
        /// <summary>
        /// The products the history leaves installed: its install and uninstall actions replayed in
        /// order, by product install GUID.
        /// </summary>
        public static IEnumerable<Guid> ReadXmlFileForInstalledProduct(string fileName)
        {
            List<Guid> installed = new List<Guid>();
            foreach (XElement product in XDocument.Load(fileName).Root.Elements("product"))
            {
                Guid productInstallGuid = new Guid((string)product.Element("productInstallGuid"));
                XElement action = product.Element("action");
                installed.Remove(productInstallGuid);
                if (action == null || (string)action.Attribute("type") != HistoryData.ActionType.uninstall.ToString())
                    installed.Add(productInstallGuid);
            }
            return installed;
        }
    }
}
