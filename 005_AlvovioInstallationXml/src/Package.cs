using System;
using System.Collections.Generic;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// An installer package (MSI) of a listing: its codes, the file and where to get it.
    /// </summary>
    [Serializable]
    public class Package : LocalizedEntity
    {
        #region Private Fields

        private readonly List<PackageRepository> _repositories = new List<PackageRepository>();

        #endregion

        #region Ctor/Dtor

        public Package(string definitionName, int versionMajor, int versionMinor, int versionBuild, Guid packageCode, ProductListing pl)
            : base(pl)
        {
            DefinitionName = definitionName;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionBuild = versionBuild;
            PackageCode = packageCode;
            PLArchitecture = ProcessorType.Any;
        }

        #endregion

        #region Properties

        public string DefinitionName { get; private set; }

        public int VersionMajor { get; private set; }

        public int VersionMinor { get; private set; }

        public int VersionBuild { get; private set; }

        public string Version
        {
            get { return string.Format("{0}.{1}.{2}", VersionMajor, VersionMinor, VersionBuild); }
        }

        public string Name
        {
            get { return GetProperty("Name").CurrentCultureString; }
        }

        public string Description
        {
            get { return GetProperty("Description").CurrentCultureString; }
        }

        public string NameAndVersion
        {
            get { return Name + " " + Version; }
        }

        /// <summary>MSI package code.</summary>
        public Guid PackageCode { get; private set; }

        /// <summary>MSI product code.</summary>
        public Guid ProductCode { get; set; }

        /// <summary>MSI upgrade code.</summary>
        public Guid UpgradeCode { get; set; }

        /// <summary>GUID of the product the package installs.</summary>
        public Guid ProductGuid { get; internal set; }

        public string FileName { get; set; }

        public long FileSize { get; internal set; }

        /// <summary>Hash of the file, as the download check compares it.</summary>
        public string FileHash { get; internal set; }

        /// <summary>
        /// Folder (ending with a separator) the package file already lies in; empty when it is
        /// taken from the repository.
        /// </summary>
        public string PackageLocation { get; internal set; }

        public List<PackageRepository> AvailableRepositories
        {
            get { return _repositories; }
        }

        /// <summary>
        /// The first repository's path; null when the package names none.
        /// </summary>
        public string Repository
        {
            get { return _repositories.Count > 0 ? _repositories[0].RepositoryPath : null; }
        }

        public ProcessorType PLArchitecture { get; set; }

        /// <summary>The package is listed but not run by the installer.</summary>
        public bool DoNotExecute { get; internal set; }

        public bool RequireLicense { get; internal set; }

        public DateTime CreatedDate { get; internal set; }

        public DateTime UpdateDate { get; internal set; }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return NameAndVersion;
        }

        #endregion
    }
}
