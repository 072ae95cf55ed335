using System;
using Microsoft.Win32;

namespace Alvovio.Installation.EvaluationBroker
{
	/// <summary>
	/// The evaluation broker that hands out download tokens for remote package sources: a token that
	/// was issued to this machine (AuthToken under the Aim key's EvaluationBroker) goes on every remote
	/// package address; without one the address stays as it is.
	/// </summary>
	public static class Service
	{
		private const string BrokerKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim\EvaluationBroker";

		public static string AppendAuthToken(string source)
		{
			string token = Registry.GetValue(BrokerKey, "AuthToken", null) as string;
			if (string.IsNullOrEmpty(token))
			{
				return source;
			}
			return source + (source.Contains("?") ? "&" : "?") + "token=" + Uri.EscapeDataString(token);
		}
	}
}
