/*
 * Pairs a product with a text describing its relation and a reason it is disabled.
 * DependentProductChain collects these keyed by GUID and adds no members of its own.
 */
using System.Collections.Generic;
using Alvovio.Installation.Xml;
using System;

namespace Alvovio.Installation
{
    internal class DependentProduct
    {
        public Product Product;
        public string DependencyInfo;
        public string DisabledReason; // installed, selected, unavailable
        public DependentProduct(Product p, string relationInfo, string disabledReason)
        {
            this.Product = p;
            this.DependencyInfo = relationInfo;
            this.DisabledReason = disabledReason;
        }
    }

    internal class DependentProductChain : Dictionary<Guid,DependentProduct>
    {
    }
}
