namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// What centering a row of the grid does besides scrolling: All also selects it and gives the
	/// grid the focus; AllButFocus selects it and leaves the focus where it is.
	/// </summary>
	public enum ECenterGrid
	{
		All,
		AllButFocus
	}
}
