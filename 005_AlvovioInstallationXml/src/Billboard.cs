using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A page shown while a product installs: its HTML and an optional background image.
    /// </summary>
    [Serializable]
    public class Billboard
    {
        public Billboard(string html, string backgroundImage)
        {
            Html = html;
            BackgroundImage = backgroundImage;
        }

        public string Html { get; private set; }

        public string BackgroundImage { get; private set; }
    }
}
