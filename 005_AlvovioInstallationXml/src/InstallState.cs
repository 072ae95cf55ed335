namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Install state of a product or package. The listing's generated names and the shorter
    /// names callers use are aliases of one value each. Completed, IgnoreVersion and
    /// HigherVersion are query flags for installed-product lookups and keep their own values.
    /// </summary>
    public enum InstallState
    {
        NotInstalled = 0,
        kNotInstalled = NotInstalled,
        NOT_INSTALLED = NotInstalled,

        Installed = 1,
        kInstalled = Installed,
        INSTALLED = Installed,
        Install = Installed,
        Complete = Installed,
        www_alvovio_com__2006__productml__InstallStatetype_Installed = Installed,

        /// <summary>Not installed, but offered by the listing.</summary>
        Available = 2,

        /// <summary>Query: installed and configured.</summary>
        Completed = 3,
        /// <summary>Query: installed, or superseded by an installed product whatever its version.</summary>
        IgnoreVersion = 4,
        /// <summary>Query, and package state: a higher version is installed.</summary>
        HigherVersion = 5
    }
}
