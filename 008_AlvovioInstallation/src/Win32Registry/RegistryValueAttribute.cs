using System;
using Microsoft.Win32;

namespace Alvovio.Installation.Win32Registry
{
    /// <summary>
    /// Stores a field or property of a registry object under the given value name. Without a kind
    /// the kind follows the member's type; an encrypted member is stored as protected binary data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class RegistryValueAttribute : Attribute
    {
        public RegistryValueAttribute(string name)
            : this(name, RegistryValueKind.Unknown)
        {
        }

        public RegistryValueAttribute(string name, RegistryValueKind kind)
        {
            Name = name;
            Kind = kind;
        }

        public string Name { get; private set; }

        public RegistryValueKind Kind { get; private set; }

        public bool Encrypt { get; set; }
    }
}
