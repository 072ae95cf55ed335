// Waits for SimApplicationContext/ProductListingManager (issue 7), SimWizardContext and the files
// that wait with it (PerformInstall in .issue8/src, ProductsCollection, PerformUninstall,
// UninstallManager, DownloadManager, FileDownloader, FileValidator). When they are in the build,
// move the facts below into tests/InstallationEngine/InstallEngineTests.cs (they use its RunProgram)
// and add "Alvovio.Installation.Xml.dll" and "System.Xml.dll" to the probe's references.
//
// Expected jobs:
// - PerformInstall installs the sample solution's packages through the msi stand-in; the
//   installed-product queries read the registrations back; the uninstall removes them.
// - A package whose hash does not match stops the download: WaitForDownloadToComplete is false
//   after the retries and FileValidationFailureEvent fires.

        private const string ProbeContext = @"
        new SimRegistry().InitializeSettings();
        SimRegistry.SimProductListings.SetItem(""0"", new ProductListingInfo { Name = ""alvovio_sample.pl.xml"",
            Source = Path.Combine(@""SAMPLE"", ""alvovio_sample.pl.xml""), IgnoreSignatureCheck = 1 });
        SimRegistry.SetSimSetting(SimSetting.PackageRepositoryPath, @""SAMPLE/"");
        SimRegistry.SetSimSetting(SimSetting.PlatformInstallDir, dir + ""/ns/"");
        SimApplicationContext.Current.Initialize();
        var plm = SimApplicationContext.Current.ProductListingManager;";

        [Fact]
        public void SampleSolutionIsInstalledReadBackAndUninstalled()
        {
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
            + ""|"" + installed.Count + ""|"" + installer.ConfigureNSRequired + ""|"" + string.Join("","", configs));
        SimWizardContext.CreateContext(Alvovio.Installation.Context.WizardProcess.WizardMode.Uninstall);
        SimWizardContext.Current.UninstallManager.PerformUninstall(new System.Collections.Generic.Stack<Alvovio.Installation.Xml.Package>(installed));
        plm.SetInstalledProducts(0);
        Console.WriteLine(""left="" + plm.GetInstalledProducts().Count);");

            Assert.Contains("installed=AlvovioAssetSolution,AlvovioPlatform|2|True|AlvovioPlatform.config,AlvovioAssetSolution.config", run.Output);
            Assert.True(File.Exists(Path.Combine(run.Dir, "ns", "Asset Solution", "bin", "Alvovio.Asset.dll")));
            Assert.Contains("left=0", run.Output);
            Assert.False(Directory.Exists(Path.Combine(run.Dir, "ns", "Asset Solution")));
        }

        [Fact]
        public void PackageWithAnotherHashStopsTheDownload()
        {
            var run = RunProgram(ProbeContext.Replace("SAMPLE", SampleListing) + @"
        var file = new DownloadFileInfo { Source = new Uri(Path.Combine(@""" + SampleListing + @""", ""AlvovioPlatform_8_1_0.msi"")),
            Destination = new Uri(dir + ""/repo/AlvovioPlatform_8_1_0.msi""), FileSize = 973, Hash = ""0000"" };
        Directory.CreateDirectory(dir + ""/repo"");
        var manager = new Alvovio.Installation.Context.WizardProcess.DownloadManager(SimApplicationContext.Current);
        bool failed = false;
        manager.FileValidationFailureEvent += (s, e) => failed = true;
        manager.BeginDownloadAndValidateFiles(new[] { file });
        Console.WriteLine(""download="" + manager.WaitForDownloadToComplete() + ""|"" + failed + ""|"" + file.Validated + ""|"" + File.Exists(dir + ""/repo/AlvovioPlatform_8_1_0.msi""));");

            Assert.Contains("download=False|True|False|True", run.Output);
        }
