using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Xml;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls.OptionList;
using Alvovio.Installation.UI.Controls.XceedExtensions;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.InstallClasses;
using System.Globalization;

namespace Alvovio.Installation.UI
{
    /// <summary>
    /// This class is the 'SelectedProductView.cs' class that provides for users to de-select and select products in the LorneNia program.
    /// </summary>
    public partial class SelectedProductsView : BaseView, IView
    {
        private bool _showInstalled = true;
        private bool showHidden;
        private SmartItemCollection items;
        private Dictionary<Guid, Product> selectedProducts = new Dictionary<Guid,Product>();
        /// <summary>
        /// This is a snapshot taken when the view is created and is not refreshed on later
        /// rebuilds.
        /// </summary>
        private Dictionary<Guid, Product> _installedProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts();
        private Dictionary<Guid, Product> nodeTreeProducts = new Dictionary<Guid, Product>(); 
        private DependencyHandler dependencies;
        private ProductFilter _productfilter;

        /// <summary>
        /// Retrieves the Page Title.
        /// </summary>
        /// <value></value>
        public override string PageTitle
        {
            get { return UIStrings.Selected_Products; }
        }

        /// <summary>
        /// Retrieves the help text for this view.
        /// </summary>
        public override string HelpText
        {
            get { return UIStrings.Choose_Subcomponents; }
        }

        /// <summary>
        /// Controls whether "installed" is displayed in parenthesis for the product/component that are already installed.
        /// </summary>
        public bool ShowInstalled
        {
            get { return _showInstalled; }
            set { _showInstalled = value; }  
        }

        /// <summary>
        /// Get/Set Text for the Products section.
        /// </summary>
        public string SectionText
        {
            set { labelAvailableProducts.Text = value;}
            get { return labelAvailableProducts.Text; }
        }
        /// <summary>
        /// Default constructor for SelectedProductsView.cs
        /// </summary>
        public SelectedProductsView()
        {
            InitializeComponent();
            showHidden = false;
        }

        /// <summary>
        /// Called when the view is initialized but before it is shown.
        /// </summary>
        public override void InitializeView()
        {
            // Enter triggers Next and Escape triggers Cancel while this view is shown.
            ParentForm.AcceptButton = winButtonNext;
            ParentForm.CancelButton = winButtonCancel;

            //  We need to rename the back button if we are updating and the caller
            //  did not specify their own button text.  
            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.Update)
            {
                winButtonBack.Text = UIStrings.Back_Select_Additional_Updates;
            }
            // This runs after the text may have changed. It adds 40 pixels of padding, so text 120
            // pixels wide gives a 160-pixel button.
            var stringSize = TextRenderer.MeasureText(winButtonBack.Text, winButtonBack.Font);
            winButtonBack.Width = stringSize.Width + 40;
            
            // clear selection
            items = smartOptionListProducts.Items;
            items.Clear();

            // choose node type to add
            string name = UIStrings.Products;
            // showHidden starts as false and changes only through ToggleHiddenComponents.
            if (showHidden)
            {
                name = UIStrings.Products_And_Packages;
            }

            // assemble product/component/package list
            Node node = new Node(name);
            node.Items.Clear();
            // Both maps are emptied before the tree is rebuilt, because CreateAndAddProductNode
            // fills them as it goes.
            selectedProducts.Clear();
            nodeTreeProducts.Clear();
            CreateAndAddNodes(node, showHidden);
            items.Add(node);
            node.Select();
            // The handler is created after the tree is built, so it sees every product that was
            // added to selectedProducts.
            dependencies = new DependencyHandler(SimWizardContext.Current.InstallManager.ComponentsToInstall, new List<Product>(selectedProducts.Values), false);
            dependencies.ItemAdd += dependencies_ItemAdd;
            dependencies.ItemRemove += dependencies_ItemRemove;

            //  Create the product filter.
            _productfilter = ProductFilter.CreateFilterForInstallSelection(
                SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values,
                SimApplicationContext.Current.ProductListingManager.InstalledProducts);

