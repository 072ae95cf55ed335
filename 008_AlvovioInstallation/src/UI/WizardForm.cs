using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.WPF;

namespace Alvovio.Installation.UI
{
	/// <summary>
	/// The wizard window. When shown, it creates the interactive wizard context for its mode and
	/// begins the wizard process; the steps then put their pages here (SwitchView) and the manager's
	/// close, cancel and shutdown requests close it (shutdown with DialogResult.Abort, which ends the
	/// application). The context is freed when the window closes.
	/// </summary>
	public class WizardForm : SkinnedFormBase
	{
		private readonly WizardMode _mode;
		private readonly object[] _modeParams;
		private readonly Panel _viewPanel;
		private readonly Label _stepLabel;
		private WizardManager _manager;
		private Control _currentView;
		private bool _closeRequested;
		private volatile int _cancelRequests;

		public WizardForm(WizardMode mode, params object[] modeParams)
			: base(SkinnedFormMode.ApplyEverything)
		{
			_mode = mode;
			_modeParams = modeParams ?? new object[0];

			MinimumSize = new Size(800, 600);
			Size = MinimumSize;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MaximizeBox = false;

			_viewPanel = new Panel { Dock = DockStyle.Fill };
			_stepLabel = new Label { Dock = DockStyle.Bottom, Height = 18, TextAlign = ContentAlignment.MiddleRight, ForeColor = SimSkin.Current.HelpTextColor };
			Controls.Add(_viewPanel);
			Controls.Add(_stepLabel);
		}

		/// <summary>
		/// Shows a WinForms page: the page that leaves is cleaned up, the new one is initialized once it
		/// sits in the window (its buttons become the window's Accept/Cancel buttons there).
		/// </summary>
		public void SwitchView(BaseView view)
		{
			ReplaceView(view);
			view.InitializeView();
			ShowPageText(view.PageTitle, view.HelpText);
		}

		/// <summary>
		/// Shows a WPF page (a SIMBaseView, hosted in an ElementHost). The page type stays out of the
		/// signature, so the window loads where WPF is missing (Mono) until such a page comes.
		/// </summary>
		public void SwitchView(object wpfView)
		{
			string pageTitle, helpText;
			ReplaceView(WpfHost.Create(wpfView, out pageTitle, out helpText));
			ShowPageText(pageTitle, helpText);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			try
			{
				SimWizardContext.CreateInteractiveContext(this, _mode, _modeParams);
				_manager = SimWizardContext.Current.WizardManager;
			}
			catch (Exception ex)
			{
				LogActivity.ReportException("The wizard could not be started", ex);
				CloseWizard(DialogResult.Cancel);
				return;
			}
			_manager.WizardRequestCloseEvent += Manager_WizardRequestCloseEvent;
			_manager.WizardRequestCancelEvent += Manager_WizardRequestCancelEvent;
			_manager.WizardRequestShutdownEvent += Manager_WizardRequestShutdownEvent;
			_manager.WizardStatusEvent += Manager_WizardStatusEvent;
			_manager.BeginWizardProcess();
		}

		/// <summary>
		/// Closing the window by its caption is a user cancel: it goes to the wizard like the pages'
		/// Cancel buttons, and only where the current step allows it. A page's Cancel button (the
		/// window's CancelButton) may close the window first where the runtime closes a dialog as soon
		/// as a button sets its DialogResult (Mono); that page navigates itself, so the window's own
		/// cancel follows only when no cancel came meanwhile.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (!_closeRequested && _manager != null && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				DialogResult = DialogResult.None;
				int cancelRequests = _cancelRequests;
				BeginInvoke((MethodInvoker)(() =>
				{
					if (!_closeRequested && cancelRequests == _cancelRequests && _manager.CurrentStepCancellable)
					{
						_manager.Navigate(this, WizardStepEventArgs.Cancel);
					}
				}));
				return;
			}
			base.OnFormClosing(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (_manager != null)
			{
				_manager.WizardRequestCloseEvent -= Manager_WizardRequestCloseEvent;
				_manager.WizardRequestCancelEvent -= Manager_WizardRequestCancelEvent;
				_manager.WizardRequestShutdownEvent -= Manager_WizardRequestShutdownEvent;
				_manager.WizardStatusEvent -= Manager_WizardStatusEvent;
			}
			ReplaceView(null);
			SimWizardContext.FreeContext();
			base.OnFormClosed(e);
		}

		private void ReplaceView(Control view)
		{
			if (_currentView == view)
				return;
			if (_currentView != null)
			{
				BaseView leaving = _currentView as BaseView;
				if (leaving != null)
					leaving.CleanupView();
				_viewPanel.Controls.Remove(_currentView);
			}
			_currentView = view;
			if (view != null)
			{
				view.Dock = DockStyle.Fill;
				_viewPanel.Controls.Add(view);
			}
		}

		private void ShowPageText(string pageTitle, string helpText)
		{
			PageTitle = pageTitle;
			HelpText = helpText;
			if (_manager != null && _manager.TotalSteps > 0)
				_stepLabel.Text = string.Format("{0} / {1}", Math.Max(_manager.CurrentStep, 1), _manager.TotalSteps);
		}

		private void Manager_WizardRequestCloseEvent(object sender, EventArgs e)
		{
			if (_manager.State(WizardManagerTask.ManageWizardNavigation) == ManagerTaskState.CompletedFailed)
				LogActivity.ReportError(string.Format("Wizard (mode '{0}') closed on a failure", _manager.CurrentWizardMode));
			CloseWizard(DialogResult.OK);
		}

		/// <summary>
		/// A cancel goes first to the running work's handler (e.g. a backup asks to confirm); a
		/// handled cancel keeps the wizard open.
		/// </summary>
		private void Manager_WizardRequestCancelEvent(object sender, EventArgs e)
		{
			_cancelRequests++;
			Func<bool> handler = _manager.HandleCancelRequest;
			if (handler != null && handler())
				return;
			CloseWizard(DialogResult.Cancel);
		}

		private void Manager_WizardRequestShutdownEvent(object sender, ShutdownEventArgs e)
		{
			LogActivity.ReportInfo(string.Format("Wizard requested the application to shut down ({0})", e.Reason));
			CloseWizard(DialogResult.Abort);
		}

		private void Manager_WizardStatusEvent(object sender, WizardStepStatusEventArgs e)
		{
			if (e.Status != WizardStepStatus.CannotContinue)
				return;
			LogActivity.ReportError("Wizard cannot continue: " + e.Message);
			OnUIThread(() => SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(e.Message, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Stop), DialogResult.OK, this));
		}

		private void CloseWizard(DialogResult result)
		{
			OnUIThread(() =>
			{
				_closeRequested = true;
				DialogResult = result;
				Close();
			});
		}

		private void OnUIThread(Action action)
		{
			if (InvokeRequired)
				BeginInvoke(action);
			else
				action();
		}

		/// <summary>
		/// Kept apart so that WPF's interop assembly is loaded only when a WPF page is shown.
		/// </summary>
		private static class WpfHost
		{
			public static Control Create(object wpfView, out string pageTitle, out string helpText)
			{
				SIMBaseView view = (SIMBaseView)wpfView;
				pageTitle = view.PageTitle;
				helpText = view.HelpText;
				return new System.Windows.Forms.Integration.ElementHost { Child = view };
			}
		}
	}
}
