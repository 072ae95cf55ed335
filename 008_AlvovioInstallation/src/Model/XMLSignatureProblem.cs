namespace Alvovio.Installation.Model
{
    /// <summary>
    /// Enumeration of possible xml signature state.
    /// </summary>
    public enum XMLSignatureProblem
    {
        /// <summary>
        /// kSignatureOK is 0, so an uninitialized value reads as a valid signature.
        /// </summary>
        kSignatureOK,
        kNoSignature,
        kSignedInvalidCert,
        kSignedValidCert,
        kSignedCorruptedXML
    }
}
