using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A place a package file can be downloaded from, and whether it needs credentials.
    /// </summary>
    [Serializable]
    public class PackageRepository
    {
        public PackageRepository(string repositoryPath, bool authenticateRepository)
        {
            RepositoryPath = repositoryPath;
            AuthenticateRepository = authenticateRepository;
        }

        public string RepositoryPath { get; private set; }

        public bool AuthenticateRepository { get; private set; }
    }
}
