/*
 * Names the licensing settings; their implicit values run 0 to 3 in declaration order.
 */
namespace Alvovio.Installation
{
    /// <summary>
    /// Values under HKLM\SOFTWARE\Brareza\AIM\Licensing.
    /// </summary>
    public enum SimLicensingSetting
    {
        LicensingServiceUrl,
        LicensingServiceTimeout,
        LocalRepository,
        RestartServicesAfterApply
    }
}
