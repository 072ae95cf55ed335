using System;

namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// A find queued for the background search; Result is the DataHash found (Guid.Empty: none).
	/// </summary>
	public class SearchRequest
	{
		public SearchReplaceParams Params;
		public int Version;
		public Guid Result;
	}
}
