/*
 * Builds a graph of install products under a sentinel root, with each product GUID mapped to one
 * shared Node, so a dependency or component used by several products is a single node with several
 * parents. Adding a product pulls in its dependencies, product components, packages and
 * incompatibility records, and replaces any products it supersedes. Removal walks down to children
 * and up to parents as RemoveFlags allow, then drops the node from every lookup. The tree-level
 * dictionaries are state that Node methods read and edit through their tree argument. Ordered
 * products, packages and readiness checks come from depth-first walks that emit children before
 * their parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses
{
    public class ProductsTree
    {
        /// <summary>
        /// Chooses how GetOrderedProducts emits products: FollowUpdates also emits, right after a
        /// product, each product in the tree listed in its UpdatedBy.
        /// </summary>
        public enum ReturnMode
        {
            Normal,
            FollowUpdates
        }

        /// <summary>
        /// Composite values carry their base bits: Children is 5, ForceComponents 9,
        /// ForceDependencies 20, ForceChildren 29, All 31, InstallAfterDependencies 132 and
        /// OwnChildren 261. So a test like (flags &amp; ForceComponents) == ForceComponents needs
        /// bits 8 and 1 together.
        /// </summary>
        [Flags]
        public enum RemoveFlags
        {
            Components = 1,
            ParentProducts = 2,
            Dependencies = 4,
            Children = Components | Dependencies,
            ForceComponents = 8 | Components,
            ForceDependencies = 16 | Dependencies,
            ForceChildren = ForceComponents | ForceDependencies,
            All = ForceChildren | ParentProducts,
            ParentDependentProducts = 32,
            ProductUpdates = 64,
            InstallAfterDependencies = 128 | Dependencies,
            OwnChildren = 256 | Children
        }

        private readonly ReturnMode _returnMode;
        /// <summary>
        /// Keyed by the GUID of a product that some tree product declares incompatible; each value
        /// holds the initialized nodes that declared it.
        /// </summary>
        private readonly IDictionary<Guid, ICollection<Node>> _incompatibilities = new Dictionary<Guid, ICollection<Node>>();
        /// <summary>
        /// Keyed by Package.Key(); a list gets one entry for each initialized product that
        /// references that package, so a key stays until every such product is removed.
        /// </summary>
        private readonly IDictionary<string, IList<Package>> _packages = new Dictionary<string, IList<Package>>();
        /// <summary>
        /// Every live node, keyed by ProductInstallGuid; AddChild looks here first so a product
        /// reached by several paths shares one node.
        /// </summary>
        private readonly IDictionary<Guid, Node> _products = new Dictionary<Guid, Node>();
        /// <summary>
        /// Sentinel with no product. It parents products that have no other parent and is the start
        /// of every ordered walk.
        /// </summary>
        private readonly Node _root = new Node(null, null);
        /// <summary>
        /// Maps a superseded product's GUID to the node that replaces it, so adding the old GUID
        /// resolves to the newer node.
        /// </summary>
        private readonly IDictionary<Guid, Node> _supersedes = new Dictionary<Guid, Node>();

        public ProductsTree(ReturnMode returnMode)
        {
            _returnMode = returnMode;
        }

        public int ProductsCount
        {
            get { return _products.Count; }
        }

        public int PackagesCount
        {
            get { return _packages.Count; }
        }

        /// <summary>
        /// Adds the product under the root as a component and recursively adds its children;
        /// returns false if the filter rejects it or an incompatible product is already present.
        /// </summary>
        public bool AddProduct(Product product, Predicate<ProductsCollection.ProductSelectionInfo> filter = null)
        {
            return _root.AddChild(product, this, n => new ComponentNode(n), filter);
        }

        /// <summary>
        /// Returns false only when the GUID is not in the tree; Node.Remove itself returns true in
        /// every case.
        /// </summary>
        public bool RemoveProduct(Guid prodGuid, RemoveFlags flags)
        {
            Node node;
            return _products.TryGetValue(prodGuid, out node) && node.Remove(this, flags);
        }

        public bool RemoveProduct(Product product, RemoveFlags flags)
        {
            return RemoveProduct(product.ProductInstallGuid, flags);
        }

        /// <summary>
        /// Empties every lookup and resets the root. Nodes that were reachable keep their own
        /// links, but the tree no longer refers to them.
        /// </summary>
        public void Clear()
        {
            _packages.Clear();
            _products.Clear();
            _supersedes.Clear();
            _incompatibilities.Clear();
            _root.Clear();
        }

        /// <summary>
        /// Checks come out ordered so that checks without dependencies sit first and each dependent
        /// check sits next to the check it names; see Node.GetIRC.
        /// </summary>
        public IEnumerable<InstallReadinessCheck> GetReadinessChecks()
        {
            var result = new List<InstallReadinessCheck>();
            _root.GetIRC(result);
            return result;
        }


        public bool ContainsProduct(Predicate<Product> check)
        {
            return _products.Any(kvp => check.Invoke(kvp.Value.Product));
        }

        public bool ContainsPackage(Predicate<Package> check)
        {
            // Only the first entry of each key's list is tested, since entries sharing a key count
            // as the same package.
            return _packages.Any(kvp => check.Invoke(kvp.Value.First()));
        }

        public bool ContainsPackage(string packageKey)
        {
            return _packages.ContainsKey(packageKey);
        }


        public bool ContainsProduct(Guid prodGuid, out Product product)
        {
            product = null;
            Node result;
            if (_products.TryGetValue(prodGuid, out result))
            {
                product = result.Product;
                return true;
            }
            return false;
        }

        public bool ContainsProduct(Guid prodGuid)
        {
            return _products.ContainsKey(prodGuid);
        }

        public IEnumerable<Product> GetProducts()
        {
            // Starts at the root with fresh visit sets and dependentRoot true, so deferred
            // install-after dependencies come out last. The result is computed lazily, when it is
            // enumerated.
            return _root.GetOrderedProducts(this, new HashSet<Product>(), new HashSet<Product>(), new HashSet<Node>(), true);
        }

        public IEnumerable<Package> GetPackages()
        {
            return _root.GetOrderedPackages(this);
        }

        public IEnumerable<Product> GetParents(Guid prodGuid)
        {
            Node result;
            if (_products.TryGetValue(prodGuid, out result))
            {
                // The root sentinel is filtered out, so a directly added product yields no
                // parents.
                return result.Parents.Where(n => n != _root).Select(n => n.Product);
            }
            return Enumerable.Empty<Product>();
        }

        /// <summary>
        /// Returns a tree product that conflicts with the given one, or null. When some tree
        /// product has declared this GUID incompatible, the first such declarer is returned.
        /// Otherwise the product's own incompatibility list is checked against products already in
        /// the tree.
        /// </summary>
        public Product IsIncompatible(Product product)
        {
            ICollection<Node> incomps;
            if (!_incompatibilities.TryGetValue(product.ProductInstallGuid, out incomps))
            {
                foreach (var incomp in product.Incompatibilities)
                {
                    Node incompNode;
                    if (_products.TryGetValue(incomp.ProductInstallGuid, out incompNode))
                    {
                        if (incomps == null)
                        {
                            incomps = new List<Node>();
                        }
                        incomps.Add(incompNode);
                    }
                }
            }
            if (incomps != null)
            {
                return incomps.First().Product;
            }
            return null;
        }

        /// <summary>
        /// Returns the superseding product when one is registered, or the product itself, so
        /// callers always get something they can install.
        /// </summary>
        public Product GetSupersede(Product product)
        {
            Node supersede;
            if (!_supersedes.TryGetValue(product.ProductInstallGuid, out supersede))
                return product;
            return supersede.Product;
        }

        public bool IsSuperseded(Guid productInstallGuid)
        {
            return _supersedes.ContainsKey(productInstallGuid);
        }

        public bool IsSuperseded(Guid productInstallGuid, out Product supersede)
        {
            supersede = null;
            Node supersedeNode;
            if (_supersedes.TryGetValue(productInstallGuid, out supersedeNode))
            {
                supersede = supersedeNode.Product;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A reference from a parent to a child node. The kind decides which RemoveFlags bits apply
        /// to the child and whether ordering defers it.
        /// </summary>
        private interface IChildNode
        {
            ChildNode.Type ChildType { get; }
            Node Node { get; set; }
        }

        private abstract class ChildNode : IChildNode
        {
            public enum Type
            {
                Dependent,
                Component
            }

            protected ChildNode(Node node)
            {
                Node = node;
            }

            public Node Node { get; set; }

            public abstract Type ChildType { get; }
        }

        private class DependentNode : ChildNode
        {
            private readonly bool _installAfter;

            /// <summary>
            /// Copies InstallAfterDependent from the dependency so ordering can defer this child
            /// until after its dependent's subtree.
            /// </summary>
            public DependentNode(Node node, Dependency dep) : base(node)
            {
                Node = node;
                _installAfter = dep.InstallAfterDependent;
            }

            public override Type ChildType
            {
                get { return Type.Dependent; }
            }

            public bool InstallAfter
            {
                get { return _installAfter; }
            }
        }

        private class ComponentNode : ChildNode
        {
            public ComponentNode(Node node) : base(node)
            {
            }

            public override Type ChildType
            {
                get { return Type.Component; }
            }
        }

        /// <summary>
        /// One product in the graph. It may have several parents and holds child references tagged
        /// by kind. _init is true from Initialize until Remove and stops repeat work on cycles.
        /// _directlyAdded marks nodes that were ever added under the root.
        /// </summary>
        private class Node
        {
            private readonly List<IChildNode> _children;
            private bool _init;
            private bool _directlyAdded;

            public Node(Product product, Node parent)
            {
                Parents = new HashSet<Node>();
                if (parent != null)
                {
                    Parents.Add(parent);
                }
                Product = product;
                _children = new List<IChildNode>();
            }

            public HashSet<Node> Parents { get; private set; }
            public Product Product { get; private set; }

            /// <summary>
            /// Swaps only the target node and keeps the reference's kind and InstallAfter setting,
            /// so a superseding product inherits the old product's position in this parent.
            /// </summary>
            private void ReplaceNode(Node old, Node newNode)
            {
                var child = _children.FirstOrDefault(c => c.Node == old);
                if (child != null)
                {
                    child.Node = newNode;
                }
            }

            /// <summary>
            /// Removing an uninitialized node is a no-op. Clearing _init first means recursive
            /// calls that reach this node again, through a parent or a cycle, return at once.
            /// </summary>
            public bool Remove(ProductsTree tree, RemoveFlags flags)
            {
                if (!_init)
                {
                    return true;
                }
                _init = false;
                // clean children up
                foreach (IChildNode child in _children.Where(p => p.Node._init))
                {
                    // Unlinking this parent first makes Parents.Count == 0 mean no other owner
                    // remains. It also stops the child's upward walk from editing this node's
                    // _children while this loop enumerates them.
                    child.Node.Parents.Remove(this);
                    // With OwnChildren, which needs bits 256, 1 and 4, a child once added directly
                    // by the caller is kept. If it is left with no parent, it is re-rooted.
                    if ((flags &  RemoveFlags.OwnChildren) == RemoveFlags.OwnChildren && child.Node._directlyAdded)
                    {
                        if (child.Node.Parents.Count == 0)
                        {
                            tree._root.AddChild(child.Node.Product, tree, n => new ComponentNode(n));
                        }
                        continue;
                    }
                    // remove child branch of that child child
                    if (child.ChildType == ChildNode.Type.Component && (flags &  RemoveFlags.Components) != 0 && (child.Node.Parents.Count == 0 || (flags &  RemoveFlags.ForceComponents) == RemoveFlags.ForceComponents)
                        || child.ChildType == ChildNode.Type.Dependent && (flags &  RemoveFlags.Dependencies) != 0 && ((flags & RemoveFlags.InstallAfterDependencies) != RemoveFlags.InstallAfterDependencies || ((DependentNode)child).InstallAfter) && 
                            (child.Node.Parents.Count == 0 || (flags &  RemoveFlags.ForceDependencies) == RemoveFlags.ForceDependencies)
                        || (child.ChildType == ChildNode.Type.Component && (flags &  RemoveFlags.Components) != 0
                            || child.ChildType == ChildNode.Type.Dependent && (flags &  RemoveFlags.Dependencies) != 0)
                            && ((flags &  RemoveFlags.ProductUpdates) != 0 && child.Node.Parents.All(p => p.Product.Updates.Any(u => u.Product == child.Node.Product))))
                    {
                        // The recursive call always removes the grandchildren's components and
                        // dependencies. Only the force, ProductUpdates and install-after bits pass
                        // down, so parent-related bits never climb back up from below.
                        child.Node.Remove(tree, RemoveFlags.Children | (flags & (RemoveFlags.ForceChildren | RemoveFlags.ProductUpdates | RemoveFlags.InstallAfterDependencies)));
                    }
                    else
                    {
                        // child shouldn't be removed, add it to root if it would now have no parent
                        if (child.Node.Parents.Count == 0)
                        {
                            // A kept orphan is re-attached to the root so it stays reachable by
                            // ordered walks.
                            tree._root.AddChild(child.Node.Product, tree, n => new ComponentNode(n));
                        }
                    }
                }
                // going upwards
                foreach (Node parent in Parents.Where(p => p._init || p == tree._root))
                {
                    var childRef = parent._children.FirstOrDefault(d => d.Node == this);
                    if (childRef != null)
                    {
                        parent._children.Remove(childRef);
                        if (parent != tree._root)
                        {
                            // ParentProducts cascades the whole removal upwards, so dropping a
                            // dependency also removes each product that needed it.
                            if ((flags & RemoveFlags.ParentProducts) != 0)
                            {
                                parent.Remove(tree, flags);
                            }
                            else if ((flags & RemoveFlags.ParentDependentProducts) != 0 && childRef.ChildType == ChildNode.Type.Dependent)
                            {
                                // we want to remove a dependent node which is referenced from a product's dependency
                                // but this product needs to be "recalculated" as there's a product updates relation
                                // => clear it's dependants / children
                                if ((flags & RemoveFlags.ProductUpdates) != 0 && parent.Product.Updates.Count > 0)
                                {
                                    if (parent.Product.Updates.Any(u => u.Product == Product))
                                    {
                                        // Force bits are stripped here, so the parent's other
                                        // children are removed only when they are orphaned.
                                        parent.Remove(tree, flags & ~RemoveFlags.ForceChildren);
                                        continue;
                                    }
                                }
                                parent.Remove(tree, flags);
                            }
                            else if ((flags & RemoveFlags.ProductUpdates) != 0 && parent.Product.Updates.Count > 0)
                            {
                                if (parent.Product.Updates.Any(u => u.Product == Product))
                                {
                                    parent.Remove(tree, flags & ~RemoveFlags.ForceChildren);
                                }
                            }
                        }
                    }
                }
                // A supersede entry is dropped only when it still points at this node; a newer
                // superseder registered later is left in place.
                foreach (var supersede in Product.Supersedes)
                {
                    Node supersedeNode;
                    if (tree._supersedes.TryGetValue(supersede.ProductInstallGuid, out supersedeNode) && supersedeNode == this)
                    {
                        tree._supersedes.Remove(supersede.ProductInstallGuid);
                    }
                }
                foreach (var incompatibility in Product.Incompatibilities)
                {
                    // The indexer expects an entry for every incompatibility of this product.
                    // Initialize recorded one for each before _init became true, and only
                    // initialized nodes get this far.
                    var productIncompNode = tree._incompatibilities[incompatibility.ProductInstallGuid];
                    if (productIncompNode.Count == 1)
                    {
                        tree._incompatibilities.Remove(incompatibility.ProductInstallGuid);
                    }
                    else
                    {
                        productIncompNode.Remove(this);
                    }
                }
                tree._products.Remove(Product.ProductInstallGuid);
                foreach (var package in Product.ProductComponents.OfType<ProductComponentPackage>().Select(pcp => pcp.GetEntity()))
                {
                    IList<Package> packageList;
                    if (tree._packages.TryGetValue(package.Key(), out packageList))
                    {
                        // One list entry is dropped per reference. Entries sharing a key count as
                        // the same package, so which one is removed does not matter.
                        packageList.RemoveAt(0);
                        if (packageList.Count == 0)
                        {
                            tree._packages.Remove(package.Key());
                        }
                    }
                }
                // A null Product with _init false marks the node as dead. AddChild relies on this
                // to prune stale parents.
                _children.Clear();
                Parents.Clear();
                Product = null;
                return true;
            }

            /// <summary>
            /// Resolves the product to an existing node through _products, then _supersedes, or
            /// else creates and initializes a new node. It links that node as a child of this one
            /// with the kind made by createChild. Returns false when the filter rejects the product
            /// or the tree holds an incompatible one, and true otherwise.
            /// </summary>
            public bool AddChild(Product product, ProductsTree tree, Func<Node, IChildNode> createChild, Predicate<ProductsCollection.ProductSelectionInfo> filter = null, Dependency dependentNode = null)
            {
                if ( filter != null && !filter(new ProductsCollection.ProductSelectionInfo(product, dependentNode)) )
                    return false;
                if (tree.IsIncompatible(product) != null)
                    return false;
                Node prodNode;
                if (!tree._products.TryGetValue(product.ProductInstallGuid, out prodNode) &&
                    !tree._supersedes.TryGetValue(product.ProductInstallGuid, out prodNode))
                {
                    prodNode = new Node(product, this);
                    // The node is registered before Initialize runs, so cyclic dependencies find
                    // it here instead of recursing forever.
                    tree._products.Add(product.ProductInstallGuid, prodNode);
                    foreach (var supersede in product.Supersedes)
                    {
                        Node supersedeNode;
                        if (tree._products.TryGetValue(supersede.ProductInstallGuid, out supersedeNode))
                        {
                            // Each parent of the superseded node now points at the new node
                            // instead, and the new node records those parents.
                            foreach (Node parent in supersedeNode.Parents)
                            {
                                parent.ReplaceNode(supersedeNode, prodNode);
                                if (!prodNode.Parents.Contains(parent))
                                {
                                    prodNode.Parents.Add(parent);
                                }
                            }
                            // OwnChildren keeps the old product's directly added children,
                            // re-rooting them if they are orphaned, while its other orphaned
                            // children go with it.
                            supersedeNode.Remove(tree, RemoveFlags.OwnChildren);
                        }
                    }
                    // clean old parents (removed product) out
                    prodNode.Parents.RemoveWhere(p => p != tree._root && !p._init && p.Product == null);
                    foreach (var supersede in product.Supersedes)
                    {
                        Node supersedeNode;
                        Node newestSuperseder = prodNode;
                        if (tree._supersedes.TryGetValue(supersede.ProductInstallGuid, out supersedeNode))
                        {
                            // The higher VersionValue wins. For example, if A v2 already
                            // supersedes X and B v1 also supersedes X, X keeps mapping to A.
                            newestSuperseder = supersedeNode.Product.VersionValue > prodNode.Product.VersionValue
                                             ? supersedeNode
                                             : prodNode;
                        }
                        tree._supersedes[supersede.ProductInstallGuid] = newestSuperseder;
                    }
                    prodNode.Initialize(tree, filter);
                }
                else if (!prodNode.Parents.Contains(this))
                {
                    prodNode.Parents.Add(this);
                }

                // Whether it reaches the root through this call or was already present, a node
                // added here is marked as caller-chosen, which OwnChildren removal respects.
                if (this == tree._root)
                {
                    prodNode._directlyAdded = true;
                }
                if (prodNode == this)
                {
                    var msg = "Cannot add self node into collection of children. self=" + Product + ", toAdd=" + product;
                    LogActivity.ReportError(msg);
                    throw new ArgumentException(msg);
                }
                // A second AddChild for the same pair keeps the first reference and its kind
                // instead of adding a duplicate.
                if (_children.All(c => c.Node != prodNode))
                {
                    _children.Add(createChild(prodNode));
                }
                // "optimize" to remove parent=root if other parents exist
                if (prodNode.Parents.Count > 1)
                {
                    Node parentNode = prodNode.Parents.FirstOrDefault(p => p == tree._root);
                    if (parentNode != null)
                    {
                        parentNode._children.RemoveAll(c => c.Node == prodNode);
                        prodNode.Parents.Remove(parentNode);
                    }                    
                }
                return true;
            }

            /// <summary>
            /// Runs once per node. _init is set before recursing so that a cycle that returns here
            /// stops at once.
            /// </summary>
            private void Initialize(ProductsTree tree, Predicate<ProductsCollection.ProductSelectionInfo> filter)
            {
                if (_init)
                {
                    return;
                }
                _init = true;
                foreach (var dep in Product.Dependencies)
                {
                    // The Dependency is passed so the filter can see why the product is being
                    // pulled in. A filtered-out dependency is left out of the tree.
                    AddChild(dep.Product, tree, n => new DependentNode(n, dep), filter, dep);
                }
                foreach (var prod in Product.ProductComponents.OfType<ProductComponentProduct>())
                {
                    AddChild(prod.GetEntity(), tree, n => new ComponentNode(n), filter);
                }
                foreach (var package in Product.ProductComponents.OfType<ProductComponentPackage>().Select(pcp => pcp.GetEntity()))
                {
                    IList<Package> packageList;
                    if (!tree._packages.TryGetValue(package.Key(), out packageList))
                    {
                        packageList = new List<Package>();
                        tree._packages.Add(package.Key(), packageList);
                    }
                    // Each referencing product adds its own entry under the key, which Remove
                    // later pops one at a time.
                    packageList.Add(package);
                }

                foreach (var incomp in Product.Incompatibilities)
                {
                    ICollection<Node> incompProducts;
                    if (!tree._incompatibilities.TryGetValue(incomp.ProductInstallGuid, out incompProducts))
                    {
                        incompProducts = new List<Node>();
                        tree._incompatibilities.Add(incomp.ProductInstallGuid, incompProducts);
                    }
                    // This node is registered as declaring the incompatibility; IsIncompatible and
                    // Remove look it up here.
                    incompProducts.Add(this);
                }
            }

            /// <summary>
            /// Depth-first post-order: children are emitted before their parent, and
            /// processedProducts stops revisits of shared nodes. Dependencies marked InstallAfter
            /// are collected instead of walked and emitted after the subtree of the nearest
            /// dependentRoot. For example, root → A, with A needing B normally and C install-after,
            /// yields B, A, C.
            /// </summary>
            public IEnumerable<Product> GetOrderedProducts(ProductsTree tree, ISet<Product> processedProducts,
                                                           ISet<Product> returnedProducts,
                                                           ISet<Node> dependentProducts, bool dependentRoot = false)
            {
                // The root has no product and is always walked.
                if (Product == null || !processedProducts.Contains(Product))
                {
                    if (Product != null)
                    {
                        processedProducts.Add(Product);
                    }
                    foreach (IChildNode child in _children)
                    {
                        var dependentChild = child as DependentNode;
                        if (dependentChild != null && dependentChild.InstallAfter)
                        {
                            // Deferral shares the caller's set, so dependencies found anywhere
                            // below a dependentRoot gather into one queue.
                            dependentProducts.Add(child.Node);
                        }
                        else
                        {
                            foreach (Product prod in child.Node.GetOrderedProducts (tree, processedProducts, returnedProducts, dependentProducts))
                            {
                                yield return prod;
                            }
                        }
                    }
                    if (Product != null)
                    {
                        if (returnedProducts == null || !returnedProducts.Contains(Product))
                        {
                            // returnedProducts stops duplicates, such as a product first emitted
                            // as an update and later reached again in the tree.
                            yield return Product;
                            if (returnedProducts == null)
                            {
                                returnedProducts = new HashSet<Product>();
                            }
                            returnedProducts.Add(Product);
                            // if we should follow updates, also check for new entries in product tree
                            if (tree._returnMode == ReturnMode.FollowUpdates)
                            {
                                // With FollowUpdates, each product that updates this one and is in
                                // the tree is emitted right after it, even when its own tree
                                // position comes later.
                                foreach (var productUpdate in Product.UpdatedBy)
                                {
                                    Node update;
                                    if (tree._products.TryGetValue(productUpdate.ProductInstallGuid, out update)
                                        && !returnedProducts.Contains(update.Product))
                                    {
                                        yield return update.Product;
                                        returnedProducts.Add(update.Product);
                                    }
                                }
                            }
                        }
                    }
                    if (dependentRoot)
                    {
                        // queue dependent products
                        foreach (Product prod in dependentProducts.SelectMany(c => c.GetOrderedProducts (tree, processedProducts, returnedProducts, new HashSet<Node>(), true)))
                        {
                            yield return prod;
                        }
                    }
                }
            }

            /// <summary>
            /// Packages follow product install order, flattening each product's package components.
            /// Duplicate keys are skipped, so each key appears once at its first use.
            /// </summary>
            public IEnumerable<Package> GetOrderedPackages(ProductsTree tree, ISet<string> packages = null)
            {
                if (packages == null)
                {
                    packages = new HashSet<string>();
                }
                foreach (Package package in GetOrderedProducts(tree, new HashSet<Product>(), new HashSet<Product>(),
                                                               new HashSet<Node>(), true)
                    .SelectMany(d => d.ProductComponents.OfType<ProductComponentPackage>())
                    .Select(pcp => pcp.GetEntity()))
                {
                    if (!packages.Contains(package.Key()))
                    {
                        yield return package;
                        packages.Add(package.Key());
                    }
                }
                // After the subtree, the node's own packages are added. At the root the Product is
                // null, so nothing more is added there.
                if (Product != null)
                {
                    foreach (Package package in Product.ProductComponents.OfType<ProductComponentPackage>()
                        .Select(pcp => pcp.GetEntity()))
                    {
                        if (!packages.Contains(package.Key()))
                        {
                            yield return package;
                            packages.Add(package.Key());
                        }
                    }
                }
            }

            public void GetIRC(List<InstallReadinessCheck> checks)
            {
                GetIRC(checks, new HashSet<Node>());
            }

            /// <summary>
            /// Children are visited before their parent, and the visited set stops shared nodes
            /// being handled twice.
            /// </summary>
            private void GetIRC(List<InstallReadinessCheck> checks, ISet<Node> visited)
            {
                if (!visited.Add(this))
                {
                    return;
                }
                foreach (var child in _children)
                {
                    child.Node.GetIRC(checks, visited);
                }
                if (Product != null)
                {
                    // The Where runs lazily against the growing list, so a name repeated later,
                    // even within one product, is skipped case-insensitively.
                    foreach (var check in Product.InstallReadinessChecks.Where(check => !checks.Any(c => c.DefinitionName.Equals(check.DefinitionName, StringComparison.InvariantCultureIgnoreCase))))
                    {
                        if (check.Dependencies.Count == 0)
                        {
                            // Checks with no dependencies go to the front, ahead of any check that
                            // might name them.
                            checks.Insert(0, check);
                        }
                        else
                        {
                            bool dependOn = false;
                            // Scans from the end for the last check that either depends on the new
                            // one or is depended on by it, and records which of the two matched.
                            int exIdx = checks.FindLastIndex(ex => check.Dependencies.Any(dep =>
                                {
                                    if (ex.Dependencies.Any(ed => ed.Equals(check.DefinitionName, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        dependOn = false;
                                        return true;
                                    }
                                    if (ex.DefinitionName.Equals(dep, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        dependOn = true;
                                        return true;
                                    }
                                    return false;
                                }));
                            if (exIdx == -1)
                            {
                                checks.Add(check);
                            }
                            else
                            {
                                // For example, with [X] and a new Y that depends on X, X is found
                                // at 0 with dependOn true, giving [X, Y]. If the last match lists
                                // Y among its own dependencies, Y goes before it.
                                checks.Insert(dependOn ? exIdx + 1 : exIdx, check);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Unlike Remove, this leaves tree lookups and child nodes alone; ProductsTree.Clear
            /// uses it to reset the root.
            /// </summary>
            public void Clear()
            {
                _children.Clear();
                Parents.Clear();
                Product = null;
                _init = false;
            }
        }
    }
}
