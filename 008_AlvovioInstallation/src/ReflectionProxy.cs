using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using Microsoft.Win32;
using Alvovio.Installation.Logging;
using ReflectionProxy;

namespace Alvovio.Installation
{
    /// <summary>
    /// The client of the reflection proxy server, the separate process that loads the NS platform
    /// assemblies and answers IReflectionProxy. Instance starts the server on first use (when its
    /// program exists) and connects to it; StopServer disconnects and ends the server it started.
    /// The program and its address are read from HKLM\SOFTWARE\Brareza\Aim (ReflectionProxyServer,
    /// ReflectionProxyAddress); by default ReflectionProxy.exe beside the installer, on 127.0.0.1.
    /// </summary>
    public static class ReflectionProxy
    {
        private const string SettingsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim";
        private const string DefaultAddress = "http://127.0.0.1:8735/ReflectionProxy";
        private static readonly TimeSpan ServerStartTimeout = TimeSpan.FromSeconds(60);
        private static readonly object _sync = new object();
        private static ChannelFactory<IReflectionProxy> _factory;
        private static IReflectionProxy _instance;
        private static Process _server;

        public static IReflectionProxy Instance
        {
            get
            {
                lock (_sync)
                {
                    if (_instance == null)
                    {
                        string address = Setting("ReflectionProxyAddress", DefaultAddress);
                        StartServer(address);
                        var binding = new BasicHttpBinding
                        {
                            MaxReceivedMessageSize = int.MaxValue,
                            SendTimeout = TimeSpan.FromHours(1),
                            ReceiveTimeout = TimeSpan.FromHours(1)
                        };
                        binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                        _factory = new ChannelFactory<IReflectionProxy>(binding, new EndpointAddress(address));
                        _instance = _factory.CreateChannel();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Closes the connection and ends the server process this installer started; the next use
        /// of Instance starts it again.
        /// </summary>
        public static void StopServer()
        {
            lock (_sync)
            {
                if (_factory != null)
                {
                    try
                    {
                        _factory.Close();
                    }
                    catch (Exception ex)
                    {
                        LogActivity.ReportWarning("Closing the reflection proxy connection failed: " + ex.Message);
                        _factory.Abort();
                    }
                    _factory = null;
                    _instance = null;
                }

                if (_server != null)
                {
                    try
                    {
                        if (!_server.HasExited)
                        {
                            LogActivity.ReportInfo("Stopping reflection proxy server...");
                            _server.Kill();
                            _server.WaitForExit(10000);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogActivity.ReportWarning("Stopping the reflection proxy server failed: " + ex.Message);
                    }
                    _server.Dispose();
                    _server = null;
                }
            }
        }

        /// <summary>
        /// Starts the server program and waits for its first output line, which it writes once it
        /// listens. Without the program, a server already listening at the address is used.
        /// </summary>
        private static void StartServer(string address)
        {
            if (_server != null && !_server.HasExited)
                return;

            string program = Setting("ReflectionProxyServer", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReflectionProxy.exe"));
            if (!File.Exists(program))
            {
                LogActivity.ReportInfo("Reflection proxy server '" + program + "' not found; connecting to " + address + ".");
                return;
            }

            LogActivity.ReportInfo("Starting reflection proxy server '" + program + "' at " + address + "...");
            var startInfo = new ProcessStartInfo(program, "--address \"" + address + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(program))
            };
            _server = Process.Start(startInfo);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => StopServer();
            var ready = _server.StandardOutput.ReadLineAsync();
            if (!ready.Wait(ServerStartTimeout) || ready.Result == null)
            {
                throw new InvalidOperationException("The reflection proxy server '" + program + "' did not start.");
            }
            LogActivity.ReportInfo(ready.Result);
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = Registry.GetValue(SettingsKey, name, null) as string;
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
