/*
 * Holds a list of Statistic definitions, loaded from and saved to the item's XML, and passes
 * queries, deletions and sampling on to the providers those statistics name by ProviderId. The
 * query and sampling methods first group the statistics by provider into a map that is built on
 * first use and kept afterwards. Providers are resolved from their id through a static cache that
 * creates each one on its first request. OnSchedule takes the shared schedule mutex, raises a
 * static in-sampling counter, asks every sampler provider to sample its group unless the uploader
 * has collection disabled or suspended, and then lowers the counter.
 * WaitUntilNoStatistcsCollectionsAreInSampling polls that counter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Brareza.Diagnostics.Logging;
using Brareza.NS;
using Brareza.NS.ItemManagement;
using Alvovio.Telemetry.Constants;
using Alvovio.Telemetry.Helpers;
using Alvovio.Telemetry.Interfaces;

namespace Alvovio.Telemetry.Items
{
    /// <summary>
    /// Defines the item that represents a container for a group of related statistics
    /// </summary>
    [Guid("df2d37f8-a498-4877-8c82-4a904742d540")]
    public class StatCollector : TelemetryItem
    {
	    private const string LogSource = "StatCollector";

        /// <summary>
        /// Statistic definitions of this collection; OnFromXml replaces the whole list and OnToXml
        /// writes it back.
        /// </summary>
        private List<Statistic> m_Statistics = new List<Statistic>();
        /// <summary>
        /// Map from provider id to the statistics naming that provider; null until
        /// EnsureProviderInstancesCreated first runs, and this class never resets it afterwards.
        /// </summary>
        private Dictionary<Guid, List<Statistic>> _ProviderStatisticMap;

	    /// <summary>
        /// Gets a collection of statistics set up for collection with this item
        /// </summary>
        public ReadOnlyCollection<Statistic> Statistics
        {
            get
            {
                // Callers get a read-only wrapper, so they cannot add or remove definitions
                // through this property.
                return m_Statistics.AsReadOnly();
            }
        }

        protected override void OnFromXml(XmlNode itemNode)
        {
            base.OnFromXml(itemNode);
            m_Statistics = StatisticSerialization.ReadStatistics(itemNode, Guid);
        }

        protected override void OnToXml(XmlTextWriter xmlBuilder)
        {
            base.OnToXml(xmlBuilder);
            StatisticSerialization.WriteStatistics(xmlBuilder, m_Statistics);
        }

        /// <summary>
        /// Every query, deletion and sampling method calls this before reading
        /// _ProviderStatisticMap, so the map exists whichever of them runs first.
        /// </summary>
        private void EnsureProviderInstancesCreated()
        {
            if (_ProviderStatisticMap == null)
                _ProviderStatisticMap = GroupStatisticsByProvider();
        }

        /// <summary>
        /// Example: statistics A and C with provider P1 and B with provider P2 give {P1: [A, C],
        /// P2: [B]}, keeping the list order inside each group.
        /// </summary>
        private Dictionary<Guid, List<Statistic>> GroupStatisticsByProvider()
        {
            Dictionary<Guid, List<Statistic>> providerStatistics = new Dictionary<Guid, List<Statistic>>();
            foreach (Statistic statistic in m_Statistics)
            {
                if (!providerStatistics.ContainsKey(statistic.ProviderId))
                {
                    providerStatistics[statistic.ProviderId] = new List<Statistic>();
                }
                providerStatistics[statistic.ProviderId].Add(statistic);
            }
            return providerStatistics;
        }

        /// <summary>
        /// Gets the collection of applied individual statistics that have been collected between [startTime, endTime]
        /// </summary>
        /// <returns>A list of individual statistics with their values</returns>
        public virtual List<IStatisticValue> GetStatistics(DateTime startTime, DateTime endTime)
        {
            List<IStatisticValue> Result = new List<IStatisticValue>();

            EnsureProviderInstancesCreated();

            foreach (Guid providerGuid in _ProviderStatisticMap.Keys)
            {
                // Returns null for an unknown provider id, and such a provider is skipped.
                IStatisticsProvider provider = StatisticsProviders.GetProvider(providerGuid);
                if (provider == null) continue;
                // Each provider summarizes only its own group for the window, and the results are
                // concatenated in the map's key order.
                Result.AddRange(provider.GetStatistics(_ProviderStatisticMap[providerGuid], startTime, endTime));
            }
            return Result;
        }

        public virtual List<Statistic> GetTypedStats(TypedMetric type)
        {
	        List<Statistic> list = new List<Statistic>();
	        this.EnsureProviderInstancesCreated();
	        // Matches are collected group by group, so the order follows the providers rather than
	        // m_Statistics; no match gives an empty list.
	        foreach (List<Statistic> stats in this._ProviderStatisticMap.Values)
	        {
		        list.AddRange(stats.Where<Statistic>(x => x.MetricType == type));
	        }
	        return list;
        }

	    public virtual List<Statistic> GetProviderStats(Guid provider)
	    {
		    this.EnsureProviderInstancesCreated();
		    // The cached list itself is returned, so a caller that changes it changes the map; an
		    // unknown provider gets a new empty list instead.
		    if (this._ProviderStatisticMap.ContainsKey(provider))
		    {
			    return this._ProviderStatisticMap[provider];
		    }
		    return new List<Statistic>();
	    }

		/// <summary>
		/// Checks whether the collection has already been done for this statistic
		/// </summary>
		public virtual bool IsStatisticCollected(DateTime startTime, DateTime endTime)
        {
            bool Result = false;

            EnsureProviderInstancesCreated();

            foreach (Guid providerGuid in _ProviderStatisticMap.Keys)
            {
                IStatisticsProvider provider = StatisticsProviders.GetProvider(providerGuid);
                if (provider == null) continue;
                Result = provider.IsStatisticCollected(_ProviderStatisticMap[providerGuid], startTime, endTime);
                // The first provider that reports its group collected ends the loop, so later
                // providers are not asked; when no provider resolves, the result stays false.
                if (Result) break;
            }

            return Result;
        }

        public virtual void ForgetStatistics(DateTime startTime, DateTime endTime)
        {
            EnsureProviderInstancesCreated();

            foreach (Guid providerGuid in _ProviderStatisticMap.Keys)
            {
                IStatisticsProvider provider = StatisticsProviders.GetProvider(providerGuid);
                if (provider == null) continue;
                // Each resolvable provider deletes the samples of its own group for the window;
                // unresolvable ids are skipped without logging.
                provider.ForgetStatistics(_ProviderStatisticMap[providerGuid], startTime, endTime);
            }
        }

        public override void OnSchedule(string identifier)
        {
            base.OnSchedule(identifier);

			// EnterSchedule waits up to 30 seconds and gives null when the mutex was not entered,
			// because no dummy is requested; a using statement over null is allowed in C#, so the
			// null check below is the only guard.
			using (var locker = EnterSchedule())
			{
				if (locker == null)
				{
					EventLog.ReportInfo("Detected another schedule instance running. Will quit for now.", LogSource);
					return;
				}

				using (ThreadPriorityHelper.RunInLowerPriority())
				{
					lock (m_SyncObject)
					{
						// The counter goes up before the enable check, so the wait method sees
						// this collection as busy until the matching decrement below, even when
						// nothing ends up being sampled.
						m_CollectionsInSamplingCount++;
					}

					if (CanSampleStatistics())
					{
						EnsureProviderInstancesCreated();

						foreach (Guid providerGuid in _ProviderStatisticMap.Keys)
						{
							IStatisticsProvider provider = StatisticsProviders.GetProvider(providerGuid);
							// A null provider simply fails this cast and is skipped, as is any
							// provider that does not implement IStatisticsSampler.
							IStatisticsSampler sampler = provider as IStatisticsSampler;
							if (sampler != null)
							{
								try
								{
									// One provider's failure is logged and the loop moves on, so
									// the remaining providers still take their samples.
									sampler.TakeSample(_ProviderStatisticMap[providerGuid]);
								}

								catch (Exception e)
								{
									Logger.Trace("Taking samples for some statistic(s) in statistics collection {0} did not succeed.", Guid);
									Logger.Report(String.Format("Taking samples in statistics collection {0} by provider with ID {1} failed:", Guid, providerGuid), e);
								}
							}
						}

						// The date is written as a UTC month/day/year string after the loop, even
						// if some samplers failed.
						Brareza.NS.Configuration.Core.Settings["TelemetryLastCollectionTime"] = DateTime.UtcNow.ToString("MM/dd/yyyy");
						Logger.Information("Taking samples for some statistic(s) in statistics collection {0} succeeded.", Guid);
						Logger.Trace("Samples for statistics in statistics collection {0} are taken.", Guid);
					}
					else
					{
						Logger.Information("Statistics collection/reporting is disabled or the most recent reporting attempts failed "
											+ "consecutively. Samples for statistics in statistics collection {0} are not taken.", Guid);
						Logger.Trace("Statistics collection/reporting is disabled or the most recent reporting attempts failed "
											+ "consecutively. Samples for statistics in statistics collection {0} are not taken.", Guid);
					}

					lock (m_SyncObject)
					{
						m_CollectionsInSamplingCount--;
					}
				}
			}
        }

        /// <summary>
        /// Sampling is refused only when the uploader item exists and has its schedule disabled or
        /// collection suspended; a missing uploader or an exception while checking falls through to
        /// true.
        /// </summary>
        static bool CanSampleStatistics()
        {
            try
            {
                StatUploader uploader = Item.GetItem<StatUploader>(Guids.StatisticsUploaderItemGuid);
                if (uploader != null)
                {
                    return (uploader.ScheduleEnabled && !uploader.StatisticsCollectionSuspended);
                }
            }
            catch (Exception e)
            {
                Logger.Trace("Can not verify if statistics collection/reporting is disabled/suspended.");
                Logger.Report("Checking if statistics collection/reporting is disabled:", e);
            }

            return true;
        }

		/// <summary>
		/// Static, so one lock guards the counter for every collection instance.
		/// </summary>
		static object m_SyncObject = new object();

		/// <summary>
		/// Returns true at once when the counter is zero; otherwise it rereads the counter every
		/// 100 ms and returns false if it is still above zero 30 seconds after the first check.
		/// </summary>
		internal static bool WaitUntilNoStatistcsCollectionsAreInSampling()
		{
			int currentCount = m_CollectionsInSamplingCount;
			if (currentCount > 0)
			{
				Logger.Trace("Waiting for statistics collection to complete sampling ({0} collection(s) are currently doing sampling)", currentCount);
				DateTime tic = DateTime.Now;
				TimeSpan timeOut = TimeSpan.FromSeconds(30);
				while ((currentCount = m_CollectionsInSamplingCount) > 0)
				{
					if (DateTime.Now - tic > timeOut)
					{
						Logger.Trace("Timed out waiting for statistics collection to complete sampling ({0} collection(s) are still doing sampling)", currentCount);
						return false;
					}
					System.Threading.Thread.Sleep(100);
				}
				Logger.Trace("All statistics collection completed sampling");
			}
			return true;
		}
		/// <summary>
		/// Volatile, so each pass of the polling loop rereads the value; the increments and
		/// decrements are made under m_SyncObject.
		/// </summary>
		static volatile int m_CollectionsInSamplingCount = 0;

        internal static class StatisticsProviders
        {
            public static bool IsValidId(Guid id)
            {
                return GetProvider(id) != null;
            }

            /// <summary>
            /// Cache of created providers shared by all collections; entries are found by their
            /// type's GUID attribute.
            /// </summary>
            public static List<Alvovio.Telemetry.Interfaces.IStatisticsProvider> Instances { get; } = new List<IStatisticsProvider>();

            /// <summary>
            /// A cached instance whose type GUID matches is returned; otherwise one is created
            /// through ClassActivator and cached. An AeXException leaves the result null without
            /// caching, so the id is tried again on the next call, while a created object that is
            /// not an IStatisticsProvider throws InvalidCastException out of this method.
            /// </summary>
            internal static Alvovio.Telemetry.Interfaces.IStatisticsProvider GetProvider(Guid id)
            {
                //Use previously instantiated provider if it exists
                IStatisticsProvider instance = Instances.FirstOrDefault(p => p.GetType().GUID == id);

                if (instance == null)
                {
                    //Construct an instance of the provider using the provided id and return it (so that it can be cached)
                    try
                    {
                        object provider = Brareza.NS.ClassActivator.CreateInstance(id);
                        instance = (IStatisticsProvider)provider;
                        Instances.Add(instance);
                    }
                    catch (Brareza.NS.Exceptions.AeXException)
                    {
                        //This will happen when the guid isn't a supported provider.  Quietly move forward
                    }
                }

                return instance;
            }

            public static bool IsValidValueId(Guid id, Guid valueId)
            {
                bool result = false;
                // False when the provider cannot be resolved; otherwise the provider's own answer.
                IStatisticsProvider provider = StatisticsProviders.GetProvider(id);
                if (provider != null)
                {
                    result = provider.IsValidValueId(valueId);
                }

                return result;
            }
        }
    }
}
