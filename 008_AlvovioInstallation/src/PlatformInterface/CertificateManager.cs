using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// The platform web site's certificate: the default one (its thumbprint under the platform's key,
	/// the certificate in the machine's personal store), a new self-signed one, and the checks a
	/// certificate must pass to serve the site.
	/// </summary>
	public static class CertificateManager
	{
		private const string NsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\eXpress\Notification Server";
		private const string ServerAuthOid = "1.3.6.1.5.5.7.3.1";
		private const string ClientAuthOid = "1.3.6.1.5.5.7.3.2";
		private const int MinimumKeySize = 2048;

		/// <summary>
		/// The default certificate, or null when none is set or it left the store.
		/// </summary>
		public static X509Certificate2 GetCertificate()
		{
			string thumbprint = Registry.GetValue(NsKey, "CertificateThumbprint", null) as string;
			if (string.IsNullOrEmpty(thumbprint))
			{
				return null;
			}
			X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadOnly);
			try
			{
				X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
				return found.Count > 0 ? found[0] : null;
			}
			finally
			{
				store.Close();
			}
		}

		/// <summary>
		/// A self-signed certificate for the host name: RSA 2048, SHA-256, server and client
		/// authentication, valid for five years.
		/// </summary>
		public static X509Certificate2 CreateCertificate(string hostName)
		{
			using (RSA rsa = RSA.Create(MinimumKeySize))
			{
				CertificateRequest request = new CertificateRequest("CN=" + hostName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid(ServerAuthOid), new Oid(ClientAuthOid) }, false));
				SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
				names.AddDnsName(hostName);
				request.CertificateExtensions.Add(names.Build());
				using (X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5)))
				{
					// Exported and read back so the private key is kept with the certificate in a store.
					return new X509Certificate2(created.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable) { FriendlyName = hostName };
				}
			}
		}

		/// <summary>
		/// Throws BadCertificateException listing every problem found; a name, signature or client
		/// authentication problem alone is not critical.
		/// </summary>
		public static void VerifyCertificate(X509Certificate2 certificate, string hostName)
		{
			List<CertificateProblem> problems = new List<CertificateProblem>();
			DateTime now = DateTime.Now;
			if (certificate.NotAfter < now)
			{
				problems.Add(new CertificateProblem(CertificateProblemId.Expired, true));
			}
			else if (certificate.NotBefore > now)
			{
				problems.Add(new CertificateProblem(CertificateProblemId.NotValid, true));
			}
			string signature = certificate.SignatureAlgorithm.FriendlyName ?? string.Empty;
			if (signature.IndexOf("md5", StringComparison.OrdinalIgnoreCase) >= 0 || signature.IndexOf("sha1", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				problems.Add(new CertificateProblem(CertificateProblemId.BadSignatureAlgorithm, false));
			}
			RSA rsa = certificate.GetRSAPublicKey();
			if (rsa == null)
			{
				problems.Add(new CertificateProblem(CertificateProblemId.BadKeyAlgorithm, true));
			}
			else if (rsa.KeySize < MinimumKeySize)
			{
				problems.Add(new CertificateProblem(CertificateProblemId.WeakCrypto, true));
			}
			if (!string.Equals(certificate.GetNameInfo(X509NameType.DnsName, false), hostName, StringComparison.OrdinalIgnoreCase))
			{
				problems.Add(new CertificateProblem(CertificateProblemId.WrongName, false));
			}
			X509EnhancedKeyUsageExtension usage = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
			if (usage != null)
			{
				IEnumerable<string> oids = usage.EnhancedKeyUsages.Cast<Oid>().Select(o => o.Value);
				if (!oids.Contains(ServerAuthOid))
				{
					problems.Add(new CertificateProblem(CertificateProblemId.MissingServerAuth, true));
				}
				if (!oids.Contains(ClientAuthOid))
				{
					problems.Add(new CertificateProblem(CertificateProblemId.MissingClientAuth, false));
				}
			}
			if (problems.Count > 0)
			{
				throw new BadCertificateException(problems);
			}
		}

		/// <summary>
		/// Makes the certificate the default one: into the stores, and its thumbprint under the platform's key.
		/// </summary>
		public static void SetCertificate(X509Certificate2 certificate, bool selfSigned)
		{
			IrcCertificateManager.SetCertificateToStore(certificate, selfSigned);
			Registry.SetValue(NsKey, "CertificateThumbprint", certificate.Thumbprint);
		}
	}
}
