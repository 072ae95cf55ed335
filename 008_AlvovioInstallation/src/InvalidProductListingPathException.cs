using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Thrown when a product listing path does not name a product listing file.
    /// </summary>
    public class InvalidProductListingPathException : Exception
    {
        public InvalidProductListingPathException(String message)
            : base(message)
        {
        }
    }
}
