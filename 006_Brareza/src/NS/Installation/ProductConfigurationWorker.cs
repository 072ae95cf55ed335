namespace Brareza.NS.Installation
{
	/// <summary>
	/// Settings of the product configuration (install and upgrade) run.
	/// </summary>
	public static class ProductConfigurationWorker
	{
		/// <summary>
		/// While installing or upgrading, failed package SQL is logged instead of stopping the
		/// import. Off unless the configuration run turns it on.
		/// </summary>
		public static bool SuppressSqlExceptions { get; set; }
	}
}
