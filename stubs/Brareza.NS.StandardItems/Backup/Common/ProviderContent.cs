// Stands in for Brareza.NS.StandardItems.Backup.Common.ProviderContent, one piece of content a
// backup provider saves or restores, with the summary lines shown for it (see SerializationHelper).
using System;
using System.Collections.Generic;

namespace Brareza.NS.StandardItems.Backup.Common
{
	public class ProviderContent
	{
		public Guid ContentId { get; set; }

		public string ContentDescription { get; set; }

		public string ContentDescriptionShort { get; set; }

		public List<Summary> ContentSummary { get; } = new List<Summary>();

		/// <summary>
		/// A titled group of summary lines.
		/// </summary>
		public class Summary
		{
			public string Title { get; set; }

			public List<string> Values { get; } = new List<string>();
		}
	}
}
