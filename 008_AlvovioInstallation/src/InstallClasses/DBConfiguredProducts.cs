/*
 * Records which product each MSI installation belongs to, keyed by the installation GUID, and
 * answers lookups from either side of that mapping.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses
{
    public class DBConfiguredProducts
    {
        // maps msi guid to product guid
        private readonly Dictionary<Guid, Guid> _products = new Dictionary<Guid, Guid>();

        public void RegisterProductInstallation(Guid productGuid, Guid productInstallation)
        {
            // A repeated installation GUID keeps its first product mapping, and the later call
            // returns quietly instead of letting Add throw.
            if (_products.ContainsKey(productInstallation))
            {
                return;
            }
            _products.Add(productInstallation, productGuid);
        }

        public bool ContainsMSIInstallation(Guid productInstallation)
        {
            return _products.ContainsKey(productInstallation); 
        }

        public bool ContainsProduct(Guid productGuid)
        {
            // ContainsValue scans every entry, so the cost grows with the number of registered
            // installations.
            return _products.ContainsValue(productGuid); 
        }
    }
}
