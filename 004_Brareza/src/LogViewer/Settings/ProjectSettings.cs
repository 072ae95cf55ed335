using System.IO;

namespace Brareza.LogViewer.Settings
{
	/// <summary>
	/// The viewer's settings file, beside the program (so a deployed copy takes its settings along).
	/// </summary>
	public static class ProjectSettings
	{
		private static SettingsAccessHelper _settings;

		public static SettingsAccessHelper Settings
		{
			get
			{
				if (_settings == null)
					_settings = new SettingsAccessHelper(Path.ChangeExtension(typeof(ProjectSettings).Assembly.Location, ".settings"));
				return _settings;
			}
		}
	}
}
