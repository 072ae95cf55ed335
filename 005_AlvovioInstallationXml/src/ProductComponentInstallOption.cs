namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Whether a component is installed with its product or replaces an installed one.
    /// </summary>
    public enum ProductComponentInstallOption
    {
        Install,
        Replace
    }
}
