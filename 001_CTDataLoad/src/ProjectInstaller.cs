/*
 * Sets the data loader up as an automatically started Windows service running as LocalSystem. When
 * the SamSs service exists, it is added as a dependency. When no Notification Server registry key
 * is found, three RunCommand failure actions are added that call the agent utility to recover the
 * service. Install and Uninstall add and remove service metadata after the base installer runs.
 * The constructor calls InitializeComponent first because every later step changes the installer
 * objects it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Resources;
using System.ServiceProcess;
using Brareza.DotNetLib;
using Brareza.DotNetLib.Utilities;
using Microsoft.Win32;

namespace CTDataLoad
{
	/// <summary>
	/// Installer fot the data loader service.
	/// </summary>

	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private readonly ResourceManager resourceManager = new ResourceManager(typeof (ProjectInstaller));

		private ServiceProcessInstaller _mServiceProcessInstaller;

		private ServiceInstallerEx _mServiceInstaller;

		private readonly System.ComponentModel.Container _components = null;

		private bool IsRemoteTaskServer
		{
			get
			{
				// True when the Notification Server key is absent; the machine is then treated as
				// a remote task server and gets the recovery commands.
				using (var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brareza\eXpress\Notification Server"))
				{
					return regKey == null;
				}
			}
		}


		/// <summary>
		/// Default Constructor.
		/// </summary>
		public ProjectInstaller()
		{
			InitializeComponent();

			EnsureDependendedOn(_mServiceInstaller, "SamSs");

			_mServiceInstaller.FailCountResetTime = 86400; // 24 hours

			if (IsRemoteTaskServer)
			{
				// The three actions run the same command with delays of 60000, 180000 and
				// 14400000.
				_mServiceInstaller.FailureActions.Add(new FailureAction(RecoverAction.RunCommand, 60000));
				_mServiceInstaller.FailureActions.Add(new FailureAction(RecoverAction.RunCommand, 180000));
				_mServiceInstaller.FailureActions.Add(new FailureAction(RecoverAction.RunCommand, 14400000));
				// The path is quoted so that spaces in the install directory stay part of the
				// executable name.
				_mServiceInstaller.FailRunCommand = "\"" + AeXAgentUtilPath() + "\" /recoverservice=ctdataloader /fail=%1%";
			}
		}

		private static void EnsureDependendedOn(ServiceInstaller installer, string name)
		{
			if (IsExistingService(name))
			{
				AddDependendedOn(installer, name);
			}
		}

		private static void AddDependendedOn(ServiceInstaller installer, string name)
		{
			try
			{
				// ServicesDependedOn may be null, so an empty array is used in its place. The list
				// copy lets a name be appended and written back as a new array.
				var servicesDependedOn = new List<string>(installer.ServicesDependedOn ?? new string[0]);

				// The ordinal case-insensitive check means an existing "samss" entry blocks a
				// duplicate. Any exception leaves the dependencies unchanged.
				if (servicesDependedOn.All(t => String.Compare(t, name, StringComparison.OrdinalIgnoreCase) != 0))
				{
					servicesDependedOn.Add(name);
					installer.ServicesDependedOn = servicesDependedOn.ToArray();
				}
			}
			catch
			{
			}
		}

		private static bool IsExistingService(string name)
		{
			try
			{
				using (var service = new ServiceController(name))
				{
					// Reading ServiceName queries the service controller and throws for a service
					// that is not installed, which the catch turns into false.
					return !String.IsNullOrEmpty(service.ServiceName);
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Prepares installation service
		/// </summary>
		/// <param name="stateSaver"></param>
		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			InstallationHelper.RegisterSmpServiceMetadata(WindowsService.ServiceName.CTDataLoader, false, true);
		}

		/// <summary>
		/// Cleans after installation service if service fails to start.
		/// </summary>
		/// <param name="savedState"></param>
		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			InstallationHelper.UnregisterSmpServiceMetadata(WindowsService.ServiceName.CTDataLoader);
		}

		private string AeXAgentUtilPath()
		{
			string aeXAgentUtilPath = string.Empty;
			try
			{
				RegistryKey keyAgent = Registry.LocalMachine.OpenSubKey("Software\\Brareza\\Brareza Agent");
				if (keyAgent != null)
				{
					// A missing InstallDir gives null, so Path.Combine throws and the catch resets
					// the path to empty, which moves the lookup on to the second key.
					string installDir = keyAgent.GetValue("InstallDir") as string;
					aeXAgentUtilPath = Path.Combine(installDir, "AeXAgentUtil.exe");
				}
			}
			catch (Exception)
			{
				aeXAgentUtilPath = string.Empty;
			}
			//Secondary for version before 6.9 
			if (aeXAgentUtilPath == string.Empty)
			{
				try
				{
					RegistryKey keyCore = Registry.LocalMachine.OpenSubKey("Software\\Brareza");
					if (keyCore != null)
					{
						// If this lookup also fails, the empty string is returned.
						string brarezaInstallPath = keyCore.GetValue("InstallPath") as string;
						aeXAgentUtilPath = Path.Combine(brarezaInstallPath, "Brareza Agent\\AeXAgentUtil.exe");
					}
				}
				catch (Exception)
				{
					//ignore
				}
			}
			return aeXAgentUtilPath;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._mServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this._mServiceInstaller = new ServiceInstallerEx();
			//
			// CTDataLoaderServiceProcessInstaller
			//
			_mServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			_mServiceProcessInstaller.Password = null;
			_mServiceProcessInstaller.Username = null;
			//
			// CTDataLoaderInstaller
			//
			_mServiceInstaller.DisplayName = resourceManager.GetString("displayname");
			_mServiceInstaller.Description = resourceManager.GetString("description");
			_mServiceInstaller.ServiceName = Brareza.DotNetLib.Utilities.WindowsService.ServiceName.CTDataLoader;
			_mServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

			this.Installers.AddRange(new System.Configuration.Install.Installer[] {this._mServiceProcessInstaller, this._mServiceInstaller});
		}
		#endregion
	}
}
