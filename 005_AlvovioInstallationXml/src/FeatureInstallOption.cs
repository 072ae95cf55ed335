namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Default setting of a management feature; NotAvailable features are not offered.
    /// </summary>
    public enum FeatureInstallOption
    {
        NotAvailable,
        Disabled,
        Enabled
    }
}
