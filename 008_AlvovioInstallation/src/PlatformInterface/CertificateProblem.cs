namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// One problem of a certificate; a critical one keeps the certificate from being used.
	/// </summary>
	public class CertificateProblem
	{
		public CertificateProblem(CertificateProblemId id, bool critical)
		{
			Id = id;
			Critical = critical;
		}

		public CertificateProblemId Id { get; private set; }

		public bool Critical { get; private set; }
	}
}
