namespace Alvovio.Installation
{
    /// <summary>
    /// Values of the current product listing entry (ProductListings\N).
    /// </summary>
    public enum SimUpdateSetting
    {
        NextPlUpdateTime
    }
}
