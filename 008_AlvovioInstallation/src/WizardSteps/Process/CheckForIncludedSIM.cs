/*
 * Makes sure the install selection holds a SIM before the wizard goes on. If the selection has
 * none, the step looks in the product listing for the highest-versioned product of the matching
 * type code, adds it and navigates on with the incoming arguments. If the listing has no such
 * product, it reports CannotContinue and navigates with Cancel.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;
using System;

namespace Alvovio.Installation.WizardSteps.Process
{
	internal class CheckForIncludedSIM : WizardStep
	{
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.ContainsSIM)
			{
				Alvovio.Installation.Xml.Product latestSIM = this.GetLatestSIM(SimApplicationContext.Current.ProductListingManager.ProductListing);
				if (latestSIM != null)
				{
					LogActivity.ReportInfo(string.Format("Adding {0} to selection because it was not included and and it is required.", latestSIM));
					SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(latestSIM);
					Manager.Navigate(this, e);
					return;
				}
				base.FireWizardStepStatus(WizardStepStatus.CannotContinue, "SIM was not found and is required to be part of selection in order to continue with package creation.");
				this.Manager.Navigate(this, WizardStepEventArgs.Cancel);
				return;
			}
			Manager.Navigate(this, e);
		}

		/// <summary>
		/// Walks every product in the listing and keeps the match with the highest parsed Version,
		/// returning null when nothing matches. Version is parsed only once a second match appears,
		/// and equal versions keep the first one seen. For example, "7.1" and "7.10" compare minor
		/// 1 against 10, so 7.10 wins.
		/// </summary>
		private Alvovio.Installation.Xml.Product GetLatestSIM(ProductListing pl)
		{
			Alvovio.Installation.Xml.Product product = null;
			foreach (Alvovio.Installation.Xml.Product product2 in ((PartialProductListing)pl).Products.Values)
			{
				if ((int)product2.ProductType == 1048576)
				{
					if (product == null)
					{
						product = product2;
					}
					else
					{
						Version other = new Version(product.Version);
						if (new Version(product2.Version) > other)
						{
							product = product2;
						}
					}
				}
			}
			return product;
		}
	}
}
