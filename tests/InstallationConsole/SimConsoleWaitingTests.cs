using System.IO;
using System.Linq;
using Xunit;

// Waits for: the uninstall under Mono (PerformUninstall.DoUnconfigureProducts -> ConfigureNS.StartIIS asks
// System.ServiceProcess.ServiceController, which Mono does not implement); for CreatePackage, a SIM product that
// CheckForIncludedSIM finds ((int)ProductType == 1048576, 005's ManagementPlatformSoftwareAgent, while ContainsSIM
// looks for SimApplicationContext.SIMUpgradeCode; the sample listing has none, so the step cancels) and
// PerformBuildInstallPackage waiting for the download BeginDownloadFiles started (it builds at once and misses files).
namespace Alvovio.Tests.InstallationConsole
{
    public partial class SimConsoleTests
    {
        [Fact]
        public void InstallsTheSampleSolutionWithItsPlatformThenUninstallsIt()
        {
            var run = Sandbox();
            var solutionFile = Path.Combine(run.Dir, "ns", "Asset Solution", "bin", "Alvovio.Asset.dll");

            RunConfig(run, "Install", "<productInstallGuid name=\"AlvovioAssetSolution\"/>", options: "/nons /saveresults:" + run.Dir + "/results.xml");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("Wizard mode: Install - Executing step PerformInstallAndConfig", run.Output);
            Assert.True(run.RegistryKeyExists(UninstallKey + PlatformCode) && run.RegistryKeyExists(UninstallKey + SolutionCode), run.Output);
            Assert.True(File.Exists(solutionFile));
            Assert.Contains("state=\"InstalledAndConfigured\" type=\"Install\" comment=\"Alvovio Asset Solution 8.1.0\"", File.ReadAllText(Path.Combine(run.Dir, "results.xml")));

            RunConfig(run, "Uninstall", "<productInstallGuid name=\"AlvovioAssetSolution\"/>");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.False(run.RegistryKeyExists(UninstallKey + SolutionCode), run.Output);
            Assert.True(run.RegistryKeyExists(UninstallKey + PlatformCode));
            Assert.False(File.Exists(solutionFile));
        }

        [Fact]
        public void CreatePackageWritesThePackageOfTheSelectedProducts()
        {
            var run = Sandbox();

            RunConfig(run, "CreatePackage", "<productInstallGuid name=\"AlvovioAssetSolution\"/>", "<packageDestinationPath>" + run.Dir + "/package</packageDestinationPath>");

            Assert.True(run.ExitCode == 0, run.Output);
            var files = Directory.GetFiles(Path.Combine(run.Dir, "package"), "*", SearchOption.AllDirectories).Select(Path.GetFileName).ToList();
            Assert.Contains("AlvovioAssetSolution_8_1_0.msi", files);
            Assert.Contains("AlvovioPlatform_8_1_0.msi", files);
        }
    }
}
