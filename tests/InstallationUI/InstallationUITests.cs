using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationUI
{
    /// <summary>
    /// The installer's windows under Xvfb: its own start (LorneNia.exe), and the wizard driven the way its
    /// window drives it, from small programs built against it. Each run has a sandbox of its own (Mono's
    /// file registry, TEMP) and reads the installer's log (TEMP/SIM Logs). A run left on a modal box is killed.
    /// </summary>
    public class InstallationUITests
    {
        private const string Platform810 = "{B1D626C9-13C6-4422-A16F-B0AE6F37D012}";
        private const string Platform811 = "{BFD71C20-9FE2-476F-AB1E-DA0DD13EEEAF}";
        private const string Solution810 = "{4D8CD7D8-2941-44DF-82E4-30A6AB0FA53E}";

        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")) ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        private static string SampleListing =>
            Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing", "alvovio_sample.pl.xml");

        /// <summary>The installer beside the WPF stand-in in the sandbox, its settings pointing at the listing and the given products registered as installed.</summary>
        private static ProcessRun Sandbox(string listing, params string[] installed)
        {
            var run = new ProcessRun();
            foreach (var file in Directory.GetFiles(InstallerBin).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(run.Dir, Path.GetFileName(file)), true);
            Compile(run, "PresentationFramework.dll", false, Directory.GetFiles(Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework"), "*.cs").Select(File.ReadAllText).ToArray());
            RunProgram(run, "Setup", string.Concat(installed.Select(code => @"
        using (var key = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + code + @"""))
            key.SetValue(""DisplayVersion"", """ + (code == Platform811 ? "8.1.1" : "8.1.0") + @""");")), listing);
            return run;
        }

        private static void Compile(ProcessRun run, string output, bool exe, params string[] sources)
        {
            var options = new CompilerParameters { GenerateExecutable = exe, OutputAssembly = Path.Combine(run.Dir, output) };
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.Drawing.dll", "System.Windows.Forms.dll" });
            if (exe)
                options.ReferencedAssemblies.AddRange(new[] { "LorneNia.exe", "Alvovio.Installation.Xml.dll" }.Select(d => Path.Combine(run.Dir, d)).ToArray());
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, sources);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }

        /// <summary>Runs <paramref name="body"/> as Main of a program built against the installer (the settings are ensured first).</summary>
        private static ProcessRun RunProgram(ProcessRun run, string name, string body, string listing = null)
        {
            Compile(run, name + ".exe", true, @"
using System; using System.Linq; using System.Windows.Forms; using Microsoft.Win32;
using Alvovio.Installation; using Alvovio.Installation.Context; using Alvovio.Installation.Context.WizardProcess; using Alvovio.Installation.UI;
class Program
{
    [STAThread]
    static void Main()
    {" + (listing == null ? "" : @"
        SimRegistry.SetSimSetting(SimSetting.InstallDir, @""" + Path.Combine(run.Dir, "sim") + @"\"");
        SimRegistry.SetSimSetting(SimSetting.DefaultPlSource, @""" + listing + @""");
        new SimRegistry().InitializeSettings();
        var pl = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        pl.IgnoreSignatureCheck = 1;
        SimRegistry.SimProductListings.SetItem(""0"", pl);") + body + @"
    }
}");
            run.Run(Path.Combine(run.Dir, name + ".exe"), "");
            Assert.True(run.ExitCode == 0, run.Output);
            return run;
        }

        /// <summary>Starts the installer and returns its log once it holds <paramref name="expected"/> (or after a minute); the installer is then ended.</summary>
        private static string RunInstallerUntil(ProcessRun run, string arguments, string expected)
        {
            Process installer = run.Start(Path.Combine(run.Dir, "LorneNia.exe"), arguments);
            string log = string.Empty;
            for (int i = 0; i < 120 && !log.Contains(expected) && !installer.HasExited; i++)
            {
                Thread.Sleep(500);
                string folder = Path.Combine(run.Temp, "SIM Logs");
                log = Directory.Exists(folder) ? string.Concat(Directory.GetFiles(folder).Select(File.ReadAllText)) : string.Empty;
            }
            if (!installer.HasExited)
                installer.Kill();
            return log;
        }

        /// <summary>Probe code: the application context initialized as the console does it, and the wizard window of
        /// <paramref name="mode"/> as form, with all (a control and its descendants).</summary>
        private static string WizardWindow(string mode) => @"
        var context = SimApplicationContext.Current;
        ((System.Collections.IDictionary)typeof(SimContext).GetProperty(""Properties"", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(context, null))
            [""console_events""] = Activator.CreateInstance(typeof(SimApplicationContext).Assembly.GetType(""Alvovio.Installation.Automation.ConsoleEvents""), true);
        context.Initialize();
        var form = new WizardForm(WizardMode." + mode + @");
        Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
        all = c => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));";

        /// <summary>
        /// Opens the wizard window of <paramref name="mode"/> and every 1.5 s prints its page (step, view, whether Next
        /// is enabled and each readiness item's shown texts), then runs the next action, a C# statement over form, all
        /// (a control and its descendants), Click(text) and Check(product); an action that throws
        /// InvalidOperationException (its control not there yet) is tried again. Ends when the actions run out.
        /// </summary>
        /// <summary>Walk actions from the product page to the analysis server page, with IT Analytics chosen and NS credentials set.</summary>
        private static readonly string[] ToAnalysisServerPage =
        {
            @"SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITASelectedForInstallation = true; Check(""Alvovio IT Analytics Product 8.1.0"");
              var ns = SimWizardContext.Current.InstallManager.ConfigParams; ns.NsUserName = ""ita""; ns.NsPassword = new System.Security.SecureString(); ns.NsPassword.AppendChar('x');",
            @"Click(""Next >"");", @"Click(""I accept the terms in the license agreements"");", @"Click(""Next >"");"
        };

        private static string WalkWizard(ProcessRun run, string mode, params string[] actions)
        {
            return RunProgram(run, "Walk", WizardWindow(mode) + @"
        Action<string> Click = text =>
        {
            var c = all(form).First(b => b.Text == text && b.Enabled && b.Visible);
            if (c is LinkLabel) typeof(LinkLabel).GetMethod(""OnLinkClicked"", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(c, new object[] { new LinkLabelLinkClickedEventArgs(((LinkLabel)c).Links[0]) });
            else if (c is CheckBox) ((CheckBox)c).Checked = true;
            else ((Button)c).PerformClick();
        };
        Action<string> Check = name => all(form).OfType<Alvovio.Installation.UI.Controls.ExpandableListViewItem>().First(i => i.ToString().StartsWith(name)).CheckBoxSelectChecked = true;
        var actions = new Action[] {" + string.Concat(actions.Select(a => " () => { " + a + " },")) + @" };
        int tick = 0, tries = 0;
        bool busy = false;
        var timer = new Timer { Interval = 1500 };
        timer.Tick += (s, e) =>
        {
            // an action that shows a modal dialog (a page's progress dialog) ends when that dialog closes; ticks meanwhile only count
            if (busy) { if (tries++ == 40) Environment.Exit(0); return; }
            Console.WriteLine(""page: "" + SimWizardContext.Current.WizardManager.CurrentStep + "" "" + all(form).OfType<BaseView>().Select(v => v.GetType().Name).FirstOrDefault()
                + "" Next="" + all(form).OfType<Button>().Any(b => b.Text == ""Next >"" && b.Enabled && b.Visible) + "" ""
                + string.Concat(all(form).OfType<Alvovio.Installation.UI.Controls.ListItem>().Select(i => ""["" + string.Join(""|"", all(i).Where(c => c != i && c.Visible && c.Text != """").Select(c => c.Text)) + ""]"")));
            if (tick == actions.Length || tries++ == 40) Environment.Exit(0);
            busy = true;
            try { actions[tick](); tick++; } catch (InvalidOperationException) { } finally { busy = false; }
        };
        form.Shown += (s, e) => timer.Start();
        // read while the form closes: once closed, the wizard frees its context on a thread of its own
        string reportServer = null;
        form.FormClosing += (s, e) => { var ita = SimWizardContext.Current.InstallManager.ITAConfigParams; reportServer = ita.ITAReportServerName + "" "" + ita.ITARSBrowserRole; };
        Console.WriteLine(""result: "" + form.ShowDialog());
        Console.WriteLine(""report server: "" + reportServer);").Output;
        }

        [Fact]
        public void MainWindowListsTheInstalledProductsOfTheSampleListing()
        {
            string log = RunInstallerUntil(Sandbox(SampleListing, Platform811), "", "Installed products view lists:");
            Assert.Contains("SIM UI MainForm Created", log);
            Assert.Contains("Installed products view lists: Alvovio Platform 8.1 Update 1 8.1.1", log);

            // a listing that does not exist: the launching dialog shows the failure, no main window
            var run = Sandbox(Path.Combine(Path.GetTempPath(), "missing.pl.xml"));
            log = RunInstallerUntil(run, "", "Application context failed to initialize");
            Assert.Contains("Application context failed to initialize", log);
            Assert.DoesNotContain("SIM UI MainForm Created", log);
        }

        [Fact]
        public void StartLaunchesTheWizardOfTheFirstMatchingRule()
        {
            // a critical update (8.1.1 over an installed 8.1.0) comes before the licensing option
            string log = RunInstallerUntil(Sandbox(SampleListing, Platform810), "/licensing", "Critical update detected.  Launching wizard");
            Assert.Contains("Critical update detected.  Launching wizard for critical update", log);
            Assert.DoesNotContain("Licensing launch option specified", log);

            log = RunInstallerUntil(Sandbox(SampleListing, Platform811), "/licensing /kmsbackup", "Licensing launch option specified");
            Assert.Contains("Licensing launch option specified", log);
            Assert.DoesNotContain("KMS backup launch option specified", log);

            // no option: the platform is missing, so the install wizard opens
            log = RunInstallerUntil(Sandbox(SampleListing), "", "Platform installation not detected");
            Assert.Contains("Platform installation not detected.  Automatically launching install wizard", log);
        }

        /// <summary>
        /// Install without the platform: the first step switches to PlatformInstall, which goes on at the
        /// same position (the product selection page). The pages' own buttons then drive it: a product
        /// checked and Next (the options page does not apply and passes) shows the location page, Back
        /// returns, and Cancel closes the window with DialogResult.Cancel.
        /// </summary>
        [Fact]
        public void WizardWindowWalksTheSequenceAndCancelClosesIt()
        {
            var run = RunProgram(Sandbox(SampleListing), "Wizard", WizardWindow("Install") + @"
        string[] actions = { ""check"", ""Next >"", ""< Back"", ""Cancel"" };
        int tick = 0;
        var timer = new Timer { Interval = 1500 };
        timer.Tick += (s, e) =>
        {
            var manager = SimWizardContext.Current.WizardManager;
            Console.WriteLine(""page"" + tick + "": "" + manager.CurrentWizardMode + "" "" + manager.CurrentStep + "" "" + all(form).OfType<BaseView>().Select(v => v.GetType().Name).FirstOrDefault());
            if (tick == actions.Length) { timer.Stop(); return; }
            string action = actions[tick++];
            if (action == ""check"")
                all(form).OfType<Alvovio.Installation.UI.Controls.ExpandableListViewItem>().First().CheckBoxSelectChecked = true;
            else
                all(form).OfType<Button>().First(b => b.Text == action && b.Enabled && b.Visible).PerformClick();
        };
        form.Shown += (s, e) => timer.Start();
        Console.WriteLine(""result: "" + form.ShowDialog());");
            Assert.Contains("page0: PlatformInstall 2 InstallNewProductsView", run.Output);
            Assert.Contains("page2: PlatformInstall 4 InstallLocationView", run.Output);
            Assert.Contains("page3: PlatformInstall 2 InstallNewProductsView", run.Output);
            Assert.Contains("result: Cancel", run.Output);
        }

        /// <summary>
        /// The readiness page of an Install (the platform installed, the asset solution chosen): one item per check
        /// result with its texts, and Next enabled. The listing's fixable check looks for a folder the installer does
        /// not make, so it warns; its fix link creates the folder and the page then shows the check Okay.
        /// </summary>
        [Fact]
        public void ReadinessPageShowsTheResultsAndItsFixLinkFixesAWarning()
        {
            string listing = Path.Combine(new ProcessRun().Dir, "fix.pl.xml");
            File.WriteAllText(listing, File.ReadAllText(SampleListing).Replace("\"SIM Logs\"", "\"IRC Fix\"")
                .Replace("path=\".\"", "path=\"" + Path.GetDirectoryName(SampleListing) + "\""));
            var run = Sandbox(listing, Platform810);
            string output = WalkWizard(run, "Install",
                @"Microsoft.Win32.Registry.SetValue(@""HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim\InstallReadinessCheck"", ""AllowTextChecks"", 1); Check(""Alvovio Asset Solution Product 8.1.0"");",
                @"Click(""Next >"");", @"Click(""I accept the terms in the license agreements"");", @"Click(""Next >"");",
                @"Click(""Resolve this problem now automatically"");",
                @"all(form).OfType<Alvovio.Installation.UI.Controls.ListItem>().Single(i => i.Condition == Alvovio.Installation.UI.Controls.ReadinessCondition.Okay);");
            Assert.Contains("10 InstallReadinessCheckView Next=True [Resolve this problem now automatically|Help|The installer's log folder does not exist yet; the fix creates it.|A folder for the installer's logs]\n", output);
            Assert.Contains("10 InstallReadinessCheckView Next=True [A folder for the installer's logs]\n", output);
            Assert.True(Directory.Exists(Path.Combine(run.Temp, "IRC Fix")));
        }

        /// <summary>
        /// Install with IT Analytics chosen opens the analysis server page: Verify and Next check the server (the analysis
        /// server stand-in) and open the report server page, whose Next checks the connection against the report server
        /// stand-in and takes its browser role.
        /// </summary>
        [Fact]
        public void ReportServerPageChecksTheConnectionAgainstTheReportServer()
        {
            var run = Sandbox(SampleListing, Platform810);
            var ports = new int[2];
            for (int i = 0; i < 2; i++)
            {
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                listener.Start();
                ports[i] = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            string url = "http://127.0.0.1:" + ports[1] + "/ReportServer/";
            Process analysis = run.Start(Path.Combine(ProcessRun.BinDir, "AnalysisServer.exe"), "--port " + ports[0]);
            Process server = run.Start(Path.Combine(ProcessRun.BinDir, "ReportServer.exe"), "--port " + ports[1]);
            try
            {
                Assert.StartsWith("Listening", analysis.StandardOutput.ReadLine());
                Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
                string output = WalkWizard(run, "Install", ToAnalysisServerPage.Concat(new[] {
                    @"all(form).OfType<TextBox>().First(t => t.Parent.Name == ""txtServerName"").Text = ""127.0.0.1:" + ports[0] + @"""; Click(""Verify Connection"");",
                    @"Click(""Next >"");",
                    @"all(form).OfType<TextBox>().First(t => t.Parent.Name == ""txtServerURL"").Text = """ + url + @"""; Click(""Next >"");" }).ToArray());
                Assert.Contains("12 AnalysisServerConfigurationView", output);
                Assert.Contains("13 ReportServerConfigurationView", output);
                Assert.Contains("report server: " + url + " Browser", output);
            }
            finally
            {
                analysis.Kill();
                server.Kill();
            }
        }

        /// <summary>Verify on the analysis server page against a server that never answers keeps its progress dialog open; Cancel closes it.</summary>
        [Fact]
        public void CancelClosesTheAnalysisServerVerifyProgressDialog()
        {
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string output = WalkWizard(Sandbox(SampleListing, Platform810), "Install", ToAnalysisServerPage.Concat(new[] {
                    @"all(form).OfType<TextBox>().First(t => t.Parent.Name == ""txtServerName"").Text = ""127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + @"""; form.BeginInvoke((Action)(() => Click(""Verify Connection"")));",
                    @"Application.OpenForms.OfType<WorkingDialog>().Single().Controls.OfType<Button>().Single(b => b.Text == ""Cancel"" && b.Visible).PerformClick();",
                    @"Console.WriteLine(""progress dialogs: "" + Application.OpenForms.OfType<WorkingDialog>().Count());" }).ToArray());
                Assert.Contains("12 AnalysisServerConfigurationView", output);
                Assert.Contains("progress dialogs: 0", output);
            }
            finally
            {
                silent.Stop();
            }
        }

        /// <summary>Unattended Uninstall skips its pages and runs the wizard step PerformUninstall (not the removal helper of the same name).</summary>
        [Fact]
        public void UninstallSequenceReachesTheUninstallStep()
        {
            var run = RunProgram(Sandbox(SampleListing, Platform810), "Uninstall", @"
        var context = SimApplicationContext.Current;
        context.InteractivityMode = InteractivityMode.Unattended;
        ((System.Collections.IDictionary)typeof(SimContext).GetProperty(""Properties"", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(context, null))
            [""console_events""] = Activator.CreateInstance(typeof(SimApplicationContext).Assembly.GetType(""Alvovio.Installation.Automation.ConsoleEvents""), true);
        context.Initialize();
        var product = context.ProductListingManager.GetInstalledProducts().Values.First();
        var done = new System.Threading.ManualResetEvent(false);
        SimWizardContext.CreateContext(WizardMode.Uninstall, product);
        SimWizardContext.Current.WizardManager.WizardRequestCloseEvent += (s, e) => done.Set();
        SimWizardContext.Current.WizardManager.WizardRequestCancelEvent += (s, e) => done.Set();
        SimWizardContext.Current.WizardManager.BeginWizardProcess();
        done.WaitOne(120000);
        Console.WriteLine(""state: "" + SimWizardContext.Current.WizardManager.State(WizardManagerTask.ManageWizardNavigation));");
            Assert.Contains("Wizard mode: Uninstall - Executing step PerformUninstall", run.Output);
            Assert.Contains("state: CompletedSuccess", run.Output);
        }

        /// <summary>The Update wizard's page "Product updates" over an installed 8.1 offers the newer platform release and lists what it installs.</summary>
        [Fact]
        public void UpdatePageListsTheNewPlatformReleaseAndItsProducts()
        {
            var run = RunProgram(Sandbox(SampleListing, Platform810, Solution810), "Update", WizardWindow("Update") + @"
        int tick = 0;
        var timer = new Timer { Interval = 1000 };
        timer.Tick += (s, e) =>
        {
            var items = all(form).OfType<Alvovio.Installation.UI.Controls.ExpandableListViewItem>().Where(i => i.Visible).OrderBy(i => i.ItemColumn1Text).ToList();
            // no licence allows the upgrade: the page tells so in a message box, shown once the list is filled
            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == ""MessageBoxForm"");
            if (box == null && ++tick < 60) return;
            timer.Stop();
            if (box != null)
                box.Close();
            Console.WriteLine(all(form).OfType<BaseView>().First().PageTitle + "": "" + string.Join("","", all(form).OfType<Alvovio.Installation.UI.Controls.DropDown>().First().Items.Cast<object>()));
            Console.WriteLine(""upgrade: "" + string.Join("","", items.Select(i => i.ItemColumn1Text + "" "" + i.ItemColumn2Text)));
            form.Close();
        };
        form.Shown += (s, e) => timer.Start();
        form.ShowDialog();");
            string output = run.Output.Replace("\r", "");
            Assert.Contains("Product updates: Alvovio 8.2\n", output);
            Assert.Contains("upgrade: Alvovio Asset Solution 8.2.0,Alvovio Platform 8.2.0\n", output);
        }
    }
}
