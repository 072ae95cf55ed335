using System;

namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// Asks the application to shut down with the given exit reason.
    /// </summary>
    public class ShutdownEventArgs : EventArgs
    {
        private readonly ApplicationReturnReason _reason;

        public ShutdownEventArgs(ApplicationReturnReason reason)
        {
            _reason = reason;
        }

        public ApplicationReturnReason Reason
        {
            get { return _reason; }
        }
    }
}
