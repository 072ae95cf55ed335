using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Alvovio.Installation.Automation.ConsoleWrapper
{
    internal class ConsoleWrapper
    {
        #region Enumerations
        public enum ApplicationReturnReason
        {
            Success = 0, // in cases where we encounter an error that we fully expect, however we do not want to emit that it was successful
            Failure = 1, // when the launch of the installer fails
            Canceled = 2, // process was canceled
            SIMUpgrade = 3, // in cases where a SIM plugin upgrade is required (before or after process execution)
            MajorUpgrade = 4 // in cases where we need to upgrade major SIM version (before or after process execution)
        }
        #endregion Enumerations

        #region Properties
        private Version _currentSIMVersion;

        #endregion Properties

        #region Methods (private)

        private static int Main(string[] args)
        {
            try
            {
                // Create a new instance
                ConsoleWrapper app = new ConsoleWrapper();

                // Launch SIM
                int returnValue = app.ExecuteSIM(args);

                // Determine the cause of the return from SIM process execution
                if (returnValue == (int)ApplicationReturnReason.SIMUpgrade)
                {
                    // The leading number sets the colour in WriteOutput: MajorUpgrade (4) matches
                    // no colour prefix, so the line keeps the current colour.
                    WriteOutput(string.Format("{2}: {0}: LorneNia is currently upgrading.  Please wait...", DateTime.Now.ToUniversalTime().ToString("HH:mm:ss"), ((ApplicationReturnReason)returnValue).ToString(), (int)ApplicationReturnReason.MajorUpgrade));

                    // Wait for AIM upgrade to complete
                    app.WaitForUpgradeToComplete();

                    // Prefixed with Success (0) so WriteOutput prints the line in green.
                    WriteOutput(string.Format("{2}: {0}: LorneNia upgrade successful.  SIM will now re-launch to execute process", DateTime.Now.ToUniversalTime().ToString("HH:mm:ss"), ((ApplicationReturnReason)returnValue).ToString(), (int)ApplicationReturnReason.Success));

                    // Re-execute process now that SIM plugin has been upgraded
                    returnValue = app.ExecuteSIM(args);
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                // Prefixed with Failure (1) so WriteOutput prints the line in red.
                WriteOutput(string.Format("{2}: {0}: Application terminated.  Failed to properly execute process: {1}", DateTime.Now.ToUniversalTime().ToString("HH:mm:ss"), ex.ToString(), (int)ApplicationReturnReason.Failure));
                return (int)ApplicationReturnReason.Failure;
            }
            finally
            {
                // Provide a little wiggle room before exiting
                int timeout = 10;
                Console.Write(string.Format("Process exiting in {0} sec", timeout));
                // The bound is inclusive, so this runs eleven times, about 11 seconds, printing
                // eleven dots, while the message says 10.
                for (int i = 0; i <= timeout; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    Console.Write(".");
                }
            }
        }

        private void WaitForUpgradeToComplete()
        {
            // grab current SIM version
            Version currentVer = _currentSIMVersion;
            DateTime deadline = DateTime.Now.AddMinutes(UpgradeTimeoutMinutes);

            try
            {
                // until we detect the version has changed, we wait
                while (currentVer == _currentSIMVersion)
                {
                    // An upgrade that fails or never records a new version ends the wait with a
                    // failure instead of polling forever.
                    if (DateTime.Now > deadline)
                    {
                        throw new TimeoutException(string.Format("The SIM version did not change within {0} minutes.", UpgradeTimeoutMinutes));
                    }
                    Console.Write(".");
                    // Re-reads the installed version each pass; the loop ends once it differs
                    // from the value ExecuteSIM recorded, and a missing registry value or key
                    // counts as "7.0.0".
                    currentVer = new Version((string)Microsoft.Win32.Registry.GetValue(AIMREGKEY, "ProductVersion", "7.0.0") ?? "7.0.0");

                    // we'll wait for a second and then check again
                    System.Threading.Thread.Sleep(1000);
                }

                Console.WriteLine();

                // Provide a little wiggle room before continuing
                WriteOutput(string.Format("Ensuring that SIM upgrade is complete..."));
                // The version changes before the upgrade may have finished, so give it five more
                // seconds before re-launching.
                System.Threading.Thread.Sleep(5000);
            }
            catch (Exception ex)
            {
                WriteOutput(string.Format("{2}: {0}: Failed to wait for SIM upgrade to complete: {1}", DateTime.Now.ToUniversalTime().ToString("HH:mm:ss"), ex.ToString(), (int)ApplicationReturnReason.Failure));
                throw;
            }
        }

        private void p_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            WriteOutput(e.Data);
        }

        private void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            WriteOutput(e.Data);
        }

        /// <summary>
        /// Launches the specified installer/package
        /// </summary>
        /// <returns>The exit code of the launched process.</returns>
        private int ExecuteSIM(string[] args)
        {
            // Records the version before launch; WaitForUpgradeToComplete compares against this to
            // detect that an upgrade took place.
            string simVer = (string)Microsoft.Win32.Registry.GetValue(AIMREGKEY, "ProductVersion", "7.0.0") ?? "7.0.0";
            _currentSIMVersion = new Version(simVer);

            StringBuilder commandBuilder = new StringBuilder();
            foreach (string arg in args)
            {
                // wrap in quotes if current argument contains a space
                if (arg.Contains(" ")) commandBuilder.Append('\"');

                commandBuilder.Append(arg);

                if (arg.Contains(" ")) commandBuilder.Append('\"');

                commandBuilder.Append(" ");
            }

            // Exe path and name
            string exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Grab the exe name
            string exeName = (string)Microsoft.Win32.Registry.GetValue(AIMREGKEY, "LaunchAppCmd", "SimConsole.dll") ?? "SimConsole.dll";

            // strip out the extension so that we can check for both dll and exe
            string exeNameStripped = Path.GetFileNameWithoutExtension(exeName);
            // The variants are looked for in exePath, where the launch below runs the name; if
            // none exists, the registry name is used unchanged.
            if (File.Exists(Path.Combine(exePath, exeNameStripped + ".dll")))
            {
                exeName = exeNameStripped + ".dll";
            }
            else if (File.Exists(Path.Combine(exePath, exeNameStripped + ".exe")))
            {
                exeName = exeNameStripped + ".exe";
            }
            // this accounts for missing file projection extensions
            else if (File.Exists(Path.Combine(exePath, exeNameStripped + ".dll.exe")))
            {
                exeName = exeNameStripped + ".dll.exe";
            }

            string filePath = Path.Combine(exePath, exeName);

            // Common logic goes here
            Console.WriteLine(string.Format("[Launching '{0}']",
                filePath));

            Process p = new Process();
            p.StartInfo.FileName = filePath;
            p.StartInfo.Arguments = commandBuilder.ToString();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            // Both streams must be redirected with UseShellExecute off for the asynchronous read
            // events to fire.
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;

            p.OutputDataReceived += p_OutputDataReceived;
            p.ErrorDataReceived += p_ErrorDataReceived;

            // Launch it and wait for it to complete (synchronous/wait for)
            p.Start();

            // read all output until the end of process
            p.BeginOutputReadLine();
            // Reading must start after Start and before WaitForExit, or output could fill the pipe
            // and block the child.
            p.BeginErrorReadLine();

            // read all output until the end of process
            p.WaitForExit();

            // Only SIMUpgrade (3) from the first run triggers a wait and a second run; the second
            // run's code is returned as is.
            return p.ExitCode;
        }

        private static void WriteOutput(string message)
        {
            // A null Data marks the end of a redirected stream; nothing is printed for it.
            if (message != null)
            {
                // Colour is keyed on the first character only, so child output starting with these
                // digits is coloured too; lines from both streams arrive on separate threads.
                if (message.StartsWith("0")) Console.ForegroundColor = ConsoleColor.Green;
                if (message.StartsWith("1")) Console.ForegroundColor = ConsoleColor.Red;
                if (message.StartsWith("2")) Console.ForegroundColor = ConsoleColor.Yellow;
                if (message.StartsWith("8")) Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine(message);
                Console.ResetColor();
            }
        }

        #endregion Methods (private)
        private const string AIMREGKEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\AIM";
        private const int UpgradeTimeoutMinutes = 30;
    }
}
