using System;
using System.Collections.Generic;
using System.IO;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product listing: the products offered, keyed by install GUID, with their packages,
    /// the EULA texts they name and the filters they belong to.
    /// </summary>
    [Serializable]
    public class ProductListing
    {
        #region Private Fields

        private readonly Dictionary<Guid, Product> _products = new Dictionary<Guid, Product>();
        private readonly Dictionary<Guid, Package> _packages = new Dictionary<Guid, Package>();
        private readonly Dictionary<string, BaseEula> _baseEulas = new Dictionary<string, BaseEula>(StringComparer.OrdinalIgnoreCase);
        private readonly FilterCollection _filters = new FilterCollection();

        #endregion

        #region Properties

        public IDictionary<Guid, Product> Products
        {
            get { return _products; }
        }

        public FilterCollection Filters
        {
            get { return _filters; }
        }

        /// <summary>
        /// The packages of the listing, keyed by package code.
        /// </summary>
        internal IDictionary<Guid, Package> Packages
        {
            get { return _packages; }
        }

        internal IDictionary<string, BaseEula> BaseEulas
        {
            get { return _baseEulas; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Read a listing from a file, zipped (.pl.xml.zip) or plain; package repository paths
        /// given relative are taken relative to the file's folder.
        /// </summary>
        public static PartialProductListing Load(string path)
        {
            string fullPath = Path.GetFullPath(path);
            using (Stream stream = File.OpenRead(fullPath))
            {
                return ProductListingReader.Read(stream, fullPath, Path.GetDirectoryName(fullPath));
            }
        }

        /// <summary>
        /// Read a listing from a stream, zipped or plain; relative repository paths are taken
        /// relative to baseDirectory.
        /// </summary>
        public static PartialProductListing Load(Stream stream, string baseDirectory)
        {
            string fullDirectory = Path.GetFullPath(baseDirectory);
            return ProductListingReader.Read(stream, fullDirectory, fullDirectory);
        }

        /// <summary>
        /// The base EULA of this listing with the same definition name, added as a copy when
        /// this listing lacks it.
        /// </summary>
        public BaseEula CloneBaseEula(BaseEula source)
        {
            if (source == null)
            {
                return null;
            }
            BaseEula eula;
            if (!_baseEulas.TryGetValue(source.DefinitionName, out eula))
            {
                eula = new BaseEula(source.DefinitionName, source.Text);
                _baseEulas.Add(eula.DefinitionName, eula);
            }
            return eula;
        }

        #endregion
    }
}
