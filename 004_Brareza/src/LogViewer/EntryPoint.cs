using System;
using System.Security.Principal;
using System.Windows.Forms;
using Brareza.LogViewer.UI.Forms;

namespace Brareza.LogViewer
{
	/// <summary>
	/// The program: LogViewer2.exe [log files or folders].
	/// </summary>
	public static class EntryPoint
	{
		/// <summary>
		/// The viewer runs with administrator rights (root under Mono).
		/// </summary>
		public static bool IsStartedAsAdministrator { get; private set; }

		[STAThread]
		public static void Main(string[] args)
		{
			try
			{
				IsStartedAsAdministrator = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (Exception)
			{
				IsStartedAsAdministrator = false;
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm(args));
		}
	}
}
