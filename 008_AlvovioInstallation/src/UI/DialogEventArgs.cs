using System.Windows;
using Alvovio.Installation.Xml;
using System;
namespace Alvovio.Installation.UI
{
    /// <summary>
    /// The arg class used to pass argument through the call of uninstall event
    /// </summary>
    public class UninstallEventArgs : EventArgs
    {
        /// <summary>
        /// product to be uninstalled
        /// </summary>
        private readonly Product _compToUninstall;

        /// <summary>
        /// Initializes an instance of UninstallEventArgs
        /// </summary>
        /// <param name="compToUninstall">product to be uninstalled</param>
        public UninstallEventArgs(Product compToUninstall)
        {
            // The product is stored without a null check, so handlers should not assume
            // ComponentToUninstall is non-null.
            _compToUninstall = compToUninstall;
        }

        /// <summary>
        /// product to be uninstalled
        /// </summary>
        public Product ComponentToUninstall
        {
            get { return _compToUninstall; }
        }
    }

    /// <summary>
    /// The arg class used to pass argument through the call of repair event
    /// </summary>
    public class RepairEventArgs : EventArgs
    {
        /// <summary>
        /// product to be repaired
        /// </summary>
        private Product _prodToRepair = null;

        /// <summary>
        /// If only reconfigure.
        /// /// </summary>
        private bool _isToConfigure = false;

        /// <summary>
        /// Initializes an instance of RepairEventArgs
        /// </summary>
        /// <param name="productToRepair">product to be repaired</param>
        public RepairEventArgs(Product productToRepair)
        {
            // This constructor leaves IsToConfigure at false, so a request built with it means a
            // full repair rather than a reconfigure-only one.
            _prodToRepair = productToRepair;
        }

        /// <summary>
        /// Initializes an instance of RepairEventArgs
        /// </summary>
        /// <param name="productToRepair">product to be repaired</param>
        /// <param name="isToConfigure">if only configure</param>
        public RepairEventArgs(Product productToRepair,bool isToConfigure)
        {
            // As with uninstall, a null product is passed through unchanged.
            _prodToRepair = productToRepair;
            // This is the only place the flag is set, and neither field is written after
            // construction, so handlers see the same values the sender supplied.
            _isToConfigure = isToConfigure;
        }

        /// <summary>
        /// product to be repaired
        /// </summary>
        public Product ProductToRepair
        {
            get
            {
                return _prodToRepair;
            }
        }

        /// <summary>
        /// If only reconfigure.
        /// /// </summary>
        public bool IsToConfigure
        {
            // It is false unless the two-argument constructor was given true.
            get { return _isToConfigure; }
        }
    }

    /// <summary>
    /// The arg class used to pass argument through the call of modify event
    /// </summary>
    public class ModifyEventArgs : EventArgs {

        /// <summary>
        /// product guid to be modified
        /// </summary>
        private Guid _prodGuidToModify = Guid.Empty;

        /// <summary>
        /// Initializes an instance of ModifyEventArgs
        /// </summary>
        /// <param name="productGuid">product guid to be modify</param>
        public ModifyEventArgs(Guid productGuid) {
            // Any Guid is stored as given, including Guid.Empty, so handlers must treat Empty as
            // "no product" themselves if that can occur.
            _prodGuidToModify = productGuid;
        }

        /// <summary>
        /// product guid to be modified
        /// </summary>
        public Guid ProductGuidToModify {
            get { return _prodGuidToModify; }
        }
    }
}
