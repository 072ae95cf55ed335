namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Which servers of a hierarchy a product may be installed on.
    /// </summary>
    public enum HierarchyAllowMode
    {
        allHierarchy,
        parentServerOnly,
        childServerOnly
    }
}
