/*
 * Holds the settings for an automated (silent) run and maps them to and from a "simConfig" XML
 * file. Load reads the file with XmlSerializer and runs SimConfigurationValidator on the result;
 * on any failure it logs the error and returns null. Save serializes into memory and passes that
 * XML through XmlCommentSerializer before writing the file. ResolveLoadedConfiguration runs on a
 * loaded instance: it fills in the Guid of each product that was given only by name, using the
 * product listing from SimApplicationContext. The other classes are plain data holders, each tied
 * to an XML element or attribute.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;

namespace Alvovio.Installation.Automation
{
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Serialization;
    using System.IO;

    using Alvovio.Installation.Context;
    using Alvovio.Installation.Logging;
    using Alvovio.Installation.Xml;

    using WizardMode = Alvovio.Installation.Context.WizardProcess.WizardMode;

    /// <summary>
    /// Root of the document: the XmlRoot name is "simConfig", and each public property below
    /// becomes a child element named by its XmlElement or XmlArray attribute.
    /// </summary>
    [Serializable]
    [XmlRoot("simConfig")]
    public class SimConfiguration
    {
        /// <summary>
        /// Load SimConfiguration for specified configuration file.
        /// </summary>
        /// <param name="configfile">pathname to simConfiguration file.</param>
        /// <returns>SimConfiguration instance or null</returns>
        public static SimConfiguration Load(string configfile)
        {
            // Every exception lands in the catch below: a missing file, malformed XML, or an
            // exception thrown by AssertSettings. Callers therefore get null, never an exception,
            // and must check for it.
            try
            {
                LogActivity.ReportInfo("Loading SimConfiguration specified at '" + configfile + "'");
                XmlSerializer ser = new XmlSerializer(typeof(SimConfiguration));
                using (TextReader reader = new StreamReader(configfile))
                {
                    SimConfiguration configuration = (SimConfiguration)ser.Deserialize(reader);
                    SimConfigurationValidator validator = new SimConfigurationValidator();
                    // Validation sees the object just as it was deserialized, before
                    // ResolveLoadedConfiguration runs. At this point, entries given only by name
                    // still hold Guid.Empty.
                    validator.AssertSettings(configuration);
                    Output.ReportInfo("Loaded SimConfiguration '" + configfile + "'");
                    LogActivity.ReportInfo("SimConfiguration Loaded Successfully");
                    // Returning inside the using block still disposes the reader before the value
                    // reaches the caller.
                    return configuration;
                }
            }
            catch (Exception ex)
            {
                // The Output message only names the file; the exception itself goes to
                // LogActivity.
                Output.ReportInfo("Failed to load SimConfiguration '" + configfile + "'");
                LogActivity.ReportException("SimConfiguration failed to load", ex);
                return null;
            }
        }

        /// <summary>
        /// Save SimConfiguration for specified file
        /// </summary>
        /// <param name="file">pathname to simConfiguration file.</param>
        /// <returns>True if succeeded</returns>
        public bool Save(string file)
        {
            // Errors are reported through the bool result, never thrown: false means something in
            // the try block threw and the failure was logged.
            try
            {
                LogActivity.ReportInfo("Saving SimConfiguration to '" + file + "'");
                XmlSerializer ser = new XmlSerializer(typeof(SimConfiguration));
                // Serializing into memory rather than straight to the file lets the XML be
                // post-processed first. Nothing touches the target file until the Save call below.
                using (MemoryStream ms = new MemoryStream())
                {
                    ser.Serialize(ms, this);
                    // Serialize leaves the stream position at the end, so without this rewind
                    // InsertXmlComments would read nothing.
                    ms.Seek(0, SeekOrigin.Begin);
                    XmlCommentSerializer commentser = new XmlCommentSerializer(typeof(SimConfiguration));
                    // The file is written only here. If serialization or comment insertion fails
                    // earlier, an existing file at that path is left as it was.
                    commentser.InsertXmlComments(ms).Save(file);
                    Output.ReportInfo("Saved SimConfiguration '" + file + "'");
                    LogActivity.ReportInfo("SimConfiguration Saved Successfully");
                }
                // Reached only after the file was written without an exception.
                return true;
            }
            catch (Exception ex)
            {
                Output.ReportInfo("Failed to save SimConfiguration '" + file + "'");
                LogActivity.ReportException("SimConfiguration failed to save", ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces name-only product entries with their Guids, in place. A null config does
        /// nothing. Without a product listing path, it returns at once and leaves Guid.Empty
        /// entries unresolved. Unlike Load and Save, failures are rethrown to the caller.
        /// </summary>
        internal static void ResolveLoadedConfiguration(SimConfiguration config)
        {
            Output.ReportInfo("ResolveLoadedConfiguration");
            if (config == null)
            {
                return;
            }
            // Resolving names needs a product listing, so a downloadConfig with a productListing
            // path is a precondition. Otherwise nothing is looked up.
            if (config.DownloadConfig == null || config.DownloadConfig.ProductListing == null
                || string.IsNullOrEmpty(config.DownloadConfig.ProductListing.Path))
            {
                LogActivity.ReportInfo("ResolveLoadedConfiguration: PL is not defined in config");
                return;
            }
            // The product list is fetched once, before the loop, and every name lookup searches
            // the same sequence.
            IEnumerable<Product> products = Alvovio.Installation.Context.SimApplicationContext.Current.ProductListingManager.GetProducts(true);
            foreach (ProductInstallGuid product in config.Products)
            {
                // Entries that already carry a Guid are left as they are. Only entries still at
                // Guid.Empty, the value set by the parameterless ProductInstallGuid constructor,
                // are looked up by their name attribute.
                if (product.Value != Guid.Empty) continue;
                Output.ReportInfo("ResolveLoadedConfiguration: Product defined by name detected - " + product.ProductName);
                try
                {
                    // An entry with neither a Guid nor a name cannot be resolved. The exception is
                    // logged and rethrown by the catch below, which stops the loop; entries
                    // resolved before it keep their new Guids.
                    if (string.IsNullOrEmpty(product.ProductName))
                    {
                        throw new InvalidDataException("Invalid product configuration was specified in config.");
                    }
                    // Names match DefinitionName with an invariant-culture, case-insensitive
                    // comparison, so "myproduct" finds a product defined as "MyProduct". If the
                    // listing has duplicates, the first match wins.
                    Product foundProduct = products.FirstOrDefault(x => x.DefinitionName.Equals(product.ProductName, StringComparison.InvariantCultureIgnoreCase));
                    if (foundProduct == null)
                    {
                        throw new InvalidDataException("InvalidFailed to locate specified product in PL:" + product.ProductName);
                    }
                    Output.ReportInfo("ResolveLoadedConfiguration: Product defined by name - " + product.ProductName + " found with guid " + foundProduct.ProductInstallGuid);
                    // This changes the entry inside config.Products itself, so later users of the
                    // list see the resolved Guid.
                    product.Value = foundProduct.ProductInstallGuid;
                    // Only the first platform product resolved here sets PlatformGuidForUpgrade,
                    // and only when the XML did not already set it. Later platform products do not
                    // overwrite it. The new entry copies the Guid and comment but not the product
                    // name.
                    if ((config.PlatformGuidForUpgrade == null) 
                        && foundProduct.IsPlatform)
                    {
                        config.PlatformGuidForUpgrade = new ProductInstallGuid(foundProduct.ProductInstallGuid.ToString(), product.Comment);
                    }
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("ResolveLoadedConfiguration: failed to resolve incorrectly defined product.", ex);
                    // A bare throw keeps the original exception and stack trace for the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Serialized as an element whose text is the command and whose "products" attribute
        /// selects the scope, for example &lt;operation
        /// products="AllProducts"&gt;Uninstall&lt;/operation&gt;.
        /// </summary>
        [XmlCommentAttribute("The automation operation that must be specified (optional, unless running silent process)- Valid options are \r\n'Install', 'Repair', 'CreatePackage', 'DownloadLicenses', and 'Uninstall'.  To specify the product(s) that this \r\noperation should be performed on, set the 'products' attribute.  Valid products attribute options are 'SpecifiedProducts' and 'AllProducts'.\r\nSpecifiedProducts requires that you populate the <products> node with applicable productInstallGuids for the operation. AllProducts will \r\nautomatically select everything in the current product listing.  All products option cannot be used with 'Install' operation (all available\r\nproducts cannot be selected for install)")]
        [XmlElement("operation")]
        public AutomationOperation AutomationOperation { get; set; }

        [XmlCommentAttribute("The automation operation to upgrade platform")]
        [XmlElement("UpgradePlatform")]
        public ProductInstallGuid PlatformGuidForUpgrade { get; set; }

        /// <summary>
        /// Starts as an empty list, so code that builds a configuration by hand can add entries
        /// without a null check. ResolveLoadedConfiguration walks this list and reads each entry's
        /// name attribute.
        /// </summary>
        [XmlCommentAttribute("This is the list of products that corresponds with the automation operation (optional)- Note that the automation operation 'products' attribute\r\nshould be set to 'SpecifiedProducts' for this list to be applicable.  Also, if dependencies are not listed and in explicit order, the latest versions of \r\nrequired dependencies will be automatically selected for you")]
        [XmlArray("products")]
        [XmlArrayItem("productInstallGuid")]
        public List<ProductInstallGuid> Products { get; set; } = new List<ProductInstallGuid>();

        /// <summary>
        /// A separate list of plain strings under productNames/name. ResolveLoadedConfiguration
        /// does not read it; names it resolves come from the name attribute on productInstallGuid
        /// entries.
        /// </summary>
        [XmlCommentAttribute("This is the list of products that corresponds with the automation operation (optional)- Note that the automation operation 'products' attribute\r\nshould be set to 'SpecifiedProducts' for this list to be applicable.  Also, if dependencies are not listed and in explicit order, the latest versions of \r\nrequired dependencies will be automatically selected for you")]
        [XmlArray("productNames")]
        [XmlArrayItem("name")]
        public List<string> ProductNames { get; set; } = new List<string>();

        [XmlCommentAttribute("This is the list of optional installs (LanguagePacks, DocumentationPacks and MigrationWizard) that corresponds with the automation operation (optional)- Note that the automation operation 'products' attribute\r\nshould be set to 'SpecifiedProducts' for this list to be applicable. ")]
        [XmlElement("optionalInstalls")]
        public OptionalInstalls OptionalInstalls { get; set; }

        [XmlCommentAttribute("The directory where licenses can be found to apply to the certificate store (optional)")]
        [XmlElement("licensesToApply")]
        public LicensingConfig LicensingConfig { get; set; }

        [XmlCommentAttribute("The directory where package build output will be written (optional)- omitting this will use current default settings")]
        [XmlElement("packageDestinationPath")]
        public string PackageDestinationPath { get; set; }

        /// <summary>
        /// Takes the place of the obsolete installPath inside nsConfig; both elements are still
        /// read from XML.
        /// </summary>
        [XmlCommentAttribute("The directory for product installations (optional)- omitting this will use current default settings")]
        [XmlElement("installPath")]
        public string InstallPath { get; set; }

        [XmlCommentAttribute("The download information (optional)- omitting this section will cause SIM to use current default settings")]
        [XmlElement("downloadConfig")]
        public DownloadConfig DownloadConfig { get; set; }

        [XmlCommentAttribute("The NS configuration information that must be specified if installing the platform (optional, unless running silent process)")]
        [XmlElement("nsConfig")]
        public NsConfig NsConfig { get; set; }

        [XmlCommentAttribute("The KMS keys information that must be specified for storing the backup path and password")]
        [XmlElement("kmsKeyConfig")]
        public KmsKeyConfig KmsKeyConfig { get; set; }
        
        [XmlCommentAttribute("The ITA configuration information that must be specified if installing the platform (optional, unless running silent process)")]
        [XmlElement("itaConfig")]
        public ITAConfig ItaConfig { get; set; }
    }

    /// <summary>
    /// When the "products" attribute is absent, the field initializer keeps the scope at
    /// SpecifiedProducts.
    /// </summary>
    [Serializable]
    public class AutomationOperation
    {
        private WizardMode _command;
        private AutomationProducts _products = AutomationProducts.SpecifiedProducts;
        public AutomationOperation()
        { }
        [XmlAttribute("products")]
        public AutomationProducts Products
        {
            get { return _products; }
            set { _products = value; }
        }
        /// <summary>
        /// XmlText puts the WizardMode value in the element body as the enum member name, not as a
        /// child element.
        /// </summary>
        [XmlText]
        public WizardMode Command
        {
            get { return _command; }
            set { _command = value; }
        }
    }

    /// <summary>
    /// Holds download settings for the session. The three-argument constructor sets only the
    /// listing, repository path and proxy; the license store path and trade compliance settings
    /// stay null, and Repositories stays an empty list.
    /// </summary>
    [Serializable]
    public class DownloadConfig
    {
        private ProductListing _productListing;
        private ProxyConfig _proxyConfig;
        private string _repositoryPath;
        private string _licenseStorePath;
        private TradeComplianceConfig _tcconfig;
        /// <summary>
        /// Initialized to an empty list so a DownloadConfig built in code has a usable Repositories
        /// collection.
        /// </summary>
        private List<Repository> _repositories = new List<Repository>();
        public DownloadConfig()
        { }
        public DownloadConfig(ProductListing plinfo, string repositoryPath, ProxyConfig proxy)
        {
            _productListing = plinfo;
            _repositoryPath = repositoryPath;
            _proxyConfig = proxy;
        }

        /// <summary>
        /// ResolveLoadedConfiguration requires this element and a non-empty Path inside it before
        /// it resolves product names.
        /// </summary>
        [XmlCommentAttribute("The product listing information for the product listing that will be used for this session (required for downloadConfig)")]
        [XmlElement("productListing")]
        public ProductListing ProductListing
        {
            get { return _productListing; }
            set { _productListing = value; }
        }

        [XmlCommentAttribute("The location where the packages will be downloaded on the local machine for this session (optional)- omitting this will use current default settings")]
        [XmlElement("localRepositoryPath")]
        public string LocalRepositoryPath
        {
            get { return _repositoryPath; }
            set { _repositoryPath = value; }
        }

        [XmlCommentAttribute("The directory where the requested product licenses will be downloaded on the local machine for this session (optional)- omitting this will use current default settings")]
        [XmlElement("localLicenseStorePath")]
        public string LocalLicenseStorePath
        {
            get { return _licenseStorePath; }
            set { _licenseStorePath = value; }
        }

        [XmlCommentAttribute("The TradeCompliance parameters that are required for downloading products (optional)- omitting this will use the current default settings")]
        [XmlElement("tradeComplianceConfig")]
        public TradeComplianceConfig TradeComplianceConfig 
        {
            get { return _tcconfig; }
            set { _tcconfig = value; }
        }

        [XmlCommentAttribute("The proxy configuration parameters if using a proxy server to be used for this session (optional)- omitting this will use the current default settings")]
        [XmlElement("proxyConfig")]
        public ProxyConfig ProxyConfig
        {
            get { return _proxyConfig; }
            set { _proxyConfig = value; }
        }

        [XmlCommentAttribute("The repository credentials that you may need to add if you are referencing a product listing \r\nthat points to a protected/non-public location (optional)")]
        [XmlArray("repositories")]
        [XmlArrayItem("repository")]
        public List<Repository> Repositories
        {
            get { return _repositories; }
            set { _repositories = value; }
        }
    }

    /// <summary>
    /// Groups the server settings: credentials, SQL Server, email and web. The five-argument
    /// constructor fills every field, including the obsolete install path.
    /// </summary>
    [Serializable]
    public class NsConfig
    {
        private string _installPath;
        private Credentials _nsServerCredentials;
        private SqlServerConfig _sqlServer;
        private EmailConfig _eMail;
        private WebConfig _web;
        public NsConfig()
        { }
        public NsConfig(string installpath, Credentials nsCredentials, EmailConfig emailconfig, SqlServerConfig sqlconfig, WebConfig webconfig)
        {
            _installPath = installpath;
            _nsServerCredentials = nsCredentials;
            _eMail = emailconfig;
            _sqlServer = sqlconfig;
            _web = webconfig;
        }

        /// <summary>
        /// Keeps its XmlElement mapping, so older files with installPath under nsConfig still
        /// deserialize. Code that reads it in C# gets an obsolete warning.
        /// </summary>
        [Obsolete("Use InstallPath property on SimConfiguration instead")]
        [XmlElement("installPath")]
        public string InstallPath
        {
            get { return _installPath; }
            set { _installPath = value; }
        }

        [XmlCommentAttribute("The NS application identity credentials (required for nsConfig)")]
        [XmlCommentAttribute("Set 'encryptedPassword' attribute to false to specify clear credentials")]
        [XmlElement("nsServerCredentials")]
        public Credentials NsServerCredentials
        {
            get { return _nsServerCredentials; }
            set { _nsServerCredentials = value; }
        }

        [XmlCommentAttribute("The NS email notification configuration (optional)")]
        [XmlElement("eMail")]
        public EmailConfig EMailConfig
        {
            get { return _eMail; }
            set { _eMail = value; }
        }

        [XmlCommentAttribute("The SQL Server configuration information (required for nsConfig)")]
        [XmlElement("sqlServer")]
        public SqlServerConfig SqlServerConfig
        {
            get { return _sqlServer; }
            set { _sqlServer = value; }
        }

        [XmlCommentAttribute("The web configuration information (required for nsConfig)")]
        [XmlElement("webConfig")]
        public WebConfig WebSiteConfig
        {
            get { return _web; }
            set { _web = value; }
        }
    }

    /// <summary>
    /// Wraps a single PersonalInformation element; it stays null when the XML omits
    /// personalInformation.
    /// </summary>
    [Serializable]
    public class TradeComplianceConfig
    {
        private PersonalInformation _pinfo;

        public TradeComplianceConfig()
        { }

        [XmlCommentAttribute("The personal information required for trade compliance (required for tradeComplianceConfig)")]
        [XmlElement("personalInformation")]
        public PersonalInformation PersonalInfo
        {
            get { return _pinfo; }
            set { _pinfo = value; }
        }
    }

    /// <summary>
    /// Serialized as an element whose text is the Guid, with optional "comment" and "name"
    /// attributes. The name lets a file refer to a product before its Guid is known.
    /// </summary>
    [Serializable]
    public class ProductInstallGuid
    {
        public ProductInstallGuid()
        {
            // Guid.Empty is the marker ResolveLoadedConfiguration uses to decide that an entry
            // still needs lookup by name.
            Value = Guid.Empty;
        }

        public ProductInstallGuid(string guid, string comment)
        {
            // new Guid throws on a null or badly formatted string. ResolveLoadedConfiguration
            // passes the ToString of an existing Guid, which always parses back to the same value.
            Value = new Guid(guid);
            Comment = comment;
        }

        [XmlText]
        public Guid Value { get; set; }

        [XmlAttribute("comment")]
        public string Comment { get; set; }

        [XmlAttribute("name")]
        public string ProductName { get; set; }
    }

    /// <summary>
    /// Three bool attributes; any attribute missing from the XML leaves its flag at false.
    /// </summary>
    [Serializable]
    public class OptionalInstalls
    {
        private bool _migration;
        private bool _docs;
        private bool _langSupport;
        public OptionalInstalls()
        { }
        /// <summary>
        /// Backed by _langSupport. The backing field names do not match the attribute names, so
        /// check the getter before changing one.
        /// </summary>
        [XmlAttribute("languagePacks")]
        public bool LanguagePacks
        {
            get { return _langSupport; }
            set { _langSupport = value; }
        }
        [XmlAttribute("documentationPacks")]
        public bool DocumentationPacks
        {
            get { return _docs; }
            set { _docs = value; }
        }
        [XmlAttribute("migrationWizard")]
        public bool MigrationWizard
        {
            get { return _migration; }
            set { _migration = value; }
        }
    }

    /// <summary>
    /// Uses public fields rather than properties. Each starts as an empty string, so elements
    /// absent from the XML read as "" rather than null.
    /// </summary>
    [Serializable]
    public class PersonalInformation
    {
        [XmlElement("organization")]
        public string CompanyName = string.Empty;

        [XmlElement("firstName")]
        public string FirstName = string.Empty;

        [XmlElement("lastName")]
        public string LastName = string.Empty;

        [XmlElement("email")]
        public string Email = string.Empty;

        [XmlElement("address1")]
        public string Address1 = string.Empty;

        [XmlElement("address2")]
        public string Address2 = string.Empty;

        [XmlElement("country")]
        public string CountryName = string.Empty;

        [XmlElement("city")]
        public string City = string.Empty;

        [XmlElement("stateProvince")]
        public string StateProvinceName = string.Empty;

        [XmlElement("zipCode")]
        public string ZipCode = string.Empty;

        [XmlElement("phone")]
        public string Phone = string.Empty;
    }
}
