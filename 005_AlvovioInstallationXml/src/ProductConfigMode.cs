namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Whether the product a dependency names is configured along with the dependent product.
    /// </summary>
    public enum ProductConfigMode
    {
        None,
        Configure
    }
}
