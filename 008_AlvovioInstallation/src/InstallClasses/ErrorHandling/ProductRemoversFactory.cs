namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One entry mapping a package-name prefix to the assembly-qualified name of the remover type
    /// to create for it.
    /// </summary>
    internal class ProductRemoverRegistration
    {
        /// <summary>
        /// When true, this remover is also created while processing a Software Catalog update;
        /// otherwise it is created only for an uninstall.
        /// </summary>
        internal bool _registerUpdateRemover;
        internal string PackageNameFraction { get; set; }
        internal string RemoverType { get; set; }
    }

    /// <summary>
    /// Resolves an installed package to a remover instance using the static registration table
    /// below.
    /// </summary>
    internal static class ProductRemoversFactory
    {
        /// <summary>
        /// Define a new product remover and it's package name(s).
        /// </summary>
        static readonly Dictionary<Guid, List<ProductRemoverRegistration>> _knownRegistrations = new Dictionary<Guid, List<ProductRemoverRegistration>>()
        {
            // --- ISP
            {
                PlatformProductRemover.ProducGuid, 
                new List<ProductRemoverRegistration>()
                {
#region IsPackages -- Installation check package removers
                    new ProductRemoverRegistration()
                    {
                        // Entries are matched in list order and the first prefix that creates an
                        // instance wins, so a shorter prefix placed before a longer one that
                        // starts with it would hide it.
                        PackageNameFraction = TSProductRemover.PackageNameFraction,
                        RemoverType = TSProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = CoreProductRemover.PackageNameFraction,
                        RemoverType = CoreProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = DiagnosticsProductRemover.PackageNameFraction,
                        RemoverType = DiagnosticsProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = CredentialManagerProductRemover.PackageNameFraction,
                        RemoverType = CredentialManagerProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = PPAProductRemover.PackageNameFraction,
                        RemoverType = PPAProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = UHSProductRemover.PackageNameFraction,
                        RemoverType = UHSProductRemover.RemoverType,
                        _registerUpdateRemover = true,
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = ServicesFrameworkProductRemover.PackageNameFraction,
                        RemoverType = ServicesFrameworkProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = DiscoveryTasksProductRemover.PackageNameFraction,
                        RemoverType = DiscoveryTasksProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = MibImportTasksProductRemover.PackageNameFraction,
                        RemoverType = MibImportTasksProductRemover.RemoverType 
                    },
                    new ProductRemoverRegistration()
                    {
                        PackageNameFraction = DataConnectorProductRemover.PackageNameFraction,
                        RemoverType = DataConnectorProductRemover.RemoverType 
                    }
#endregion
                }
            }
        };
        /// <summary>
        /// Called by UninstallEngine when processing a Software Catalog (update) to remove an out of date product on CPE.
        /// </summary>
        /// <param name="productGuid">The installed product's GUID.</param>
        /// <param name="isUpdate">True if processing a Software Catalog; false if processing an uninstall.</param>
        /// <param name="packageName">The product to remove.</param>
        /// <returns>A new IProductRemover instance, or null if no remover is defined for the productGuid and packageName combination.</returns>
        internal static object InstantiateRemover(Guid productGuid, bool isUpdate, string packageName)
        {
            // Registration order within a product's list decides which remover is returned.
            List<ProductRemoverRegistration> productRemovers;

            // An unregistered product GUID yields null rather than throwing.
            if (!_knownRegistrations.TryGetValue(productGuid, out productRemovers))
            {
                // No product removers are registered for the specified product.
                return null;
            }

            foreach (var productRemover in productRemovers)
            {
                // Case-insensitive prefix match, e.g. a package "CoreServices-1.2" matches
                // fraction "core". A null packageName throws here.
                if (packageName.ToLowerInvariant().StartsWith(productRemover.PackageNameFraction.ToLowerInvariant()))
                {
                    // Return a new instance of the remover type only if we are doing an uninstall, or if we
                    // are processing a Software Catalog and the remover for for an update remover, otherwise return null.
                    if (!isUpdate || productRemover._registerUpdateRemover)
                    {
                        // Type.GetType returns null when the name cannot be resolved, so an
                        // unresolvable entry is skipped and later entries are still tried.
                        Type t = Type.GetType(productRemover.RemoverType);
                        if (t != null)
                        {
                            // Requires a public parameterless constructor on the remover type.
                            return Activator.CreateInstance(t);
                        }
                    }
                }
            }

            // No matching registration, or every match was skipped because it is not an update
            // remover during an update.
            return null;
        }
    }
}
