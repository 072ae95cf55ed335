using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Kind of a product. Flags, so filters can allow several kinds at once; the other
    /// spellings callers use are aliases of one value each.
    /// </summary>
    [Flags]
    public enum ProductType
    {
        Platform = 0x1,
        Standalone = 0x2,
        Product = Standalone,
        Subordinate = 0x4,
        OptionalProduct = Subordinate,
        Solution = 0x8,
        Suite = 0x10,
        Component = 0x20,
        COMPONENT = Component,
        www_alvovio_com__2006__productml__ProductTypeType_Variant = Component,
        Hotfix = 0x40,
        ITSupportPatch = 0x80,
        Update = 0x100,
        UI = 0x200,
        LangPack = 0x400,
        Localization = LangPack,
        OptionalLangPack = LangPack,
        DocPack = 0x800,
        Doc = DocPack,
        OptionalDocumentation = DocPack,
        MigrationWizardPack = 0x1000,
        MigrationWizard = MigrationWizardPack,
        Migration = MigrationWizardPack,
        kMigration = MigrationWizardPack,
        /// <summary>The optional packs offered on the install options page.</summary>
        InstallOptions = LangPack | DocPack | MigrationWizardPack,
        UpgradeProduct = 0x2000,
        ExternalDependency = 0x4000,
        ServerBackup = 0x8000,
        /// <summary>Its value, 65536, is what the install manager tests for when it skips NS configuration.</summary>
        ServerEndpointProtection = 0x10000,
        ImpacRelayServer = 0x20000,
        Addin = 0x40000,
        AddonOrPlatform = Addin,
        Extension = 0x80000,
        ManagementPlatformSoftwareAgent = 0x100000,
        ManagementSolution = 0x200000,
        ManagementSolutionPlugin = 0x400000,
        Package = 0x800000,
        SIM = ManagementPlatformSoftwareAgent,
        NS278SolutionFrameworkModule = 0x2000000,
        NS28Pack = 0x4000000
    }
}
