using System.IO;
using System.Linq;
using Xunit;

// Waits for: a SIM product in the sample listing. CheckForIncludedSIM adds the listing's product of type SIM
// (ManagementPlatformSoftwareAgent, 1048576) when ContainsSIM finds no package with SimApplicationContext.SIMUpgradeCode
// in the selection; the sample listing has none, so the step cancels (exit 2).
namespace Alvovio.Tests.InstallationConsole
{
    public partial class SimConsoleTests
    {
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
