/*
 * Starts the background download and validation of the installation files when the wizard moves
 * forward, and cancels and resets that task when it moves back. Navigation is never held up by the
 * download. The progress is reported later through the download manager's events, which this step
 * turns into step status messages.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using System;

namespace Alvovio.Installation.WizardSteps.Process
{
	/// <summary>
	/// Start the download of the installation files
	/// </summary>
	internal class BeginDownloadFiles : WizardStep
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BeginDownloadFiles()
		{
			// Subscribing in the constructor ties this instance to the shared download manager for
			// its lifetime.
			SimWizardContext.Current.DownloadManager.FileValidationCompleteEvent	+= new EventHandler<FileValidationCompleteEventArgs>(DownloadManager_CompleteEvent);
			SimWizardContext.Current.DownloadManager.FileDownloadFailureEvent		+= new EventHandler<EventArgs>(DownloadManager_FileDownloadFailureEvent);
			// Validation failures share the download-failure handler, so both report the same
			// message.
			SimWizardContext.Current.DownloadManager.FileValidationFailureEvent		+= new EventHandler<EventArgs>(DownloadManager_FileDownloadFailureEvent);
		}

		private void DownloadManager_FileDownloadFailureEvent(object sender, EventArgs e)
		{
			// The reported status is read from the manager's task state when the event fires, not
			// taken from the event arguments.
			FireWizardStepStatus (SimWizardContext.Current.DownloadManager.State (DownloadManagerTask.DownloadAndValidateFiles), "Download of installation files failed");
		}



		private void DownloadManager_CompleteEvent(object sender, FileValidationCompleteEventArgs e)
		{
			FireWizardStepStatus(SimWizardContext.Current.DownloadManager.State(DownloadManagerTask.DownloadAndValidateFiles), "Download and Validate Files Complete");
		}

		/// <summary>
		/// Run step
		/// </summary>
		/// <param name="e"></param>
		public override void ExecuteStep (WizardStepEventArgs e)
		{
			if (e.Action == WizardStepAction.Next) {
				// Only a NotStarted task is started, so pressing Next again while the task is
				// running or finished does not restart it.
				if (SimWizardContext.Current.DownloadManager.State (DownloadManagerTask.DownloadAndValidateFiles) ==  ManagerTaskState.NotStarted) {
					SimWizardContext.Current.DownloadManager.BeginDownloadAndValidateFiles (DownloadManager.DownloadFileInfos);
				} 
			} 
			else if (e.Action == WizardStepAction.Back) {	
				// Running threads are aborted before the state reset, so that returning to this
				// step starts a fresh download from NotStarted.
				SimWizardContext.Current.DownloadManager.AbortRunningThreads ();
				SimWizardContext.Current.DownloadManager.ResetTaskState (DownloadManagerTask.DownloadAndValidateFiles);
			}

			// Navigation happens at once in every case, whatever the download state.
			this.Manager.Navigate (this, e);
		}
	}
}
