using System.Linq;

namespace Alvovio.Installation.WPF
{
    /// <summary>
    /// Helpers for the WPF page controls.
    /// </summary>
    public static class WpfControlUtils
    {
        /// <summary>
        /// Keeps only the digits of a numeric text box's content, e.g. "80a8" gives "808".
        /// </summary>
        public static string EnsureContentIsNumeric(string content)
        {
            return content == null ? null : new string(content.Where(char.IsDigit).ToArray());
        }
    }
}
