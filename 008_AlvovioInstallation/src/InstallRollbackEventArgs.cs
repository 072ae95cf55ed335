using System;
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation
{
    /// <summary>
    /// A failed install to roll back: the packages already installed, to uninstall in stack order.
    /// </summary>
    public class InstallRollbackEventArgs : EventArgs
    {
        private readonly Stack<Package> _componentsToUninstall;

        public InstallRollbackEventArgs(Stack<Package> componentsToUninstall)
        {
            _componentsToUninstall = componentsToUninstall;
        }

        public Stack<Package> ComponentsToUninstall
        {
            get { return _componentsToUninstall; }
        }
    }
}
