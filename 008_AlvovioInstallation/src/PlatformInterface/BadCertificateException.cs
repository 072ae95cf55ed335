/*
 * Exception that carries the CertificateProblem list behind a failed certificate check; its
 * message gives only the count.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// A certificate failed CertificateManager.VerifyCertificate; Problems lists why.
	/// </summary>
	[Serializable]
	public class BadCertificateException : Exception
	{
		/// <summary>
		/// problems must not be null, because its Count is read to build the message.
		/// </summary>
		public BadCertificateException(IList<CertificateProblem> problems)
			: base(string.Format("The certificate has {0} problem(s).", problems.Count))
		{
			Problems = problems;
		}

		public IList<CertificateProblem> Problems { get; private set; }
	}
}
