using System;
using System.IO;
using System.Threading;
using Alvovio.Installation.Logging;

using Alvovio.Installation.Context;

namespace Alvovio.Installation.Managers
{
	/// <summary>
	/// Builds install and migration packages of the selected products into PackagePath, named
	/// after PackageFilenamePrefix, and reports the copies it makes.
	/// </summary>
	[Serializable]
	public class PackageBuildManager : ManagerBase<PackageBuildManagerTask>
	{
		#region private declarations
		private string _packagePath;
		private string _packageFilenamePrefix = string.Empty;
		private DateTime _packageTime = DateTime.Now;
		#endregion

		#region Events
		public event EventHandler<CompleteEventArgs> PackageInstallCompleteEvent;
		public event EventHandler<CompleteEventArgs> PackageMigrationWizardCompleteEvent;
		public event EventHandler<PackageItemProgressEventArgs> PackageItemProgressEvent;
		public event EventHandler<ProgressEventArgs> PackageCopyProgressEvent;
		public event EventHandler<CompleteEventArgs> PackageCopyCompleteEvent;
		#endregion

		#region Constructor
		public PackageBuildManager(SimContext context)
			: base(context)
		{
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The folder packages are built in (ending with a separator); by default the user's
		/// PackageBuildDir setting.
		/// </summary>
		public string PackagePath
		{
			get
			{
				if (_packagePath == null)
					_packagePath = (string)SimRegistry.GetSimSetting(SimCurrentUserSetting.PackageBuildDir);
				return _packagePath;
			}
			set { _packagePath = value; }
		}

		/// <summary>
		/// The start of the package's file name; setting it starts a new package name.
		/// </summary>
		public string PackageFilenamePrefix
		{
			get { return _packageFilenamePrefix; }
			set
			{
				_packageFilenamePrefix = value;
				_packageTime = DateTime.Now;
			}
		}

		/// <summary>
		/// The package's file name, a self-extracting program (SfxBuilder): the prefix and the time
		/// it was named.
		/// </summary>
		public string PackageFilename
		{
			get { return string.Format("{0}_{1:yyyyMMdd_HHmmss}.exe", _packageFilenamePrefix, _packageTime); }
		}
		#endregion

		#region Build
		/// <summary>
		/// Builds the install package of the selected products' package files (the repository copies
		/// the download step left) on a worker thread; PackageInstallCompleteEvent tells the result.
		/// </summary>
		public void BeginPerformBuildInstallPackage()
		{
			BeginBuild(PackageBuildManagerTask.CreateInstallPackage, () => PackageInstallCompleteEvent);
		}

		/// <summary>
		/// Builds the migration package the same way; PackageMigrationWizardCompleteEvent tells the result.
		/// </summary>
		public void BeginPerformBuildMigrationPackages()
		{
			BeginBuild(PackageBuildManagerTask.CreateMigrationWizardPackage, () => PackageMigrationWizardCompleteEvent);
		}

		private void BeginBuild(PackageBuildManagerTask task, Func<EventHandler<CompleteEventArgs>> completeEvent)
		{
			DownloadFileInfo[] files = Alvovio.Installation.Context.WizardProcess.DownloadManager.DownloadFileInfos;
			new Thread(() =>
			{
				ManagerTaskState result = ManagerTaskState.CompletedFailed;
				SetTaskState(task, ManagerTaskState.Running);
				try
				{
					if (!Alvovio.Installation.Context.WizardProcess.SimWizardContext.Current.DownloadManager.WaitForDownloadToComplete())
					{
						throw new InvalidOperationException("The files of the package were not downloaded.");
					}
					Directory.CreateDirectory(PackagePath);
					SfxBuilder builder = new SfxBuilder { ProductName = SimSkin.Current.AppName, PackageName = Path.Combine(PackagePath, PackageFilename) };
					foreach (DownloadFileInfo file in files)
					{
						builder.AddFile(file.Destination.LocalPath, Path.GetFileName(file.Destination.LocalPath));
					}
					builder.GeneratePackage();
					result = ManagerTaskState.CompletedSuccess;
				}
				catch (Exception ex)
				{
					LogActivity.ReportException("PackageBuildManager - building " + PackageFilename + " failed", ex);
				}
				SetTaskState(task, result);
				EventHandler<CompleteEventArgs> handler = completeEvent();
				if (handler != null)
				{
					handler(this, new CompleteEventArgs(result));
				}
			}) { CurrentCulture = EnvironmentInfo.Culture, CurrentUICulture = EnvironmentInfo.Culture }.Start();
		}
		#endregion
	}
}
