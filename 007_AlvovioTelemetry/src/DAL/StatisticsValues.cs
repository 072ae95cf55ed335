/*
 * Pairs a row type for current statistic values with an abstract data access class. Its Get,
 * Update and Delete methods are each bound to a stored procedure by attribute.
 * StatisticValueRow.State is a short whose expected codes are listed in Consts: 0 means available,
 * 1 means error and 2 means unavailable.
 */
using System.Collections.Generic;
using Brareza.Database.DataAccessLayer;
using Brareza.Database.DataAccessLayer.Attributes;
using Brareza.NS.DataAccessLayer;

namespace Alvovio.Telemetry.DAL
{
    public class StatisticValueRow
    {
        [ColumnNumber(0)]
        public string Name;
        [ColumnNumber(1)]
        public short State;
        [ColumnNumber(2)]
        public string Value;
        [ColumnNumber(3)]
        public string Instance;

        public class Consts
        {
            public const int STATE_AVAILABLE = 0;
            public const int STATE_ERROR     = 1;
            public const int STATE_UNAVAILABLE = 2;
        }
    }

    public abstract class StatisticsValues : DataAccessLayer<StatisticsValues>
    {
        [ProcedureName("spTelemetry_GetValues")]
        abstract public List<StatisticValueRow> Get();

        [ProcedureName("spTelemetry_UpdateValues")]
        [CallingConventionByDelimitedList((char)0x01, "!<!NULL!>!", 1000)]
        abstract public void Update(List<string> valuesStructures);

        [ProcedureName("spTelemetry_DeleteValues")]
        abstract public void Delete();
    }
}
