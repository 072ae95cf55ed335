namespace Alvovio.Installation
{
    /// <summary>
    /// Values under HKLM\SOFTWARE\Brareza\AIM\Configuration\ProductListings: the current and previous listing indexes.
    /// </summary>
    public enum SimProductListingsSetting
    {
        Current,
        Previous,
        RequireSIMUpdate,
        Destination
    }
}
