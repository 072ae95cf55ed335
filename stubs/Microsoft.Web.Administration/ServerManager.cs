// Stands in for Microsoft.Web.Administration.ServerManager, the entry to IIS's configuration and its
// application pool runtime. The stand-in keeps both in one applicationHost.config file: pools as
// <applicationPools><add name state recycles/>, sites as <sites><site name id><bindings><binding .../>.
// The file is ALVOVIO_IIS_CONFIG when that variable is set, else %windir%\System32\inetsrv\config\
// applicationHost.config, else inetsrv/config/applicationHost.config in the common application data folder.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        private readonly string _path;
        private XDocument _document;

        public ServerManager() : this(DefaultConfigurationPath)
        {
        }

        public ServerManager(string applicationHostConfigurationPath)
        {
            _path = applicationHostConfigurationPath;
            _document = Load(_path);
        }

        public static string DefaultConfigurationPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("ALVOVIO_IIS_CONFIG");
                if (!string.IsNullOrEmpty(path))
                    return path;
                string windir = Environment.GetEnvironmentVariable("windir");
                string root = !string.IsNullOrEmpty(windir)
                    ? Path.Combine(windir, "System32", "inetsrv")
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "inetsrv");
                return Path.Combine(root, "config", "applicationHost.config");
            }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(this, Section("applicationPools")); }
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(this, Section("sites")); }
        }

        /// <summary>Writes the configuration changes (sites, bindings, pools added) to the file.</summary>
        public void CommitChanges()
        {
            Save();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Runtime changes (pool start, stop, recycle) take effect at once, as in IIS: the current file is
        /// re-read, the change applied to the named pool there, and written back.
        /// </summary>
        internal void ApplyRuntimeChange(string poolName, Action<XElement> change)
        {
            XDocument current = Load(_path);
            XElement pool = ApplicationPoolCollection.Find(current.Root.Element("system.applicationHost").Element("applicationPools"), poolName);
            if (pool == null)
                throw new System.Runtime.InteropServices.COMException("The application pool '" + poolName + "' does not exist.", unchecked((int)0x80070490));
            change(pool);
            current.Save(_path);
        }

        private XElement Section(string name)
        {
            XElement host = _document.Root.Element("system.applicationHost");
            if (host == null)
                _document.Root.Add(host = new XElement("system.applicationHost"));
            XElement section = host.Element(name);
            if (section == null)
                host.Add(section = new XElement(name));
            return section;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            _document.Save(_path);
        }

        private static XDocument Load(string path)
        {
            if (File.Exists(path))
                return XDocument.Load(path);
            return new XDocument(new XElement("configuration", new XElement("system.applicationHost")));
        }
    }
}
