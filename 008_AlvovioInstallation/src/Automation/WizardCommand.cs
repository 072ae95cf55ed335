using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallationDataModel;
using Alvovio.Installation.PackageParser.XsdHandlers;
using System.Deployment.Application;
using System.Windows.Forms;

using System.Runtime.Remoting;

using ReflectionProxy;
using Alvovio.Installation.Gui.Model;
using System.ServiceModel;
using Alvovio.Installation.WPF.ViewModel;
using Alvovio.Installation.WPF.Validation;
using Alvovio.Installation.WPF.View;
using Alvovio.PlatformInterface;
using Alvovio.Installation.WPF.Converter;

namespace Alvovio.Installation.Automation
{
	/// <summary>
	/// Automation command codes; the values are not contiguous, so members must keep their explicit
	/// numbers rather than be renumbered.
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
