using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A management feature a product brings, set up through the policy it names.
    /// </summary>
    [Serializable]
    public class ManagementFeature
    {
        public ManagementFeature(Guid policyGuid, FeatureInstallOption defaultSetting)
        {
            PolicyGuid = policyGuid;
            DefaultSetting = defaultSetting;
        }

        public Guid PolicyGuid { get; private set; }

        public FeatureInstallOption DefaultSetting { get; private set; }
    }
}
