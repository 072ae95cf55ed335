namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// Which products an automation operation works on: those listed in the file, or every
    /// product of the current listing.
    /// </summary>
    public enum AutomationProducts
    {
        SpecifiedProducts,
        AllProducts
    }
}
