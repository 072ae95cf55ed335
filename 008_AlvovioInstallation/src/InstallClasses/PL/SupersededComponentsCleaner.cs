/*
 * Replaces every selected product with the newest product that supersedes it, searching the
 * selection, the selection's nested product components and the installed products, and returns a
 * new collection. Callers assign Components and InstalledProducts before calling
 * RemoveSupersededComponents; both start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.PL
{
    class SupersededComponentsCleaner
    {

        /// <summary>
        /// Both fields default to empty, so a call made before the setters run returns an empty
        /// collection.
        /// </summary>
        private Dictionary<Guid, Product> _installedProducts = new Dictionary<Guid, Product>();
        private ProductsCollection _componentSelection = new ProductsCollection(ProductsTree.ReturnMode.Normal);

        public ProductsCollection Components { set { _componentSelection = value; } }
        public Dictionary<Guid, Product> InstalledProducts { set { _installedProducts = value; } }

        /// <summary>
        /// The input is not modified; the result follows the enumeration order of the selection.
        /// </summary>
        internal ProductsCollection RemoveSupersededComponents()
        {
            ProductsCollection retVal = new ProductsCollection(ProductsTree.ReturnMode.Normal);
            foreach (Product product in _componentSelection)
            {
                AddProduct(product, retVal);
            }
            return retVal;
        }

        private Product AddProduct(Product product, ProductsCollection finalComponentsToInstall)
        {
            product = CheckForReplacement(product);

            finalComponentsToInstall.Add(product);

            return product;
        }

        /// <summary>
        /// Replacement is followed transitively; among selected products the newest match is kept,
        /// and an installed match overrides it, so installed products win over selected ones. A
        /// chain that loops back on itself, with versions rising at each step, cannot form,
        /// because every step must strictly raise the version.
        /// </summary>
        private Product CheckForReplacement(Product productToCheck)
        {
            // For example, if selected A 1.0 is superseded by B 2.0 and B by C 3.0, then A
            // resolves through B to C. Each version string is parsed by Version, which throws on
            // malformed text.
            Product productToBeReturned = productToCheck;
            foreach (Product component in _componentSelection)
            {
                if (component.ContainsInSupersedes(productToCheck.ProductInstallGuid) &&
                    (new Version(productToCheck.Version) < new Version(component.Version)))
                {
                    Product candidate = CheckForReplacement(component);
                    if (new Version(candidate.Version) > new Version(productToBeReturned.Version))
                        productToBeReturned = candidate;
                }
                else
                {
                    // Nested product components are searched only when the top-level component did
                    // not itself qualify.
                    foreach (ProductComponentProduct pcProduct in component.ProductComponents.OfType<ProductComponentProduct>())
                    {
                        Product productme = pcProduct.GetEntity();
                        if (productme.ContainsInSupersedes(productToCheck.ProductInstallGuid) &&
                            (new Version(productToCheck.Version) < new Version(productme.Version)))
                        {
                            Product nestedCandidate = CheckForReplacement(productme);
                            if (new Version(nestedCandidate.Version) > new Version(productToBeReturned.Version))
                                productToBeReturned = nestedCandidate;
                        }
                    }
                }
            }
            foreach (var installedpro in _installedProducts.Values)
            {
                if (installedpro.ContainsInSupersedes(productToCheck.ProductInstallGuid) &&
                    (new Version(productToCheck.Version) < new Version(installedpro.Version)))
                {
                    // The replacement here is not compared with the current best, so the last
                    // qualifying installed product in dictionary enumeration decides.
                    productToBeReturned = CheckForReplacement(installedpro);
                }
            }
            
            return productToBeReturned;
        }

    }
}
