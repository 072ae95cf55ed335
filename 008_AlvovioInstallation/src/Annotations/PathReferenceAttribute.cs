using System;

namespace Alvovio.Installation.Annotations
{
    /// <summary>
    /// Indicates that the marked parameter, field or property is a path to a file or folder,
    /// relative to BasePath when one is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
    public class PathReferenceAttribute : Attribute
    {
        public PathReferenceAttribute()
        {
        }

        public PathReferenceAttribute([PathReference] string basePath)
        {
            BasePath = basePath;
        }

        public string BasePath { get; private set; }
    }
}
