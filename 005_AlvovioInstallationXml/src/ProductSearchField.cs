using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Product fields a text search looks in.
    /// </summary>
    [Flags]
    public enum ProductSearchField
    {
        Name = 0x1,
        Description = 0x2,
        Version = 0x4,
        InformationLinks = 0x8
    }
}
