namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// How entities are cloned from one listing into another: FullClone and CreateNewProducts
    /// give clones their own copies of the texts, otherwise the texts are shared.
    /// </summary>
    public class CloneSettings
    {
        /// <summary>
        /// The settings in force; null means plain copying.
        /// </summary>
        public static CloneSettings Instance { get; set; }

        public bool CreateNewProducts { get; set; }

        public bool FullClone { get; set; }
    }
}
