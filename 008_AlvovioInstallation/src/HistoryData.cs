/*
 * Keeps an XML history of product installs and uninstalls under the install directory, and keeps
 * archived copies of the current product listing beside it. The constructor loads the history
 * file, or builds an empty document with an aimHistory root, and holds it in memory. WriteProduct
 * appends entries to that document, and nothing reaches disk until Save is called.
 * CreatePlHistoryFile reuses an archived listing whose text matches the repository copy, or copies
 * the current listing under a timestamped name. It returns a path relative to the history
 * directory, the kind of value WriteProduct accepts as plFilename.
 */
using System;
using System.Windows;
using System.Xml;
using System.IO;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation
{
    /// <summary>
    ///     HistoryData records the installation history of products in an xml file.
    /// </summary>
    internal class HistoryData
    {
        /// <summary>
        /// Both paths are built by plain concatenation, so the install directory setting must end
        /// with a backslash for the history folder to sit inside it.
        /// </summary>
        private static readonly string historyDir     = SimRegistry.GetSimSetting(SimSetting.InstallDir) + @"InstallHistory\";
        private static readonly string historyFile    = historyDir + "InstallHistory.xml";

        private XmlDocument     xdoc;
        /// <summary>
        /// Every WriteProduct call appends under this element; it is set only by
        /// OpenOrCreateXmlFile.
        /// </summary>
        private XmlElement      aimHistoryElement;

        internal enum ActionType
        {
            install,
            uninstall,
        }

        #region Constructor and Initalizer
        /// <summary>
        ///     HistoryData constructor.
        /// </summary>
        public HistoryData()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize installation history. If the history file "InstallHistory" doesn't exist
        /// then a new empty history file will be created
        /// </summary>
        private void Initialize()
        {
            OpenOrCreateXmlFile();
        }

        /// <summary>
        /// An existing file's root becomes the append target whatever its name, and a malformed
        /// file makes Load throw out of the constructor. For a new history the directory is created
        /// at once, but the file is written only by Save.
        /// </summary>
        private void OpenOrCreateXmlFile()
        {
            xdoc = new XmlDocument();
            if (File.Exists(historyFile))
            {
                xdoc.Load(historyFile);
                aimHistoryElement = xdoc.DocumentElement;
                return;
            }
            else
            {
                if (!Directory.Exists(historyDir))
                {
                    Directory.CreateDirectory(historyDir);
                }

                // Create base xml.
                XmlDeclaration xmldecl = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                aimHistoryElement = xdoc.CreateElement("aimHistory");
                // The document has no element yet, so the null reference node places the
                // declaration first and the root is appended after it.
                xdoc.InsertBefore(xmldecl, xdoc.DocumentElement);
                xdoc.AppendChild(aimHistoryElement);
            }
        }

        public void WriteProduct(Product product, ActionType actionType)
        {
            WriteProduct(product, string.Empty, actionType);
        }

        /// <summary>
        /// Each call adds one product element holding version attributes, a productInstallGuid
        /// child and an action child carrying the type, a timestamp and plFilename. The
        /// two-argument overload stores an empty plFilename.
        /// </summary>
        public void WriteProduct(Product product, string plFilename, ActionType actionType)
        {
            // write product element
            XmlElement productElement = xdoc.CreateElement("product");
            productElement.SetAttribute("definitionName", product.DefinitionName);
            productElement.SetAttribute("versionMajor", product.VersionMajor.ToString());
            productElement.SetAttribute("versionMinor", product.VersionMinor.ToString());
            productElement.SetAttribute("versionBuild", product.VersionBuild.ToString());
            aimHistoryElement.AppendChild(productElement);

            XmlElement productInstallGuidElement = xdoc.CreateElement("productInstallGuid");
            productInstallGuidElement.InnerText = product.ProductInstallGuid.ToString();
            productElement.AppendChild(productInstallGuidElement);

            XmlElement actionElement = xdoc.CreateElement("action");
            actionElement.SetAttribute("type", actionType.ToString());
            productElement.AppendChild(actionElement);

            XmlElement actionTimeElement = xdoc.CreateElement("dateTime");
            // ToString uses the current culture, so the stored timestamp format can differ between
            // machines.
            actionTimeElement.InnerText = System.DateTime.Now.ToString();
            actionElement.AppendChild(actionTimeElement);

            XmlElement plFilenameElement = xdoc.CreateElement("plFilename");
            plFilenameElement.InnerText = plFilename;
            actionElement.AppendChild(plFilenameElement);
        }

        public void Save()
        {
            try
            {
                xdoc.Save(historyFile);
            }
            catch (Exception e)
            {
                // The failure is logged and swallowed, so callers carry on while the history stays
                // unsaved.
                LogActivity.ReportException(string.Format("Failed to save historyFile'{0}'.", historyFile), e);
            }
        }

        public string CreatePlHistoryFile()
        {
            string filename = string.Empty;
            string fullpathname = string.Empty;

            string plfromfullpathname = SimApplicationContext.Current.ProductListingManager.CurrentProductListingInfo.Source;
            string repository = SimApplicationContext.Current.ProductListingManager.LocalRepositoryPath;
            string relpath = Path.GetFileName(plfromfullpathname);                                         // 80.pl.erm
            // The last extension is dropped to name a subfolder, so "a.b.c" gives "a.b\"; a name
            // without a dot makes LastIndexOf return -1 and Substring throw.
            relpath = relpath.Substring(0, relpath.LastIndexOf('.')) + @"\";                                // 80\

            string historyfullpath = historyDir + relpath;

            if (Directory.Exists(historyfullpath))
            {
                foreach (string plname in Directory.GetFiles(historyfullpath, "Pl*.pl.xml"))
                {
                    // The repository copy of the listing is compared with each archived file, and
                    // the first match is reused instead of making a new copy.
                    if (TextFilesEqual(repository + Path.GetFileName(plfromfullpathname), plname))
                    {
                        filename = plname.Substring(plname.LastIndexOf('\\') + 1);                          // Pl_20090123_165359.pl.xml
                        break;
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(historyfullpath);
            }

            if (filename == string.Empty)
            {
                DateTime dt = DateTime.Now;
                // Every part except the year is padded to two digits, so 5 becomes "05" and the
                // names sort by time. Two listings archived in the same second get the same name.
                filename = string.Format("Pl_{0}{1}{2}_{3}{4}{5}.pl.xml", dt.Year, dt.Month.ToString().PadLeft(2,'0'), dt.Day.ToString().PadLeft(2, '0'), dt.Hour.ToString().PadLeft(2, '0'), dt.Minute.ToString().PadLeft(2, '0'), dt.Second.ToString().PadLeft(2, '0'));
                fullpathname = historyfullpath + filename;

                SimApplicationContext.Current.ProductListingManager.CopyCurrentProductListing(fullpathname);
            }
            // The result is always relative to historyDir, whether the file was reused or newly
            // copied.
            return relpath + filename;
        }

        /// <summary>
        /// ReadLine strips line terminators, so files that differ only in line endings compare
        /// equal. The result is true only when both files run out on the same line and all earlier
        /// lines match; the first unequal line ends the loop with false.
        /// </summary>
        private bool TextFilesEqual(string file1, string file2)
        {
            using (StreamReader stream1 = File.OpenText(file1))
            using (StreamReader stream2 = File.OpenText(file2))
            {
                string string1;
                string string2;

                do
                {
                    string1 = stream1.ReadLine();
                    string2 = stream2.ReadLine();

                    if (string1 == null || string2 == null)
                        return string1 == null && string2 == null;
                }
                while (string1.Equals(string2));

                return false;
            }
        }

        #endregion
    }
}
