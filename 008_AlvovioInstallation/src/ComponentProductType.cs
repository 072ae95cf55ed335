using Alvovio.Installation.Xml;

namespace Alvovio.Installation
{
    /// <summary>
    /// Product types the critical-update check tells apart; the values are those of the listing's
    /// ProductType (the admin console is a UI product).
    /// </summary>
    public enum ComponentProductType
    {
        CCSAdminConsole = ProductType.UI
    }
}
