// Stands in for Brareza.NS.Licensing.License, the grants of one licence GUID taken together (see
// LicenseInstance for the licence element of a licence file). No licence is installed here.
using System;
using System.Linq;

namespace Brareza.NS.Licensing
{
	public class License : ILicense
	{
		/// <summary>
		/// The termination date of a licence that never ends.
		/// </summary>
		public static readonly DateTime NoTerminationDate = DateTime.MaxValue.Date;

		/// <summary>
		/// The AUP date of a licence without upgrade protection dates.
		/// </summary>
		public static readonly DateTime NoAupDate = DateTime.MaxValue.Date;

		/// <summary>
		/// The licence the platform grants itself for products that need none; it is never shown.
		/// </summary>
		public static readonly Guid unlimitedLicenseGuid = new Guid("0a2b9a1e-6a33-4b1e-9c4f-3f1d2e5c7b80");

		/// <summary>
		/// The licence made of the given grants: in force from the first issue date to the last
		/// termination and AUP dates; its count is that of the grants issued and not ended.
		/// </summary>
		public License(Guid guid, LicenseInstance[] instances)
		{
			Guid = guid;
			LicenseInstances = instances;
			if (instances.Length == 0)
			{
				TerminationDate = NoTerminationDate;
				AupDate = NoAupDate;
				return;
			}

			LicenseInstance first = instances[0];
			ProductName = first.ProductName;
			LicenseType = first.LicenseType;
			Status = first.Status;
			AllowUpgrade = first.AllowUpgrade;
			NotBefore = instances.Min(i => i.IssueDate);
			TerminationDate = instances.Max(i => i.TerminationDate);
			AupDate = instances.Any(i => i.HasAupDate) ? instances.Where(i => i.HasAupDate).Max(i => i.AupDate) : NoAupDate;
			Count = instances
				.Where(i => i.IssueDate <= DateTime.Now && (LicenseType == LicenseType.Aup || !LicenseInstance.Expired(i)))
				.Sum(i => i.Count);
		}

		public Guid Guid { get; private set; }

		public string ProductName { get; private set; }

		/// <summary>
		/// The number of licences (-1 unlimited, -2 a product the licence does not know).
		/// </summary>
		public int Count { get; private set; }

		public DateTime TerminationDate { get; private set; }

		public LicenseType LicenseType { get; private set; }

		public bool Trial { get; private set; }

		public LicenseStatus Status { get; private set; }

		public bool AllowUpgrade { get; private set; }

		public DateTime NotBefore { get; private set; }

		public DateTime AupDate { get; private set; }

		public ILicenseInstance[] LicenseInstances { get; private set; }

		/// <summary>
		/// True once the licence has ended (its AUP date for an AUP licence).
		/// </summary>
		public bool Expired
		{
			get { return LicenseInstance.GetDaysLeft(AupDate, TerminationDate, LicenseType) == TimeSpan.MinValue; }
		}
	}
}
