namespace Alvovio.Installation
{
    /// <summary>
    /// Values under the current user's key, HKLM\SOFTWARE\Brareza\AIM\Configuration\Users\user@domain.
    /// </summary>
    public enum SimCurrentUserSetting
    {
        PackageBuildDir
    }
}
