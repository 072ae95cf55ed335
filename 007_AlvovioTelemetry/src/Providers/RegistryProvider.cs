/*
 * Takes samples by reading one registry value per statistic, whose ExtraParameters holds a path of
 * the form root\key\...\valueName. TakeSample samples each distinct ValueId once and hands all
 * resulting samples, including unavailable and failed ones, to StoreSamples. TakeStatisticSample
 * splits the path, maps the root name to a hive and reads the value. A missing key or value gives
 * an Unavailable sample, while any exception, including a malformed path, gives an Error sample
 * with no values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Alvovio.Telemetry.Interfaces;
using Alvovio.Telemetry.Items;
using Alvovio.Telemetry.Constants;

namespace Alvovio.Telemetry.Providers
{
	/// <summary>
	/// Defines an implementation of an IStatisticProvider that retrieves samples from Windows Registry
	/// </summary>
	[Guid("63bd59ff-f856-4787-843f-1c8bdbec8c0d")]
	public class RegistryProvider : SimpleStatisticsProvider, IStatisticsSampler
	{
		/// <summary>
		/// Any value id is accepted; what gets read comes from ExtraParameters, not from the id.
		/// </summary>
		public override bool IsValidValueId(Guid valueId)
		{
			return true;
		}

		public void TakeSample(IList<Statistic> statistics)
		{
			List<StatisticSample> samples = new List<StatisticSample>();
			Dictionary<Guid, Statistic> takenStatistics = new Dictionary<Guid, Statistic>();

			foreach (Statistic stat in statistics)
			{
				// Only the first statistic for each ValueId is sampled; later ones with the same
				// id are skipped even when their path differs.
				if (!takenStatistics.ContainsKey(stat.ValueId))
				{
					// The path is trimmed; a null path reaches the IndexOf call, whose exception
					// is caught there and turns into an Error sample.
					samples.Add(TakeStatisticSample(stat.Name, stat.ValueId, stat.ExtraParameters == null ? null : stat.ExtraParameters.Trim()));
					takenStatistics[stat.ValueId] = stat;
				}
			}
			StoreSamples(samples);
		}

		private RegistryKey GetRootKey(string name)
		{
			// Root names match case-insensitively in full or abbreviated form; anything else
			// returns null, which the caller reports as an invalid root key.
			if (String.Compare(name, "HKEY_LOCAL_MACHINE", true) == 0
				|| String.Compare(name, "HKLM", true) == 0)
			{
				return Registry.LocalMachine;
			}
			else if (String.Compare(name, "HKEY_CLASSES_ROOT", true) == 0
					|| String.Compare(name, "HKCR", true) == 0)
			{
				return Registry.ClassesRoot;
			}
			else if (String.Compare(name, "HKEY_CURRENT_CONFIG", true) == 0
				|| String.Compare(name, "HKCC", true) == 0)
			{
				return Registry.CurrentConfig;
			}
			else if (String.Compare(name, "HKEY_CURRENT_USER", true) == 0
				|| String.Compare(name, "HKCU", true) == 0)
			{
				return Registry.CurrentUser;
			}
			else if (String.Compare(name, "HKEY_PERFORMANCE_DATA", true) == 0
				|| String.Compare(name, "HKPD", true) == 0)
			{
				return Registry.PerformanceData;
			}
			else if (String.Compare(name, "HKEY_USERS", true) == 0
				|| String.Compare(name, "HKU", true) == 0)
			{
				return Registry.Users;
			}

			return null;
		}

		private StatisticSample TakeStatisticSample(string statisticName, Guid valueId, string registryValuePath)
		{
			StatisticSample sample = new StatisticSample();
			sample.ValueId = valueId;
			sample.Timestamp = DateTime.Now;

			try
			{
				string rootKeyName, path, valueName;
				int index = registryValuePath.IndexOf('\\');
				// A path without any backslash, or starting with one, is rejected because it
				// cannot hold both a root name and a value name.
				if (index <= 0)
				{
					throw new InvalidOperationException(
						String.Format(
						"Registry path '{0}' is invalid (at least root key and value name should be specified)",
						registryValuePath));

				}
				rootKeyName = registryValuePath.Substring(0, index);
				path = registryValuePath.Substring(index + 1);
				RegistryKey rootKey = GetRootKey(rootKeyName);
				if (rootKey == null)
				{
					throw new InvalidOperationException(
						String.Format(
						"Registry path '{0}' is invalid (invalid/unsupported root key)",
						registryValuePath));
				}

				// Example: "HKLM\Software\Vendor\Version" gives root "HKLM", then key
				// "Software\Vendor" and value "Version"; "HKLM\Version" leaves the key path empty.
				index = path.LastIndexOf('\\');
				if (index != -1)
				{
					valueName = path.Substring(index + 1);
					path = path.Substring(0, index);
				}
				else
				{
					valueName = path;
					path = String.Empty;
				}

				// A trailing backslash leaves the value name empty and is rejected here.
				if (String.IsNullOrEmpty(valueName))
				{
					throw new InvalidOperationException(
						String.Format(
						"Registry path '{0}' is invalid (value name not specified)",
						registryValuePath));
				}

				// "@" selects the key's default value, which the registry API addresses by an
				// empty name.
				if (valueName == "@")
					valueName = String.Empty;

				// A missing key gives an Unavailable sample rather than an Error one.
				using (RegistryKey key = rootKey.OpenSubKey(path))
				{
					if (key == null)
					{
						sample.Status = ValueStatus.Unavailable;
						return sample;
					}

					object val = key.GetValue(valueName);
					if (val == null)
					{
						sample.Status = ValueStatus.Unavailable;
						return sample;
					}

					sample.InstancesValues = new List<NamedValue>();
					// The sample holds a single entry named after the value, with the data
					// converted by ToString.
					sample.InstancesValues.Add(new NamedValue() { Name = valueName, Value = val.ToString() });
					sample.Status = ValueStatus.Available;
					return sample;
				}
			}
			catch (Exception e)
			{
				Logger.Trace("Statistic '{0}' is not available (error retrieving)", statisticName);
				Logger.Report(String.Format("Reading registry value for statistic '{0}' caused an exception", statisticName), e);
			}

			// Every exception caught above ends here, so Error always comes with null instance
			// values.
			sample.Status = ValueStatus.Error;
			sample.InstancesValues = null;
			return sample;
		}
	}
}