            base.InitializeView();
        }

        /// <summary>
        /// A recursive function for creating the node tree of products, components, and packages to display to the user.
        /// </summary>
        /// <param name="node">The node where the list of sub-nodes will be added.</param>
        /// <param name="showHiddenNodes">A value indicating whether packages and other hidden nodes should be included.</param>
        private void CreateAndAddNodes(Node node, bool showHiddenNodes)
        {
            // The duplicate check is reset for each build, so every build starts with no products
            // recorded.
            nodeTreeProducts.Clear();

            foreach (Product productToInstall in SimWizardContext.Current.InstallManager.ComponentsToInstall)
            {
                Product product = null;

                try
                {
                    //  Just add the product because upgrades are automatic while installing a CD.
                    product = productToInstall;
                }
                catch (Exception)
                {
                    LogActivity.ReportWarning(string.Format("A product with GUID {0} was not found in the Product Listing file. Skipping....",productToInstall.ProductInstallGuid));
                    continue;
                }

                if (product != null)
                {
                    // Every listed item is added as a top-level node with Install as its option.
                    CreateAndAddProductNode(node, product, ProductComponentInstallOption.Install, true, showHiddenNodes);
                }
            }
        }

        /// <summary>
        /// Handles a call to create and add a Product node
        /// </summary>
        /// <param name="node">The node to add the Product node.</param>
        /// <param name="product">The product to create</param>
        /// <param name="installOption">The current install option for this product.</param>
        /// <param name="topNode">A value indicating if this is a top node representing the initial product to install.</param>
        /// <param name="showHiddenNodes">A value indicating whether to include hidden nodes.</param>
        private void CreateAndAddProductNode(Node node, Product product, ProductComponentInstallOption installOption, bool topNode, bool showHiddenNodes)
        {
            //  Don't check for replacement when we are creating a package - we want to have the user select the product directly.
            if (SimWizardContext.Current.CurrentWizardMode != WizardMode.CreatePackage)
            {
                // The replacement is resolved before the duplicate check, so the tree is keyed by
                // the replacing product's guid and not by the requested one.
                product = CheckForReplacement(product);
            }


            //  Make sure that we are not adding this product again (e.g. for a 2nd L10n language).
            if (nodeTreeProducts.ContainsKey(product.ProductInstallGuid) == false)
            {
                nodeTreeProducts.Add(product.ProductInstallGuid, product);
            }
            else
            {
                return;
            }

            //  Get the product version from the product listing that is available for the install.
            if (node != null && node.Key != "")
            {
                var tmpProduct = SimApplicationContext.Current.ProductListingManager.GetProduct(new Guid(node.Key));
            }

            Node newNode;
            // Replaced components are never checkboxes. They stay hidden unless hidden nodes are
            // shown, and even then they are disabled.
            if (ProductType.COMPONENT == product.ProductType && ProductComponentInstallOption.Replace == installOption)
            {
                newNode = new Node(product.NameAndVersion);
                if (showHiddenNodes)
                {
                    newNode.Visible = true;
                    newNode.Enabled = false;
                }
                else
                {
                    newNode.Visible = false;
                }
            }
            else if (SimApplicationContext.Current.ProductListingManager.ProductInstalledAndConfigured(product.ProductInstallGuid))
            {
                newNode = new Node(product.NameAndVersion);

                if (ShowInstalled)
                {
                    newNode.ExtraText = string.Format(CultureInfo.CurrentCulture, "({0})", UIStrings.Already_Installed);

                }
                else
                {
                    newNode.ExtraText = string.Empty;
                }
            }
            else if (ProductComponentInstallOption.Replace == installOption)
            {
                newNode = new Node(product.NameAndVersion);
                newNode.ExtraText = string.Empty;
            }
            //if the node is not the top node, 
            //then it is a checkboxnode
            else if (!topNode)
            {
                newNode = new ExtendedCheckBoxNode(product.NameAndVersion);
                var extendedNode = (ExtendedCheckBoxNode)newNode;
                extendedNode.AutoSetParentCheck = false;
                if(installOption == ProductComponentInstallOption.Install)
                    extendedNode.Checked = true;
                
                // Unavailable overrides the default tick: the node is disabled and unchecked
                // whatever the install option says.
                if (product.WarningsSeverity == ProductWarningKey.WarningReason.Unavailable)
                {
                    newNode.Enabled = false;
                    extendedNode.Checked = false;
                    extendedNode.ExtraText = string.Format(CultureInfo.CurrentCulture, "({0})", UIStrings.Unavailable);
                }
                
                //if an ExtendedCheckBoxNode, check whether is enabled and not checked to set this node accordinalty
                if (node is ExtendedCheckBoxNode)
                {
                    var checkCurrentNode = (ExtendedCheckBoxNode) node;
                    if (!checkCurrentNode.Enabled && !checkCurrentNode.Checked)
                    {
                        newNode.Enabled = false;
                        extendedNode.Checked = false;
                    }
                }
                // The handler is attached only after the initial state is set, so building the
                // tree does not run the selection logic.
                extendedNode.CheckedChanged += checkBoxNode_CheckedChanged;
            }
            else
            {
                newNode = new Node(product.NameAndVersion);
            }


            //  Add the ProductGuid to the novenode.
            newNode.Expanded = false;
            // The key is the guid in its default string form, which matches the Guid.ToString()
            // value used by the matching search.
            newNode.Key = product.ProductInstallGuid.ToString();
            newNode.Tag = product;
            node.Items.Add(newNode);

            ///  Add product to selected products if it is not currently there. 
            if (selectedProducts.ContainsKey(product.ProductInstallGuid) == false)
            {
                selectedProducts.Add(product.ProductInstallGuid, product);
            }

            // Child products go into selectedProducts even when their own node is later skipped as
            // a duplicate or left hidden.
            foreach (IProductComponentBase productComponent in product.ProductComponents)
            {
                // Check if the element is a product.
                if (productComponent is ProductComponentProduct)
                {
                    Product entity = (productComponent as ProductComponentProduct).GetEntity();
                    if (selectedProducts.ContainsKey(entity.ProductInstallGuid) == false)
                    {
                        selectedProducts.Add(entity.ProductInstallGuid, entity);
                    }
                    CreateAndAddProductNode(newNode, entity, productComponent.InstallOption, false, showHiddenNodes);
                }
                // Check if the element is a package.
                else if (productComponent is ProductComponentPackage)
                {
                    Package entity = (productComponent as ProductComponentPackage).GetEntity();
                    // Package nodes carry a Package tag and are never checkboxes, so only the
                    // product logic reacts to user clicks.
                    Node node1 = new Node(entity.NameAndVersion){Key = entity.PackageCode.ToString(),Tag = entity};
                    if (showHiddenNodes)
                    {
                        node1.Visible = true;
                        node1.Enabled = false;
                    }
                    else
                    {
                        node1.Visible = false;
                    }
                    node1.Expanded = false;
                    newNode.Items.Add(node1);
                }
            }
        }

