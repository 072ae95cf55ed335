namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// What a product component refers to.
    /// </summary>
    public enum ProductComponentType
    {
        Product,
        Package
    }
}
