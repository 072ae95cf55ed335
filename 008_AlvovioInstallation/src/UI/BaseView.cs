/*
 * A base user control for wizard pages. It supplies empty help text and an empty page title for
 * subclasses to override. It also filters the WizardNavigate event so that only the first forward
 * navigation reaches subscribers until the flag is reset. InitializeView logs the view type and
 * resets that flag, so each time a page is shown again it can move forward once more.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Installation.Logging;

using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.UI
{
	public class BaseView : UserControl, IView, Alvovio.Installation.WizardSteps.IWizardView
	{
		private System.Object _lockObj;
		/// <summary>
		/// Set by the first forward navigation and cleared only by ResetNavigation. It is volatile
		/// so that reads through WizardNavigated see writes made by other threads under the lock.
		/// </summary>
		private volatile bool _navigated;

		public BaseView()
		{
			Xceed.Grid.Licenser.LicenseKey = "XCEED-GRID-LICENSE-KEY";
			Xceed.SmartUI.Licenser.LicenseKey = "XCEED-SMARTUI-LICENSE-KEY";

			_lockObj = new Object();
			InitializeComponent();
		}

		public enum ViewMode
		{
			Uninstall = 0,
			Install,
			InstallUpdates,
			Modify,
			Repair,
			CreatePackage,
			MajorUpgradeStart,
			MajorUpgradeEnd,
			UpgradeAIM,
			UpdatePl,
			CreateInstallList,
			Configure,
			HotFixes,
		}

		public virtual string HelpText
		{
			get
			{
				return (string.Empty);
			}
		}

		public virtual string PageTitle
		{
			get
			{
				return (string.Empty);
			}
		}

		public event WizardStepEventHandler WizardNavigate;
		/// <summary>
		/// Example: two Next calls with no reset between them raise the event once. Back, Cancel or
		/// any other action is raised every time. The lock keeps the check and the set of the flag
		/// together when calls come from more than one thread.
		/// </summary>
		protected void NavigateWizard(WizardStepEventArgs e)
		{
			lock (_lockObj)
			{
				bool shouldNavigate = false;

				// this section allows only one navigation event to occur.  The alternative was to 
				// hook out of all WizardNavigate events within this function, but the navigation is
				// not always done within this View.
				if (	(e.Action == WizardStepAction.Initializing || e.Action == WizardStepAction.Next)
					 && 	!WizardNavigated)	// first one wins
				{
					shouldNavigate = true;
					_navigated = true;
				}
				else
					if (e.Action != WizardStepAction.Initializing && e.Action != WizardStepAction.Next)
					{
						shouldNavigate = true;
					}

				if (shouldNavigate && WizardNavigate != null)
				{
					this.WizardNavigate(this, e);
				}
			}
		}

		public void ResetNavigation()
		{
			_navigated = false;
		}

		protected bool WizardNavigated
		{
			get
			{
				return _navigated;
			}
		}

		public virtual void InitializeView()
		{
			Alvovio.Installation.Logging.LogActivity.ReportInfo("UI View Loaded: " + this.GetType().ToString());
			// Clearing the flag here lets the first Initializing or Next after each
			// reinitialization through.
			this.ResetNavigation();
		}

		public virtual void CleanupView()
		{
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BaseView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "BaseView";
			this.Size = new System.Drawing.Size(700, 500);
			this.ResumeLayout(false);
		}
	}
}
