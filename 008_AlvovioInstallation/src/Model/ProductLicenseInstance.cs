/*
 * Takes a snapshot of a license instance for display. It copies every interface field and adds how
 * many seats are in use. A server license's seat count is forced to 1, and a future issue date
 * produces a "becomes active after" label. Expiry and days left are worked out on each read by the
 * static LicenseInstance helpers, which receive this snapshot. Equality and hashing are value
 * based over the twelve copied license fields; InUse and Label take no part.
 */
using System;
using System.Xml;
using Brareza.NS.Licensing;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.Model
{
    public class ProductLicenseInstance : ILicenseInstanceEx
    {
        public string Label { get; private set; } = String.Empty;

        public ProductLicenseInstance(ILicenseInstanceEx instance, int inUse, bool server)
        {
            // Example: an instance with Count 25 read as a server license gives Count 1; as a
            // non-server license it keeps 25.
            Count = server ? 1 : instance.Count;
            TerminationDate = instance.TerminationDate;
            AupDate = instance.AupDate;
            InstanceType = instance.InstanceType;
            HasAupDate = instance.HasAupDate;
            HasTerminationDate = instance.HasTerminationDate;
            IssueDate = instance.IssueDate;
            LicenseGuid = instance.LicenseGuid;
            ProductName = instance.ProductName;
            SerialNumber = instance.SerialNumber;
            InstanceId = instance.InstanceId;
            Version = instance.Version;
            InUse = inUse;

            // DateTime.MinValue means no issue date, so only a real future date sets the label.
            // "d" formats the date as a short date in the current culture.
            if (IssueDate != DateTime.MinValue && IssueDate > DateTime.Now)
            {
                Label = String.Format(UIStrings.LicenseActiveAfter, IssueDate.ToString("d"));
            }
        }

        public string InstanceId { get; private set; }
        public string SerialNumber { get; private set; }
        public Version Version { get; private set; }
        public int InUse { get; private set; }

        /// <summary>
        /// Recomputed on every read by passing this copy to LicenseInstance.GetDaysLeft, so the
        /// value can change over time without the object changing.
        /// </summary>
        public TimeSpan DaysLeft
        {
            get { return LicenseInstance.GetDaysLeft(this); }
        }

        public bool Expired
        {
            get { return LicenseInstance.Expired(this); }
        }

        /// <summary>
        /// This uses the same test as the constructor, but against the current time on each read.
        /// It can therefore turn false after construction while Label keeps the text it was given
        /// then.
        /// </summary>
        public bool NotYetActive
        {
            get
            {
                return IssueDate != DateTime.MinValue && IssueDate > DateTime.Now;
            }
        }

        #region ILicenseInstanceEx Members

        public int Count { get; private set; }
        public bool HasAupDate { get; private set; }
        public bool HasTerminationDate { get; private set; }
        public DateTime IssueDate { get; private set; }
        public Guid LicenseGuid { get; private set; }
        public string ProductName { get; private set; }
        public DateTime TerminationDate { get; private set; }
        public void ToXml(XmlTextWriter xmlTextWriter)
        {

        }
        public DateTime AupDate { get; private set; }
        public LicenseInstanceType InstanceType { get; private set; }

        #endregion

        #region Equality members
        /// <summary>
        /// A null argument gives false and the same reference gives true. The runtime types must
        /// match exactly, so an instance of a derived type never equals a base one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ProductLicenseInstance)obj);
        }

        /// <summary>
        /// Version is compared with its == operator, and ProductName with string.Equals, which
        /// treats two nulls as equal.
        /// </summary>
        protected bool Equals(ProductLicenseInstance other)
        {
            return InstanceId == other.InstanceId && SerialNumber == other.SerialNumber &&
                   Version == other.Version && Count == other.Count && HasAupDate == other.HasAupDate &&
                   HasTerminationDate == other.HasTerminationDate && IssueDate.Equals(other.IssueDate) &&
                   LicenseGuid.Equals(other.LicenseGuid) && string.Equals(ProductName, other.ProductName) &&
                   TerminationDate.Equals(other.TerminationDate) && AupDate.Equals(other.AupDate) &&
                   InstanceType == other.InstanceType;
        }

        /// <summary>
        /// This hashes exactly the fields that Equals compares, so equal objects get equal hash
        /// codes.
        /// </summary>
        public override int GetHashCode()
        {
            // Unchecked lets the repeated multiplications wrap on overflow instead of throwing.
            unchecked
            {
                // Each step multiplies the running value by 397 and XORs in the next field's hash.
                // Example: Count 1 gives 397 after the first multiply, which is then XORed with
                // InstanceId's hash.
                int hashCode = Count;
                hashCode = (hashCode * 397) ^ InstanceId.GetHashCode();
                hashCode = (hashCode * 397) ^ SerialNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ Version.GetHashCode();
                hashCode = (hashCode * 397) ^ HasAupDate.GetHashCode();
                hashCode = (hashCode * 397) ^ HasTerminationDate.GetHashCode();
                hashCode = (hashCode * 397) ^ IssueDate.GetHashCode();
                hashCode = (hashCode * 397) ^ LicenseGuid.GetHashCode();
                // A null ProductName contributes 0.
                hashCode = (hashCode * 397) ^ (ProductName != null ? ProductName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ TerminationDate.GetHashCode();
                hashCode = (hashCode * 397) ^ AupDate.GetHashCode();
                // The enum adds its underlying integer value.
                hashCode = (hashCode * 397) ^ (int)InstanceType;
                return hashCode;
            }
        }
        #endregion
    }
}
