using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alvovio.Telemetry.Interfaces
{
    /// <summary>
    /// Interface in charge of providing and storing statistics.
    /// </summary>
    [Guid("D991A6CB-30BA-4D76-A6F8-A8691CDC1EBD")]
    public interface IUsageStatistic
    {
        /// <summary>
        /// Fetches a list of new usage statistics.
        /// </summary>
        /// <returns>A list of statistics to upload.</returns>
        List<UsageStatisticValues> GetStatisticValues();
    }
}
