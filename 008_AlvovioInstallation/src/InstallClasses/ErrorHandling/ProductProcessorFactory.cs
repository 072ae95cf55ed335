/*
 * Maps a product GUID and a package file name to a newly created processor object. Two tables
 * group registrations by product GUID: one for installers and one for removers.
 * InstantiateInstaller and InstantiateRemover each look the GUID up in their table.
 * InstantiateProcessor then walks that GUID's list in order, matches the package name against each
 * prefix, applies the update filter and creates the named type by reflection. The result is null
 * for an unknown GUID, no matching prefix, an unresolvable type name, or an update product with no
 * registration that opts in.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// One table entry: a package-name prefix, the full type name to create, and whether the entry
    /// also applies to update products.
    /// </summary>
    internal class ProductProcessorRegistration
    {
        /// <summary>
        /// Compared case-insensitively as a prefix of the package name, so "brareza_ns_" matches
        /// any package whose name starts with it.
        /// </summary>
        internal string PackageNameFraction { get; set; }

        /// <summary>
        /// Namespace-qualified type name with no assembly part, so Type.GetType finds it only in
        /// the calling assembly or mscorlib.
        /// </summary>
        internal string RemoverType { get; set; }

        /// <summary>
        /// When isUpdate is true, InstantiateProcessor skips every registration that leaves this at
        /// the default false.
        /// </summary>
        internal bool _registerUpdateRemover = false;
    }

    /// <summary>
    /// Holds no state apart from the two read-only tables, which are filled once when the type is
    /// first used and only read afterwards.
    /// </summary>
    internal static class ProductProcessorssFactory
    {
        /// <summary>
        /// Installer table. Its only registration leaves _registerUpdateRemover false, so
        /// InstantiateInstaller returns null for every update product.
        /// </summary>
        static readonly Dictionary<Guid, List<ProductProcessorRegistration>> _knownInstallerRegistrations =

            new Dictionary<Guid, List<ProductProcessorRegistration>>()
            {   
                {
                    PlatformProductRemover.ProducGuid,
                    new List<ProductProcessorRegistration>()
                        {new ProductProcessorRegistration()
                          {   PackageNameFraction = DocumentationProductInstaller.PackageNameFraction,
                              RemoverType = DocumentationProductInstaller.RemoverType
                          }
                        }
                }	
            };

        /// <summary>
        /// Collection initializers call Add, so listing the same GUID twice throws when the type is
        /// first used; add further registrations to the existing list instead. The prefix and type
        /// strings are copied when the type initializes, so later assignments to the removers'
        /// public static fields do not reach these tables. Within a list the first matching entry
        /// wins, so order matters when one prefix starts another.
        /// </summary>
        static readonly Dictionary<Guid, List<ProductProcessorRegistration>> _knownRegistrations = 

            new Dictionary<Guid, List<ProductProcessorRegistration>>()
            {   
                {
                    PlatformProductRemover.ProducGuid, 
                    new List<ProductProcessorRegistration>()
                        {new ProductProcessorRegistration()
                          {   PackageNameFraction = TSProductRemover.PackageNameFraction,
                              RemoverType = TSProductRemover.RemoverType
                          },
                        new ProductProcessorRegistration()
                          {   PackageNameFraction = CoreProductRemover.PackageNameFraction,
                              RemoverType = CoreProductRemover.RemoverType
                          }, 
                        new ProductProcessorRegistration()
                          {   PackageNameFraction = DiagnosticsProductRemover.PackageNameFraction,
                              RemoverType = DiagnosticsProductRemover.RemoverType
                          },
                        new ProductProcessorRegistration()
                          {   PackageNameFraction = CredentialManagerProductRemover.PackageNameFraction,
                              RemoverType = CredentialManagerProductRemover.RemoverType
                          },
                          new ProductProcessorRegistration()
                          {   PackageNameFraction = PPAProductRemover.PackageNameFraction,
                              RemoverType = PPAProductRemover.RemoverType
                          },
                          new ProductProcessorRegistration()
                          {   PackageNameFraction = UHSProductRemover.PackageNameFraction,
                              RemoverType = UHSProductRemover.RemoverType,
                              _registerUpdateRemover = true
                          },
                          new ProductProcessorRegistration()
                          {   PackageNameFraction = ServicesFrameworkProductRemover.PackageNameFraction,
                              RemoverType = ServicesFrameworkProductRemover.RemoverType

                         },
                         new ProductProcessorRegistration()
                         {
                             PackageNameFraction = DiscoveryTasksProductRemover.PackageNameFraction,
                             RemoverType = DiscoveryTasksProductRemover.RemoverType
                         },
                         new ProductProcessorRegistration()
                         {
                             PackageNameFraction = MibImportTasksProductRemover.PackageNameFraction,
                             RemoverType = MibImportTasksProductRemover.RemoverType
                         },
                         new ProductProcessorRegistration()
                         {
                             PackageNameFraction = ASDKProductRemover.PackageNameFraction,
                             RemoverType = ASDKProductRemover.RemoverType

                         },
                         new ProductProcessorRegistration()
                         {
                            PackageNameFraction= UnixAgentProductRemover.PackageNameFraction,
                             RemoverType = UnixAgentProductRemover.RemoverType 
                         },
                          new ProductProcessorRegistration()
                          {
                             PackageNameFraction= DataConnectorProductRemover.PackageNameFraction,
                             RemoverType = DataConnectorProductRemover.RemoverType 

                         },
                          new ProductProcessorRegistration()
                          {
                             PackageNameFraction= SoftwareManagementProductRemover.PackageNameFraction,
                             RemoverType = SoftwareManagementProductRemover.RemoverType 

                         },
                        
                        }
                },	
                {
                    UHSProductRemover.AlternateProducGuid, 
                    new List<ProductProcessorRegistration>()
                    {new ProductProcessorRegistration()
                          {   PackageNameFraction = UHSProductRemover.PackageNameFraction,
                              RemoverType = UHSProductRemover.RemoverType
                          }, 
                    }
                },
                {
                    DSProductRemover.ProducGuid, 
                    new List<ProductProcessorRegistration>()
                    {new ProductProcessorRegistration()
                          {   PackageNameFraction = DSProductRemover.PackageNameFraction,
                              RemoverType = DSProductRemover.RemoverType
                          }, 
                    }
                },
                {
                    MonitorProductRemover.ProducGuid, 
                    new List<ProductProcessorRegistration>()
                    {new ProductProcessorRegistration()
                          {   PackageNameFraction = MonitorProductRemover.PackageNameFraction,
                              RemoverType = MonitorProductRemover.RemoverType
                          }, 
                    }
                },
                {
                    PatchProductRemover.ProducGuid, 
                    new List<ProductProcessorRegistration>()
                    {new ProductProcessorRegistration()
                          {   PackageNameFraction = PatchProductRemover.PackageNameFraction,
                              RemoverType = PatchProductRemover.RemoverType
                          }, 
                    }
                },
                {
                    RTCIProductRemover.ProducGuid, 
                    new List<ProductProcessorRegistration>()
                    {new ProductProcessorRegistration()
                          {   PackageNameFraction = RTCIProductRemover.PackageNameFraction,
                              RemoverType = RTCIProductRemover.RemoverType
                          }, 
                    }
                },
                {
                    RTSMProductRemover.ProducGuid, 
                    new List<ProductProcessorRegistration>()
                    {new ProductProcessorRegistration()
                          {   PackageNameFraction = RTSMProductRemover.PackageNameFraction,
                              RemoverType = RTSMProductRemover.RemoverType
                          }, 
                    }
                }
            };

        /// <summary>
        /// Same flow as InstantiateRemover but over the installer table; the caller casts the
        /// result to ProductRemover.
        /// </summary>
        internal static object InstantiateInstaller(Guid productGuid, bool isUpdate, string packageName)
        {
            List<ProductProcessorRegistration> registrations;
            if( _knownInstallerRegistrations.TryGetValue(productGuid, out registrations) == false)
            {
                return null;
            }

            return InstantiateProcessor(isUpdate, packageName, registrations);
        }

        /// <summary>
        /// Example: ProducGuid with "Brareza_NS_Core.msi" and isUpdate false first fails
        /// TSProductRemover's prefix "brareza_taskmanagement". It then matches CoreProductRemover's
        /// "brareza_ns_" and returns a new CoreProductRemover. With isUpdate true, that entry is
        /// skipped and the search continues.
        /// </summary>
        internal static object InstantiateRemover(Guid productGuid, bool isUpdate, string packageName)
        {
            List<ProductProcessorRegistration> registrations;
            if (_knownRegistrations.TryGetValue(productGuid, out registrations) == false)
            {
                return null;
            }

            return InstantiateProcessor(isUpdate, packageName, registrations);
        }

        /// <summary>
        /// packageName must not be null, because ToLowerInvariant is called on it for each
        /// registration. An empty registrations list returns null.
        /// </summary>
        static object InstantiateProcessor(bool isUpdate, string packageName, List<ProductProcessorRegistration> registrations)
        {
            foreach (var reg in registrations)
            {
                // Lower-casing both sides with the invariant culture makes "Brareza_NS_X.msi"
                // match the prefix "brareza_ns_" regardless of machine locale.
                if (packageName.ToLowerInvariant().StartsWith(reg.PackageNameFraction.ToLowerInvariant()))
                {
                    // Under ProducGuid only the UHSProductRemover entry sets this flag, so an
                    // update product can reach no other remover there. The UHS entry under
                    // AlternateProducGuid leaves the flag false, so updates for that GUID get
                    // null.
                    if (isUpdate && (reg._registerUpdateRemover == false))
                        continue;

                    // If the name does not resolve, the loop moves on to later registrations
                    // instead of failing.
                    var type = Type.GetType(reg.RemoverType);
                    if (type != null)
                    {
                        // Requires a public parameterless constructor, which CoreProductRemover
                        // and TSProductRemover have. Each call returns a new object.
                        return Activator.CreateInstance(type);
                    }
                }
            }
            // Reached when no registration both matches the package name and resolves to a type.
            return null;
        }
    }
}
