namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Priority of an update; ordered so that the highest priority compares greatest.
    /// </summary>
    public enum ProductUpdatePriority
    {
        Recommended,
        Critical
    }
}
