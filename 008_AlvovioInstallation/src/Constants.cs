namespace Alvovio.Installation
{
	/// <summary>
	/// Names the update page gives to listing product types (Xml.ProductType).
	/// </summary>
	internal static class Constants
	{
		internal static class ProductType
		{
			/// <summary>The help system (offline documentation) is listed as a documentation pack.</summary>
			public const Xml.ProductType UnifiedHelpSystem = Xml.ProductType.DocPack;

			/// <summary>Before 8.6 the help came in the client UI package.</summary>
			public const Xml.ProductType UnifiedClient = Xml.ProductType.UI;

			public const Xml.ProductType MigrationWizard = Xml.ProductType.MigrationWizard;
		}
	}
}
