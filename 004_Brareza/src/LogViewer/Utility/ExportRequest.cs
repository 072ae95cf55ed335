namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// An export of the view (or only its selection) to a log file.
	/// </summary>
	public class ExportRequest
	{
		public string FileName;
		public bool OnlySelection;
	}
}
