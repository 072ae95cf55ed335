using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A licence a product can be licensed with.
    /// </summary>
    [Serializable]
    public class LicenseDefinition
    {
        public LicenseDefinition(Guid licenseGuid, LicenseModelType licenseModel)
        {
            LicenseGuid = licenseGuid;
            LicenseModel = licenseModel;
        }

        public Guid LicenseGuid { get; private set; }

        public LicenseModelType LicenseModel { get; private set; }
    }
}
