using Xunit;

namespace Alvovio.Tests.InstallationLicensing
{
    public partial class LicensingTests
    {
        [Fact]
        public void EndedAupLicenceFileIsRejectedAndNoLicenceGetsInstalled()
        {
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
        LicenseManager.Instance.RefreshLicenses(true, true);
        Console.WriteLine(""licences="" + LicenseManager.Instance.Licenses.Count);");
            // The AUP that ended before the product's release is not offered; the one that covers it is,
            // but the licensing server stand-in refuses to install it, so no licence is in force.
            Assert.Contains("accepted-1=0|installed=False", run.Output);
            Assert.Contains("accepted365=1|installed=False", run.Output);
            Assert.Contains("licences=0", run.Output);
        }
    }
}
