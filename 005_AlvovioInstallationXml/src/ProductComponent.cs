/*
 * Base for an installable component identified by definition name, a three-part version and a
 * GUID. The constructor fixes these, and subclasses report their kind through Type. InstallOption
 * stays settable inside the assembly so the listing reader can assign it after construction.
 */
using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A component named by definition name, version and GUID.
    /// </summary>
    [Serializable]
    public abstract class ProductComponent : IProductComponentBase
    {
        protected ProductComponent(string definitionName, int versionMajor, int versionMinor, int versionBuild, Guid componentGuid)
        {
            DefinitionName = definitionName;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionBuild = versionBuild;
            ComponentGuid = componentGuid;
        }

        public string DefinitionName { get; private set; }

        public int VersionMajor { get; private set; }

        public int VersionMinor { get; private set; }

        public int VersionBuild { get; private set; }

        public Guid ComponentGuid { get; private set; }

        public abstract ProductComponentType Type { get; }

        public ProductComponentInstallOption InstallOption { get; internal set; }
    }
}
