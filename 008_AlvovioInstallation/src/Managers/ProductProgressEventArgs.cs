using System;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Managers
{
    /// <summary>
    /// Similar as ProgressEventArgs, but the event contains the product
    /// </summary>
    public class ProductProgressEventArgs : ProgressEventArgs
    {
        /// <summary>
        /// The product reported with this progress update.
        /// </summary>
        private Xml.Product _prod;
      
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="progressPercentage"></param>
        /// <param name="message"></param>
        /// <param name="product">The product</param>
        public ProductProgressEventArgs(int progressPercentage, string message, Product product) : base(progressPercentage, message)
        {
            _prod = product;
        }

        /// <summary>
        /// Get the product
        /// </summary>
        public Product Product { get { return _prod; } }
      
    }

    /// <summary>
    /// Event arguments for a critical update
    /// </summary>
    public class CriticalUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The wizard mode passed to handlers of the critical update event.
        /// </summary>
        private Context.WizardProcess.WizardMode _wizardMode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="WizardMode">The CU mode being raised</param>
        public CriticalUpdateEventArgs(Context.WizardProcess.WizardMode WizardMode)
        {
            _wizardMode = WizardMode;
        }

        /// <summary>
        /// Get the Mode
        /// </summary>
        public Context.WizardProcess.WizardMode WizardMode { get { return _wizardMode; } }
    }
}
