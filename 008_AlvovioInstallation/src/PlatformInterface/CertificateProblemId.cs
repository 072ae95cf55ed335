namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// What CertificateManager.VerifyCertificate found wrong with a web site certificate.
	/// </summary>
	public enum CertificateProblemId
	{
		NotValid,
		Expired,
		BadSignatureAlgorithm,
		BadKeyAlgorithm,
		WrongName,
		WeakCrypto,
		MissingServerAuth,
		MissingClientAuth
	}
}
