using System;

namespace Alvovio.Installation.Annotations
{
    /// <summary>
    /// Indicates that the value of the marked element could be null sometimes, so it must be
    /// checked before use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute { }
}