        /// <summary>
        /// Method called when a checkbox is checked/unchecked.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Arguments (unused).</param>
        private void checkBoxNode_CheckedChanged(object sender, EventArgs e)
        {
            var node = (CheckBoxNode)sender;
            string key = node.Key;
            bool nodeChecked = node.Checked;

            //  Make sure to try to add all dependents first so the user an feasibly see on the 2nd pass that all Dependents are listed.
            //  Add the Dependants/Prerequisites to the install list..

            var rootNode = items.GetFirstItem();

            //  Make sure that all Nodes with this product are checked.  If errors occur, log and ignore.

            if (rootNode != null)
            {
                // All nodes carrying the same key are updated first, so duplicates in other
                // branches stay in step with the clicked node.
                var success = CheckChangeMatchingNodes(rootNode, key, node.Checked);
                if (!success)
                {
                    // When the matching pass fails, the node is forced back to checked and neither
                    // selectedProducts nor the dependency state is touched.
                    node.Checked = true;
                    return;
                }
                
                var productGuid = ((Product)node.Tag).ProductInstallGuid;

                //  Check to see if this is a product such as the Client for NS Small Biz, which utilizes the generic (e.g. COMPONENT NS Client) in the Product Listing file.
                if (node.ParentItem.Tag != null &&
                    node.ParentItem.Tag is Product &&
                    selectedProducts.ContainsKey(((Product)node.ParentItem.Tag).ProductInstallGuid))
                {
                    //  We need to get the Id of the product and add / remove it from the selectedProducts array so that we install the correct productId.
                    var product = _productfilter.Unfiltered[((Product)node.ParentItem.Tag).ProductInstallGuid];
                    if (product != null)
                    {
                        // The parent entry is taken out while the child is handled and is added
                        // again afterwards, so it ends up holding the instance from the unfiltered
                        // listing.
                        selectedProducts.Remove(product.ProductInstallGuid);
                        if (!nodeChecked)
                        {
                            // The product is read before ItemRemove runs, because ItemRemove
                            // deletes this key from selectedProducts and a later lookup would
                            // throw KeyNotFoundException.
                            var checkSameIdProduct = selectedProducts[productGuid];

                            dependencies_ItemRemove(this, new DependencyItemEventArgs(productGuid));
                            dependencies.ClearDependents(checkSameIdProduct);
                        }
                        else
                        {
                            var filteredProduct = _productfilter.Unfiltered[productGuid];

                            // ItemAdd runs before AddDependencies so that the product itself is
                            // checked and selected before its dependents are added.
                            dependencies_ItemAdd(this, new DependencyItemEventArgs(productGuid));

                            //  But we want only the filtered products to check for dependencies.
                            dependencies.AddDependencies(filteredProduct);
                        }
                        if (selectedProducts.ContainsKey(product.ProductInstallGuid) == false)
                        {
                            selectedProducts.Add(product.ProductInstallGuid, product);
                        } 
                    }
                }
                else
                {
                    if (!nodeChecked)
                    {
                        // The product is read before ItemRemove runs, because ItemRemove deletes
                        // this key from selectedProducts and a later lookup would throw
                        // KeyNotFoundException.
                        var checkSameIdProduct = selectedProducts[productGuid];

                        dependencies_ItemRemove(this, new DependencyItemEventArgs(productGuid));
                        dependencies.ClearDependents(checkSameIdProduct);
                    }
                    else
                    {
                        var filteredProduct = _productfilter.Unfiltered[productGuid];

                        // ItemAdd runs before AddDependencies so that the product itself is
                        // checked and selected before its dependents are added.
                        dependencies_ItemAdd(this,new DependencyItemEventArgs(productGuid));

                        //  But we want only the filtered products to check for dependencies.
                        dependencies.AddDependencies(filteredProduct);
                    }
                }
                //  Check sub-nodes.
                CheckChangeSubNodes(node, nodeChecked);
            }
        }

