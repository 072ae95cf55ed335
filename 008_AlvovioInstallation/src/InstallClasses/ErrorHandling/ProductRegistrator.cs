/*
 * Keeps one processor per product GUID and package name for the length of a session.
 * RegisterProduct asks the subclass to create a processor through the factory, initializes it and
 * stores it; LookupProduct reads the same map. ProductUninstallManager also finalizes every stored
 * remover when a new session starts or when FinalizeRemovers is called directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xml = Alvovio.Installation.Xml;
using LogActivity = Alvovio.Installation.Logging.LogActivity;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// Controls all currently installed products and their removers.
    /// </summary>
    internal abstract class ProductRegistrator
    {
        public virtual void InitializeSession()
        {
            _registeredProducts.Clear();
        }

        public ProductRemover LookupProduct(Guid productGuid, string packageName)
        {
            ProductRemover productProcessor=null;
            // The key is the GUID's default hyphenated string followed by the lower-cased package
            // name, for example "d0e33520-c160-11d2-8612-00104b74a9df" plus "brareza_ns_core.msi".
            // It must match the key built in RegisterProduct. Returns null when no entry exists;
            // packageName must not be null.
            _registeredProducts.TryGetValue(productGuid.ToString() + packageName.ToLowerInvariant(), out productProcessor);
            return productProcessor;
        }

        public void RegisterProduct(Xml.Product product, string packageName)
        {
            try
            {
                // A second registration for the same GUID and package name returns early, so
                // InitializeRemoveOperation runs at most once per key in a session.
                if (LookupProduct(product.ProductGuid, packageName) != null)
                {
                    return;
                }

                ProductRemover productProcessor = InstantiateProductProcessor(product.ProductGuid, product.IsUpdate, packageName);
                if (productProcessor != null)
                {
                    // Assigned before InitializeRemoveOperation, so the package name is already
                    // set when that call runs.
                    productProcessor.PackageName = packageName;
                    productProcessor.InitializeRemoveOperation();
                    // Stored only after InitializeRemoveOperation returns. If it throws, the catch
                    // logs the message and nothing is stored, so a later call tries again.
                    _registeredProducts.Add(product.ProductGuid.ToString()+packageName.ToLowerInvariant(), productProcessor);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportError("Failed to instantiate product remover component :" + ex.Message);
            }
        }

        protected abstract ProductRemover InstantiateProductProcessor(Guid productGuid, bool isUpdate, string packageName);

        protected readonly Dictionary<string, ProductRemover> _registeredProducts = 
            new Dictionary<string, ProductRemover>();
    }

    /// <summary>
    /// Controls all currently installed products and their installers.
    /// </summary>
    internal class ProductInstallManager : ProductRegistrator
    {
        /// <summary>
        /// A non-null factory result that is not a ProductRemover throws InvalidCastException,
        /// which RegisterProduct catches and logs.
        /// </summary>
        protected override ProductRemover InstantiateProductProcessor(Guid productGuid, bool isUpdate, string packageName)
        {
            return (ProductRemover)ProductProcessorssFactory.InstantiateInstaller(productGuid, isUpdate, packageName);
        }
    }

    internal class ProductUninstallManager : ProductRegistrator
    {
        /// <summary>
        /// Finalizing before clearing makes the previous session's removers run their cleanup
        /// instead of being dropped.
        /// </summary>
        public override void InitializeSession()
        {
            //Call finalizers from the last session
            FinalizeRemovers();
            base.InitializeSession();
        }

        protected override ProductRemover InstantiateProductProcessor(Guid productGuid, bool isUpdate, string packageName)
        {
            return (ProductRemover)ProductProcessorssFactory.InstantiateRemover(productGuid, isUpdate, packageName);
        }

        /// <summary>
        /// Performs cleanup operations
        /// </summary>
        public void FinalizeRemovers()
        {
            foreach (ProductRemover productUninstaller in _registeredProducts.Values)
            {
                // Each remover has its own try, so one failed finalization is logged and the rest
                // still run.
                try
                {
                    LogActivity.ReportInfo("Cleanup for package:" + productUninstaller.PackageName);
                    productUninstaller.FinalizeRemoveOperation();
                }
                catch (Exception ex)
                {
                    LogActivity.ReportError("Failed to finalize product remover component :" + ex.Message);
                }
            }
        }
    }
}
