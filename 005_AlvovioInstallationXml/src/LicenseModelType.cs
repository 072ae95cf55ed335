namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// What a product licence is counted by.
    /// </summary>
    public enum LicenseModelType
    {
        Node,
        Server
    }
}
