/*
 * Compiles a small WinForms probe against the installer assemblies copied into a fresh ProcessRun
 * directory, then runs it. The probe loads the sample listing into the simulated registry, marks
 * one product code as installed at 8.1.0, and prints the view's visible rows before and after the
 * optional-install toggle. It also prints how many Uninstall buttons are visible, and the test
 * matches those printed lines.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationUI
{
    /// <summary>
    /// The main window's product page (InstalledProductsView) over the sample listing, shown under Xvfb by a
    /// small program built against the installer and run in a sandbox of its own (Mono's file registry, TEMP).
    /// </summary>
    public class InstalledProductsViewTests
    {
        /// <summary>
        /// Uses the test output folder when the installer assembly was copied there under either
        /// extension. Otherwise it falls back to the installer project's Debug net48 build folder.
        /// </summary>
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.dll")) || File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")) ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        [Fact]
        public void ListsTheInstalledProductsAndWithTheOptionalToggleTheOthers()
        {
            var run = new ProcessRun();
            // Copies every .dll and .exe, overwriting any existing file, so the probe and
            // everything it references load from run.Dir.
            foreach (var file in Directory.GetFiles(InstallerBin).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(run.Dir, Path.GetFileName(file)), true);
            string installer = File.Exists(Path.Combine(run.Dir, "LorneNia.exe")) ? "LorneNia.exe" : "LorneNia.dll";
            string listing = Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing", "alvovio_sample.pl.xml");
            // Reads the Uninstall caption from the UI string resources, so the final button count
            // matches the text the view shows. Single throws unless exactly one entry has that
            // name.
            string uninstall = XDocument.Load(Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "src", "UI", "Strings", "UIStrings.resx"))
                .Root.Elements("data").Single(d => (string)d.Attribute("name") == "Uninstall").Element("value").Value;
            // Builds the Window.cs source into PresentationFramework.dll in run.Dir, so that
            // assembly sits beside the installer when the probe runs.
            Compile(run, "PresentationFramework.dll", File.ReadAllText(Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework", "Window.cs")));
            // In this verbatim string each doubled quote is one quote in the probe. Show walks the
            // whole control tree and prints the visible rows on one comma-separated line, ordered
            // by Top, as column 1, column 2 and Button1Enabled. The work runs in the Shown
            // handler, and its Close ends Application.Run and so the process.
            Compile(run, "Probe.exe", @"
using System; using System.Linq; using System.Windows.Forms; using Microsoft.Win32;
using Alvovio.Installation; using Alvovio.Installation.Context; using Alvovio.Installation.UI; using Alvovio.Installation.UI.Controls;
class Program
{
    static void Show(Control c)
    {
        Console.WriteLine(string.Join("","", c.Controls.Cast<Control>().SelectMany(All).OfType<ExpandableListViewItem>().Where(i => i.Visible)
            .OrderBy(i => i.Top).Select(i => i.ItemColumn1Text + "" "" + i.ItemColumn2Text + "" "" + i.Button1Enabled)));
    }
    static System.Collections.Generic.IEnumerable<Control> All(Control c) { return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All)); }
    [STAThread]
    static void Main()
    {
        SimRegistry.SetSimSetting(SimSetting.InstallDir, @""" + Path.Combine(run.Dir, "sim") + @"\"");
        SimRegistry.SetSimSetting(SimSetting.DefaultPlSource, @""" + listing + @""");
        new SimRegistry().InitializeSettings();
        var pl = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        pl.IgnoreSignatureCheck = 1;
        SimRegistry.SimProductListings.SetItem(""0"", pl);
        using (var key = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B1D626C9-13C6-4422-A16F-B0AE6F37D012}""))
            key.SetValue(""DisplayVersion"", ""8.1.0"");
        SimApplicationContext.Current.InteractivityMode = InteractivityMode.Unattended;
        SimApplicationContext.Current.Initialize();
        var form = new Form { Width = 800, Height = 600 };
        var view = new InstalledProductsView { Dock = DockStyle.Fill };
        form.Controls.Add(view);
        form.Shown += (s, e) =>
        {
            view.InitializeView();
            Show(view);
            view.ToggleDisplayOptionalInstalls();
            Show(view);
            Console.WriteLine(""uninstall buttons: "" + All(view).OfType<Button>().Count(b => b.Text == """ + uninstall + @""" && b.Visible));
            form.Close();
        };
        Application.Run(form);
    }
}", installer, "Alvovio.Installation.Xml.dll");
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
            // A non-zero exit fails the test, with the probe's output as the message.
            Assert.True(run.ExitCode == 0, run.Output);
            // sorted by name; the platform may not be removed (canRemove="false" in the listing), products
            // not installed have no Uninstall button
            string output = run.Output.Replace("\r", "");
            // The leading newline lets this match even when the row list is the first printed
            // line. Before the toggle only the registered product is listed.
            Assert.Contains("\nAlvovio Platform 8.1.0 False\n", "\n" + output);
            // After the toggle all seven listing products appear on one line.
            Assert.Contains("\nAlvovio Asset Solution 8.1.0 False,Alvovio Asset Solution 8.2.0 False,Alvovio Installation Manager 8.1.0 False,Alvovio IT Analytics 8.1.0 False,Alvovio Platform 8.1.0 False,"
                + "Alvovio Platform 8.2.0 False,Alvovio Platform 8.1 Update 1 8.1.1 False\n", output);
            Assert.Contains("uninstall buttons: 1", output);
        }

        /// <summary>
        /// Builds an executable when the output name ends in .exe and a library otherwise. Extra
        /// references are file names resolved inside run.Dir.
        /// </summary>
        private static void Compile(ProcessRun run, string output, string source, params string[] references)
        {
            var options = new CompilerParameters { GenerateExecutable = output.EndsWith(".exe"), OutputAssembly = Path.Combine(run.Dir, output) };
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Drawing.dll", "System.Windows.Forms.dll" });
            options.ReferencedAssemblies.AddRange(references.Select(r => Path.Combine(run.Dir, r)).ToArray());
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            // If any diagnostic has error severity, the test fails and every compiler message is
            // listed; warnings alone pass.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }
    }
}
