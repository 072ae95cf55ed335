/*
 * Tests call IrcIISManagement's static methods, then reload the config file from disk, so every
 * assert sees what those methods wrote. The starting file has a started pool, a stopped pool and
 * one site with a plain http binding on port 80. The environment variable is process-wide, so
 * Dispose clears it as well as deleting the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AIM_InstallReadinessCheck;
using Xunit;

namespace Alvovio.Tests.InstallationNSConfig
{
    /// <summary>
    /// IrcIISManagement over the IIS stand-in (stubs/Microsoft.Web.Administration), whose
    /// applicationHost.config is pointed at a file of each test by ALVOVIO_IIS_CONFIG.
    /// </summary>
    public class IrcIISManagementTests : IDisposable
    {
        /// <summary>
        /// The GUID in N form keeps each instance's file apart in the shared temp folder.
        /// </summary>
        private readonly string _config = Path.Combine(Path.GetTempPath(), "alvovio-iis-" + Guid.NewGuid().ToString("N") + ".config");

        public IrcIISManagementTests()
        {
            File.WriteAllText(_config,
                "<configuration><system.applicationHost>" +
                "<applicationPools><add name=\"Classic .NET AppPool\" state=\"Started\" /><add name=\"SMP Server AppPool\" state=\"Stopped\" /></applicationPools>" +
                "<sites><site name=\"Default Web Site\" id=\"1\"><bindings><binding protocol=\"http\" bindingInformation=\"*:80:\" /></bindings></site></sites>" +
                "</system.applicationHost></configuration>");
            // Set on the test process itself, so it reaches every IrcIISManagement call made in
            // these tests.
            Environment.SetEnvironmentVariable("ALVOVIO_IIS_CONFIG", _config);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ALVOVIO_IIS_CONFIG", null);
            File.Delete(_config);
        }

        /// <summary>
        /// Reloads the file on every call, so it sees changes written since the last read; Single
        /// throws if the name matches no add element or more than one.
        /// </summary>
        private XElement Pool(string name) =>
            XDocument.Load(_config).Descendants("add").Single(e => (string)e.Attribute("name") == name);

        [Fact]
        public void RecyclingRecyclesARunningPoolAndStartsAStoppedOne()
        {
            IrcIISManagement.RecycleAppPool("Classic .NET AppPool");
            IrcIISManagement.RecycleAppPool("Classic .NET AppPool");
            // Recycling a started pool twice leaves a recycles count of 2.
            Assert.Equal("2", (string)Pool("Classic .NET AppPool").Attribute("recycles"));

            Assert.Equal(IrcIISManagement.AppPoolState.Stopped, IrcIISManagement.GetAppPoolState("SMP Server AppPool"));
            // A stopped pool is started rather than recycled, so no recycles attribute appears.
            IrcIISManagement.RecycleAppPool("SMP Server AppPool");
            Assert.Equal(IrcIISManagement.AppPoolState.Started, IrcIISManagement.GetAppPoolState("SMP Server AppPool"));
            Assert.Null(Pool("SMP Server AppPool").Attribute("recycles"));
        }

        [Fact]
        public void APoolThatDoesNotExistIsUnknownAndCannotBeStarted()
        {
            Assert.Equal(IrcIISManagement.AppPoolState.Unknown, IrcIISManagement.GetAppPoolState("DefaultAppPool"));
            Assert.Throws<ArgumentException>(() => IrcIISManagement.StartAppPool("DefaultAppPool"));
        }

        [Fact]
        public void AnHttpsPortBindingIsDetectedAfterItIsSet()
        {
            var before = IrcIISManagement.DetectWebSiteConfiguration("Default Web Site");
            Assert.False(before.HttpsBindingConfigured);
            Assert.Equal(-1, before.HttpsPort);

            IrcIISManagement.SetPortBinding("Default Web Site", "https", 8443, null, "My");
            // The second call replaces the first https binding instead of adding another, as the
            // single-binding assert checks; the port read back is 443.
            IrcIISManagement.SetPortBinding("Default Web Site", "https", 443, null, "My");

            var after = IrcIISManagement.DetectWebSiteConfiguration("Default Web Site");
            Assert.True(after.HttpsBindingConfigured);
            Assert.Equal(443, after.HttpsPort);
            Assert.Single(XDocument.Load(_config).Descendants("binding"), b => (string)b.Attribute("protocol") == "https");
            // An unknown site yields null rather than a configuration with default values.
            Assert.Null(IrcIISManagement.DetectWebSiteConfiguration("No Such Site"));
        }
    }
}
