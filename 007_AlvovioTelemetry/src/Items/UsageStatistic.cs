using System;
using System.Collections.Generic;
using Brareza.NS.ItemManagement;
using Alvovio.Telemetry.Interfaces;
using System.Runtime.InteropServices;

namespace Alvovio.Telemetry.Items
{
	/// <summary>
	/// Base class for implementing a usage statistic
	/// </summary>
	[Guid("D6B21494-B8BC-4087-B839-DDE9193A6399")]
	public abstract class UsageStatistic : Item, IUsageStatistic
	{
		/// <summary>
		/// Gets the individual statistics that make up this statistic
		/// </summary>
		public abstract List<UsageStatisticValues> GetStatisticValues();
	}
}
