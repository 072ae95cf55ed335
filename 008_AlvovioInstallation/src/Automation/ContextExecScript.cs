/*
 * Defines the XML shape of an automation script that lists products to install: an aimContextExec
 * root whose productsToInstall element holds productGuid elements, each carrying a GUID as its
 * text.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
namespace Alvovio.Installation.Automation
{
    [Serializable]
    [XmlRoot("aimContextExec")]
    public class ContextExecScript
    {
        [XmlArray("productsToInstall")]
        [XmlArrayItem("productGuid")]
        public List<ProductGuid> ProductsToInstall
        {
            get { return _productsToInstall; }
            set { _productsToInstall = value; }
        }

        List<ProductGuid> _productsToInstall = new List<ProductGuid>();

    }

    [Serializable]
    public class ProductGuid
    {
        /// <summary>
        /// Lets XmlSerializer create instances while reading a script.
        /// </summary>
        public ProductGuid() { }

        public ProductGuid(string guid)
        {
            // Parses the string as a GUID, throwing for null or badly formatted input.
            _productGuid = new Guid(guid);
        }

        public ProductGuid(Guid guid)
        {
            _productGuid = guid;
        }
        Guid _productGuid;
        [XmlText]
        public Guid Value
        {
            get { return _productGuid; }
            set { _productGuid = value; }
        }
    }
}
