/*
 * Install readiness check page that redraws itself from the readiness check manager held in the
 * wizard context. The manager's start and progress events switch the page to a running state that
 * shows the event's message. Its complete event rebuilds one row per result. Both are marshalled
 * onto the UI thread with BeginInvoke. A row's fix link starts a fix-and-recheck, which drives the
 * same events again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AIM_InstallReadinessCheck;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI.Controls;

namespace Alvovio.Installation.UI
{
	/// <summary>
	/// The readiness check page: one ListItem per result of the wizard's ReadinessCheckManager, a
	/// status line while the checks (or a fix and the checks after it) run, and Next only when the
	/// manager allows the installation.
	/// </summary>
	public class InstallReadinessCheckView : BaseView, IView
	{
		#region Private Member Variables

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelItems;
		private System.Windows.Forms.Label labelStatus;
		private Xceed.Editors.WinButton winButtonBack;
		private Xceed.Editors.WinButton winButtonNext;
		private Xceed.Editors.WinButton winButtonCancel;

		/// <summary>
		/// Set when the list was emptied for a new pass; ShowInstallReadinessCheckView clears it
		/// on every visit, so the page shows the manager's results again.
		/// </summary>
		public bool isItemListClearedRecently;

		#endregion

		public InstallReadinessCheckView()
		{
			InitializeComponent();
			// Subscribes once per view instance. Progress messages reuse the start handler, so
			// each one clears the list and shows its own text.
			ReadinessCheckManager manager = SimWizardContext.Current.ReadinessCheckManager;
			manager.InstallReadinessCheckStartEvent += new EventHandler<ProgressEventArgs>(ReadinessCheckManager_StartEvent);
			manager.InstallReadinessCheckProgress += new EventHandler<ProgressEventArgs>(ReadinessCheckManager_StartEvent);
			manager.InstallReadinessCheckCompleteEvent += new EventHandler<ProgressEventArgs>(ReadinessCheckManager_CompleteEvent);
		}

		public override string PageTitle
		{
			get
			{
				return UIStrings.Brareza_Install_Readiness_Check;
			}
		}

		public override string HelpText
		{
			get
			{
				return labelStatus.Text;
			}
		}

		public override void InitializeView()
		{
			base.InitializeView();
			this.ParentForm.AcceptButton = this.winButtonNext;
			this.ParentForm.CancelButton = this.winButtonCancel;

			// If the check has already finished, its results are drawn now. Otherwise the page
			// shows the running text and waits for the manager's events.
			ManagerTaskState state = SimWizardContext.Current.ReadinessCheckManager.State(ReadinessCheckManagerTask.PerformInstallReadinessCheck);
			if (state == ManagerTaskState.CompletedSuccess || state == ManagerTaskState.CompletedFailed)
			{
				ShowResults();
			}
			else
			{
				ShowRunning(UIStrings.InstallReadinessCheck_Status_Running);
			}
		}

		public override void CleanupView()
		{
			// Releases the form's Enter and Escape buttons so the next page can assign its own.
			this.ParentForm.AcceptButton = null;
			this.ParentForm.CancelButton = null;
		}

		#region Manager Events

		private void ReadinessCheckManager_StartEvent(object sender, ProgressEventArgs e)
		{
			// BeginInvoke needs a window handle, so events that arrive before the handle exists
			// are dropped. InitializeView makes up for them by reading the manager's state.
			if (this.IsHandleCreated)
			{
				this.BeginInvoke(new Action<string>(ShowRunning), e.Message);
			}
		}

		private void ReadinessCheckManager_CompleteEvent(object sender, ProgressEventArgs e)
		{
			if (this.IsHandleCreated)
			{
				this.BeginInvoke(new MethodInvoker(ShowResults));
			}
		}

		#endregion

		#region Results

		private void ShowRunning(string message)
		{
			// Clearing the rows here keeps results of an earlier pass from showing beside the
			// running text.
			ClearItems();
			labelStatus.Text = message;
			winButtonBack.Enabled = false;
			winButtonNext.Enabled = false;
		}

		private void ShowResults()
		{
			ReadinessCheckManager manager = SimWizardContext.Current.ReadinessCheckManager;
			ClearItems();
			this.flowLayoutPanelItems.SuspendLayout();
			foreach (InstallReadinessCheckData data in manager.Results)
			{
				ListItem item = new ListItem();
				item.ReadinessCheckName = data.Name;
				item.Condition = ToCondition(data.Result);
				item.RequirementText = data.Strings.Requirement;
				item.RequirementNotMetText = data.Strings.RequirementNotMet;
				item.RecommendedText = data.Strings.Recommended;
				item.RecommendedNotMetText = data.Strings.RecommendedNotMet;
				item.ResultText = data.Strings.Result;
				item.HelpContent = data.HelpContent;
				item.Runner = data.Runner;
				item.FixLinkText = "Resolve this problem now automatically";
				if (!string.IsNullOrEmpty(data.HelpContent))
				{
					item.HelpLinkText = "Help";
				}
				// Rows are narrowed by the scroll bar width so they still fit once the vertical
				// scroll bar appears.
				item.Width = this.flowLayoutPanelItems.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
				item.HelpLinkClicked += new EventHandler<HelpLinkClickedEventArgs>(item_HelpLinkClicked);
				item.FixLinkClicked += new EventHandler<FixLinkClickedEventArgs>(item_FixLinkClicked);
				this.flowLayoutPanelItems.Controls.Add(item);
			}
			this.flowLayoutPanelItems.ResumeLayout();
			labelStatus.Text = UIStrings.InstallReadinessCheck_Status_Complete;
			winButtonBack.Enabled = true;
			// Next follows the manager's verdict, so a blocking result stops the wizard while Back
			// stays usable.
			winButtonNext.Enabled = manager.InstallationAllowed;
		}

		private void ClearItems()
		{
			this.flowLayoutPanelItems.Controls.Clear();
			isItemListClearedRecently = true;
		}

		/// <summary>
		/// Failure and CriticalCheckFailed both show as Critical, and any value not listed shows as
		/// Information.
		/// </summary>
		private static ReadinessCondition ToCondition(InstallReadinessCheckResult result)
		{
			switch (result)
			{
				case InstallReadinessCheckResult.Okay:
					return ReadinessCondition.Okay;
				case InstallReadinessCheckResult.Warning:
					return ReadinessCondition.Warning;
				case InstallReadinessCheckResult.Failure:
				case InstallReadinessCheckResult.CriticalCheckFailed:
					return ReadinessCondition.Critical;
				default:
					return ReadinessCondition.Information;
			}
		}

		private void item_HelpLinkClicked(object sender, HelpLinkClickedEventArgs e)
		{
			// The help form is modal and is disposed when closed. Its browser renders the check's
			// HelpContent as HTML.
			using (Form help = new Form())
			{
				help.Text = e.ReadinessCheckName;
				help.Size = new Size(600, 450);
				help.StartPosition = FormStartPosition.CenterParent;
				WebBrowser browser = new WebBrowser();
				browser.Dock = DockStyle.Fill;
				browser.DocumentText = e.HelpContent;
				help.Controls.Add(browser);
				help.ShowDialog(this.ParentForm);
			}
		}

		private void item_FixLinkClicked(object sender, FixLinkClickedEventArgs e)
		{
			// Only starts the work. The manager's events then move the page to running and back to
			// results.
			SimWizardContext.Current.ReadinessCheckManager.BeginPerformInstallReadinessFixAndCheck(e.ReadinessCheckName, e.ReadinessCheckRunner, e.ReadinessCondition);
		}

		#endregion

		#region Back/Next/Cancel Buttons

		private void winButtonBack_Click(object sender, EventArgs e)
		{
			this.NavigateWizard(WizardStepEventArgs.Back);
		}

		private void winButtonNext_Click(object sender, EventArgs e)
		{
			// Checked again because this button is also the form's AcceptButton. Navigation
			// happens only while the results allow it.
			if (this.winButtonNext.Enabled)
			{
				this.NavigateWizard(WizardStepEventArgs.Next);
			}
		}

		private void winButtonCancel_Click(object sender, EventArgs e)
		{
			// Clearing DialogResult keeps the form from closing by itself, so the wizard's Cancel
			// step decides what happens.
			this.ParentForm.DialogResult = DialogResult.None;
			this.NavigateWizard(WizardStepEventArgs.Cancel);
		}

		#endregion

		/// <summary>
		/// Lays out three rows: a 24-pixel status line, the scrolling top-down list filling the
		/// rest, and a 36-pixel button row. In the button row, the first column absorbs the spare
		/// width so the three 96-pixel button columns sit at the right.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			this.flowLayoutPanelItems = new System.Windows.Forms.FlowLayoutPanel();
			this.labelStatus = new System.Windows.Forms.Label();
			this.winButtonBack = new Xceed.Editors.WinButton();
			this.winButtonNext = new Xceed.Editors.WinButton();
			this.winButtonCancel = new Xceed.Editors.WinButton();
			this.tableLayoutPanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelMain
			// 
			this.tableLayoutPanelMain.ColumnCount = 4;
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 96F));
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 96F));
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 96F));
			this.tableLayoutPanelMain.RowCount = 3;
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
			this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelMain.Controls.Add(this.labelStatus, 0, 0);
			this.tableLayoutPanelMain.SetColumnSpan(this.labelStatus, 4);
			this.tableLayoutPanelMain.Controls.Add(this.flowLayoutPanelItems, 0, 1);
			this.tableLayoutPanelMain.SetColumnSpan(this.flowLayoutPanelItems, 4);
			this.tableLayoutPanelMain.Controls.Add(this.winButtonBack, 1, 2);
			this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 2, 2);
			this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 3, 2);
			this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			// 
			// flowLayoutPanelItems
			// 
			this.flowLayoutPanelItems.AutoScroll = true;
			this.flowLayoutPanelItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanelItems.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanelItems.WrapContents = false;
			this.flowLayoutPanelItems.Name = "flowLayoutPanelItems";
			// 
			// labelStatus
			// 
			this.labelStatus.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelStatus.Name = "labelStatus";
			// 
			// winButtonBack
			// 
			this.winButtonBack.Size = new System.Drawing.Size(90, 26);
			this.winButtonBack.Text = "< Back";
			this.winButtonBack.Name = "winButtonBack";
			this.winButtonBack.Click += new System.EventHandler(this.winButtonBack_Click);
			// 
			// winButtonNext
			// 
			this.winButtonNext.Size = new System.Drawing.Size(90, 26);
			this.winButtonNext.Text = "Next >";
			this.winButtonNext.Name = "winButtonNext";
			this.winButtonNext.Click += new System.EventHandler(this.winButtonNext_Click);
			// 
			// winButtonCancel
			// 
			this.winButtonCancel.Size = new System.Drawing.Size(90, 26);
			this.winButtonCancel.Text = UIStrings.Cancel;
			this.winButtonCancel.Name = "winButtonCancel";
			this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
			// 
			// InstallReadinessCheckView
			// 
			this.Controls.Add(this.tableLayoutPanelMain);
			this.Name = "InstallReadinessCheckView";
			this.tableLayoutPanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
