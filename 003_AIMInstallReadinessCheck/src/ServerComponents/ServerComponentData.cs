namespace AIM_InstallReadinessCheck.ServerComponents
{
    /// <summary>
    /// One installed server role, role service or feature.
    /// </summary>
    internal class ServerComponentData
    {
        public string Name { get; set; }

        public ServerComponentFeatureType FeatureType { get; set; }
    }
}
