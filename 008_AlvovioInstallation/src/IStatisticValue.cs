using System;
using System.Collections.Generic;
using Alvovio.Telemetry.Interfaces;

namespace Alvovio.Installation
{
	/// <summary>
	/// A statistic the installer reports (StatisticValue): its name, the collector and product it
	/// belongs to, its instances and whether it is available.
	/// </summary>
	public interface IStatisticValue
	{
		ValueStatus Status { get; }

		string Name { get; }

		string Product { get; }

		Guid Collector { get; }

		List<NamedValue> NamedValues { get; }
	}
}
