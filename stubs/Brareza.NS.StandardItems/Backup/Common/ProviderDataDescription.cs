// Stands in for the description of one backup provider in Brareza.NS.StandardItems.Backup.Common:
// its id, name, description and content (see SerializationHelper).
using System;
using System.Collections.Generic;

namespace Brareza.NS.StandardItems.Backup.Common
{
	public class ProviderDataDescription
	{
		public Guid Provider { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public List<ProviderContent> ProviderContentList { get; } = new List<ProviderContent>();
	}
}
