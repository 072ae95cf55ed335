/*
 * A grid column's header name and whether painting skips it.
 */
namespace Brareza.LogViewer.UI.Controls
{
	public class LogGridColumn
	{
		public LogGridColumn(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
		public bool Hidden { get; set; }
	}
}
