using System;

namespace Alvovio.Installation.Annotations
{
    /// <summary>
    /// Indicates that the marked symbol is used implicitly (through reflection or bindings), so it
    /// is not reported as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute { }
}
