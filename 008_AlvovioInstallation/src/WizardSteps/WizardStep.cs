/*
 * Base for wizard steps: it holds the WizardManager a step works with and raises
 * WizardStepStatusEvent so listeners learn when a step cannot continue or has another status.
 * WizardStepStatusEventArgs carries the status and message of each event. The default ExecuteStep
 * does nothing, so subclasses override it.
 */
using System;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps
{
	/// <summary>
	/// Defines a base class that is implemented by all of our wizard steps.
	/// <para>WizardStep classes are designed to do UI-independant tasks needed to prepare
	/// the wizard for UI activity.  Any Steps requiring UI should derive from WizardUIStep. </para>
	/// </summary>
	public abstract class WizardStep : IWizardStep
	{
		#region Private date members
        private WizardManager _mgr = null;
		#endregion

		#region Constructors
		public WizardStep()
		{
		}
		#endregion

        #region IWizardStep members

        public event EventHandler<WizardStepStatusEventArgs> WizardStepStatusEvent;

        public WizardManager Manager
        {
            get { return _mgr; }
            set { _mgr = value; }
        }

        public virtual void ExecuteStep(WizardStepEventArgs e)
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Only CompletedFailed is raised, as CannotContinue with the state appended; for example,
        /// the message "Copy" becomes "Copy: CompletedFailed". Every other state is dropped.
        /// </summary>
        protected void FireWizardStepStatus(ManagerTaskState state, string message)
        {
            // With no subscribers, nothing is raised.
            if (WizardStepStatusEvent != null)
            {
                if (state == ManagerTaskState.CompletedFailed)
                    WizardStepStatusEvent(this, new WizardStepStatusEventArgs(WizardStepStatus.CannotContinue, message + ": " + state.ToString()));
            }
        }

        protected void FireWizardStepStatus(WizardStepStatus status, string message)
        {
            if (WizardStepStatusEvent != null)
            {
                    WizardStepStatusEvent(this, new WizardStepStatusEventArgs(status, message));
            }
        }
        #endregion
    }

    public class WizardStepStatusEventArgs : EventArgs
    {
        private WizardStepStatus _status;
        /// <summary>
        /// The empty-string default is always replaced by the constructor argument, which may be
        /// null.
        /// </summary>
        private string _msg = string.Empty;


        public WizardStepStatusEventArgs(WizardStepStatus status, string message)
        {
            _status = status;
            _msg = message;
        }

        public WizardStepStatus Status
        {
            get { return _status; }
        }

        public string Message
        {
            get { return _msg; }
        }
    }
}
