// The operations of the NS configuration web services stand-in and the state they keep (see Program.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace NSConfigurationServer
{
    internal sealed class ConfigurationServices
    {
        private static readonly XNamespace Ns = Soap.Service;
        private readonly string _dir;
        private readonly object _sync = new object();
        private readonly ConcurrentDictionary<string, Job> _jobs = new ConcurrentDictionary<string, Job>();

        public ConfigurationServices(string dir)
        {
            _dir = dir;
        }

        public bool Knows(string service)
        {
            return service == "NSConfigurationWebService" || service == "ProductConfigurationWebService" || service == "ServiceConfigurationWebService";
        }

        public XElement Invoke(string service, XElement call)
        {
            string operation = call.Name.LocalName;
            Log(service + "." + operation + Describe(call));
            switch (service + "." + operation)
            {
                case "NSConfigurationWebService.PreConfigure":
                case "NSConfigurationWebService.PostConfigure":
                    SetSetting(operation, DateTime.UtcNow.ToString("o"));
                    return null;
                case "NSConfigurationWebService.ConfigureServices":
                    SetSetting("AppIdentity", Account(call));
                    return null;
                case "NSConfigurationWebService.ConfigureEmail":
                    SetSetting("SmtpServer", Required(call, "server") + ":" + Text(call, "port"));
                    SetSetting("SmtpAccount", Account(call));
                    SetSetting("SenderEmail", Text(call, "senderEmail"));
                    SetSetting("AdminEmail", Text(call, "adminEmail"));
                    return null;
                case "NSConfigurationWebService.ConfigureDatabase":
                    SetSetting("DbServer", Required(call, "server"));
                    SetSetting("DbName", Required(call, "catalog"));
                    SetSetting("DbTimeout", Text(call, "timeout"));
                    SetSetting("DbAccount", Account(call));
                    return null;
                case "NSConfigurationWebService.ConfigureDatabaseReporting":
                    if (string.IsNullOrEmpty(GetSetting("DbServer")))
                        throw new InvalidOperationException("The database is not configured.");
                    SetSetting("ReportingAccount", Account(call));
                    return null;
                case "NSConfigurationWebService.ConfigureAgentSiteSettings":
                    SetSetting("AgentSite", Required(call, "agentSiteName") + ":" + Text(call, "sitePort") + ":" + Text(call, "certificateThumbprint"));
                    return null;
                case "ProductConfigurationWebService.ConfigureProduct":
                case "ProductConfigurationWebService.UpgradeProduct":
                    return new XElement("result", Start(Required(call, "configFile"), true));
                case "ProductConfigurationWebService.UnconfigureProduct":
                    return new XElement("result", Start(Required(call, "configFile"), false));
                case "ProductConfigurationWebService.GetConfigurationStatus":
                    return Status(Required(call, "handle"));
                default:
                    throw new InvalidOperationException("Unknown operation " + service + "." + operation + ".");
            }
        }

        /// <summary>
        /// Starts a job for the configuration file: it must exist; a file without an &lt;item&gt;
        /// root makes the job end in Error. The job walks the item's child elements (at least one
        /// step), then adds the file to (or removes it from) configured.txt and ends Complete.
        /// </summary>
        private string Start(string configFile, bool configure)
        {
            if (!File.Exists(configFile))
                throw new FileNotFoundException("Configuration file not found: " + configFile);

            var job = new Job { State = "Acquired", CurrentTask = new[] { configure ? "Configure" : "Unconfigure", Path.GetFileName(configFile) } };
            string handle = Guid.NewGuid().ToString();
            _jobs[handle] = job;
            new Thread(() => Run(job, configFile, configure)) { IsBackground = true }.Start();
            return handle;
        }

        private void Run(Job job, string configFile, bool configure)
        {
            XElement item;
            try
            {
                item = XDocument.Load(configFile).Root;
            }
            catch (Exception ex)
            {
                job.Fail(ex.Message);
                return;
            }
            if (item == null || item.Name.LocalName != "item")
            {
                job.Fail("No product configuration (item) in " + configFile);
                return;
            }

            string name = (string)item.Element("name") ?? Path.GetFileName(configFile);
            List<string> steps = item.Elements().Select(e => e.Name.LocalName).Where(n => n != "name").DefaultIfEmpty("item").ToList();
            for (int i = 0; i < steps.Count; i++)
            {
                job.CurrentTask = new[] { (configure ? "Configure " : "Unconfigure ") + name, steps[i] };
                job.PercentComplete = 100 * i / steps.Count;
                Thread.Sleep(200);
            }

            lock (_sync)
            {
                string list = Path.Combine(_dir, "configured.txt");
                var configured = File.Exists(list) ? File.ReadAllLines(list).ToList() : new List<string>();
                configured.RemoveAll(line => string.Equals(line, configFile, StringComparison.OrdinalIgnoreCase));
                if (configure)
                    configured.Add(configFile);
                File.WriteAllLines(list, configured);
            }
            Log((configure ? "Configured " : "Unconfigured ") + configFile);
            job.PercentComplete = 100;
            job.State = "Complete";
        }

        private XElement Status(string handle)
        {
            Job job;
            if (!_jobs.TryGetValue(handle, out job))
                throw new ArgumentException("Unknown configuration handle " + handle + ".");
            return new XElement("result",
                new XElement(Ns + "State", job.State),
                new XElement(Ns + "CurrentTask", job.CurrentTask.Select(t => new XElement(Ns + "string", t))),
                new XElement(Ns + "PercentComplete", job.PercentComplete));
        }

        private static string Text(XElement call, string name)
        {
            return (string)call.Element(Ns + name) ?? string.Empty;
        }

        private static string Required(XElement call, string name)
        {
            string value = Text(call, name);
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("The value " + name + " is required.");
            return value;
        }

        /// <summary>The account of the credentials element as domain\user (never its password).</summary>
        private static string Account(XElement call)
        {
            XElement credentials = call.Element(Ns + "credentials");
            if (credentials == null)
                return string.Empty;
            string domain = (string)credentials.Element(Ns + "Domain");
            string user = (string)credentials.Element(Ns + "UserName");
            return string.IsNullOrEmpty(domain) ? user ?? string.Empty : domain + "\\" + user;
        }

        private static string Describe(XElement call)
        {
            var values = call.Elements().Where(e => e.Name.LocalName != "credentials" && !e.HasElements).Select(e => e.Value).ToList();
            return values.Count == 0 ? string.Empty : " " + string.Join(" ", values);
        }

        private string GetSetting(string name)
        {
            lock (_sync)
            {
                string file = Path.Combine(_dir, "settings.xml");
                if (!File.Exists(file))
                    return null;
                return XDocument.Load(file).Root.Elements("setting").Where(e => (string)e.Attribute("name") == name).Select(e => e.Value).FirstOrDefault();
            }
        }

        private void SetSetting(string name, string value)
        {
            lock (_sync)
            {
                string file = Path.Combine(_dir, "settings.xml");
                XDocument settings = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("settings"));
                settings.Root.Elements("setting").Where(e => (string)e.Attribute("name") == name).Remove();
                settings.Root.Add(new XElement("setting", new XAttribute("name", name), value));
                settings.Save(file);
            }
        }

        private void Log(string line)
        {
            lock (_sync)
                File.AppendAllText(Path.Combine(_dir, "calls.log"), line + Environment.NewLine);
        }

        private sealed class Job
        {
            public volatile string State;
            public string[] CurrentTask;
            public int PercentComplete;

            public void Fail(string message)
            {
                CurrentTask = new[] { message };
                State = "Error";
            }
        }
    }
}
