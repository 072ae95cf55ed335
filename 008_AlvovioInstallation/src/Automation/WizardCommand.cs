/*
 * Lists the wizard commands, each an explicit integer code, so a command can be chosen by number
 * as well as by name.
 */
using Alvovio.Installation.InstallClasses;
using System.Windows.Forms;

using System.Runtime.Remoting;

using ReflectionProxy;
using System.ServiceModel;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.Automation
{
	/// <summary>
	/// The codes are not consecutive, so casting a number between listed values yields an unnamed
	/// member rather than failing.
	/// </summary>
	public enum WizardCommand
	{
		None					= 0,
		Install					= 2,
		Uninstall				= 3,
		Repair					= 6,
		Update					= 7,
		CreatePackage			= 8,
        DownloadLicenses		= 17,
        InstallReport           = 18,
        Configure               = 21,
        KMSKeyBackup          = 50
	};


}
