/*
 * Exposes one lazily created ResourceManager over the embedded UIStrings resources, shared by the
 * UIStrings property and LocalizedString so that both look strings up through the same instance.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Alvovio.Installation
{
    /// <summary>
    /// Wrapper around the localized UIStrings resource
    /// </summary>
    internal class Resources
    {
        static ResourceManager _mgr;

        private Resources()
        {
        }

        public static ResourceManager UIStrings
        {
            get
            {
                if (_mgr == null)
                    _mgr = new ResourceManager("Alvovio.Installation.UI.Strings.UIStrings", Assembly.GetExecutingAssembly());

                return _mgr;
            }
        }

        public static string LocalizedString(string toSearch, CultureInfo culture)
        {
              
            if (_mgr == null)
                _mgr = new ResourceManager("Alvovio.Installation.UI.Strings.UIStrings", Assembly.GetExecutingAssembly());

            // Looks the key up for the given culture, falling back through parent cultures; an
            // unknown key returns null.
            return _mgr.GetString(toSearch, culture);
        }
    }
}
