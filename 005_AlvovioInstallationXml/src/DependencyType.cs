namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// How strongly a product needs the product it depends on.
    /// </summary>
    public enum DependencyType
    {
        Required = 0,
        mandatory = Required,
        Requires = Required,
        Optional = 1,
        /// <summary>The dependency names the platform the product runs on.</summary>
        Platform = 2
    }
}
