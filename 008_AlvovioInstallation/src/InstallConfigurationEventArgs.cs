/*
 * Carries one change to the queued product configurations from the install engine to its
 * subscriber: an action, the product's install GUID and the configuration files the change applies
 * to. Instances are read-only once built. The two factories cover the removals, which need no
 * files.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Installation
{
    /// <summary>
    /// Changes the product configurations queued for the current install-and-configure session:
    /// adds a product's configurations, removes those of a product, or removes them all.
    /// </summary>
    public class InstallConfigurationEventArgs : EventArgs
    {
        public enum InstallConfigurationAction
        {
            Add,
            Remove,
            RemoveAll
        }

        private readonly InstallConfigurationAction _action;
        private readonly Guid _guid;
        private readonly IEnumerable<ConfigurationInfo> _info;

        public InstallConfigurationEventArgs(InstallConfigurationAction action, Guid guid, IEnumerable<ConfigurationInfo> info)
        {
            _action = action;
            _guid = guid;
            // A null list becomes an empty array, so Info is never null and subscribers can
            // enumerate it without a check.
            _info = info ?? new ConfigurationInfo[0];
        }

        public static InstallConfigurationEventArgs RemoveConfiguration(Guid productGuid)
        {
            return new InstallConfigurationEventArgs(InstallConfigurationAction.Remove, productGuid, null);
        }

        public static InstallConfigurationEventArgs RemoveAllConfigurations()
        {
            // RemoveAll concerns no single product, so its GUID is Guid.Empty and its Info is
            // empty.
            return new InstallConfigurationEventArgs(InstallConfigurationAction.RemoveAll, Guid.Empty, null);
        }

        public InstallConfigurationAction Action
        {
            get { return _action; }
        }

        public Guid Guid
        {
            get { return _guid; }
        }

        public IEnumerable<ConfigurationInfo> Info
        {
            get { return _info; }
        }
    }
}
