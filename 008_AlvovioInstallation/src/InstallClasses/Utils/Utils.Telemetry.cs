namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The member of Utils that the proxy set-up of the telemetry upload (StatUploaderHelper) and of
    /// the downloads (FileDownloader) uses.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Splits a "domain\user" account into domain and user; an account without a domain leaves
        /// both as they were (the caller starts with the whole name as user and an empty domain).
        /// </summary>
        public static void ParseUserName(string userName, ref string domain, ref string user)
        {
            int separator = userName == null ? -1 : userName.IndexOf('\\');
            if (separator >= 0)
            {
                domain = userName.Substring(0, separator);
                user = userName.Substring(separator + 1);
            }
        }
    }
}
