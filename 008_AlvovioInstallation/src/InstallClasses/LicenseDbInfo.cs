/*
 * Plain data holder pairing a license policy, product and in-use license GUID with a date.
 */
using System;

namespace Alvovio.Installation.InstallClasses
{

    public class LicenseDbInfo
    {
        public Guid LicensePolicyGuid { get; set; }
        public Guid ProductGuid { get; set; }
        public Guid LicenseGuidInUse { get; set; }
        public DateTime AupDate { get; set; }
    }
}
