using System;
using System.Reflection;
using System.Collections.Generic;

using Alvovio.Installation.Managers;
using Alvovio.Installation.Xml;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Context
{
    /// <summary>
    /// A class that provides access to all the managers maintained by SIM.
    /// 
    /// Also provides the ability to free up all managers and dispose off SIM context.
    /// </summary>
    [Serializable]
    public abstract class SimContext : ISimContext
    {
        /// <summary>
        /// Gets the product with the specified product guid.
        /// </summary>
        /// <param name="productGuid">The product guid.</param>
        /// <param name="filter">The product filter.</param>
        public abstract Product GetProductByProductGuid(Guid productGuid, Func<Product, bool> filter = null);

        /// <summary>
        /// Gets the products that uses this license guid as it's license guid from any of the loaded cds.
        /// </summary>
        /// <param name="productGuid">The license guid.</param>
        public abstract IEnumerable<Product> GetProductsByLicenseGuid(Guid productGuid);

        /// <summary>
        /// Gets the currently active platform product.
        /// </summary>
        /// <param name="releaseDate">The release date.</param>
        public abstract Product GetActivePlatformProduct(out DateTime releaseDate);

        /// <summary>
        /// Gets the child contexts.
        /// </summary>
        /// <value>
        /// The child contexts.
        /// </value>
        protected internal List<SimContext> ChildContexts { get { return _childcontexts; } }

        /// <summary>
        /// Gets the properties map.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        protected internal Dictionary<string, object> Properties { get { return _properties; } }

        /// <summary>
        /// Occurs when the context is freed.
        /// </summary>
        public event EventHandler<EventArgs> FreeContextEvent;

        object _syncroot = new object();
        Dictionary<string, object> _properties = new Dictionary<string, object>();
        List<SimContext> _childcontexts = new List<SimContext>();

        #region Methods

        /// <summary>
        /// Called to free the context.
        /// </summary>
        protected virtual void OnFreeContext()
        {
            lock (_syncroot)
            {
                String name = GetType().Name;
                if (FreeContextEvent != null)
                {
                    // Subscribers run inside the lock and before any child is freed, so they still
                    // see a live context; an exception thrown here skips freeing the children and
                    // stopping the threads.
                    FreeContextEvent(this, EventArgs.Empty);
                }

                LogActivity.ReportInfo(String.Format("Freeing current {0}", name));
                // Iterates over a copy, so a child context that alters this list while being freed
                // does not break the loop.
                foreach (var context in _childcontexts.ToArray())
                {
                    LogActivity.ReportInfo(String.Format("Attempting to free child context '{0}' of {1}", context.GetType().Name, name));
                    // Each child also frees its own children and stops its own threads before this
                    // context stops its threads.
                    context.OnFreeContext();
                }

                LogActivity.ReportInfo(String.Format("Terminating all {0} level threads", name));
                // Runs last, after every child has been freed.
                AbortRunningThreads();
            }
        }

        /// <summary>
        /// Aborts the running threads.
        /// </summary>
        public virtual void AbortRunningThreads()
        {
            // GetFields on the runtime type without DeclaredOnly also returns private fields of
            // this base class and non-public fields that derived classes declare, so a manager
            // field in a subclass is reached from here.
            FieldInfo[] managers = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo manager in managers)
            {
                // A field is matched by its declared type being or implementing IThreadManager; a manager
                // held in a field typed as object or as an unrelated base type is not stopped.
                if (typeof(IThreadManager).IsAssignableFrom(manager.FieldType))
                {
                    var threadedmanager = manager.GetValue(this);
                    if (threadedmanager != null)
                        ((IThreadManager)threadedmanager).AbortRunningThreads();
                }
            }
        }
        #endregion
    }
}
