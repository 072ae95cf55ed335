/*
 * Turns a product listing stream, plain or zipped, into a PartialProductListing. Read buffers the
 * input through OpenListing, checks the root, then fills the listing in a fixed order:
 * listing-level EULA texts, packages keyed by package code, products keyed by install GUID, and
 * finally each product's components. The order matters because a product's <eula> takes its base
 * text from the EULAs already read, and components copy name and version from products and
 * packages. Every attribute goes through Value<T>, and localized texts go through ReadLocalized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Reads the product listing XML, zipped or plain:
    /// &lt;productListing&gt; holds &lt;eula name&gt; texts, &lt;package&gt; and &lt;product&gt;
    /// elements. Plain values are attributes; texts are elements, localized ones repeated with
    /// a lang attribute. Products name their packages, component products and related products
    /// by GUID.
    /// </summary>
    internal static class ProductListingReader
    {
        #region Public Methods

        /// <summary>
        /// The whole stream is read. source labels the result, and baseDirectory anchors relative
        /// package repository paths.
        /// </summary>
        public static PartialProductListing Read(Stream stream, string source, string baseDirectory)
        {
            XDocument document;
            using (Stream xml = OpenListing(stream))
            {
                document = XDocument.Load(xml);
            }
            XElement root = document.Root;
            // Only the local name is compared, so a root in any XML namespace passes, while the
            // child lookups below use names without a namespace.
            if (root.Name.LocalName != "productListing")
            {
                throw new XmlValidationException(string.Format("<{0}> is not a product listing; <productListing> expected.", root.Name.LocalName));
            }

            PartialProductListing pl = new PartialProductListing(source);
            foreach (XElement e in root.Elements("eula"))
            {
                // name is required because it is the key that product <eula base> attributes refer
                // to.
                string name = Value<string>(e, "name", null, true);
                pl.BaseEulas[name] = new BaseEula(name, e.Value);
            }
            foreach (XElement e in root.Elements("package"))
            {
                Package package = ReadPackage(e, pl, baseDirectory);
                pl.Packages[package.PackageCode] = package;
            }
            // Each product is kept with its element so the second pass can read its <component>
            // children.
            List<KeyValuePair<Product, XElement>> products = new List<KeyValuePair<Product, XElement>>();
            foreach (XElement e in root.Elements("product"))
            {
                Product product = ReadProduct(e, pl);
                pl.Products[product.ProductInstallGuid] = product;
                products.Add(new KeyValuePair<Product, XElement>(product, e));
            }
            // Components are read once every product and package is known, since they take
            // their names and versions from the entities they refer to.
            foreach (KeyValuePair<Product, XElement> p in products)
            {
                // For example, a component that names a product further down the file can only be
                // resolved here.
                ReadComponents(p.Key, p.Value, pl);
            }
            return pl;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The XML of the listing: the stream itself, or the first .xml entry of a zip file.
        /// </summary>
        private static Stream OpenListing(Stream stream)
        {
            // The input is copied to memory so its first two bytes can be checked and then re-read
            // from the start.
            MemoryStream buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            // Zip files begin with the bytes PK. Anything else, including input shorter than two
            // bytes, is passed on as XML, and XDocument.Load rejects what is not a document.
            if (buffer.Length < 2 || buffer.ReadByte() != 'P' || buffer.ReadByte() != 'K')
            {
                buffer.Position = 0;
                return buffer;
            }
            buffer.Position = 0;
            // Disposing the archive also disposes buffer, so the entry is copied into a separate
            // stream that outlives it.
            using (ZipArchive zip = new ZipArchive(buffer, ZipArchiveMode.Read))
            {
                // The first .xml entry in archive order wins, whatever its subfolder or letter
                // case, as with data/Listing.XML; other entries are ignored.
                ZipArchiveEntry entry = zip.Entries.FirstOrDefault(z => z.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    throw new XmlValidationException("The zipped product listing holds no .xml file.");
                }
                MemoryStream xml = new MemoryStream();
                using (Stream entryStream = entry.Open())
                {
                    entryStream.CopyTo(xml);
                }
                xml.Position = 0;
                return xml;
            }
        }

        private static Package ReadPackage(XElement e, ProductListing pl, string baseDirectory)
        {
            // version is required and parsed as a Version. With only two parts Build is -1, so
            // Math.Max stores 0: 7.5 becomes 7, 5, 0, and a fourth part is dropped.
            Version version = Value<Version>(e, "version", null, true);
            // definitionName, packageCode and fileName are required, and the other attributes fall
            // back to the defaults given here when absent.
            Package package = new Package(Value<string>(e, "definitionName", null, true),
                version.Major, version.Minor, Math.Max(version.Build, 0), Value(e, "packageCode", Guid.Empty, true), pl)
            {
                ProductCode = Value(e, "productCode", Guid.Empty, false),
                UpgradeCode = Value(e, "upgradeCode", Guid.Empty, false),
                ProductGuid = Value(e, "productGuid", Guid.Empty, false),
                FileName = Value<string>(e, "fileName", null, true),
                FileSize = Value(e, "fileSize", 0L, false),
                FileHash = Value(e, "fileHash", string.Empty, false),
                PackageLocation = Value(e, "packageLocation", string.Empty, false),
                PLArchitecture = Value(e, "architecture", ProcessorType.Any, false),
                DoNotExecute = Value(e, "doNotExecute", false, false),
                RequireLicense = Value(e, "requireLicense", false, false),
                CreatedDate = Value(e, "createdDate", DateTime.MinValue, false),
                UpdateDate = Value(e, "updateDate", DateTime.MinValue, false)
            };
            // A package must carry at least one <name> element.
            ReadTexts(package, e, true);
            foreach (XElement r in e.Elements("repository"))
            {
                string path = Value<string>(r, "path", null, true);
                // A relative path is a folder beside the listing.
                if (!path.Contains("://") && !path.StartsWith(@"\\") && !Path.IsPathRooted(path))
                {
                    // With baseDirectory C:\Media and path pkgs\x64 the result is
                    // C:\Media\pkgs\x64, while URLs, UNC paths and rooted paths are kept as
                    // written.
                    path = Path.GetFullPath(Path.Combine(baseDirectory, path));
                }
                package.AvailableRepositories.Add(new PackageRepository(path, Value(r, "authenticate", false, false)));
            }
            return package;
        }

        private static Product ReadProduct(XElement e, ProductListing pl)
        {
            // As with packages, a two-part version stores Build 0.
            Version version = Value<Version>(e, "version", null, true);
            // productGuid and installGuid are required, and installGuid is the key products are
            // stored under and that component lookups use.
            Product product = new Product(Value(e, "productGuid", Guid.Empty, true), Value(e, "installGuid", Guid.Empty, true), pl)
            {
                DefinitionName = Value<string>(e, "definitionName", null, true),
                VersionMajor = version.Major,
                VersionMinor = version.Minor,
                VersionBuild = Math.Max(version.Build, 0),
                ProductType = Value(e, "type", ProductType.Standalone, false),
                PLArchitecture = Value(e, "architecture", ProcessorType.Any, false),
                HierarchyAllowMode = Value(e, "hierarchy", HierarchyAllowMode.allHierarchy, false),
                CanRemove = Value(e, "canRemove", true, false),
                Available = Value(e, "available", true, false),
                FIPSCompliant = Value(e, "fipsCompliant", true, false),
                LicenseRequired = Value(e, "licenseRequired", false, false),
                ReleaseName = Value(e, "releaseName", string.Empty, false),
                ReleaseShortName = Value(e, "releaseShortName", string.Empty, false),
                ReleaseType = Value(e, "releaseType", "Regular_Release", false),
                ReleasedDate = Value(e, "releasedDate", DateTime.MinValue, false),
                BillboardDisplayInterval = Value(e, "billboardInterval", 0, false)
            };
            ReadTexts(product, e, true);

            XElement icon = e.Element("icon");
            if (icon != null)
            {
                // The icon element holds Base64 text, and text that is not valid Base64 makes
                // Convert.FromBase64String throw FormatException.
                product.Icon = new ProductIcon(Convert.FromBase64String(icon.Value));
            }
            XElement eula = e.Element("eula");
            if (eula != null)
            {
                string baseName = Value<string>(eula, "base", null, true);
                BaseEula baseEula;
                // base must match the name of a listing-level <eula>, and all of those are read
                // before any product.
                if (!pl.BaseEulas.TryGetValue(baseName, out baseEula))
                {
                    XmlValidationException.AttributeHasInvalidValue("base", baseName, "no <eula> of the listing has this name", null);
                }
                product.Eula = new ProductEula(pl) { BaseEula = baseEula };
                // Addendum texts may repeat, one per lang; with none, the addendum is an empty
                // LocalizedString.
                product.Eula.SetProperty("AddendumText", ReadLocalized(eula, "addendum"));
            }
            foreach (XElement d in e.Elements("dependency"))
            {
                // Each relation element below names the related product by its required product
                // attribute, and the reader stores that GUID together with the element's options.
                product.Dependencies.Add(new Dependency(pl, Value(d, "product", Guid.Empty, true))
                {
                    DependencyType = Value(d, "type", DependencyType.Required, false),
                    GroupId = Value(d, "group", 0, false),
                    RunConfiguration = Value(d, "runConfiguration", ProductConfigMode.Configure, false),
                    InstallAfterDependent = Value(d, "installAfterDependent", false, false)
                });
            }
            foreach (XElement s in e.Elements("supersede"))
            {
                product.Supersedes.Add(new Supersede(pl, Value(s, "product", Guid.Empty, true)));
            }
            foreach (XElement u in e.Elements("update"))
            {
                product.Updates.Add(new Update(pl, Value(u, "product", Guid.Empty, true))
                {
                    UpdatePriority = Value(u, "priority", ProductUpdatePriority.Recommended, false)
                });
            }
            foreach (XElement i in e.Elements("incompatibility"))
            {
                product.Incompatibilities.Add(new Incompatibility(pl, Value(i, "product", Guid.Empty, true)));
            }
            foreach (XElement f in e.Elements("filter"))
            {
                // Filters come from the listing's collection by category and name instead of being
                // created for each product.
                product.Filters.Add(pl.Filters.GetOrAdd(Value<string>(f, "category", null, true), Value<string>(f, "name", null, true)));
            }
            foreach (XElement l in e.Elements("informationLink"))
            {
                // The element text is the link text, and url is optional, defaulting to empty.
                product.InformationLinks.Add(new InformationLink(l.Value, Value(l, "url", string.Empty, false)));
            }
            foreach (XElement l in e.Elements("license"))
            {
                product.Licenses.Add(new LicenseDefinition(Value(l, "guid", Guid.Empty, true), Value(l, "model", LicenseModelType.Node, false)));
            }
            foreach (XElement c in e.Elements("readinessCheck"))
            {
                product.InstallReadinessChecks.Add(ReadReadinessCheck(c));
            }
            foreach (XElement b in e.Elements("billboard"))
            {
                // The element text is the billboard content, and without backgroundImage the image
                // is null.
                product.Billboards.Add(new Billboard(b.Value, Value<string>(b, "backgroundImage", null, false)));
            }
            foreach (XElement m in e.Elements("managementFeature"))
            {
                // policyGuid is required, and defaultSetting defaults to Enabled.
                product.ManagementFeatures.Add(new ManagementFeature(Value(m, "policyGuid", Guid.Empty, true),
                    Value(m, "defaultSetting", FeatureInstallOption.Enabled, false)));
            }
            return product;
        }

        private static InstallReadinessCheck ReadReadinessCheck(XElement e)
        {
            // A check needs a <source> child and a name attribute, and encrypted defaults to
            // false.
            XElement source = e.Element("source");
            if (source == null)
            {
                XmlValidationException.RequiredValueMissing("source", e.Name.LocalName);
            }
            InstallReadinessCheck check = new InstallReadinessCheck(Value<string>(e, "name", null, true), source.Value, Value(e, "encrypted", false, false));
            XElement help = e.Element("help");
            // Without a <help> element, HelpHtml is null.
            check.HelpHtml = help != null ? help.Value : null;
            foreach (XElement d in e.Elements("dependsOn"))
            {
                // dependsOn texts are taken as written and are not checked against other checks.
                check.Dependencies.Add(d.Value);
            }
            foreach (XElement s in e.Elements("resource"))
            {
                // Resources are stored under their required name attribute.
                check.StringResources[Value<string>(s, "name", null, true)] = s.Value;
            }
            return check;
        }

        /// <summary>
        /// Adds the product's components: &lt;component product="installGuid"/&gt; or
        /// &lt;component package="packageCode"/&gt;, each naming an entity of the listing.
        /// </summary>
        private static void ReadComponents(Product product, XElement e, ProductListing pl)
        {
            foreach (XElement c in e.Elements("component"))
            {
                ProductComponent component;
                // The product attribute is tried first, so a component carrying both attributes
                // becomes a product component; package is required only when product is missing or
                // holds the empty GUID.
                Guid guid = Value(c, "product", Guid.Empty, false);
                if (guid != Guid.Empty)
                {
                    Product entity;
                    if (!pl.Products.TryGetValue(guid, out entity))
                    {
                        XmlValidationException.AttributeHasInvalidValue("product", guid.ToString(), "the listing holds no such product", null);
                    }
                    // The component copies the referenced entity's definition name and version and
                    // keeps the GUID it was looked up by: the install GUID here, the package code
                    // below.
                    component = new ProductComponentProduct(pl, entity.DefinitionName, entity.VersionMajor, entity.VersionMinor, entity.VersionBuild, guid);
                }
                else
                {
                    guid = Value(c, "package", Guid.Empty, true);
                    Package entity;
                    if (!pl.Packages.TryGetValue(guid, out entity))
                    {
                        XmlValidationException.AttributeHasInvalidValue("package", guid.ToString(), "the listing holds no such package", null);
                    }
                    component = new ProductComponentPackage(pl, entity.DefinitionName, entity.VersionMajor, entity.VersionMinor, entity.VersionBuild, guid);
                }
                // installOption defaults to Install.
                component.InstallOption = Value(c, "installOption", ProductComponentInstallOption.Install, false);
                product.ProductComponents.Add(component);
            }
        }

        /// <summary>
        /// Sets the entity's Name (required when nameRequired) and Description texts.
        /// </summary>
        private static void ReadTexts(LocalizedEntity entity, XElement e, bool nameRequired)
        {
            // nameRequired only checks that some <name> element exists; its lang is not checked.
            if (nameRequired && e.Element("name") == null)
            {
                XmlValidationException.RequiredValueMissing("name", e.Name.LocalName);
            }
            entity.SetProperty("Name", ReadLocalized(e, "name"));
            LocalizedString description = ReadLocalized(e, "description");
            // When GetString gives null for Language.kDefault, an empty text is stored under the
            // empty language key, so a listing with no descriptions still sets one.
            if (description.GetString(Language.kDefault) == null)
            {
                description.SetString(string.Empty, string.Empty);
            }
            entity.SetProperty("Description", description);
        }

        private static LocalizedString ReadLocalized(XElement e, string name)
        {
            LocalizedString text = new LocalizedString();
            foreach (XElement t in e.Elements(name))
            {
                // An element without lang gives a null key, because casting a missing XAttribute
                // to string yields null.
                text.SetString((string)t.Attribute("lang"), t.Value);
            }
            return text;
        }

        private static T Value<T>(XElement e, string name, T defaultValue, bool required)
        {
            XAttribute attribute = e.Attribute(name);
            // An absent optional attribute returns defaultValue without conversion. An absent
            // required one reaches ConvertValue as null with required set, which leaves the report
            // to that method.
            if (attribute == null && !required)
            {
                return defaultValue;
            }
            // The cast unboxes, so ConvertValue must return a value of type T or the cast throws
            // InvalidCastException.
            return (T)Reader.ConvertValue(name, (string)attribute, e.Name.LocalName, typeof(T), required);
        }

        #endregion
    }
}
