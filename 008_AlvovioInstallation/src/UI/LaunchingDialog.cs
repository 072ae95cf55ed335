/*
 * Shows a dialog while the application initializes, with a label echoing progress messages from
 * the package build and product listing managers and a progress bar that advances on its own.
 * OnShown sets the starting text, subscribes to events on the shared SimApplicationContext and
 * starts a timer. Manager handlers post their label updates to the UI thread with BeginInvoke.
 * _initialLaunchText is shared state: one progress handler replaces it and the completion handlers
 * restore the label to it. Initialized or InitializationFailure closes the dialog, showing a
 * failure message when one is supplied and unsubscribing before closing.
 */
using System;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.UI
{
    public partial class LaunchingDialog : SkinnedFormBase
    {
        /// <summary>
        /// With the usings above this resolves to the Windows Forms timer, so Tick runs on the UI
        /// thread and can set progressBar directly.
        /// </summary>
        private Timer _progresstimer;

        public LaunchingDialog()
        {
            InitializeComponent();

            _progresstimer = new Timer();
            _progresstimer.Tick += new EventHandler(_progresstimer_Tick);
        }

        protected override void OnShown(EventArgs e)
        {
            // Setup runs here rather than in the constructor, so the window handle that
            // BeginInvoke needs already exists; base.OnShown runs last, after the text and timer
            // are in place.
            NativeMethods.SetForegroundWindow(this.Handle);

            _initialLaunchText = string.Format(UIStrings.Preparing_To_Launch, SimSkin.Current.AppName);
            labelLaunchingDialog.Text = _initialLaunchText;
            
            SubscribeToEvents();
            StartAutoProgress();

            base.OnShown(e);
        }

        private void SubscribeToEvents()
        {
            //Initilized and Init fail events are for product listing manager which will always start off the SIM init flow.
            SimApplicationContext.Current.Initialized += CloseDialog;
            SimApplicationContext.Current.InitializationFailure += CloseDialog;

            SimApplicationContext.Current.PackageBuildManager.PackageCopyProgressEvent += new EventHandler<ProgressEventArgs>(PackageInstallManager_PackageCopyProgressEvent);
            SimApplicationContext.Current.PackageBuildManager.PackageCopyCompleteEvent += new EventHandler<CompleteEventArgs>(PackageInstallManager_PackageCopyCompleteEvent);
            SimApplicationContext.Current.ProductListingManager.VerifyLocalProductsProgressEvent +=  new EventHandler<ProductProgressEventArgs>(ProductListingManager_VerifyLocalProductsProgressEvent);
            SimApplicationContext.Current.ProductListingManager.ReduceProductListingToLocalCompleteEvent += new EventHandler<CompleteEventArgs>(ProductListingManager_ReduceProductListingToLocalCompleteEvent);
            SimApplicationContext.Current.ProductListingManager.LoadProductListingProgressEvent += new EventHandler<ProgressEventArgs>(ProductListingManager_LoadProductListingProgressEvent);
            SimApplicationContext.Current.ProductListingManager.LoadProductListingCompleteEvent += new EventHandler<CompleteEventArgs>(ProductListingManager_LoadProductListingCompleteEvent);
        }

        private void UnsubscribeFromEvents()
        {
            SimApplicationContext.Current.Initialized -= CloseDialog;
            SimApplicationContext.Current.InitializationFailure -= CloseDialog;

            // Removing with fresh delegate instances still works, because delegates compare equal
            // by target and method.
            SimApplicationContext.Current.PackageBuildManager.PackageCopyProgressEvent -= new EventHandler<ProgressEventArgs>(PackageInstallManager_PackageCopyProgressEvent);
            SimApplicationContext.Current.PackageBuildManager.PackageCopyCompleteEvent -= new EventHandler<CompleteEventArgs>(PackageInstallManager_PackageCopyCompleteEvent);
            SimApplicationContext.Current.ProductListingManager.VerifyLocalProductsProgressEvent -= new EventHandler<ProductProgressEventArgs>(ProductListingManager_VerifyLocalProductsProgressEvent);
            SimApplicationContext.Current.ProductListingManager.ReduceProductListingToLocalCompleteEvent -= new EventHandler<CompleteEventArgs>(ProductListingManager_ReduceProductListingToLocalCompleteEvent);
            SimApplicationContext.Current.ProductListingManager.LoadProductListingProgressEvent -= new EventHandler<ProgressEventArgs>(ProductListingManager_LoadProductListingProgressEvent);
            SimApplicationContext.Current.ProductListingManager.LoadProductListingCompleteEvent -= new EventHandler<CompleteEventArgs>(ProductListingManager_LoadProductListingCompleteEvent);
        }

        void PackageInstallManager_PackageCopyProgressEvent(object sender, ProgressEventArgs e)
        {
            // Created guards BeginInvoke, which needs a window handle; events raised while the
            // form has none are dropped.
            if (this.Created)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                    {
                        labelLaunchingDialog.Text = e.Message; 
                    }));                
            }
        }

        void PackageInstallManager_PackageCopyCompleteEvent(object sender, CompleteEventArgs e)
        {
            if (this.Created)
            {
                // The label update is only posted, so the following Sleep holds the thread that
                // raised the event for one second, not the UI thread.
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    labelLaunchingDialog.Text = _initialLaunchText;
                }));
                //allow time for UI to update and show completed state
                System.Threading.Thread.Sleep(1000);
            }
        }

        void ProductListingManager_LoadProductListingCompleteEvent(object sender, CompleteEventArgs e)
        {
        }

        void ProductListingManager_LoadProductListingProgressEvent(object sender, ProgressEventArgs e)
        {
            if (this.Created)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    // Replacing the shared text means later completion handlers restore the label
                    // to this refresh message instead of the preparing message.
                    _initialLaunchText = string.Format(UIStrings.Load_Refresh_PL, SimSkin.Current.AppName);
                    labelLaunchingDialog.Text = _initialLaunchText;
                }));
            }
        }

        void ProductListingManager_VerifyLocalProductsProgressEvent(object sender, ProgressEventArgs e)
        {
            if (this.Created)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    labelLaunchingDialog.Text = e.Message;
                }));
            }
        }

        void ProductListingManager_ReduceProductListingToLocalCompleteEvent(object sender, CompleteEventArgs e)
        {
            LogActivity.ReportInfo("Startup Initialization - Product Listing Reduced to Local Products Complete");
            if (this.Created)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    labelLaunchingDialog.Text = _initialLaunchText;
                }));
            }
        }

        void CloseDialog(object sender, EventArgs e)
        {
            if (this.Created)
            {
                // The fill is queued first; when called off the UI thread, the Invoke below waits
                // behind it, so the bar fills before any prompt appears, and the caller blocks
                // until the dialog has closed.
                this.BeginInvoke((MethodInvoker)(() =>
                    {
                        progressBar.Value = 100;
                        _progresstimer.Stop();
                    }));
                
                // Prompt, unsubscribe and close run through Invoke, so all three happen on the UI
                // thread and the event source does not continue until they finish.
                this.Invoke((MethodInvoker)(() =>
                    {
                        //show failure message if not empty event and failed result
                        if (e is CompleteEventArgs &&
                                ((CompleteEventArgs)e).Result == ManagerTaskState.CompletedFailed &&
                                !string.IsNullOrEmpty(((CompleteEventArgs)e).Message))
                        {
                            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(((CompleteEventArgs)e).Message, UIStrings.App_Name, MessageBoxButtons.OK, MessageBoxIcon.Stop));
                        }

                        // Unsubscribing before Close stops events raised after closing from
                        // reaching this form.
                        UnsubscribeFromEvents();
                        Close();
                    }));
            }
        }

        //////////////////////
        // Auto Progress Bar 
        //////////////////////
        
        private int _autoincvalue = 5;
        private int _autointervalmult = 2;
        private string _initialLaunchText = string.Empty;

        private void StartAutoProgress()
        {
            // The first tick comes after 10 ms; each tick doubles the delay before the next.
            _progresstimer.Interval = 10;
            _progresstimer.Start();
        }

        private void _progresstimer_Tick(object sender, EventArgs e)
        {
            // The check keeps Value from passing Maximum; once it fails, later ticks change
            // nothing. If Maximum is 100, ticks fire after 10, 20, 40 ms and so on, so after 20
            // ticks the bar reaches 100 and the delays have grown to hours.
            if (progressBar.Value <= (progressBar.Maximum - _autoincvalue))
            {
                // Doubling the interval makes the bar move quickly at first and then slow sharply,
                // so an early close by CloseDialog is the normal way it fills.
                _progresstimer.Interval *= _autointervalmult;
                progressBar.Value += _autoincvalue;
            }
        }
    }
}