        void dependencies_ItemRemove(object sender, DependencyItemEventArgs e)
        {
            // All checkbox nodes for the product are unchecked first. Its entry is removed only if
            // that succeeds.
            Guid productGuid = e.ProductGuid;

            //  Need to remove all products with this Guid in all nodes.
            var product = _productfilter.Unfiltered[productGuid];
            var rootNode = items.GetFirstItem();
            var success = CheckChangeMatchingNodes(rootNode, productGuid.ToString(), false);
            if (!success)
            {
                return;
            }

            if (selectedProducts.ContainsKey(productGuid))
            {
                selectedProducts.Remove(productGuid);
            }
        }

        void dependencies_ItemAdd(object sender, DependencyItemEventArgs e)
        {
            Guid productGuid = e.ProductGuid;
            var rootNode = items.GetFirstItem();

            // All checkbox nodes for the product are checked first. Its entry is added only if
            // that succeeds.
            var success = CheckChangeMatchingNodes(rootNode, productGuid.ToString(), true);
            if (!success)
            {
                return;
            }

            var product = _productfilter.Unfiltered[productGuid];
            // The entry is added only if absent, so repeated add events for one guid never throw.
            if (selectedProducts.ContainsKey(productGuid) == false)
            {
                selectedProducts.Add(productGuid, product);
            }  
        }

