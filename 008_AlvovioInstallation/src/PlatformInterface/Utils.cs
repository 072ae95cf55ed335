using Microsoft.Win32;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// The platform's application identity (the account its services and web applications run as), as
	/// the platform keeps it under its registry key, and the pause of its activities.
	/// </summary>
	public static class Utils
	{
		private const string NsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\eXpress\Notification Server";

		public static string GetAppIdentity()
		{
			return (string)Registry.GetValue(NsKey, "AppIdentity", string.Empty) ?? string.Empty;
		}

		public static string GetAppIdentityPassword()
		{
			return (string)Registry.GetValue(NsKey, "AppIdentityPassword", string.Empty) ?? string.Empty;
		}

		/// <summary>
		/// Holds the platform's scheduled activities (its PauseActivities core setting) while products
		/// are configured; ResumeNSActitvities lets them run again.
		/// </summary>
		public static void PauseNSActitvities()
		{
			Alvovio.Installation.ReflectionProxy.Instance.SetCoreSettingString("PauseActivities", true.ToString());
		}

		public static void ResumeNSActitvities()
		{
			Alvovio.Installation.ReflectionProxy.Instance.SetCoreSettingString("PauseActivities", false.ToString());
		}
	}
}
