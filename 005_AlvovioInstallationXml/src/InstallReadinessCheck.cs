using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A readiness check a product ships: the check's C# source (as the listing gives it,
    /// Encrypted telling whether that text is encrypted), its string resources, its help page
    /// and the names of the checks it depends on.
    /// </summary>
    [Serializable]
    public class InstallReadinessCheck
    {
        private readonly List<string> _dependencies = new List<string>();
        private readonly Hashtable _stringResources = new Hashtable();

        public InstallReadinessCheck(string definitionName, string source, bool encrypted)
        {
            DefinitionName = definitionName;
            Source = source;
            Encrypted = encrypted;
        }

        public string DefinitionName { get; private set; }

        public string Source { get; private set; }

        public bool Encrypted { get; private set; }

        /// <summary>
        /// Resource strings by name, as the check's runner reads them.
        /// </summary>
        public Hashtable StringResources
        {
            get { return _stringResources; }
        }

        public string HelpHtml { get; internal set; }

        /// <summary>
        /// Names of the checks that must pass before this one runs.
        /// </summary>
        public List<string> Dependencies
        {
            get { return _dependencies; }
        }

        public bool DependsOnIRC(string definitionName)
        {
            return _dependencies.Any(d => string.Equals(d, definitionName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
