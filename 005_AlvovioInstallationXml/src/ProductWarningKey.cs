using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Identifies a warning set on a product: what it says, which product caused it, and why.
    /// Keys are equal when all three are.
    /// </summary>
    [Serializable]
    public class ProductWarningKey
    {
        /// <summary>
        /// Why a product is disabled; ordered by severity, the most severe last.
        /// </summary>
        public enum WarningReason
        {
            None,
            IncludedInstall,
            Incompatible,
            Required,
            ProductUnavailable,
            Unavailable = ProductUnavailable
        }

        public ProductWarningKey(string warningType, Guid productInstallGuid, WarningReason reason)
        {
            WarningType = warningType;
            ProductInstallGuid = productInstallGuid;
            Reason = reason;
        }

        public string WarningType { get; private set; }

        /// <summary>
        /// The product whose state caused the warning.
        /// </summary>
        public Guid ProductInstallGuid { get; private set; }

        public WarningReason Reason { get; private set; }

        public override bool Equals(object obj)
        {
            ProductWarningKey other = obj as ProductWarningKey;
            return other != null && other.WarningType == WarningType &&
                   other.ProductInstallGuid == ProductInstallGuid && other.Reason == Reason;
        }

        public override int GetHashCode()
        {
            return (WarningType ?? string.Empty).GetHashCode() ^ ProductInstallGuid.GetHashCode() ^ (int)Reason;
        }
    }
}
