using System;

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
	}
}
