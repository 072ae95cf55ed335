/*
 * Assorted static helpers: a HEAD request that checks whether a fixed HTTPS endpoint answers OK,
 * registry reads from 'ROOT\path\value' strings, and a parser that reads several such values into
 * a RegData list. They also return the version of the referenced Brareza.NS assembly and provide
 * CutStringToLimit. That method shortens text in stages: it strips symbols, then spaces, then
 * abbreviates to initials and capitals, and finally truncates. Web and registry errors are logged
 * and turned into false or empty strings rather than thrown.
 */
using Brareza.Diagnostics.Logging;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Net;

namespace Alvovio.Telemetry.Helpers
{
    public static class Utils
    {
        private const string REQUEST_STRING = "https://stats-endpoint.example/";
        /// <summary>
        /// Try access by specific URL
        /// </summary>
        /// <returns>true -- can access</returns>
        public static bool CheckDomin()
        {
            try
            {
                WebRequest req = WebRequest.Create(new Uri(REQUEST_STRING));
                req.Method = "HEAD";
                // Caching is disabled so the check reflects the live endpoint, not a stored
                // response.
                req.CachePolicy = new System.Net.Cache.RequestCachePolicy(
                    System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

                using (HttpWebResponse result = req.GetResponse() as HttpWebResponse)
                {
                    EventLog.ReportVerbose("HttpWebRequest Response status = " + result.StatusCode);
                    // Any status other than OK counts as unreachable. So does any exception,
                    // including the WebException that GetResponse raises for error status codes.
                    return result.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception ex)
            {
                EventLog.ReportVerbose("HttpWebRequest Response status = " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Get value from the registry
        /// </summary>
        public static string GetRegistryValue(string registryValuePath)
        {
            string registryData = string.Empty;
            try
            {
                // The expected form is ROOT\key\path\valueName. For example,
                // 'HKLM\SOFTWARE\Vendor\Serial' gives root HKLM, key 'SOFTWARE\Vendor' and value
                // 'Serial'. A path with no backslash, or one starting with a backslash, is
                // rejected.
                int separatorPos = registryValuePath.IndexOf('\\');
                if (separatorPos <= 0)
                {
                    throw new InvalidOperationException("Registry path '" + registryValuePath + "' is invalid (at least root key and value name should be specified)");
                }

                string rootKeyName = registryValuePath.Substring(0, separatorPos);
                string keyPath = registryValuePath.Substring(separatorPos + 1);
                Microsoft.Win32.RegistryKey rootKey = GetRootKey(rootKeyName);
                if (rootKey == null)
                {
                    throw new InvalidOperationException("Registry path '" + registryValuePath + "' is invalid (invalid/unsupported root key)");
                }

                separatorPos = keyPath.LastIndexOf('\\');
                string valueName;
                if (separatorPos != -1)
                {
                    valueName = keyPath.Substring(separatorPos + 1);
                    keyPath = keyPath.Substring(0, separatorPos);
                }
                else
                {
                    // With only one part after the root, the value is read from the root key
                    // itself.
                    valueName = keyPath;
                    keyPath = string.Empty;
                }

                if (string.IsNullOrEmpty(valueName))
                {
                    throw new InvalidOperationException("Registry path '" + registryValuePath + "' is invalid (value name not specified)");

                }
                // '@' selects the key's default (unnamed) value.
                if (valueName == "@")
                {
                    valueName = string.Empty;
                }

                using (Microsoft.Win32.RegistryKey key = rootKey.OpenSubKey(keyPath))
                {
                    if (key == null)
                    {
                        return registryData;
                    }
                    // If the value is missing, GetValue returns null and the ToString call throws.
                    // The catch logs the error, and the empty string is returned.
                    registryData = key.GetValue(valueName).ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Report("Reading registry value for statistic 'LicenseSerialNumber' caused an exception", ex);
            }
            return registryData;
        }

        /// <summary>
        /// Access the registry using group of paths and concatenate values using designated separator
        /// </summary>
        internal static RegData LoadIndexedRegistryData(string extendedData)
        {
            RegData indexedData = new RegData();
            // The input is 'name::registryPath' pairs separated by ';'. For example,
            // 'Serial::HKLM\SOFTWARE\X\Serial;Sku::HKLM\SOFTWARE\X\Sku' gives two entries. Pairs
            // without exactly one '::' are skipped, and values that cannot be read are stored as
            // empty strings.
            string[] pairs = extendedData.Split(';');
            foreach (string pair in pairs)
            {
                string[] pairParts = pair.Split(new string[] { "::" }, StringSplitOptions.None);
                if (pairParts.Length == 2)
                {
                    indexedData.Data.Add(new KeyValuePair<string, string>(pairParts[0], GetRegistryValue(pairParts[1])));
                }
            }
            return indexedData;
        }

        /// <summary>
        /// Resolves root key using its name
        /// </summary>
        private static Microsoft.Win32.RegistryKey GetRootKey(string name)
        {
            // Both full and short root names are accepted, compared case-insensitively. Any other
            // name gives null, which GetRegistryValue reports as an invalid path.
            if (String.Compare(name, "HKEY_LOCAL_MACHINE", true) == 0
                || String.Compare(name, "HKLM", true) == 0)
            {
                return Microsoft.Win32.Registry.LocalMachine;
            }
            if (String.Compare(name, "HKEY_CLASSES_ROOT", true) == 0
                || String.Compare(name, "HKCR", true) == 0)
            {
                return Microsoft.Win32.Registry.ClassesRoot;
            }
            if (String.Compare(name, "HKEY_CURRENT_CONFIG", true) == 0
                || String.Compare(name, "HKCC", true) == 0)
            {
                return Microsoft.Win32.Registry.CurrentConfig;
            }
            if (String.Compare(name, "HKEY_CURRENT_USER", true) == 0
                || String.Compare(name, "HKCU", true) == 0)
            {
                return Microsoft.Win32.Registry.CurrentUser;
            }
            if (String.Compare(name, "HKEY_PERFORMANCE_DATA", true) == 0
                || String.Compare(name, "HKPD", true) == 0)
            {
                return Microsoft.Win32.Registry.PerformanceData;
            }
            if (String.Compare(name, "HKEY_USERS", true) == 0
                || String.Compare(name, "HKU", true) == 0)
            {
                return Microsoft.Win32.Registry.Users;
            }

            return null;
        }

        /// <summary>
        /// Returns the version of the first referenced assembly named Brareza.NS, as
        /// Version.ToString text.
        /// </summary>
        internal static string GetMainProductVersion()
        {
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyName[] references = assembly.GetReferencedAssemblies();

                foreach (System.Reflection.AssemblyName name in references)
                {
                    if (name.Name.Equals("Brareza.NS"))
                    {
                        return name.Version.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Report("Failed to obtain platform version.", ex);
            }
            // "undefined" is returned when no "Brareza.NS" reference is found.
            return "undefined";
        }

        /// <summary>
        /// Got rid of unnecessary symbols from the string and cuts it down when it's longer than allowed
        /// Leaves just the chars required.
        /// Removes all '-','{','}','*' symbols and spaces first;
        /// Then transitions to the capital letter anbreviation
        /// And then to the substring
        /// </summary>
        internal static String CutStringToLimit(String line, int limit)
        {
            // Shortening goes in stages and stops at the first result that fits. For example, with
            // limit 3, 'Endpoint Protection Manager' has no listed symbols to remove. Dropping its
            // spaces still leaves 25 characters, so abbreviation gives 'EPM'. Null, empty or
            // already short input is returned unchanged.
            if (String.IsNullOrEmpty(line) || line.Length <= limit)
            {
                return line;
            }
            String initialLine = line;
            Regex reg = new Regex("[-{}*'\",_&#^@]");
            line = reg.Replace(line, String.Empty);
            if (line.Length > limit)
            {
                reg = new Regex(@"[ ]");
                line = reg.Replace(line, String.Empty);
            }
            if (line.Length <= limit)
            {
                return line;
            }

            // Word-initial characters and all uppercase letters are taken from the original text
            // and uppercased. A capital at the start of a word counts only once.
            string shortLine = String.Join(String.Empty,
                Regex.Matches(initialLine, @"((?<=^|\s)(\w{1})|([A-Z]))")
                .OfType<Match>()
                .Select(x => x.Value.ToUpper()));
            if (shortLine.Length <= limit)
            {
                Logger.Trace("CutStringToLimit:: " + initialLine + " was abbreviated to " + shortLine + ".");
                return shortLine;
            }

            // Truncation applies to the symbol- and space-stripped text, not to the original.
            line = line.Substring(0, limit);
            Logger.Trace("CutStringToLimit:: " + initialLine + " was cut to " + line + ".");
            return line;
        }

        internal class RegData
        {
            internal List<KeyValuePair<string, string>> Data { get; } = new List<KeyValuePair<string, string>>();
            /// <summary>
            /// A linear scan that returns the first entry whose key matches ignoring case, or null
            /// if none does. Duplicate keys are all kept, but only the first is ever returned.
            /// </summary>
            internal string GetValue(string key) {
                foreach (KeyValuePair<string, string> item in Data) {
					if (item.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)) {
						return item.Value;
                    }
                }
                return null;
            }
        }
 
    }

}
