/*
 * Four license install outcomes; Ok is 0, so it is the default.
 */
namespace Alvovio.Installation.Model
{
    public enum LicenseInstallState
    {
        Ok,
        NoProduct,
        BadLicense,
        NotStarted
    }
}
