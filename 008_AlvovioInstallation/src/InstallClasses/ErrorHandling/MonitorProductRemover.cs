/*
 * Declares service cleanup as the only supported operation for one product and names a single
 * service through GetServicesToDeleteList. No registry path, file list or registry list is set,
 * and the service list is rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    class MonitorProductRemover : ProductRemover
    {
        #region Const Definition
        public static Guid ProducGuid = new Guid("FDBE62D3-5CCD-4D2B-B814-B702695A4452");
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.MonitorProductRemover";
        public static string PackageNameFraction = "brareza_monitoragentwindows_";
        #endregion

        public MonitorProductRemover()
        {
            this.SuportedOperations = SupportedOperations.kServicesCleanup;
        }

        #region Services cleanup
        protected override IEnumerable<string> GetServicesToDeleteList()
        {
            return new List<string>() {"MetricProvider"};
        }
        #endregion
    }
}
