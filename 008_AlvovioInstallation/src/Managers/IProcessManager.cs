#pragma warning disable 0419
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Managers
{
	#region ISimContext Interface

	/// <summary>
	///     This interface provides a limited view of the SIM engine for person developing new managers or views.
	/// </summary>
	public interface ISimContext
	{
		/// <summary>
		/// This method will get a product List based on a license GUID.
		/// </summary>
		IEnumerable<Product> GetProductsByLicenseGuid(Guid licenseGuid);

		/// <summary>
		///     This method gets the active product listing.
		/// </summary>
		Product GetActivePlatformProduct(out DateTime releaseDate);

		/// <summary>
		/// This will get a product from the product listing via a predicate.
		/// </summary>
		/// <param name="productGuid">The unique product identifier.</param>
		/// <param name="filter">The predicate that will be used to select the product.</param>
		Product GetProductByProductGuid(Guid productGuid, Func<Product, bool> filter = null);
	}

	#endregion

	#region PackageBuildManager Class

	/// <summary>
	///     Enum defines the task of package build manager
	/// </summary>
	public enum PackageBuildManagerTask
	{
		/// <summary>
		/// This task will create an install package.
		/// </summary>
		CreateInstallPackage,

		/// <summary>
		/// This task will create a migration wizard package.
		/// </summary>
		CreateMigrationWizardPackage,

		/// <summary>
		/// This task will copy a package.
		/// </summary>
		CopyPackage
	}

	#endregion

	#region ProductListingManager Class

	/// <summary>
	///     Task for Product Listing Manager
	/// </summary>
	public enum ProductListingManagerTask
	{
		/// <summary>
		/// This task will load the product listing.
		/// </summary>
		LoadProductListing,

		/// <summary>
		/// This task will load the product listing history.
		/// </summary>
		UpdateHistoryProductListing,

		/// <summary>
		/// This task will load the product listing and update the new product listing history.
		/// </summary>
		LoadAndUpdateProductListing
	}

	#endregion

	#region UninstallManager Class

	/// <summary>
	///     Defines the uninstall task types.
	/// </summary>
	public enum UninstallManagerTask
	{
		/// <summary>
		/// This task will perform the uninstall.
		/// </summary>
		PerformUninstall
	}

	#endregion
}
