namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// The clock the grid shows times in: this computer's, the source computer's, or UTC.
	/// </summary>
	public enum ETimeMode
	{
		Viewer,
		Source,
		Utc
	}
}
