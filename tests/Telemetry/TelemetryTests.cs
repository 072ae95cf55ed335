using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using Alvovio.Telemetry;
using Alvovio.Telemetry.Constants;
using Alvovio.Telemetry.Helpers;
using Alvovio.Telemetry.Interfaces;
using Alvovio.Telemetry.Items;
using Alvovio.Telemetry.Providers;
using Alvovio.Telemetry.Summarization;
using Alvovio.Tests.BrarezaCommon;
using EventLog = Brareza.Diagnostics.Logging.EventLog;
using Microsoft.Win32;
using Xunit;

namespace Alvovio.Tests.Telemetry
{
    [Collection("Brareza.EventLog")]
    public class TelemetryTests : IDisposable
    {
        private static readonly Guid ProductInfoProvider = new Guid("84caa716-ea3c-46bb-aaec-dc3b8a2d64c7");
        private static readonly Guid LicenseInfoProvider = new Guid("5ef839dd-fbcf-48ce-94cc-1bd3137d9431");
        private readonly ProcessRun _sandbox = new ProcessRun();

        public TelemetryTests()
        {
            EventLog.Logger = new RecordingEventLog();
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Environment.SetEnvironmentVariable("BRAREZA_NS_CONFIG", _sandbox.Dir);
        }

        public void Dispose() => Environment.SetEnvironmentVariable("BRAREZA_NS_CONFIG", null);

        /// <summary>A statistics collection item defined by the statistic elements of its XML.</summary>
        private sealed class Collection : StatCollector
        {
            public Collection(string statistics)
            {
                var doc = new XmlDocument();
                doc.LoadXml("<item>" + statistics + "</item>");
                OnFromXml(doc.DocumentElement);
            }

            public string Statements()
            {
                var text = new StringWriter();
                using (var writer = new XmlTextWriter(text)) OnToXml(writer);
                return text.ToString();
            }

            public Statistic this[string name] => Statistics.Single(s => s.Name == name);
        }

        private static string Stat(string name, string type, Guid provider, string summarization, string metric = "Default", string parameters = "") =>
            $"<statistic name=\"{name}\" type=\"{type}\" provider=\"{provider}\" value=\"{Guid.NewGuid()}\" summarization=\"{summarization}\" typedMetric=\"{metric}\">{parameters}</statistic>";

        private static StatisticSample Sample(Statistic stat, DateTime time, string value) => new StatisticSample
        {
            ValueId = stat.ValueId, Timestamp = time, Status = ValueStatus.Available,
            InstancesValues = new List<NamedValue> { new NamedValue { Name = "", Value = value } }
        };

        [Fact]
        public void SamplesAreSummarizedByEachRuleAndAnErrorSampleMakesTheStatisticError()
        {
            var stats = Enum.GetValues(typeof(StatisticSummarization)).Cast<StatisticSummarization>()
                .Select(s => new Statistic { Name = s.ToString(), ValueId = Guid.NewGuid(), Summarization = s }).ToList();
            var broken = new Statistic { Name = "Broken", ValueId = Guid.NewGuid(), Summarization = StatisticSummarization.Max };
            stats.Add(broken);
            var now = DateTime.Now;
            var samples = stats.SelectMany(s => new[] { Sample(s, now.AddHours(-2), "2"), Sample(s, now, "3"), Sample(s, now.AddHours(-1), "5") }).ToList();
            samples.Add(new StatisticSample { ValueId = broken.ValueId, Timestamp = now.AddHours(-3), Status = ValueStatus.Error });

            var values = StatSummarizer.SummarizeAllStatistics(stats, samples).ToDictionary(v => v.Name);

            var expected = new Dictionary<string, string> { { "Latest", "3" }, { "Average", "3.33" }, { "Count", "3" }, { "Max", "5" }, { "Min", "2" } };
            foreach (var rule in expected)
            {
                var value = values[rule.Key].NamedValues.Single();
                Assert.Equal(rule.Value, value.Value);
                Assert.Equal(rule.Key, value.Name);
            }
            Assert.Equal(ValueStatus.Error, values["Broken"].Status);
        }

        [Fact]
        public void CollectionDefinitionRoundTripsThroughItemXmlLeavingOutInvalidStatistics()
        {
            var collection = new Collection(
                Stat("Computers", "numeric", Guids.StatisticsProviderSQL, "average", "Default", "select count(*) from Computer") +
                Stat("COMPUTERS", "numeric", Guids.StatisticsProviderRegistry, "max") +
                Stat("Version", "string", Guids.StatisticsProviderRegistry, "latest", "Product", @"HKLM\SOFTWARE\X\Version") +
                Stat("Words", "string", Guids.StatisticsProviderRegistry, "average") +
                Stat("Nowhere", "numeric", Guid.NewGuid(), "min"));

            Assert.Equal(new[] { "Computers", "Version" }, collection.Statistics.Select(s => s.Name));

            var again = new Collection(collection.Statements());
            foreach (var stat in collection.Statistics)
            {
                var copy = again[stat.Name];
                Assert.Equal(new object[] { stat.ValueType, stat.ProviderId, stat.ValueId, stat.Summarization, stat.MetricType, stat.ExtraParameters },
                    new object[] { copy.ValueType, copy.ProviderId, copy.ValueId, copy.Summarization, copy.MetricType, copy.ExtraParameters });
            }
        }

