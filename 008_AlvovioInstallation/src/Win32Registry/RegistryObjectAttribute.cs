using System;
using System.Security.Cryptography;

namespace Alvovio.Installation.Win32Registry
{
    /// <summary>
    /// Marks a class that is stored in the registry as a key of its own: the key holds an
    /// "ObjectType" value naming the class and one value per member marked with RegistryValue.
    /// Members marked Encrypt are protected with the data protection API in EncryptionScope.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class RegistryObjectAttribute : Attribute
    {
        public RegistryObjectAttribute()
        {
            EncryptionScope = DataProtectionScope.CurrentUser;
        }

        public DataProtectionScope EncryptionScope { get; set; }
    }
}
