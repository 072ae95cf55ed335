/*
 * Checks that no licence is in force after AUP licence files are offered and installed. A
 * generated program runs against licence stores that the setup callback writes into the run
 * folder. The program writes one AUP file for each offset, checks and installs each file,
 * refreshes the licences, and prints counts that the assertions read.
 */
using System.IO;
using Xunit;

namespace Alvovio.Tests.InstallationLicensing
{
    public partial class LicensingTests
    {
        [Fact]
        public void EndedAupLicenceFileIsRejectedAndNoLicenceGetsInstalled()
        {
            // Each AUP date is the product's release date plus the loop value, so -1 gives an AUP
            // that ended the day before release and 365 one that ends a year after it.
            var run = RunProgram(@"
        var asset = Asset();
        var contextType = typeof(LicenseManager).Assembly.GetType(""Alvovio.Installation.Managers.SimLicenseContext"");
        var context = (Alvovio.Installation.Managers.ISimContext)Activator.CreateInstance(contextType, new System.Collections.Generic.List<Alvovio.Installation.Xml.Product> { asset }, Guid.Empty);
        LicenseManager.Instance.SetContext(context, false);
        Alvovio.Installation.Context.SimApplicationContext.Current.InteractivityMode = Alvovio.Installation.Context.InteractivityMode.Silent;
        // the user answers OK to the licence summary (a silent context would answer its default, Cancel)
        Alvovio.Installation.Context.SimApplicationContext.Current.UserPromptResultEvent += (s, e) => e.Result = System.Windows.Forms.DialogResult.OK;
        foreach (var aup in new[] { -1, 365 })
        {
            string file = Path.GetFullPath(""aup"" + aup + "".slf"");
            File.WriteAllText(file, ""<license guid='" + AssetLicence + @"' name='Asset' type='Aup' issued='"" + Day(-400) + ""' aup='"" +
                asset.ReleasedDate.AddDays(aup).ToString(""yyyy-MM-dd"") + ""'><instance id='A"" + aup + ""' serial='S"" + aup + ""' count='10' /></license>"");
            var accepted = new LicenseInstaller(Alvovio.Installation.ViewModel.LicensingViewModelType.Install).CheckInstalledFiles(new[] { file }).Result;
            Console.WriteLine(""accepted"" + aup + ""="" + accepted.Count + ""|installed="" + LicenseManager.Instance.InstallLicense(file));
        }
        try
        {
            LicenseManager.Instance.RefreshLicenses(true, true);
        }
        finally
        {
            Alvovio.Installation.ReflectionProxy.StopServer();
        }
        Console.WriteLine(""licences="" + LicenseManager.Instance.Licenses.Count + ""|upgrade allowed="" + LicenseManager.Instance.Licenses.Values.Any(l => l.AllowProductUpgrade));", run =>
            {
                // Licences written where an NS would keep them: the platform's Products.xml, the
                // reflection proxy's store (reached while AeXSvc exists).
                WithReflectionProxy(run);
                // A Normal licence with allowUpgrade set is written into Products.xml. The final
                // assertion expects zero licences, which shows this licence is not taken.
                string licence = "<license guid='" + AssetLicence + "' name='Asset' type='Normal' allowUpgrade='true'><instance id='I1' serial='S1' /></license>";
                File.WriteAllText(Path.Combine(run.Dir, "Products.xml"), "<products><product guid='" + AssetLicence + "' name='Asset'>" + licence + "</product></products>");
                // The proxy store holds a matching licence entry with issuedCount 10, which also
                // must not come into force.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(run.Dir, "ReflectionProxyStore")).FullName, "licenses.xml"),
                    "<licenses><productLicenseInfo productGuid='" + AssetLicence + "' licensingPolicyGuid='" + AssetLicence + "' licenseGuid='" + AssetLicence + "' issuedCount='10' allowUpgrade='true' /></licenses>");
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(run.Dir, "services")).FullName, "aexsvc"), "Running");
            });
            // The AUP that ended before the product's release is not offered; the one that covers it is,
            // but the licensing server stand-in refuses to install it, and the licences written into
            // the NS's files are not taken: no licence is in force.
            Assert.Contains("accepted-1=0|installed=False", run.Output);
            // The covering AUP is offered (count 1), but installing it still returns False.
            Assert.Contains("accepted365=1|installed=False", run.Output);
            // After the refresh, no licences remain and none allows an upgrade.
            Assert.Contains("licences=0|upgrade allowed=False", run.Output);
        }
    }
}
