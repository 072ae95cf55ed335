using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A part of a product: another product or a package.
    /// </summary>
    public interface IProductComponentBase
    {
        /// <summary>
        /// The install GUID of a component product, the package code of a component package.
        /// </summary>
        Guid ComponentGuid { get; }

        ProductComponentType Type { get; }

        ProductComponentInstallOption InstallOption { get; }
    }
}
