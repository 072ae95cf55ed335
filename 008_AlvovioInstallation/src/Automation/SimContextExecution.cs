/*
 * Passes an install request between runs of the executable through a file named
 * ContextExecFilename, kept beside it. CreateContextExecFile writes a SimConfiguration listing the
 * products to install. LoadContextExecFile reads it back, first in the current SimConfiguration
 * format and then in the older ContextExecScript format, which it converts to an install command.
 * After a successful load of either kind, the file is renamed so that it is consumed only once.
 * DeleteContextExecFile removes a file that is no longer wanted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using System.Xml.Serialization;

using Alvovio.Installation.Xml;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using WizardProcess = Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.Automation
{
	public class SimContextExecution
	{
        private static string CONTEXT_EXEC_FILENAME = "ContextExec.xml";

		private static string GetContextExecFilePath()
		{
			return Path.GetDirectoryName(Application.ExecutablePath) + "\\" + CONTEXT_EXEC_FILENAME;
		}

		public static bool ContextExecFileExists
		{
			get
			{
				if (File.Exists(GetContextExecFilePath()))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Any exception from the current-format load, including a null result, triggers the legacy
		/// attempt. If that also throws, the exception propagates and the success message is not
		/// logged.
		/// </summary>
		public static SimConfiguration LoadContextExecFile()
		{
            SimConfiguration loadedSimConfig = null;
            try
            {
                loadedSimConfig = LoadContextExecConfigFile();
            }
            catch
            {
                LogActivity.ReportWarning(@"Could not load context SimConfiguration- Attempting to read legacy context execution file");
                loadedSimConfig = LoadLegacyContextExecFile();
            }

            LogActivity.ReportInfo("Successfully loaded context SimConfiguration");
            return loadedSimConfig;
		}

        private static SimConfiguration LoadContextExecConfigFile()
        {
            // A null result is turned into an exception so that the caller's catch falls back to
            // the legacy reader.
            SimConfiguration loadedConfig = SimConfiguration.Load(GetContextExecFilePath());
            if (loadedConfig == null)
            {
                throw new Exception("Could not load context SimConfiguration");
            }

            RenameContextExecFile();


            return loadedConfig;
        }

        private static SimConfiguration LoadLegacyContextExecFile()
		{
            ContextExecScript ctxScript = null;
            string fullLoadPath = GetContextExecFilePath();

			XmlSerializer serializer = new XmlSerializer(typeof(ContextExecScript));
			using (TextReader reader = new StreamReader(fullLoadPath))
			{
				ctxScript = (ContextExecScript)serializer.Deserialize(reader);
			}

            SimConfiguration config;
            config = new SimConfiguration();
            config.AutomationOperation = new AutomationOperation();
            config.AutomationOperation.Command = WizardProcess.WizardMode.Install;
            
            // The legacy format carries only product GUIDs, so each entry gets an empty name
            // alongside its GUID.
            foreach (ProductGuid pguid in ctxScript.ProductsToInstall)
            {
                config.Products.Add(new ProductInstallGuid(pguid.Value.ToString(), string.Empty));
            }

            RenameContextExecFile();

            return config;
		}

        /// <summary>
        /// Appends ".used " and the current time in sortable format, with colons replaced by
        /// hyphens because Windows file names cannot contain colons. A failed move is only logged,
        /// so the file stays in place and would be loaded again on the next launch.
        /// </summary>
        private static void RenameContextExecFile()
        {
            string fullLoadPath = GetContextExecFilePath();
            string usedTimestamp = DateTime.Now.ToString("s");
            usedTimestamp = usedTimestamp.Replace(':', '-');
            string newContextFileName = fullLoadPath + ".used " + usedTimestamp;
            try
            {
                File.Move(fullLoadPath, newContextFileName);
            }
            catch (Exception exc)
            {
                LogActivity.ReportException("Unable to rename context execution file; therefore, it will be used again upon the next SIM launch.", exc);
            }
            
        }

		public static void CreateContextExecFile(IEnumerable<Alvovio.Installation.Xml.Product> components)
		{
            SimConfiguration newConfig = new SimConfiguration();
            newConfig.AutomationOperation = new AutomationOperation();
            newConfig.AutomationOperation.Command = WizardProcess.WizardMode.Install;

            // Duplicates are dropped by ProductInstallGuid, and the first product seen wins. For
            // example, three products where two share a GUID produce two entries.
            Dictionary<Guid, Alvovio.Installation.Xml.Product> seenGuids = new Dictionary<Guid, Alvovio.Installation.Xml.Product>();
            foreach (Alvovio.Installation.Xml.Product product in components)
            {
                if (!seenGuids.ContainsKey(product.ProductInstallGuid))
                {
                    seenGuids.Add(product.ProductInstallGuid, product);

                    ProductInstallGuid pinstallGuid = new ProductInstallGuid(product.ProductInstallGuid.ToString(), product.NameAndVersion);
                    newConfig.Products.Add(pinstallGuid);
                }
            }

            string contextInstallationFilePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + CONTEXT_EXEC_FILENAME;
            newConfig.Save(contextInstallationFilePath);

		}

		public static void DeleteContextExecFile()
		{
			if (ContextExecFileExists)
			{
				try
				{
					File.Delete(GetContextExecFilePath());
				}
				catch (Exception exc)
				{
					LogActivity.ReportException("Could not delete the context configuration file.", exc);
                    LogActivity.ReportWarning(@"Could not delete context SimConfiguration");
				}
			}
		}

	}
}
