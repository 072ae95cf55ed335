using System.Security.Cryptography.X509Certificates;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// Puts the web site's certificate where the server and its clients find it.
	/// </summary>
	public static class IrcCertificateManager
	{
		/// <summary>
		/// Adds the certificate to the machine's personal store; a self-signed one also to the trusted
		/// roots, so that connections to the site trust it.
		/// </summary>
		public static void SetCertificateToStore(X509Certificate2 certificate, bool selfSigned)
		{
			AddToStore(certificate, StoreName.My);
			if (selfSigned)
			{
				AddToStore(certificate, StoreName.Root);
			}
		}

		internal static void AddToStore(X509Certificate2 certificate, StoreName storeName)
		{
			X509Store store = new X509Store(storeName, StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadWrite);
			try
			{
				store.Add(certificate);
			}
			finally
			{
				store.Close();
			}
		}
	}
}