        private static StatisticSample TakeSample(object provider, string parameters) =>
            (StatisticSample)provider.GetType().GetMethod("TakeStatisticSample", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(provider, new object[] { "stat", Guid.NewGuid(), parameters });

        private static Dictionary<string, string> Values(StatisticSample sample) =>
            sample.InstancesValues.GroupBy(v => v.Name).ToDictionary(g => g.Key, g => g.First().Value);

        [Fact]
        public void ProvidersSampleTheRegistryAssembliesAndCoreSettingsTheyAreGiven()
        {
            string key = @"Software\AlvovioTests\" + Guid.NewGuid().ToString("N");
            using (var created = Registry.CurrentUser.CreateSubKey(key))
            {
                created.SetValue("Version", "8.7");
                created.SetValue("", "default");
            }
            try
            {
                var registry = new RegistryProvider();
                Assert.Equal("8.7", Values(TakeSample(registry, @"HKEY_CURRENT_USER\" + key + @"\Version"))["Version"]);
                Assert.Equal("default", Values(TakeSample(registry, @"HKCU\" + key + @"\@"))[""]);
                Assert.Equal(ValueStatus.Unavailable, TakeSample(registry, @"HKCU\" + key + @"\Missing").Status);
                Assert.Equal(ValueStatus.Error, TakeSample(registry, @"HKXX\" + key + @"\Version").Status);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key);
            }

            var assemblies = new AssemblyProvider();
            Assert.Equal(typeof(Statistic).Assembly.GetName().Version.ToString(), Values(TakeSample(assemblies, "loaded"))["Alvovio.Telemetry"]);
            var references = Values(TakeSample(assemblies, ""));
            Assert.Contains("Brareza.NS", references.Keys);
            Assert.DoesNotContain("Alvovio.Telemetry", references.Keys);

            Brareza.NS.Configuration.Core.Settings["TelemetryServerUrl"] = "http://127.0.0.1/t";
            Brareza.NS.Configuration.Core.Settings["SiteName"] = "Main";
            var settings = new CoreSettingProvider();
            Assert.Equal(new Dictionary<string, string> { { "SiteName", "Main" }, { "TelemetryServerUrl", "http://127.0.0.1/t" } },
                Values(TakeSample(settings, "SiteName;Unset;TelemetryServerUrl")));
            Assert.Equal(ValueStatus.Unavailable, TakeSample(settings, "Unset").Status);
        }

        /// <summary>The telemetry server stand-in, receiving into a folder of the sandbox.</summary>
        private sealed class Receiver : IDisposable
        {
            private readonly Process _process;
            public readonly string Url, Dir;

            public Receiver(ProcessRun sandbox)
            {
                var exe = Path.Combine(ProcessRun.BinDir, "TelemetryServer.exe");
                if (!File.Exists(exe))
                    exe = Path.Combine(ProcessRun.RepoDir, "stubs", "TelemetryServer", "bin", "Debug", "net48", "TelemetryServer.exe");
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Dir = Path.Combine(sandbox.Dir, "received");
                Url = "http://127.0.0.1:" + port + "/mdmtel";
                _process = sandbox.Start(exe, "--port " + port + " --dir " + Dir);
                Assert.StartsWith("Listening", _process.StandardOutput.ReadLine());
            }

            /// <summary>The fields of each request received: number, method, path, content type, length, kept files, X- headers.</summary>
            public string[][] Requests => File.ReadAllLines(Path.Combine(Dir, "requests.log")).Select(l => l.Split('\t')).ToArray();

            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }

        [Fact]
        public void JsonUploadReachesTheServerWithHeaderFeaturesLicensesAndDetails()
        {
            string group = "telemetryGroup" + Guid.NewGuid().ToString("N");
            var collection = new Collection(
                Stat("ProductInfo", "string", ProductInfoProvider, "latest", "Product") +
                Stat("Licenses", "string", LicenseInfoProvider, "latest", "License") +
                Stat("PatchFeature", "numeric", Guids.StatisticsProviderSQL, "latest", "Feature") +
                Stat("OS Versions", "numeric", Guids.StatisticsProviderSQL, "latest") +
                Stat("Broken", "numeric", Guids.StatisticsProviderSQL, "latest"));
            IStatisticValue Value(string stat, params string[] pairs) => StatSummarizer.CreateStatValue(collection[stat],
                Enumerable.Range(0, pairs.Length / 2).Select(i => new NamedValue { Name = pairs[2 * i], Value = pairs[2 * i + 1] }).ToList());
            var product = Value("ProductInfo", "product", "ITMS", "instance_id", "inst-1", "domain_name", "corp.local", "date_collected", "2024-01-31", "period_days", "14");
            var values = new List<IStatisticValue>
            {
                product,
                Value("Licenses", group + "license_name", "Asset Mgmt (ITMS)", group + "license_count", "100", group + "license_usage", "42",
                    group + "license_expires", "2025-12-31", group + "license_serial", "M1234567890"),
                Value("PatchFeature", "enabled", "10", "SepNotInventoried", "2"),
                Value("OS Versions", "Release 10", "200", "Release 11", "50"),
                StatisticValue.CreateErrorValue(collection["Broken"])
            };

            TelemetryServerJsonRequestBuilder Builder(List<IStatisticValue> set, string url)
            {
                var manager = new TypedMetricManager(set);
                typeof(TypedMetricManager).GetField("_statCollectors", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new List<StatCollector> { collection });
                return new TelemetryServerJsonRequestBuilder(url, manager) { Product = set[0].Product };
            }

            using (var receiver = new Receiver(_sandbox))
            {
                var builder = Builder(values, receiver.Url);
                for (int i = 0; i < values.Count; i++)
                    Assert.True(builder.AddStatisticValue(values[i], i == values.Count - 1));
                string url = builder.GetUrl(out string json);
                Assert.True(builder.TelemetryConnector.SendData(url, json, out int sent));
                Assert.Equal(json.Length, sent);

                var request = receiver.Requests.Single();
                Assert.Equal(new[] { "POST", "/mdmtel", "application/json; charset=utf-8", "X-Client-Id=M1234567890" }, new[] { request[1], request[2], request[3], request[6] });
                json = File.ReadAllText(Path.Combine(receiver.Dir, request[5]));
                Assert.StartsWith("{\"product\":\"ITMS\",\"instance_id\":\"inst-1\",\"domain_name\":\"corp.local\",\"date_collected\":\"2024-01-31\",\"period_days\":14,", json);
                Assert.Contains("\"features\":{\"PatchFeature\":{\"enabled\":10,\"disabled\":2,\"malfunction\":0,", json);
                Assert.Contains("\"licenses\":{\"Asset Mgmt (ITMS)\":{\"sku\":\"\",\"sku_description\":\"\",\"count\":100,\"usage\":42,\"expires\":\"2025-12-31\",\"serials\":[\"M1234567890\"]}}", json);
                Assert.Contains("\"details\":{\"submission_id\":{\"submission_id\":\"" + builder.BuilderSessionId.ToString("N") + "\"},\"OS Versions\":{\"Release+10\":\"200\",\"Release+11\":\"50\"}}}", json);
            }

            // a product change closes the request as whole JSON
            var split = Builder(values, "http://127.0.0.1:9/");
            Assert.True(split.AddStatisticValue(values[3], false));
            split.Product = "Other";
            split.GetUrl(out string closed);
            Assert.EndsWith("\"OS Versions\":{\"Release+10\":\"200\",\"Release+11\":\"50\"}}}", closed);

            // without a license serial the upload is blocked
            var unlicensed = values.Where(v => v.Name != "Licenses").ToList();
            Assert.Throws<InvalidOperationException>(() => Builder(unlicensed, "http://127.0.0.1:9/").AddStatisticValue(product, true));
        }

        [Fact]
        public void ReportFileReachesTheServerGzipped()
        {
            var report = Path.Combine(_sandbox.Dir, "report.xml");
            File.WriteAllText(report, "<statistics version=\"1.1\"><collector guid=\"{00000000-0000-0000-0000-000000000001}\"/></statistics>");

            using (var receiver = new Receiver(_sandbox))
            {
                Assert.True(StatUploaderHelper.ReportFileToTelemetryServer(receiver.Url, report, out int sent));

                var request = receiver.Requests.Single();
                Assert.StartsWith("multipart/form-data", request[3]);
                var kept = Path.Combine(receiver.Dir, request[5]);
                Assert.EndsWith("report.xml.gz", kept);
                Assert.Equal(sent, new FileInfo(kept).Length);
                using (var unzipped = new StreamReader(new GZipStream(File.OpenRead(kept), CompressionMode.Decompress)))
                    Assert.Equal(File.ReadAllText(report), unzipped.ReadToEnd());
            }
        }
    }
}
