namespace Brareza.LogViewer.Monitoring
{
	/// <summary>
	/// Whether a change of the monitored files keeps the entries already loaded (None) or clears
	/// the store and reads the files again (Full).
	/// </summary>
	public enum EClear
	{
		None,
		Full
	}
}
