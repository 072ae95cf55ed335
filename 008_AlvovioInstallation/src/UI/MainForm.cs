/*
 * The main window hosts an InstalledProductsView, whose button events open a modal WizardForm in a
 * chosen WizardMode. One second after the form is first shown, a one-shot timer decides whether to
 * open a wizard automatically. The order of checks is: critical update, configured automation,
 * command-line options, then a missing platform. A second timer schedules product-listing
 * refreshes, and each refresh runs on a worker thread. Wizard runs, the settings dialog and
 * listing refreshes take turns through one static semaphore with a count of one. The
 * checkingForUpdates flag keeps timer ticks from starting a second refresh while one is running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Managers;
using Alvovio.Installation.WPF.Dialog.SimSettings;
using WizardProcess = Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.UI
{
	public class MainForm : SkinnedFormBase
	{
		private WizardForm wizard;
		private InstalledProductsView installedProductsView;
		private System.Windows.Forms.Timer plUpdateTimer;
		/// <summary>
		/// Started in OnShown and stopped by its own first tick, so it fires only once.
		/// </summary>
		private readonly System.Windows.Forms.Timer _initialLaunchTimer = new System.Windows.Forms.Timer();

		private readonly bool launchLicensing;
		private readonly bool launchInstallOptions;
		private readonly bool launchKmsBackup;
		/// <summary>
		/// Set under lock when a refresh starts and cleared by ReleaseSemaphoreAndClearFlag. A tick
		/// that finds it set logs and returns.
		/// </summary>
		private bool checkingForUpdates;

		// Viewer
		Xml.ObjectViewer _viewer;

		/// <summary>
		/// Initial count 1 and maximum 1. It is held by LaunchWizard while the wizard dialog is
		/// open, by the settings handler, and by the refresh thread.
		/// </summary>
		private static Semaphore wizardOrPlUpdateSemaphore;

		/// <summary>
		/// Assigned in OnShown, so it stays null until the form has been shown for the first time.
		/// </summary>
		public static MainForm Instance;

		/// <summary>
		/// Each option is cast to CommandOption by the foreach, so an element of another type
		/// throws InvalidCastException. Commands are matched with exact, case-sensitive string
		/// comparison and only set the flags that PerformConditionalWizardLaunch reads.
		/// </summary>
		public MainForm(params object[] options)
			: base(SkinnedFormMode.ApplyEverything)
		{
			InitializeComponent();
			MinimumSize = new System.Drawing.Size(800, 600);
			Size = MinimumSize;

			InitializeUI();

			// Must exist before SetPlUpdateTimer starts the refresh timer, because its tick
			// handler waits on it.
			wizardOrPlUpdateSemaphore = new Semaphore(1, 1);

			SetPlUpdateTimer();

			LogActivity.ReportVerbose(string.Format("SIM UI MainForm Created (size {0} x {1})", Size.Width, Size.Height));
			if (options.Length > 0)
				foreach (CommandOption c in options)
				{
					if (c.Command == "licensing")
						launchLicensing = true;
					if (c.Command == "installoptions")
						launchInstallOptions = true;
					if (c.Command == "kmsbackup")
						launchKmsBackup = true;
				}
		}
		/// <summary>
		/// Runs on the UI thread. The products view stays disabled until any auto-launched wizard
		/// closes, because LaunchWizard blocks in ShowDialog.
		/// </summary>
		private void _timer_Tick(object sender, EventArgs e)
		{
			_initialLaunchTimer.Stop();
			NativeMethods.SetForegroundWindow(Handle);
			PerformConditionalWizardLaunch();
			installedProductsView.Enabled = true;
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			_initialLaunchTimer.Interval = 1000;
			_initialLaunchTimer.Tick += new EventHandler(_timer_Tick);
			_initialLaunchTimer.Start();

			Instance = this;
		}
		/// <summary>
		/// The first matching case wins. An unsupported OS only logs and opens no wizard, and if no
		/// case applies nothing opens.
		/// </summary>
		private void PerformConditionalWizardLaunch()
		{
			if (SimApplicationContext.Current.ProductListingManager.CriticalUpdateRequired)
			{
				LogActivity.ReportInfo("Critical update detected.  Launching wizard for critical update");
				LaunchWizard(WizardProcess.WizardMode.CriticalUpdate);
			}
			else
				if (!Utils.IsSupportedOsForArchitecture() && !Utils.AllowInstallOnUnsupportedOS())
				LogActivity.ReportInfo("OS not supported. Only package creation is available.");
			else
				if (SimApplicationContext.Current.Configuration != null)
			{
				var wizardMode = WizardProcess.WizardMode.Install;
				// Enum.Parse needs the command text to match a WizardMode name exactly. A command
				// with no such member keeps Install and logs a warning.
				if (SimApplicationContext.Current.Configuration.AutomationOperation != null)
				{
					try
					{
						wizardMode = (WizardProcess.WizardMode)Enum.Parse(typeof(WizardProcess.WizardMode), SimApplicationContext.Current.Configuration.AutomationOperation.Command.ToString());
					}
					catch
					{
						LogActivity.ReportWarning(string.Format("There is not a corresponding WizardMode for automation operation (WizardCommand) '{0}' specified in configuration - using default WizardMode '{1}'", SimApplicationContext.Current.Configuration.AutomationOperation.Command, wizardMode));
					}
				}
				LogActivity.ReportInfo(string.Format("SimConfiguration specified. Automatically launching wizard for automation operation (WizardCommand) '{0}'", wizardMode));
				LaunchWizard(wizardMode);
			}
			else
				if (launchLicensing)
			{
				LogActivity.ReportInfo("Licensing launch option specified.  Automatically launching wizard for licensing");
				LaunchWizardForLicensing(this, EventArgs.Empty);
			}
			else
				if (launchInstallOptions)
			{
				LogActivity.ReportInfo("InstallOptions launch option specified.  Automatically launching wizard for installing optional components");
				LaunchWizardForInstallOptions(this, EventArgs.Empty);
			}
			else
				if (launchKmsBackup)
			{
				LogActivity.ReportInfo("KMS backup launch option specified.  Automatically launching wizard for KMS backup");
				LaunchWizardForKmsBackup();
			}
			else
					if (!SimApplicationContext.Current.ProductListingManager.PlatformInstalled)
			{
				LogActivity.ReportInfo("Platform installation not detected.  Automatically launching install wizard");
				LaunchWizardForInstall(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Only one viewer exists at a time, and a repeat request brings it to the front. The
		/// thread only marshals back through Invoke, so ShowDialog runs on the UI thread while the
		/// thread waits. The field is cleared when the dialog closes.
		/// </summary>
		public void ShowObjectViewer()
		{
			if (_viewer == null)
			{
				_viewer = new Xml.ObjectViewer(SimApplicationContext.Current, WizardProcess.SimWizardContext.Current);
				var t = new Thread(() =>
						{
							if (Created)
								Invoke(new MethodInvoker(() =>
								{
									_viewer.ShowDialog();
									_viewer = null;
								}));
						});
				t.Start();
			}
			else
			{
				_viewer.BringToFront();
			}

		}
		// Toggle for installed products view
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// These shortcuts reach the form even when a child control has focus, because
			// KeyPreview is set in InitializeComponent.
			if (e.Control && e.Shift && e.KeyCode == System.Windows.Forms.Keys.P)
			{
				// Show installed products (and other failed)
				installedProductsView.ToggleDisplayPartialInstalls();
			}
			if (e.Control && e.Shift && e.KeyCode == System.Windows.Forms.Keys.O)
			{
				// Show un-installed products (optional products)
				installedProductsView.ToggleDisplayOptionalInstalls();
			}
			if (e.Control && e.Shift && e.KeyCode == System.Windows.Forms.Keys.X)
				ShowObjectViewer();
			base.OnKeyDown(e);
		}


		/// <summary>
		/// If the stored next-update time is now or later, the delay is the time left until it;
		/// otherwise it is the listing's refresh interval. Example: a time 10 minutes ahead gives
		/// 600000 ms, and a past time with a 60-minute interval gives 3600000 ms. A result of zero
		/// or less leaves the timer stopped.
		/// </summary>
		private void SetPlUpdateTimer()
		{
			LogActivity.ReportInfo("MainForm.SetPlUpdateTimer(): Starting timer to update product listing on a schedule.");
			plUpdateTimer = new System.Windows.Forms.Timer();
			int plUpdateInMS;

			DateTime nextPlDateTime = DateTime.Parse(SimRegistry.GetSimSetting(SimUpdateSetting.NextPlUpdateTime).ToString());
			if (DateTime.Compare(nextPlDateTime, DateTime.Now) >= 0)
				plUpdateInMS = (int)nextPlDateTime.Subtract(DateTime.Now).TotalMilliseconds;
			else
				plUpdateInMS = PlRefreshIntervalInMinutes() * 60 * 1000;

			if (plUpdateInMS > 0)
			{
				plUpdateTimer.Interval = plUpdateInMS;
				plUpdateTimer.Start();
				plUpdateTimer.Tick += new EventHandler(plUpdateTimer_Tick);
			}
		}

		/// <summary>
		/// Passing true moves the stored next-update time one interval past now, so a later
		/// SetPlUpdateTimer waits that long. The refresh thread passes true after an update and
		/// false when the user declines.
		/// </summary>
		private void UpdatePlUpdateTimer(bool overrideNextPlUpdateTime)
		{
			LogActivity.ReportInfo("MainForm.UpdatePlUpdateTimer(): Restarting timer to update product listing on a schedule.");
			int plUpdateInMinutes = PlRefreshIntervalInMinutes();
			if (overrideNextPlUpdateTime)
				SimRegistry.SetSimSetting(SimUpdateSetting.NextPlUpdateTime, DateTime.Now.AddMinutes(plUpdateInMinutes));

			int plUpdateInMS = plUpdateInMinutes * 60 * 1000;

			if (plUpdateInMS > 0)
			{
				plUpdateTimer.Interval = plUpdateInMS;
				plUpdateTimer.Start();
				plUpdateTimer.Tick += new EventHandler(plUpdateTimer_Tick);
			}
		}

		/// <summary>
		/// The current listing index comes from the registry and is formatted with the invariant
		/// culture to form the key. The result is the matching entry's RefreshInterval, in minutes.
		/// </summary>
		private int PlRefreshIntervalInMinutes()
		{
			return ((ProductListingInfo)SimRegistry.SimProductListings.GetItem(((int)SimRegistry.GetSimSetting(SimProductListingsSetting.Current)).ToString(System.Globalization.CultureInfo.InvariantCulture))).RefreshInterval;
		}

		/// <summary>
		/// The work runs on a new thread that waits on the semaphore, so a refresh queues behind an
		/// open wizard without blocking the UI thread. Both UI cultures are copied from
		/// EnvironmentInfo.Culture onto that thread.
		/// </summary>
		private void plUpdateTimer_Tick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (checkingForUpdates)
				{
					LogActivity.ReportInfo(string.Format("Pl Update is already checking for updates..."));
					return;
				}
				LogActivity.ReportInfo(string.Format("Pl Update starting update check"));
				checkingForUpdates = true;
			}
			new Thread(() =>
			{
				LogActivity.ReportInfo(string.Format("Pl Update Timer elapsed. Preparing to update pl;  Checking wizard semaphore"));
				wizardOrPlUpdateSemaphore.WaitOne();
				LogActivity.ReportInfo(string.Format("Wizard semaphore cleared--starting product listing update"));

				bool releasedSemaphoreAndClearedFlag = false;
				var plUpdateMessage = new OptionalShowDialogBox();

				// The user is asked only when the notification setting is enabled; otherwise the
				// refresh proceeds as if they had answered Yes.
				if (Convert.ToBoolean(SimRegistry.GetSimSetting(SimConfigurationSetting.PlTimerUpdateNotification)))
				{
					plUpdateMessage.AimConfigRegistrySetting = SimConfigurationSetting.PlTimerUpdateNotification;
					plUpdateMessage.CancelButtonText = UIStrings._No;
					plUpdateMessage.OkButtonText = UIStrings._Yes;
					plUpdateMessage.InformationText = String.Format(System.Globalization.CultureInfo.CurrentCulture, UIStrings.Checking_For_New_Pl, SimSkin.Current.AppName);
					plUpdateMessage.DialogResult = SimApplicationContext.Current.PromptUser(plUpdateMessage, DialogResult.OK, null, null);
				}
				else
					plUpdateMessage.DialogResult = DialogResult.OK;

				if (DialogResult.OK == plUpdateMessage.DialogResult)
				{
					WorkingDialog working = null;

					// Invoke waits until the working dialog is shown on the UI thread. The Created
					// checks skip UI work when the form has no handle.
					if (Created)
						Invoke(new MethodInvoker(() =>
						{
							working = new WorkingDialog(UIStrings.Updating_To_New_PL);
							working.Show(this);
						}));
					LogActivity.ReportInfo(string.Format("Pl Update calling PlLoadAndUpdate()"));
					SimApplicationContext.Current.ProductListingManager.LoadAndUpdateProductListings();
					LogActivity.ReportInfo(string.Format("Pl Update completed"));

					if (Created)
						Invoke(new MethodInvoker(() =>
						{
							if (working != null)
							{
								working.ProgressPercentage = 100;
								working.CloseDialog();
							}
							// The semaphore is released before LaunchWizard because LaunchWizard
							// waits on it on this same UI call. The local flag then stops a second
							// release at the end of the thread.
							if (SimApplicationContext.Current.ProductListingManager.CriticalUpdateRequired)
							{
								ReleaseSemaphoreAndClearFlag();
								releasedSemaphoreAndClearedFlag = true;
								LaunchWizard(WizardProcess.WizardMode.CriticalUpdate);
							}
						}));

					// BeginInvoke queues the timer restart on the UI thread without waiting for
					// it.
					if (Created)
						BeginInvoke(new MethodInvoker(() => UpdatePlUpdateTimer(true)));
				}
				else
				{
					if (Created)
						BeginInvoke(new MethodInvoker(() => UpdatePlUpdateTimer(false)));
				}
				if (!releasedSemaphoreAndClearedFlag)
				{
					ReleaseSemaphoreAndClearFlag();
				}
			}) { CurrentCulture = EnvironmentInfo.Culture, CurrentUICulture = EnvironmentInfo.Culture }.Start();
		}

		/// <summary>
		/// Each call must match one earlier WaitOne, because Release on a full count of one throws
		/// SemaphoreFullException.
		/// </summary>
		private void ReleaseSemaphoreAndClearFlag()
		{
			wizardOrPlUpdateSemaphore.Release();
			LogActivity.ReportInfo(String.Format("Wizard semaphore released"));

			lock (this)
			{
				checkingForUpdates = false;
			}
		}

		/// <summary>
		/// Every view button is routed to a wizard launcher or handler. The view starts disabled
		/// and is enabled by the initial launch tick.
		/// </summary>
		private void InitializeUI()
		{
			//
			// Installed products
			//
			installedProductsView = new InstalledProductsView();

			installedProductsView.InstallNewProductsClick += new System.EventHandler(LaunchWizardForInstall);
			installedProductsView.AddUpdateLicensesClick += new System.EventHandler(LaunchWizardForLicensing);
			installedProductsView.KMSKeyBackupClick += new System.EventHandler(installedProductsView_KMSKeyBackupClick);
			installedProductsView.ManageProductsClick += new System.EventHandler(installedProductsView_ManageProductsClick);
			installedProductsView.CreatePackageClick += new System.EventHandler(LaunchWizardForCreatePackage);
			installedProductsView.InstallUpdatesClick += new System.EventHandler(LaunchWizardForUpdates);
			installedProductsView.InstallHotFixesClick += new System.EventHandler(LaunchWizardForHotFixes);
			installedProductsView.InstallOptionalComponentsClick += new System.EventHandler(LaunchWizardForInstallOptions);
			installedProductsView.RefreshButtonClick += new System.EventHandler(LaunchProductRefresh);
			installedProductsView.CloseButtonClick += new System.EventHandler(installedProductsView_CloseButtonClick);
			installedProductsView.SettingsButtonClick += new System.EventHandler(installedProductsView_SettingsButtonClick);
			installedProductsView.IsSupportedOS = Utils.IsSupportedOsForArchitecture() || Utils.AllowInstallOnUnsupportedOS();
			installedProductsView.Dock = DockStyle.Fill;

			panelView.Controls.Add(installedProductsView);

			installedProductsView.InitializeView();
			installedProductsView.Enabled = false;
			installedProductsView.UninstallButtonClick += new EventHandler<UninstallEventArgs>(installedProductsView_UninstallButtonClick);

			SimApplicationContext.Current.ProductListingManager.PromptForCriticalUpdateEvent += new EventHandler<CriticalUpdateEventArgs>(ProductListingManager_PromptForCriticalUpdateEvent);
		}

		private void installedProductsView_KMSKeyBackupClick(object sender, EventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.RepairITMS);
		}

		private void installedProductsView_ManageProductsClick(object sender, EventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.ReconfigureDatabase);
		}

		private void ProductListingManager_PromptForCriticalUpdateEvent(object sender, CriticalUpdateEventArgs e)
		{
			LaunchWizard(e.WizardMode);
		}

		/// <summary>
		/// SetInstalledProducts runs behind a busy dialog with no cancel button. The view is
		/// rebuilt afterwards so it shows the refreshed products.
		/// </summary>
		private async void LaunchProductRefresh(object sender, System.EventArgs e)
		{
			using (var bd = BusyDialog.Get(UIStrings.Obtaining_Product_Info))
			{
				await bd.Execute(() =>
				{
					SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(1);
				}, null, BusyDialogType.NoCancel);

				bd.Close();
			}

			installedProductsView.InitializeView();
		}

		/// <summary>
		/// Waiting on the semaphore keeps settings from opening while a wizard or refresh holds it.
		/// The refresh timer is stopped and then rescheduled by SetPlUpdateTimer so that any
		/// changed interval or next-update time takes effect.
		/// </summary>
		private void installedProductsView_SettingsButtonClick(object sender, System.EventArgs e)
		{
			LogActivity.ReportInfo(String.Format("Settings Button Clicked. Preparing to show settings dialog; Checking wizard semaphore"));
			wizardOrPlUpdateSemaphore.WaitOne();
			LogActivity.ReportInfo(String.Format("Wizard semaphore cleared--showing Settings dialog"));

			plUpdateTimer.Stop();

			WPFUtils.ShowSkinnedDialog(new SimSettingsView
			(
				DefaultViewModelType.Undefined,
				UIStrings.Settings_Help, UIStrings.Settings
			), null, this);

			installedProductsView.InitializeView();

			LogActivity.ReportInfo(String.Format("Settings dialog closed"));
			// Both branches release first, because the critical branch calls LaunchWizard, which
			// takes the semaphore itself.
			if (SimApplicationContext.Current.ProductListingManager.CriticalUpdateRequired)
			{
				wizardOrPlUpdateSemaphore.Release();
				LogActivity.ReportInfo(String.Format("Wizard semaphore released"));
				LaunchWizard(WizardProcess.WizardMode.CriticalUpdate);
			}
			else
			{
				wizardOrPlUpdateSemaphore.Release();
				LogActivity.ReportInfo(String.Format("Wizard semaphore released"));
			}

			SetPlUpdateTimer();
		}

		private void installedProductsView_UninstallButtonClick(object sender, UninstallEventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.Uninstall, e.ComponentToUninstall);
		}

		private void LaunchWizardForInstall(object sender, System.EventArgs e)
		{
			// An empty InstallListFileName means a plain install; any other value installs from
			// that list file.
			LaunchWizard(SimApplicationContext.Current.InstallListFileName == string.Empty ? WizardProcess.WizardMode.Install : WizardProcess.WizardMode.InstallFromFile);
		}

		private void LaunchWizardForLicensing(object sender, System.EventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.UpdateLicenses);
		}
		private void LaunchWizardForKmsBackup()
		{
			LaunchWizard(WizardProcess.WizardMode.KMSKeyBackup);
		}
		private void LaunchWizardForUpdates(object sender, System.EventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.Update);
		}

		private void LaunchWizardForHotFixes(object sender, System.EventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.HotFixes);
		}

		private void LaunchWizardForCreatePackage(object sender, System.EventArgs e)
		{
			SimRegistry.SetSimSetting(SimSetting.WizardMode, (int)WizardProcess.WizardMode.CreatePackage);
			LaunchWizard(WizardProcess.WizardMode.CreatePackage);
		}

		private void LaunchWizardForInstallOptions(object sender, System.EventArgs e)
		{
			LaunchWizard(WizardProcess.WizardMode.InstallOptions);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			this.SIMHelpLinkLabel = new System.Windows.Forms.LinkLabel();
			this.panelView = new System.Windows.Forms.Panel();
			this.tableLayoutPanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelMain
			// 
			this.tableLayoutPanelMain.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
			this.tableLayoutPanelMain.Controls.Add(this.SIMHelpLinkLabel, 1, 0);
			this.tableLayoutPanelMain.Controls.Add(this.panelView, 1, 1);
			this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			// 
			// SIMHelpLinkLabel
			// 
			resources.ApplyResources(this.SIMHelpLinkLabel, "SIMHelpLinkLabel");
			this.SIMHelpLinkLabel.Name = "SIMHelpLinkLabel";
			this.SIMHelpLinkLabel.TabStop = true;
			this.SIMHelpLinkLabel.Click += new System.EventHandler(this.SIMHelpLinkLabel_Click);
			// 
			// panelView
			// 
			resources.ApplyResources(this.panelView, "panelView");
			this.panelView.Name = "panelView";
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.tableLayoutPanelMain);
			this.KeyPreview = true;
			this.Name = "MainForm";
			this.tableLayoutPanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#region Wizard UI

		/// <summary>
		/// Returns true only when a critical update is required and the user declines, which
		/// cancels the requested launch. Uninstall and CreatePackage are never checked.
		/// UpdateLicenses goes ahead unchanged when the critical product is known and is not the
		/// admin console. If the user accepts, mode is rewritten to CriticalUpdate through ref and
		/// false is returned, so the caller opens that wizard instead.
		/// </summary>
		private bool OperationRequiresCriticalUpdate(ref WizardProcess.WizardMode mode)
		{
			if (mode != WizardProcess.WizardMode.Uninstall && mode != WizardProcess.WizardMode.CreatePackage && SimApplicationContext.Current.ProductListingManager.CriticalUpdateRequired)
			{
				if (SimApplicationContext.Current.ProductListingManager.CriticalInstallProduct != null && (ComponentProductType)SimApplicationContext.Current.ProductListingManager.CriticalInstallProduct.ProductType != ComponentProductType.CCSAdminConsole && mode == WizardProcess.WizardMode.UpdateLicenses)
					return false;
				LogActivity.ReportInfo("Critical update detected.  Prompting user");

				if (SimApplicationContext.Current.ProductListingManager.PromptUserForCriticalUpdate(mode))
				{
					LogActivity.ReportInfo("Critical update launch accepted by user.  Initiating critical update wizard");
					if (mode != WizardProcess.WizardMode.CriticalUpdate)
					{
						mode = WizardProcess.WizardMode.CriticalUpdate;
						return false;
					}
					else
						return false;
				}
				else
					return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Install, Update and HotFixes first require the identity check. The critical-update check
		/// can then switch the mode or cancel the launch. modeParams is passed straight to
		/// WizardForm, for example the component to remove in Uninstall. An Abort result shuts the
		/// application down.
		/// </summary>
		public void LaunchWizard(WizardProcess.WizardMode wizardMode, params object[] modeParams)
		{
			if (wizardMode == WizardProcess.WizardMode.Install
				|| wizardMode == WizardProcess.WizardMode.Update
				|| wizardMode == WizardProcess.WizardMode.HotFixes)
			{
				if (!Utils.IsSMPIdentityUser())
				{
					SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Require_Alvovio_AppIdentity,
							SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Stop), DialogResult.OK, null, null);
					return;
				}
			}

			if (OperationRequiresCriticalUpdate(ref wizardMode))
			{
				installedProductsView.InitializeView();
				return;
			}
			LogActivity.ReportInfo(String.Format("ShowWizard called. Preparing to launch wizard; checking on wizard semaphore"));
			wizardOrPlUpdateSemaphore.WaitOne();
			LogActivity.ReportInfo(String.Format("Wizard semaphore cleared--launching Wizard dialog"));

			wizard = new WizardForm(wizardMode, modeParams);
			if (wizard.ShowDialog(this) == DialogResult.Abort)
			{
				this.Shutdown();
				return;
			}

			LogActivity.ReportInfo(String.Format("Wizard dialog closed"));

			wizardOrPlUpdateSemaphore.Release();
			LogActivity.ReportInfo(String.Format("Wizard semaphore released"));

			// Rebuilt after every wizard so the product list reflects what the wizard changed.
			installedProductsView.InitializeView();
		}

		#endregion

		private void installedProductsView_CloseButtonClick(object sender, EventArgs e)
		{
			this.Shutdown();
		}

		private void SIMHelpLinkLabel_Click(object sender, EventArgs e)
		{
			Utils.ShowSIMHelp();
		}

		protected override void OnClosed(EventArgs e)
		{
			LogActivity.ReportInfo("SIM UI MainForm Closed");
			base.OnClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private IContainer components = null;
		private TableLayoutPanel tableLayoutPanelMain;
		private Panel panelView;
		private LinkLabel SIMHelpLinkLabel;
	}
}
