using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// The key under which a package is known in the product trees: its package code, so the same
    /// package reached through several products counts once.
    /// </summary>
    public static class PackageKey
    {
        public static string Key(this Package package)
        {
            return package.PackageCode.ToString();
        }
    }
}
