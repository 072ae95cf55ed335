using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Xml;
using System;
using System.Collections.Generic;

namespace Alvovio.Installation.WizardSteps.Process
{
	/// <summary>
	/// Perform Create Install List
	/// </summary>
	internal class PerformCreateInstallList : WizardStep
	{
		public PerformCreateInstallList()
		{
		}

		/// <summary>
		/// Run step
		/// </summary>
		/// <param name="e"></param>
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			// Iterate through all packages in the InstallManager.Products component collection, this is to be the definitive list of packages to be installed

			ProductsCollection components = SimWizardContext.Current.InstallManager.ComponentsToInstall;
			// Keyed by component GUID so a package reached through several products is written to
			// the install list only once.
			Dictionary<Guid, Package> packages = new Dictionary<Guid, Package>();

			foreach (Product component in components)
			{
				// Each selected product is walked recursively; nested products add their own
				// packages to the same dictionary.
				ExtractUniquePackages(component, packages);
			}

			// The list file holds the distinct packages only, in dictionary order.
			InstallManager.SerializePackageList(SimApplicationContext.Current.InstallListFileName, new List<Package>(packages.Values));

			this.Manager.Navigate(this, WizardStepEventArgs.Next);
		}

		/// <summary>
		/// Collects packages from a product tree. The first package seen for a GUID wins; later
		/// duplicates are ignored. Components that are neither packages nor products are skipped.
		/// </summary>
		private void ExtractUniquePackages(Product component, Dictionary<Guid, Package> packages)
		{
			foreach (IProductComponentBase Product in component.ProductComponents)
			{
				ProductComponentPackage product = Product as ProductComponentPackage;
				if (product != null)
				{
					if (!packages.ContainsKey(Product.ComponentGuid))
					{
						packages.Add(Product.ComponentGuid, product.GetEntity());
					}
				}
				else
				{
					ProductComponentProduct product1 = Product as ProductComponentProduct;
					if (product1 != null)
					{
						// Recursion has no cycle guard, so a product that contains itself,
						// directly or indirectly, would never return.
						ExtractUniquePackages(product1.GetEntity(), packages);
					}
				}
			}
		}
	}
}
