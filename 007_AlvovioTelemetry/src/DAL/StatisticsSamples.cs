/*
 * Declares abstract store, read, delete, delete-all and purge operations for statistic samples.
 * Each is tied to a stored procedure by its ProcedureName attribute, and the bodies come from the
 * generic DataAccessLayer base, not from code here. Store, Get and Delete also carry a
 * delimited-list calling convention that uses the 0x01 character, a null marker string and 1000.
 */
using System;
using System.Collections.Generic;
using Brareza.Database.DataAccessLayer;
using Brareza.Database.DataAccessLayer.Attributes;
using Brareza.NS.DataAccessLayer;

namespace Alvovio.Telemetry.DAL
{
    public abstract class StatisticsSamples : DataAccessLayer<StatisticsSamples>
    {
        [ProcedureName("spTelemetry_StoreSamples")]
        [CallingConventionByDelimitedList((char)0x01, "!<!NULL!>!", 1000)]
        abstract public void Store(List<string> samplesStructures);

        [ProcedureName("spTelemetry_GetSamples")]
        [CallingConventionByDelimitedList((char)0x01, "!<!NULL!>!", 1000)]
        abstract public List<StatisticSampleRow> Get(List<Guid> valueGuidsList, DateTime timeStart, DateTime timeEnd);

        [ProcedureName("spTelemetry_DeleteSamples")]
        [CallingConventionByDelimitedList((char)0x01, "!<!NULL!>!", 1000)]
        abstract public void Delete(List<Guid> valueGuidsList, DateTime timeStart, DateTime timeEnd);

        [ProcedureName("spTelemetry_DeleteAllSamples")]
        abstract public void DeleteAll();

        /// <summary>
        /// The int result is declared as the procedure's records-affected count rather than a
        /// selected value.
        /// </summary>
        [ProcedureName("spTelemetry_PurgeSamples")]
        [ReturnValue(ReturnValueType.RecordsAffected)]
        abstract public int PurgeBefore(DateTime purgeBefore);
    }
}
