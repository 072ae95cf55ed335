// Stands in for Brareza.NS.StandardItems.Backup.Common.ProvidersGroupDescription, a group of backup
// providers saved together, with the time of the backup (see SerializationHelper).
using System;
using System.Collections.Generic;

namespace Brareza.NS.StandardItems.Backup.Common
{
	public class ProvidersGroupDescription
	{
		public Guid GroupGuid { get; set; }

		public DateTime CreationTime { get; set; }

		public List<ProviderDataDescription> ProviderDataDescriptions { get; } = new List<ProviderDataDescription>();
	}
}