        /// <summary>
        /// Sets the Checked property of all sub-node checkboxes the specified setting.
        /// </summary>
        /// <param name="item">The base node to start setting the sub-nodes.</param>
        /// <param name="nodeChecked">The value to be set for the Checked property.</param>
        private void CheckChangeSubNodes(SmartItem item, bool nodeChecked)
        {
            SmartItem subitem = item.Items.GetFirstItem();
            while (subitem != null)
            {
                // Children are set before their parent's siblings, so the whole branch is covered
                // depth first.
                if (subitem.Items.Count > 0)
                {
                    CheckChangeSubNodes(subitem, nodeChecked);
                }
                //check if a node is a checkboxnode
                if (subitem is CheckBoxNode)
                {
                    var node = (CheckBoxNode)subitem;
                    node.Checked = nodeChecked;
                }
                subitem = item.Items.GetNextItem(subitem);
            }
        }

        /// <summary>Method used to check/uncheck all nodes with the same key.</summary>
        /// <param name="item">The base node to search for sub-nodes to check/uncheck.</param>
        /// <param name="guid">The guid for the sub-node (The same key should be applied to all nodes where it is utulized).</param>
        /// <param name="itemChecked">The value for which to set the sub-nodes to.</param>
        /// <returns>Returns false if it attempt to deselect a non-existent (or hidden) node.</returns>
        private bool CheckChangeMatchingNodes(SmartItem item, string guid, bool itemChecked)
        {
            // Only nodes tagged with a Product scan their children with an early stop. Any other
            // item, such as the untagged root, visits its children and returns false at the first
            // failure.
            if (item.Tag != null && item.Tag is Product)
            {
                var returnVal = true;
                var subItem = item.Items.GetFirstItem();
                // Scanning stops at the first failure, whether it comes from a nested subtree or a
                // hidden match, so later siblings keep their state.
                while (subItem != null && returnVal != false)
                {
                    if (subItem.Items.Count > 0)
                    {
                        returnVal = CheckChangeMatchingNodes(subItem, guid, itemChecked);
                    }
                    // The same key may occur under several parents, and every checkbox node
                    // carrying it takes the requested state. Package nodes are keyed by
                    // PackageCode, so a product guid never matches them.
                    if (guid == subItem.Key)
                    {
                        //check if a node is a checkboxnode
                        if (subItem is CheckBoxNode)
                        {
                            var node = (CheckBoxNode)subItem;
                            node.Checked = itemChecked;
                        }
                        else // This is a hidden node.
                        {
                            if (!itemChecked)
                            {
                                SimApplicationContext.Current.PromptUser(
                                    MessageBoxSIM.Create(
                                        string.Format(CultureInfo.CurrentCulture, UIStrings.Cannot_Deselect, subItem.Text),
                                        SimSkin.Current.AppName,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error));

                            }
                            returnVal = false;
                            break;
                        }
                    }

                    subItem = item.Items.GetNextItem(subItem);
                }
                return returnVal;
            }
            foreach (SmartItem subItem in item.Items)
            {
                if (!CheckChangeMatchingNodes(subItem, guid, itemChecked))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Utilized to gather the list of products that we will install.
        /// </summary>
        /// <param name="item">Indicates the node where we want to start to search from</param>
        /// <returns>A ProductCollection containing the list of Products to install.</returns>
        private ProductsCollection GetComponentsToInstall(SmartItem item)
        {
            // Only the immediate children of the item are read. Checked checkbox nodes and all
            // non-checkbox nodes are included, and every tag is cast to Product.
            var returnList = new ProductsCollection(ProductsTree.ReturnMode.Normal);
            var subitem = item.Items.GetFirstItem();
            while (subitem != null)
            {
                Product checkProduct = null;
                
                if (subitem is CheckBoxNode)
                {
                    if (((CheckBoxNode) subitem).Checked)
                    {
                        checkProduct = (Product) subitem.Tag;
                    }
                }
                else
                {
                    checkProduct = (Product)subitem.Tag;
                }

                if(checkProduct != null)
                {
                    returnList.Add(checkProduct);
                }


                subitem = item.Items.GetNextItem(subitem);
            }
            return returnList;
        }

        /// <summary>
        /// Event handler for clicking the back button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Unused.</param>
        private void winButtonBack_Click(object sender, EventArgs e)
        {
            NavigateWizard(WizardStepEventArgs.Back);
        }

        /// <summary>
        /// Event handler for clicking the next button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Unused.</param>
        private void winButtonNext_Click(object sender, EventArgs e)
        {
            // The list is cleared and refilled from the tree, and CheckForReplacement reads this
            // same list whenever the tree is rebuilt.
            SimWizardContext.Current.InstallManager.ComponentsToInstall.Clear();
            SimWizardContext.Current.InstallManager.ComponentsToInstall.AddRange(GetComponentsToInstall(items.GetFirstItem()));
            NavigateWizard(WizardStepEventArgs.Next);
        }

        /// <summary>
        /// Event handler for clicking the cancel button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Unused.</param>
        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            if (winButtonCancel.DialogResult == DialogResult.Cancel)
            {
                //We do not want the dialog to close, however. 
                //This ensures that proper cleanup will be done to allow the wizard to continue 
                //from this view.
                winButtonCancel.DialogResult = DialogResult.None;
                ParentForm.DialogResult = DialogResult.None;
            }

            NavigateWizard(WizardStepEventArgs.Cancel);
        }

        /// <summary>
        /// Event handler for when the user presses the shortcut to expose the hidden nodes.
        /// </summary>
        public void ToggleHiddenComponents()
        {
            // The tree is rebuilt from the install list, so the user's tick changes are not
            // carried over to the new nodes.
            showHidden = !showHidden;

            //  Clear selection.
            items = smartOptionListProducts.Items;
            items.Clear();

            //  Choose node type to add.
            Node node = null;
            if (showHidden)
            {
                node = new Node(UIStrings.Products_And_Packages);
            }
            else
            {
                node = new Node(UIStrings.Products);
            }

            //  Assemble product/component/package list.
            node.Items.Clear();
            CreateAndAddNodes(node, showHidden);

            items.Add(node);
        }

        /// <summary>
        /// Recursive method that checks to see if any products to install are suppression products.  In which case they are added.
        /// </summary>
        /// <param name="productToCheck">The product to check</param>
        /// <returns>The product that we want to install.</returns>
        private Product CheckForReplacement(Product productToCheck)
        {
            // The last match found wins. Installed products are checked after the install list, so
            // a superseding installed product overrides one found there.
            var replacedProduct = productToCheck;

            foreach (var product in SimWizardContext.Current.InstallManager.ComponentsToInstall)
            {
                var productToInstall = product;

                if(Dependencies.IsInProductSupersedenceTree(productToInstall, productToCheck))
                {
                    // The result is followed recursively, so a chain where A is superseded by B
                    // and B by C resolves A to C.
                    replacedProduct = CheckForReplacement(productToInstall);
                }
                else
                {
                    //  Check to see if a product Component is in the Product Superseedence tree.
                    var components = productToInstall.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
                    foreach (var component in components)
                    {
                        var componentToInstall = component;

                        if (Dependencies.IsInProductSupersedenceTree(componentToInstall, productToCheck))
                        {
                            replacedProduct = CheckForReplacement(componentToInstall);
                        }
                    }
                }
            }

            //  Check to see if any products that are already installed are in the Product Supercedence Tree.
            foreach (var product in _installedProducts.Values)
            {
                var productToInstall = product;

                if (Dependencies.IsInProductSupersedenceTree(productToInstall, productToCheck))
                {
                    replacedProduct = CheckForReplacement(productToInstall);
                }
            }

            return replacedProduct;
        }
    }
}
