/*
 * Checks GetActualSMPVersion through a RunProbe body, which resolves Registry and Utils via the
 * probe's own usings.
 */
using Xunit;

namespace Alvovio.Tests.InstallationUtils
{
    public partial class UtilsTests
    {
        [Fact]
        public void ActualPlatformVersionIsTheOneTheNsRecordsElseTheInstalledOne()
        {
            // Before registration the result prints as 0.0, and after registering it is the
            // installed 8.2.0. Once the NS key records 8.5.5032 that value wins, and it compares
            // as at least Smp85Ru2Version.
            string output = RunProbe(@"
        Console.WriteLine(""none="" + Utils.GetActualSMPVersion(true));
        Register(""{9D3F0E8A-7B61-4C2E-8F0D-5A1B2C3D4E5F}"", """ + PlatformUpgradeCode + @""", ""8.2.0"");
        context.ProductListingManager.SetInstalledProducts(0);
        Console.WriteLine(""installed="" + Utils.GetActualSMPVersion(true));
        using (var ns = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\eXpress\Notification Server""))
            ns.SetValue(""Version"", ""8.5.5032"");
        Console.WriteLine(""recorded="" + Utils.GetActualSMPVersion(true) + ""|"" + (Utils.GetActualSMPVersion(true) >= Utils.Smp85Ru2Version));");
            Assert.Contains("none=0.0", output);
            Assert.Contains("installed=8.2.0", output);
            Assert.Contains("recorded=8.5.5032|True", output);
        }
    }
}
