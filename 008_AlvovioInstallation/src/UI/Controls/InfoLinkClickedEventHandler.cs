namespace Alvovio.Installation.UI.Controls
{
    /// <summary>
    /// Event handler delegate for InfoLinkClicked events.
    /// </summary>    
    public delegate void InfoLinkClickedEventHandler(object sender, InfoLinkClickedEventArgs e);
}
