/*
 * Takes samples by running each statistic's ExtraParameters as a SQL query, sampling each distinct
 * ValueId once. All queries of a batch share one DatabaseContext, which is disposed before the
 * samples are stored. Each result row becomes one named value: the first column is the value and
 * the optional second column is the name. No rows give an Unavailable sample, and any exception
 * gives an Error sample with no values.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using Brareza.NS.ContextManagement;
using Alvovio.Telemetry.Interfaces;
using Alvovio.Telemetry.Constants;

namespace Alvovio.Telemetry.Providers
{
	/// <summary>
	/// Defines an implementation of an IStatisticProvider that retrieves samples using SQL queries
	/// </summary>
	[Guid("710f2ed1-ee20-4fcd-bedb-74d53f0920bd")]
	public class SQLProvider : SimpleStatisticsProvider, IStatisticsSampler
	{
		public override bool IsValidValueId(Guid valueId)
		{
			return true;
		}

		public void TakeSample(IList<Statistic> statistics)
		{
			List<StatisticSample> samples = new List<StatisticSample>();
			// The context is disposed when the loop ends, before StoreSamples runs.
			using (DatabaseContext dbContext = DatabaseContext.GetContext())
			{
				Dictionary<Guid, Statistic> takenStatistics = new Dictionary<Guid, Statistic>();

				foreach (Statistic stat in statistics)
				{
					// Only the first statistic for each ValueId runs its query; duplicates are
					// skipped even when their SQL differs.
					if (!takenStatistics.ContainsKey(stat.ValueId))
					{
						samples.Add(TakeStatisticSample(dbContext, stat.Name, stat.ValueId, stat.ExtraParameters));
						takenStatistics[stat.ValueId] = stat;
					}
				}				
			}
			StoreSamples(samples);
		}

		private StatisticSample TakeStatisticSample(DatabaseContext dbContext, string statisticName, Guid valueId, string sqlStatement)
		{
			StatisticSample sample = new StatisticSample();
			sample.ValueId = valueId;
			sample.Timestamp = DateTime.Now;
			try
			{
				// The cast requires a SqlCommand; a context returning another command type throws,
				// and the sample becomes an Error.
				using (SqlCommand command = (SqlCommand)dbContext.CreateCommand(sqlStatement))
				{
					using (SqlDataReader reader = command.ExecuteReader())
					{
						if (!reader.Read())
						{
							sample.Status = ValueStatus.Unavailable;
							return sample;
						}

						sample.InstancesValues = new List<NamedValue>();

						do
						{
							object value = reader.GetValue(0);
							// Example: rows (5, "A") and (7, "B") give [{A, 5}, {B, 7}]; with one
							// column each entry has a null name.
							object name = (reader.FieldCount > 1 ? reader.GetValue(1) : null);

							sample.InstancesValues.Add(
								new NamedValue()
								{
									Name = name != null ? name.ToString() : null,
									Value = value != null ? value.ToString() : null
								});
						} while (reader.Read());

						sample.Status = ValueStatus.Available;
						return sample;
					}
				}
			}
			catch (Exception e)
			{
				Logger.Trace("Statistic '{0}' is not available (error retrieving)", statisticName);
				Logger.Report(String.Format("SQL statement execution for statistic '{0}' threw an exception", statisticName), e);
			}

			sample.Status = ValueStatus.Error;
			sample.InstancesValues = null;
			return sample;
		}

	}
}
