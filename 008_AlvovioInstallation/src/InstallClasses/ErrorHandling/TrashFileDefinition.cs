namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// Files a product leaves behind: DeletePath (wildcards allowed, also in its folder parts)
    /// below RootPath. Without a DeletePath the entry names the RootPath folder itself.
    /// </summary>
    internal class TrashFileDefinition
    {
        internal enum FilePathType
        {
            /// <summary>RootPath is a full path; %VARIABLES% in it are expanded.</summary>
            kAbsolute,
            /// <summary>RootPath is relative to the product's install folder.</summary>
            kProductRootRelative,
            /// <summary>RootPath is relative to the product's install folder and goes with all it holds.</summary>
            kProductRootRelativeFullContent
        }

        public string RootPath { get; set; }

        public string DeletePath { get; set; }

        public FilePathType Type { get; set; }
    }
}
