/*
 * Loads the sample product listing, its zipped copy and small inline documents through
 * ProductListing.Load, and checks the object graph it builds. That graph covers product order,
 * packages, dependencies, EULAs, readiness checks, updates, filters, warnings and localized text.
 * Dependencies and updates resolve to the listing's own product objects rather than copies. Tests
 * that change process-wide state, namely CloneSettings.Instance or the thread's UI culture,
 * restore it in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Alvovio.Installation.Xml;
using Xunit;

namespace Alvovio.Tests.InstallationXml
{
    public class ProductListingTests
    {
        /// <summary>
        /// The sample files are read from a SampleListing folder beside the test assembly.
        /// </summary>
        private static readonly string SampleDir = Path.Combine(Path.GetDirectoryName(typeof(ProductListingTests).Assembly.Location), "SampleListing");
        private static readonly string Sample = Path.Combine(SampleDir, "alvovio_sample.pl.xml");

        /// <summary>
        /// Install GUIDs that key pl.Products. The first test fixes their order, so a new sample
        /// product must be added to these expectations.
        /// </summary>
        private static readonly Guid Platform = new Guid("a0c2faf7-ee6d-48d5-87e9-990f0b5f69c0");
        private static readonly Guid Solution = new Guid("8c019aee-df4a-4221-ad8e-e7bbbbacf12d");
        private static readonly Guid ITAnalytics = new Guid("e1e7116b-2faa-42db-b469-39fad72264f4");
        private static readonly Guid PlatformUpdate = new Guid("479c23ce-f7ab-4336-b01f-fb099d479078");
        private static readonly Guid InstallationManager = new Guid("e6b40d2f-91c8-4a7e-b3f5-08d2c7a169e4");
        private static readonly Guid Platform820 = new Guid("58c6bb9f-8db1-4bbb-a75e-3fb03aced901");
        private static readonly Guid Solution820 = new Guid("efa19c1c-c91f-4aee-872c-dd56b256db4e");

        /// <summary>
        /// Parses an in-memory UTF-8 string, so inline cases need no file. The stream is disposed
        /// after Load returns.
        /// </summary>
        private static PartialProductListing LoadXml(string xml)
        {
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
            {
                return ProductListing.Load(stream, Path.GetTempPath());
            }
        }

        [Fact]
        public void SampleListingLoadsWithProductsPackagesDependenciesAndEula()
        {
            var pl = ProductListing.Load(Sample);

            // Keys keep the order the listing gives them, not a sorted order.
            Assert.Equal(new[] { Platform, Solution, ITAnalytics, PlatformUpdate, InstallationManager, Platform820, Solution820 }, pl.Products.Keys.ToArray());
            var solution = pl.Products[Solution];
            Assert.Equal("Alvovio Asset Solution 8.1.0", solution.NameAndVersion);

            // Single requires exactly one package component.
            var package = solution.ProductComponents.OfType<ProductComponentPackage>().Single().GetEntity();
            Assert.Equal("AlvovioAssetSolution_8_1_0.msi", package.FileName);
            Assert.Equal(1052, package.FileSize);
            Assert.Equal(new Guid("4d8cd7d8-2941-44df-82e4-30a6ab0fa53e"), package.ProductCode);
            // The repository "." is the listing's own folder, where the package file lies.
            Assert.True(File.Exists(Path.Combine(package.Repository, package.FileName)));

            var dependency = solution.Dependencies.Single();
            Assert.Equal(DependencyType.Platform, dependency.DependencyType);
            // Same rather than Equal proves the dependency points at the listing's own platform
            // object.
            Assert.Same(pl.Products[Platform], dependency.Product);
            Assert.True(dependency.Product.IsPlatform);

            Assert.Equal("AlvovioStandardEula", solution.Eula.BaseEula.DefinitionName);
            Assert.StartsWith("ALVOVIO SOFTWARE LICENSE AGREEMENT", solution.Eula.BaseEula.Text);
            Assert.Equal("The asset solution is licensed per managed computer.", solution.Eula.AddendumText);

            var check = pl.Products[Platform].InstallReadinessChecks.Single();
            Assert.Equal("FreeDiskSpace", check.DefinitionName);
            Assert.False(check.Encrypted);
            Assert.Contains("IInstallReadinessCheck", check.Source);
            Assert.Equal("1 GB of free disk space", check.StringResources["Requirement"]);

            var update = pl.Products[PlatformUpdate];
            Assert.True(update.IsUpdate);
            Assert.Equal(ProductUpdatePriority.Critical, update.Updates.Single().UpdatePriority);
            // UpdatedBy is the back-reference from the platform to the update product that names
            // it.
            Assert.Equal(new[] { update }, pl.Products[Platform].UpdatedBy);
        }

        [Fact]
        public void ZippedListingLoadsLikeThePlainOne()
        {
            var pl = ProductListing.Load(Sample + ".zip");

            Assert.Equal(new[] { Platform, Solution, ITAnalytics, PlatformUpdate, InstallationManager, Platform820, Solution820 }, pl.Products.Keys.ToArray());
            Assert.Equal("Alvovio Platform 8.1 Update 1", pl.Products[PlatformUpdate].Name);
            // For the zipped listing the repository is the folder holding the zip file.
            Assert.Equal(SampleDir, pl.Products[Platform].ProductComponents.OfType<ProductComponentPackage>().Single().GetEntity().Repository);
        }

        [Theory]
        // a product without its install GUID
        [InlineData("<productListing><product productGuid='8e21d75b-5eeb-4fba-a444-c90b156ae632' definitionName='P' version='1.0.0'><name>P</name></product></productListing>")]
        // a product without its name
        [InlineData("<productListing><product installGuid='a0c2faf7-ee6d-48d5-87e9-990f0b5f69c0' productGuid='8e21d75b-5eeb-4fba-a444-c90b156ae632' definitionName='P' version='1.0.0' /></productListing>")]
        // a value that cannot be read
        [InlineData("<productListing><product installGuid='a0c2faf7' productGuid='8e21d75b-5eeb-4fba-a444-c90b156ae632' definitionName='P' version='1.0.0'><name>P</name></product></productListing>")]
        // a component naming a package the listing lacks
        [InlineData("<productListing><product installGuid='a0c2faf7-ee6d-48d5-87e9-990f0b5f69c0' productGuid='8e21d75b-5eeb-4fba-a444-c90b156ae632' definitionName='P' version='1.0.0'><name>P</name><component package='0a91419d-f815-4b99-9c0c-a5f655467b4b' /></product></productListing>")]
        // not a product listing
        [InlineData("<installList />")]
        public void InvalidListingFailsWithXmlValidationException(string xml)
        {
            // Assert.Throws needs exactly this exception type. A parse error or an unresolved
            // package reference must therefore be reported as XmlValidationException, not its own
            // exception.
            Assert.Throws<XmlValidationException>(() => LoadXml(xml));
        }

        [Theory]
        [InlineData(false, false, false, true)]   // no settings: strings shared
        [InlineData(true, false, false, true)]    // settings without either flag: strings shared
        [InlineData(true, true, false, false)]    // CreateNewProducts: new copies
        [InlineData(true, false, true, false)]    // FullClone: new copies
        public void EulaCloneSharesOrCopiesItsTextsByCloneSettings(bool settings, bool createNew, bool fullClone, bool shared)
        {
            var source = ProductListing.Load(Sample).Products[Solution].Eula;
            var target = LoadXml("<productListing />");
            // CloneSettings.Instance is static, so each case sets it and the finally block resets
            // it to null.
            CloneSettings.Instance = settings ? new CloneSettings { CreateNewProducts = createNew, FullClone = fullClone } : null;
            try
            {
                var clone = source.Clone(target);

                Assert.Equal(source.AddendumText, clone.AddendumText);
                // Sharing is checked by reference on the property objects, since the texts are
                // equal either way.
                Assert.Equal(shared, ReferenceEquals(source.GetProperty("AddendumText"), clone.GetProperty("AddendumText")));
                // The clone's base EULA is the target listing's copy, found again on the next clone.
                Assert.NotSame(source.BaseEula, clone.BaseEula);
                // A second clone into the same target returns the same base EULA object.
                Assert.Same(clone.BaseEula, source.Clone(target).BaseEula);
            }
            finally
            {
                CloneSettings.Instance = null;
            }
        }

        [Fact]
        public void WarningsDisableAProductAndTheMostSevereReasonCounts()
        {
            var platform = ProductListing.Load(Sample).Products[Platform];
            Assert.True(platform.Enabled);
            Assert.Equal(ProductWarningKey.WarningReason.None, platform.WarningsSeverity);

            // Warnings are keyed entries with a message. Any entry disables the product.
            platform.Warnings.Add(new ProductWarningKey("included", Solution, ProductWarningKey.WarningReason.IncludedInstall), "is included");
            platform.Warnings.Add(new ProductWarningKey("incompatible", Solution, ProductWarningKey.WarningReason.Incompatible), "is incompatible");
            Assert.False(platform.Enabled);
            // Severity is the highest reason present: Incompatible outranks IncludedInstall.
            Assert.Equal(ProductWarningKey.WarningReason.Incompatible, platform.WarningsSeverity);
            // The summary joins messages with NewLine in the order they were added.
            Assert.Equal("is included" + Environment.NewLine + "is incompatible", platform.WarningsSummary);

            // A product marked available='false' is disabled with no warnings added, and its
            // reason is ProductUnavailable.
            var withdrawn = LoadXml("<productListing><product installGuid='a0c2faf7-ee6d-48d5-87e9-990f0b5f69c0' productGuid='8e21d75b-5eeb-4fba-a444-c90b156ae632' definitionName='P' version='1.0.0' available='false'><name>P</name></product></productListing>").Products[Platform];
            Assert.False(withdrawn.Enabled);
            Assert.Equal(ProductWarningKey.WarningReason.ProductUnavailable, withdrawn.WarningsSeverity);
        }

        [Fact]
        public void FilterLookupsFallBackToTheDefaultFilter()
        {
            var pl = ProductListing.Load(Sample);
            var filters = pl.Filters;

            Assert.Equal(new[] { "Product Family" }, filters.FilterCategories.Keys.ToArray());
            Assert.Equal(new[] { "Platform", "Asset Management", "IT Analytics" }, filters.GetFiltersByName("Product Family").Select(f => f.Name).ToArray());
            // The default category exists for lookups but holds no filters.
            Assert.Empty(filters.GetFiltersByName(FilterCategory.Default.Name));

            var assets = filters.GetFilterByName("Product Family", "Asset Management");
            Assert.False(assets.IsDefaultFilter);
            Assert.Equal(assets, pl.Products[Solution].Filters.Single());
            Assert.True(filters.GetFilterByName("Product Family", Filter.Default.Name).IsDefaultFilter);
            // An unknown category, or the default filter's name, yields the default filter instead
            // of null or an exception.
            Assert.True(filters.GetFilterByName("Unknown", "Platform").IsDefaultFilter);
        }

        [Fact]
        public void LocalizedTextFollowsTheUICultureAndFallsBackToTheDefault()
        {
            var platform = ProductListing.Load(Sample).Products[Platform];
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // With the UI culture set to de-AT, Name is localized while Description falls back
                // to the default text. GetString(Language.kDefault) ignores the culture.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT");
                Assert.Equal("Alvovio-Plattform", platform.Name);
                Assert.Equal("The platform every Alvovio solution runs on.", platform.Description);
                Assert.Equal("Alvovio Platform", platform.GetProperty("Name").GetString(Language.kDefault));
            }
            finally
            {
                // The culture is thread-wide, so it is restored for whatever runs next on this
                // thread.
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
