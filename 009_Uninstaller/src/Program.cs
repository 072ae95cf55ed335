/*
 * Reads an XML configuration of product codes, finds which of them have an uninstall entry under
 * HKLM in the 64-bit and then the 32-bit registry view, and runs msiexec to remove each one found.
 * Main parses the -q and -f switches, opens a per-day log in %TEMP%, and collects product codes,
 * names and install directories into separate lists. It then calls MSIUninstall for each code in
 * reverse order and deletes the recorded directories. LogMessage writes timestamped lines to the
 * shared writer and can also show a message box through LogDialog.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml;
using System.Diagnostics;

namespace Uninstaller
{
    class UninstallMSI
    {
        [STAThread]
        static void Main(string[] args)
        {
			// Cleared by -q and passed down to the logging calls, so errors only raise dialogs
			// when not quiet.
			bool bShowDialogs = true;	// show dialogs
			string strConfigFile = "ConfigFull.xml";

			// read the commandline
			for (int ii=0; ii<args.Length; ii++) {
				// Lowercased, so -Q and -F match too; only these two characters pick the switch.
				string tchTemp = args[ii].ToLower().Substring(0,2);

				if (tchTemp.ToLower() == "-q") {
					bShowDialogs = false;
				}
				else if (tchTemp.ToLower() == "-f") {
					// The file name follows the switch with no space, e.g. "-fc:\temp\a.xml" gives
					// "c:\temp\a.xml".
					strConfigFile = args[ii].Substring(2);
				}
				else {
					// Any other argument shows usage and returns before any log file or registry
					// work.
					string message = "Task Server uninstaller runstring parameters:\n\n   -q\tquiet mode (no dialogs)\n   -f\tfilename (configuration file name)\n\nExample: uninstaller -fc:\\temp\\ConfigFull.xml -q";
					string caption = "Brareza Uninstaller";
					MessageBoxButtons nbuttons = MessageBoxButtons.OK;
					MessageBox.Show(null, message, caption, nbuttons,MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
					return;
				}
			}

			// set up the log file in the %TEMP% directory
			string strDir;
			strDir = System.Environment.GetEnvironmentVariable("TEMP");
			DateTime now = DateTime.Now;
			// The name carries the date as yyyyMMdd, so every run on the same day appends to one
			// file.
			string logfile = strDir + @"\TSU" + now.ToString("yyyyMMdd") + ".log";
			bool bExisted = false;
			if (!File.Exists(logfile)) {
				FileStream fs = File.Create(logfile);
				fs.Close();
			} else {
				// Remembered so that a blank separator line is written between runs in a shared
				// log.
				bExisted = true;
			}

			StreamWriter sw = null;
			try {
				sw = File.AppendText(logfile);
				if (bExisted) {
					sw.WriteLine(" ");
				}
			} 
			catch (Exception e) {
				if (bShowDialogs) {
					LogDialog(e.Message.ToString());
				}
			}

            try {
				RegistryKey localKey;

				ArrayList alGuid = new ArrayList();
				ArrayList alName = new ArrayList();
				ArrayList alDir = new ArrayList();

                XmlDocument xml = new XmlDocument();
                
				// append the path where we are executing if we don't have a path
				string strPath = Path.GetDirectoryName(strConfigFile);
				// A bare name such as the default is resolved against the executable's folder, not
				// the working directory.
				if (string.IsNullOrEmpty(strPath)) {
					strConfigFile = Path.Combine(
						Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), strConfigFile);
				}

				LogMessage(sw, "Loading configuration file: " + strConfigFile, false);
				xml.Load(strConfigFile);

				// Pass 0 reads the 64-bit view and pass 1 the 32-bit view; both passes append to
				// the same lists.
				for (int viewPass = 0; viewPass < 2; viewPass++) {
					if (viewPass == 0) {
						localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
					} else {
						localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
					}

					foreach (XmlNode node in xml.SelectNodes("/files/deprecatedFiles/msiFile")) {
						// A missing attribute makes this throw, which the outer catch logs, ending
						// the run before any uninstall.
						string productcode = node.SelectSingleNode("@msiProductCode").Value;
						string name = node.SelectSingleNode("@name").Value;

						// A product counts as installed only when its Uninstall subkey exists in
						// this view; the key is disposed right after the check.
						using (RegistryKey key = localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productcode)) {
							if (key != null) {
								alGuid.Add(productcode);
								alName.Add(name);
							}
						}
					}

					// Package entries also record InstallLocation for cleanup; alDir is not
					// index-matched to alGuid, since entries without the value add nothing.
					foreach (XmlNode node in xml.SelectNodes("/files/packageFiles/msiFile")) {
						string productcode = node.SelectSingleNode("@msiProductCode").Value;
						string name = node.SelectSingleNode("@name").Value;

						using (RegistryKey key = localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productcode)) {
							if (key != null) {
								alGuid.Add(productcode);
								alName.Add(name);

								// record the installed location
								Object instLoc = key.GetValue("InstallLocation");
								if (instLoc != null) {
									alDir.Add(Convert.ToString(instLoc));  
								}
							}
						}
					}

					// exeFile entries are looked up by the same msiProductCode attribute and are
					// removed through msiexec as well.
					foreach (XmlNode node in xml.SelectNodes("/files/NSCAPFiles/exeFile")) {
						string productcode = node.SelectSingleNode("@msiProductCode").Value;
						string name = node.SelectSingleNode("@name").Value;

						using (RegistryKey key = localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productcode)) {
							if (key != null) {
								alGuid.Add(productcode);
								alName.Add(name);
							}
						}
					}
				}

                // uninstall
                for (int ii = alGuid.Count - 1; ii >= 0; ii--)
                {
                    // Walking backwards removes 32-bit-view finds before 64-bit ones, and within a
                    // view exeFile entries, then packages, then deprecated files.
                    string GUID = (string)alGuid[ii];
                    string strName = (string)alName[ii];

                    MSIUninstall(sw, GUID, strName, bShowDialogs);
                }

                // space reclaimation: check if anything is left
				foreach (string strPkg in alDir) {
					// Each directory has its own try, so a failed delete is logged and the rest
					// are still attempted.
					try {
						if (Directory.Exists(strPkg)) {
							string strMsg = string.Format("Cleaning up directory: {0}", strPkg);
							LogMessage(sw, strMsg, false);
							Directory.Delete(strPkg, true);
						}
					} catch (Exception e) {
						LogMessage(sw, "Cleanup error: " + e.Message.ToString(), bShowDialogs);
					}
				}

                // if we get this far, we're done!
                if (bShowDialogs)
                {
                    // Reached when no exception hit the outer catch; MSIUninstall reports its own
                    // launch errors instead of throwing.
                    string message = "Task Server uninstalled successfully";
                    string caption = "Brareza Uninstaller";
                    MessageBoxButtons nbuttons = MessageBoxButtons.OK;
                    MessageBox.Show(null, message, caption, nbuttons, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                }
            }
            catch (Exception e)
            {
                // Config, XPath or registry failures land here and skip every remaining step.
                LogMessage(sw, "Error: " + e.ToString(), bShowDialogs);
            }

            // Null when the log could not be opened.
            if (sw != null)
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Runs msiexec /x for one product and waits for it to exit, so uninstalls run one at a
        /// time; the exit code is not read.
        /// </summary>
        protected static void MSIUninstall(StreamWriter sw, string strGuid, string strName, bool bDisplay)
        {
            // refuse product codes that could break out of the quoted argument
            if (strGuid != null && strGuid.IndexOf('"') >= 0)
            {
                string strRejected = string.Format("Invalid product code skipped: {0}", strName);
                LogMessage(sw, strRejected, bDisplay);
                return;
            }

            // executes msiexec.exe with the arguments for uninstall
            string tchArgs = string.Format("/qb! REBOOT=ReallySuppress /x \"{0}\"", strGuid);

			Process process = new Process();
            try
            {
				process.StartInfo.FileName = "msiexec.exe";
				process.StartInfo.Arguments = tchArgs;
				process.StartInfo.Verb = "open";
				process.StartInfo.CreateNoWindow = false;
				// Shell execution is needed for Verb to apply.
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.ErrorDialog = false;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
				process.WaitForExit();

                string strMessage = string.Format("MSI uninstalled: {0}, {1}", strName, strGuid);
                LogMessage(sw, strMessage, false);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only launch failures are caught here; other exceptions propagate to Main's outer
                // catch.
                string strMessage = string.Format("Error launching {0}, {1}: {2}", strGuid, strName, ex.Message);
                LogMessage(sw, strMessage, bDisplay);
            }
        }

        /// <summary>
        /// Shows the dialog first, then writes a line stamped with 12-hour "hh:mm:ss" and no AM/PM
        /// marker.
        /// </summary>
        protected static void LogMessage(StreamWriter sw, string message, bool bDisplay)
        {
            if (bDisplay)
            {
                LogDialog(message);
            }

            DateTime now = DateTime.Now;
            if (sw != null) {
                try {
                    sw.WriteLine(now.ToString("hh:mm:ss") + ": " + message);
					// Flushed per line so the log keeps what was written if the process ends
					// early.
					sw.Flush();
                }
                catch (Exception e) {
					// Write failures are dropped silently unless display was requested.
					if (bDisplay) {
						LogDialog(e.Message.ToString());
					}
                }
            }
        }

        /// <summary>
        /// Modal OK box that blocks until the user dismisses it.
        /// </summary>
        protected static void LogDialog(string message)
        {
            string caption = "Brareza Uninstaller";
            MessageBoxButtons nbuttons = MessageBoxButtons.OK;
            MessageBox.Show(null, message, caption, nbuttons, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }
    }
}
