/*
 * Contract with a single method that takes a sample for a list of Statistic definitions, tagged
 * with an interop GUID.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Telemetry.Interfaces
{
    [System.Runtime.InteropServices.Guid("d08aed6c-2e28-4471-8f3c-de1aaae0a7b8")]
    public interface IStatisticsSampler
    {
        void TakeSample(IList<Statistic> statistics);
    }
}
