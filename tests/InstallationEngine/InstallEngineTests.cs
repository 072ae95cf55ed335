/*
 * Drives the install engine through probe programs compiled with CodeDom into a fresh ProcessRun
 * sandbox. Each sandbox holds copies of the installer assemblies, the native libmsi.so and a
 * compiled PresentationFramework.dll; the probe runs there, and the tests check its output, the
 * files left behind and the sandbox registry. They cover a single MSI install and removal, an
 * install error code, dependency readiness checks, hash validation, the removers' cleanup, and,
 * through the shared ProbeContext setup, a full solution install and uninstall and a download
 * stopped by a bad hash. Internal installer types are reached by reflection on the installer
 * assembly.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationEngine
{
    /// <summary>
    /// The install engine against the Windows Installer stand-in (stubs/msi/bin/libmsi.so, built by
    /// `make -C stubs/msi`), driven by a small program built against LorneNia.exe and run in a
    /// sandbox of its own (Mono's file registry in MONO_REGISTRY_PATH).
    /// </summary>
    public class InstallEngineTests
    {
        /// <summary>
        /// HKLM path where installed products are listed; the removal test checks that the
        /// platform's key is gone afterwards.
        /// </summary>
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Product code of the platform 8.1.0 package used in the single-package and
        /// related-products checks.
        /// </summary>
        private const string PlatformCode = "{B1D626C9-13C6-4422-A16F-B0AE6F37D012}";

        /// <summary>
        /// A folder, not a file: packages and the listing are taken from it by name.
        /// </summary>
        private static string SampleListing => Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing");

        /// <summary>
        /// Same lookup as the context tests: the test output folder if LorneNia.exe is there, else
        /// the repository's Debug net48 build.
        /// </summary>
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe"))
                ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        /// <summary>Builds <paramref name="body"/> into Main of a program beside the installer's assemblies and the stand-in, and runs it.</summary>
        private static ProcessRun RunProgram(string body, Action<ProcessRun> prepare = null)
        {
            // Each call makes a new sandbox, so the copies below need no overwrite.
            var run = new ProcessRun();
            foreach (var dll in Directory.GetFiles(InstallerBin, "*.dll").Append(Path.Combine(InstallerBin, "LorneNia.exe")))
                File.Copy(dll, Path.Combine(run.Dir, Path.GetFileName(dll)));
            // The native library is placed beside the probe, in the folder it runs from.
            File.Copy(Path.Combine(ProcessRun.RepoDir, "stubs", "msi", "bin", "libmsi.so"), Path.Combine(run.Dir, "libmsi.so"));
            new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters { OutputAssembly = Path.Combine(run.Dir, "PresentationFramework.dll") },
                Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework", "Window.cs"));
            // Optional hook that runs after the files are in place and before the probe is
            // compiled.
            prepare?.Invoke(run);
            // Main first takes the working directory as dir, and every body builds its sandbox
            // paths from it; the assertions on run.Dir paths rely on the probe starting in the
            // sandbox.
            var source = @"
using System; using System.IO; using System.Reflection; using Microsoft.Win32;
using System.Linq; using Alvovio.Installation; using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Context; using Alvovio.Installation.Context.WizardProcess;
class Program
{
    static void Main()
    {
        string dir = Directory.GetCurrentDirectory();
" + body + @"
    }
}";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            // Only the installer and its XML assembly are referenced; its internal types are
            // reached by reflection.
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", Path.Combine(run.Dir, "LorneNia.exe"), Path.Combine(run.Dir, "Alvovio.Installation.Xml.dll") });
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            // A nonzero exit code fails the test with the probe's output as the message.
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
            Assert.True(run.ExitCode == 0, run.Output);
            return run;
        }

        [Fact]
        public void PackageIsInstalledRegisteredReadBackAndRemoved()
        {
            var package = Path.Combine(SampleListing, "AlvovioPlatform_8_1_0.msi");
            // Installs the 8.1.0 package into dir/platform, passing that folder as a property on
            // the command line, and records the last progress percentage, which must reach 100.
            // Properties are then read back by product code and by package path, and
            // EnumRelatedProducts for the given GUID returns the platform code. The package is
            // uninstalled twice: the second call returns False since the product is already gone,
            // and the install folder is removed.
            var run = RunProgram(@"
        new SimRegistry().InitializeSettings();
        SimRegistry.SetSimSetting(SimSetting.PlatformInstallDir, dir + ""/platform/"");
        var msi = new Msi { Package = @""" + package + @""", ProductCode = ""b1d626c9-13c6-4422-a16f-b0ae6f37d012"",
            Arguments = ""RUNBYAIM=1 BRAREZA=\"""" + dir + ""/platform/\"""", MsiLogFilePath = dir + ""/install.log"" };
        double percent = 0;
        msi.MsiProgressEvent += (s, e) => percent = e.PercentComplete;
        Console.WriteLine(""install="" + msi.InstallPackage() + ""|"" + percent);
        var product = new Guid(""" + PlatformCode + @""");
        Console.WriteLine(""config="" + MsiProps.ReadProperty(product, ""ProductConfigFile"") + ""|"" + MsiProps.ReadConfigDir(product)
            + ""|"" + string.Join("","", MsiProps.ReadConfigurationTable(msi.Package, ""ConfigFile"")) + ""|"" + MsiProps.ReadProperty(msi.Package, ""PackageCode""));
        string related;
        MsiProps.EnumRelatedProducts(new Guid(""ff86fb5d-3b82-441a-9594-bd8cee00cdc3""), 0, out related);
        Console.WriteLine(""related="" + related + ""|"" + File.Exists(dir + ""/platform/Notification Server/bin/Alvovio.Platform.dll""));
        Console.WriteLine(""uninstall="" + msi.UninstallPackage() + ""|"" + msi.UninstallPackage() + ""|"" + Directory.Exists(dir + ""/platform""));");

            Assert.Contains("install=True|100", run.Output);
            // ReadConfigDir joins the install folder with a backslash-separated relative path, so
            // the expected text mixes both slashes.
            Assert.Contains("config=ConfigurationTable|" + run.Dir + @"/platform/Notification Server\Config\|Notification Server\Config\AlvovioPlatform.config|{0A91419D-F815-4B99-9C0C-A5F655467B4B}", run.Output);
            Assert.Contains("related=" + PlatformCode + "|True", run.Output);
            Assert.Contains("uninstall=True|False|False", run.Output);
            // The log written to MsiLogFilePath must record success.
            Assert.Contains("Installation completed with status success", File.ReadAllText(Path.Combine(run.Dir, "install.log")));
            Assert.False(run.RegistryKeyExists(UninstallKey + PlatformCode));
        }

        [Fact]
        public void MissingPackageFailsWithTheInstallersError()
        {
            // A missing package raises MsiErrorException, and its code 1619 is reported as
            // InstallPackageOpenFailed.
            var run = RunProgram(@"
        try { new Msi { Package = dir + ""/missing.msi"" }.InstallPackage(); }
        catch (MsiErrorException e) { Console.WriteLine(""error="" + e.ErrorCode + ""|"" + e.Error); }");

            Assert.Contains("error=1619|InstallPackageOpenFailed", run.Output);
        }

        [Fact]
        public void ProductsThatRequireEachOtherGiveTheirReadinessChecks()
        {
            // Products A and B each list the other as a Required dependency in group 1, forming a
            // cycle. Collecting both gives two products, and GetReadinessChecks still returns,
            // with no checks.
            var run = RunProgram(@"
        string product = ""<product installGuid='{0}' productGuid='{1}' definitionName='{2}' version='1.0.0'><name>{2}</name><dependency product='{3}' type='Required' group='1' /></product>"";
        string a = ""6f1d3c2e-0b7a-4c55-9f1e-2a8d4b6c7e01"", b = ""6f1d3c2e-0b7a-4c55-9f1e-2a8d4b6c7e02"";
        string xml = ""<productListing>"" + string.Format(product, a, Guid.NewGuid(), ""A"", b) + string.Format(product, b, Guid.NewGuid(), ""B"", a) + ""</productListing>"";
        var listing = Alvovio.Installation.Xml.ProductListing.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), dir);
        var products = new ProductsCollection();
        foreach (var p in listing.Products.Values) products.Add(p);
        Console.WriteLine(""checks="" + products.Count + ""|"" + products.GetReadinessChecks().Count());");

            Assert.Contains("checks=2|0", run.Output);
        }

        [Fact]
        public void DownloadedPackagesAreValidatedByTheirListedHash()
        {
            // Takes the listed hash of the 8.1.0 package from the sample listing so the first copy
            // matches it.
            var listed = XDocument.Load(Path.Combine(SampleListing, "alvovio_sample.pl.xml")).Root.Elements("package")
                .First(p => (string)p.Attribute("fileName") == "AlvovioPlatform_8_1_0.msi");
            // Three copies of one package carry the listed hash, a wrong hash and an empty hash;
            // FileValidator is internal, so it is created and called through reflection. On the
            // first pass only the listed hash validates and the overall result is False. After
            // SkipValidationOnEmptyHash is set, the empty-hash file passes while the wrong-hash
            // one fails again, its failure count now 2 from the two passes.
            var run = RunProgram(@"
        new SimRegistry().InitializeSettings();
        Func<string, string, DownloadFileInfo> copy = (name, hash) =>
        {
            File.Copy(@""" + Path.Combine(SampleListing, "AlvovioPlatform_8_1_0.msi") + @""", Path.Combine(dir, name));
            return new DownloadFileInfo { Destination = new Uri(Path.Combine(dir, name)), FileSize = 1, Hash = hash };
        };
        var files = new[] { copy(""listed.msi"", """ + (string)listed.Attribute("fileHash") + @"""), copy(""other.msi"", ""0000""), copy(""nohash.msi"", """") };
        var type = typeof(Msi).Assembly.GetType(""Alvovio.Installation.InstallClasses.FileValidator"");
        var validator = Activator.CreateInstance(type);
        type.GetProperty(""Files"").SetValue(validator, files);
        Console.WriteLine(""first="" + type.GetMethod(""ValidateFiles"").Invoke(validator, null) + ""|"" + files[0].Validated + files[1].Validated + files[2].Validated);
        // an empty listed hash passes only where the registry says so
        Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\AIM"").SetValue(""SkipValidationOnEmptyHash"", 1);
        Console.WriteLine(""second="" + type.GetMethod(""ValidateFiles"").Invoke(validator, null) + ""|"" + files[1].Validated + files[2].Validated + ""|"" + files[1].ValidationFailureCount);");

            Assert.Contains("first=False|TrueFalseFalse", run.Output);
            Assert.Contains("second=False|FalseTrue|2", run.Output);
        }

        [Fact]
        public void RemoversDeleteTheirTrashAndKeysAndLeaveWhatTheirFlagsExclude()
        {
            // Points PROGRAMDATA and the registry install paths at the sandbox and creates keys
            // and files, some meant for removal and some to keep. It then runs the initialize and
            // finalize steps of the core and deployment removers through reflection.
            var run = RunProgram(@"
        Environment.SetEnvironmentVariable(""PROGRAMDATA"", dir + ""/data"");
        Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\eXpress\Notification Server"").SetValue(""InstallPath"", dir + ""/ns"");
        Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\Deployment"").SetValue(""InstallPath"", dir + ""/ds"");
        foreach (var key in new[] { ""NS Agent Site"", ""Group Communications"", ""BDC"", ""Keep"" })
            Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\"" + key).SetValue(""x"", ""1"");
        foreach (var file in new[] { ""ns/bin/drivers.manifest.txt"", ""ns/bin/keep.dll"", ""ns/web/AIM_Temp_Web.config"",
                                     ""data/Alvovio/SMP/KMS/a.kms"", ""data/Alvovio/SMP/KMS/a.txt"", ""data/Alvovio/SMP/dal/brareza1/brareza.dll"",
                                     ""data/Alvovio/SMP/dal/other/brareza.dll"", ""ds/Agent/Bin/agent.dll"" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, file)));
            File.WriteAllText(Path.Combine(dir, file), ""x"");
        }
        foreach (var name in new[] { ""CoreProductRemover"", ""DSProductRemover"" })
        {
            var type = typeof(Msi).Assembly.GetType(""Alvovio.Installation.InstallClasses.ErrorHandling."" + name);
            var remover = Activator.CreateInstance(type);
            type.GetMethod(""InitializeRemoveOperation"").Invoke(remover, null);
            type.GetMethod(""FinalizeRemoveOperation"").Invoke(remover, null);
        }");

            // Lists every file left in the sandbox relative to run.Dir, using the forward slashes
            // the expectations are written with.
            string[] left = Directory.GetFiles(run.Dir, "*", SearchOption.AllDirectories).Select(f => f.Substring(run.Dir.Length + 1)).ToArray();
            Assert.Contains("ns/bin/keep.dll", left);
            Assert.Contains("data/Alvovio/SMP/KMS/a.txt", left);
            Assert.Contains("data/Alvovio/SMP/dal/other/brareza.dll", left);
            // Gone: .kms files, the dll under brareza1, the drivers manifest and everything under
            // ds; kept: keep.dll, a.txt under KMS and the dll under dal/other.
            Assert.DoesNotContain(left, f => f.EndsWith(".kms") || f.Contains("brareza1") || f.Contains("drivers.manifest") || f.StartsWith("ds/"));
            // the core remover cleans empty folders, the deployment remover does not
            Assert.False(Directory.Exists(Path.Combine(run.Dir, "ns", "web")));
            Assert.True(Directory.Exists(Path.Combine(run.Dir, "ds", "Agent", "Bin")));
            // Only the three named keys are deleted; Keep, created the same way, survives.
            foreach (var key in new[] { "NS Agent Site", "Group Communications", "BDC" })
                Assert.False(run.RegistryKeyExists(@"SOFTWARE\Brareza\" + key), key);
            Assert.True(run.RegistryKeyExists(@"SOFTWARE\Brareza\Keep"));
        }

        /// <summary>
        /// Common setup for the last two tests, with SAMPLE replaced by the sample listing folder
        /// before use. It loads the listing with signature checks off, sets the package repository
        /// and platform folder, and initializes the context unattended. It then stores a
        /// ConsoleEvents instance under console_events in the context's non-public Properties
        /// dictionary; the true argument allows its non-public constructor.
        /// </summary>
        private const string ProbeContext = @"
        SimRegistry.SetSimSetting(SimSetting.InstallDir, dir + ""/sim/"");
        SimRegistry.SetSimSetting(SimSetting.DefaultPlSource, @""SAMPLE/alvovio_sample.pl.xml"");
        new SimRegistry().InitializeSettings();
        var pli = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        pli.IgnoreSignatureCheck = 1;
        SimRegistry.SimProductListings.SetItem(""0"", pli);
        SimRegistry.SetSimSetting(SimSetting.PackageRepositoryPath, @""SAMPLE/"");
        SimRegistry.SetSimSetting(SimSetting.PlatformInstallDir, dir + ""/ns/"");
        SimApplicationContext.Current.InteractivityMode = InteractivityMode.Unattended;
        SimApplicationContext.Current.Initialize();
        ((System.Collections.IDictionary)typeof(SimContext).GetProperty(""Properties"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SimApplicationContext.Current, null))
            [""console_events""] = Activator.CreateInstance(typeof(SimApplicationContext).Assembly.GetType(""Alvovio.Installation.Automation.ConsoleEvents""), true);
        var plm = SimApplicationContext.Current.ProductListingManager;";

        [Fact]
        public void SampleSolutionIsInstalledReadBackAndUninstalled()
        {
            // Installs two products from the sample listing, chosen by GUID, into dir/ns,
            // collecting configuration file names from ModifyConfigurationEvent and printing any
            // install error. After a rescan both show as installed, with two packages recorded and
            // NS configuration required. The packages are then uninstalled through a stack built
            // from the list, which pops them in reverse install order, and a rescan finds none.
            var run = RunProgram(ProbeContext.Replace("SAMPLE", SampleListing) + @"
        var products = new ProductsCollection();
        products.Add(plm.GetProduct(new Guid(""a0c2faf7-ee6d-48d5-87e9-990f0b5f69c0"")));
        products.Add(plm.GetProduct(new Guid(""8c019aee-df4a-4221-ad8e-e7bbbbacf12d"")));
        var installer = new PerformInstall { InstallDir = dir + ""/ns/"", InstallFilesReady = true };
        var configs = new System.Collections.Generic.List<string>();
        installer.ModifyConfigurationEvent += (s, e) => configs.AddRange(e.Info.Select(i => Path.GetFileName(i.ProductConfigPath)));
        installer.InstallErrorEvent += (s, e) => Console.WriteLine(""error="" + e.Message);
        var installed = new System.Collections.Generic.List<Alvovio.Installation.Xml.Package>();
        installer.InstallProducts(products, installed, new NsConfigureParameters());
        plm.SetInstalledProducts(0);
        Console.WriteLine(""installed="" + string.Join("","", plm.GetInstalledProducts().Values.Select(p => p.DefinitionName).OrderBy(n => n))
            + ""|"" + installed.Count + ""|"" + installer.ConfigureNSRequired + ""|"" + string.Join("","", configs)
            + ""|"" + File.Exists(dir + ""/ns/Asset Solution/bin/Alvovio.Asset.dll""));
        SimWizardContext.CreateContext(Alvovio.Installation.Context.WizardProcess.WizardMode.Uninstall);
        SimWizardContext.Current.UninstallManager.PerformUninstall(new System.Collections.Generic.Stack<Alvovio.Installation.Xml.Package>(installed));
        plm.SetInstalledProducts(0);
        Console.WriteLine(""left="" + plm.GetInstalledProducts().Count);");

            Assert.Contains("installed=AlvovioAssetSolution,AlvovioPlatform|2|True|AlvovioPlatform.config,AlvovioAssetSolution.config|True", run.Output);
            Assert.Contains("left=0", run.Output);
            // The solution's files are gone, not only its registration.
            Assert.False(Directory.Exists(Path.Combine(run.Dir, "ns", "Asset Solution")));
        }

        [Fact]
        public void PackageWithAnotherHashStopsTheDownload()
        {
            // Copies the 8.1.0 package from a local file URI into dir/repo with a hash that cannot
            // match. The manager raises FileValidationFailureEvent and WaitForDownloadToComplete
            // returns False. The file is not marked validated, yet the downloaded copy stays on
            // disk.
            var run = RunProgram(ProbeContext.Replace("SAMPLE", SampleListing) + @"
        var file = new DownloadFileInfo { Source = new Uri(Path.Combine(@""" + SampleListing + @""", ""AlvovioPlatform_8_1_0.msi"")),
            Destination = new Uri(dir + ""/repo/AlvovioPlatform_8_1_0.msi""), FileSize = 973, Hash = ""0000"" };
        Directory.CreateDirectory(dir + ""/repo"");
        SimWizardContext.CreateContext(WizardMode.Install);
        var manager = SimWizardContext.Current.DownloadManager;
        bool failed = false;
        manager.FileValidationFailureEvent += (s, e) => failed = true;
        manager.DownloadAndValidateFiles(new[] { file });
        Console.WriteLine(""download="" + manager.WaitForDownloadToComplete() + ""|"" + failed + ""|"" + file.Validated + ""|"" + File.Exists(dir + ""/repo/AlvovioPlatform_8_1_0.msi""));");

            Assert.Contains("download=False|True|False|True", run.Output);
        }
    }
}

