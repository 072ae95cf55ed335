namespace Alvovio.Installation
{
    /// <summary>
    /// Values under HKLM\SOFTWARE\Brareza\AIM\Configuration\Context.
    /// </summary>
    public enum SimContextSetting
    {
        UpdateRegValues
    }
}
