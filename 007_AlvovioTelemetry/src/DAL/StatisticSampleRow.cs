/*
 * Shape of one row in the list returned by StatisticsSamples.Get: timestamp, value id, value text
 * and instance, tagged with column indexes 0 to 3.
 */
using System;
using Brareza.Database.DataAccessLayer.Attributes;

namespace Alvovio.Telemetry.DAL
{
    public class StatisticSampleRow
    {
        [ColumnNumber(0)]
        public DateTime Timestamp;
        [ColumnNumber(1)]
        public Guid ValueId;
        [ColumnNumber(2)]
        public string Value;
        [ColumnNumber(3)]
        public string Instance;
    }
}
