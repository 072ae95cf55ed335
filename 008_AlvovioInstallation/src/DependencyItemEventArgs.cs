/*
 * Carries one or more product install GUIDs with a dependency event. ProductGuid gives the first
 * GUID, or Guid.Empty when the list is null or empty.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.InstallClasses;

namespace Alvovio.Installation
{
    public class DependencyItemEventArgs : EventArgs
    {
        public DependencyItemEventArgs(Guid prodGuid)
        {
            ProductGuids = new List<Guid> { prodGuid };
        }
        /// <summary>
        /// Stores the caller's list itself, so later edits to that list show through the event.
        /// </summary>
        public DependencyItemEventArgs(List<Guid> prodGuids)
        {
            ProductGuids = prodGuids;
        }

        public Guid ProductGuid
        {
            get
            {
                if (ProductGuids == null || ProductGuids.Count == 0)
                    return Guid.Empty;
                return ProductGuids[0];
            }
        }
        
        public List<Guid> ProductGuids;
    }
}
