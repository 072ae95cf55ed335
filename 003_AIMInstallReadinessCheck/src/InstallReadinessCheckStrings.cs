namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// The texts shown for one readiness check: what it requires or recommends, what was not met, and its result.
    /// </summary>
    public class InstallReadinessCheckStrings
    {
        public string Requirement { get; set; }

        public string Recommended { get; set; }

        public string RequirementNotMet { get; set; }

        public string RecommendedNotMet { get; set; }

        public string Result { get; set; }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Requirement) && string.IsNullOrEmpty(Recommended) && string.IsNullOrEmpty(RequirementNotMet)
                && string.IsNullOrEmpty(RecommendedNotMet) && string.IsNullOrEmpty(Result);
        }
    }
}
