/*
 * Whether a filter keeps matching entries or hides them.
 */
namespace Brareza.LogViewer.Transform
{
	public enum EFilterMode
	{
		Include,
		Exclude
	}
}
