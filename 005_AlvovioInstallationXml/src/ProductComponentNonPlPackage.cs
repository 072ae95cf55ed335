using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A package component that no listing holds (for example one found installed), carried
    /// with its package object.
    /// </summary>
    [Serializable]
    public class ProductComponentNonPlPackage : ProductComponentPackage
    {
        public ProductComponentNonPlPackage(string definitionName, int versionMajor, int versionMinor, int versionBuild, Guid componentGuid)
            : base(null, definitionName, versionMajor, versionMinor, versionBuild, componentGuid) { }

        public Package ComponentPackage { get; set; }

        public override Package GetEntity()
        {
            return ComponentPackage;
        }
    }
}
