namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// The outcome of one readiness check: its result and texts, with the name and help of the check.
    /// </summary>
    public class InstallReadinessCheckData
    {
        public InstallReadinessCheckData(InstallReadinessCheckResult result, InstallReadinessCheckStrings strings)
        {
            Result = result;
            Strings = strings;
        }

        public string Name { get; set; }

        public string HelpContent { get; set; }

        /// <summary>The runner that produced this result; its fix is offered for the result.</summary>
        public InstallReadinessCheckRunner Runner { get; set; }

        public InstallReadinessCheckResult Result { get; private set; }

        public InstallReadinessCheckStrings Strings { get; private set; }

        /// <summary>What was not met for a failed or warning check, else what the check requires.</summary>
        public string ShortDisplayString
        {
            get
            {
                switch (Result)
                {
                    case InstallReadinessCheckResult.CriticalCheckFailed:
                    case InstallReadinessCheckResult.Failure:
                        return Strings.RequirementNotMet;
                    case InstallReadinessCheckResult.Warning:
                        return Strings.RecommendedNotMet;
                    default:
                        return string.IsNullOrEmpty(Strings.Requirement) ? Strings.Recommended : Strings.Requirement;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}", Name, Result, Strings.Result);
        }
    }
}
