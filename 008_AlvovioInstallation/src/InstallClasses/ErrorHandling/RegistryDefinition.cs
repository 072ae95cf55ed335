using Microsoft.Win32;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// A registry key (with all below it) or a value a product leaves behind: Name below Path in Hive.
    /// </summary>
    internal class RegistryDefinition
    {
        internal enum Type
        {
            kKey,
            kValue
        }

        public RegistryHive Hive { get; set; }

        public Type RegType { get; set; }

        public string Path { get; set; }

        public string Name { get; set; }
    }
}
