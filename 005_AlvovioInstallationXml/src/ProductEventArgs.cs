using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// This class defines event arguments for Product events.
    /// </summary>
    public class ProductEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so the product an event carries cannot be swapped after construction.
        /// </summary>
        private readonly Product _product;

        /// <summary>
        /// Construct from the reference to the product.
        /// </summary>
        /// <param name="product"></param>
        public ProductEventArgs(Product product)
        {
            // Rejecting null up front lets handlers read Product without checking it.
            if (product == null) throw new ArgumentNullException("product");

            _product = product;
        }

        /// <summary>
        /// The product event refers to.
        /// </summary>
        public Product Product { get { return _product; } }
    }
}
