using System;
using System.IO;

namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the folder exists, or can be created, and a file can be written in it.
    /// </summary>
    public class ValidationFolderExistsWrite : ValidationRule
    {
        public ValidationFolderExistsWrite(string errorMessage) : base(errorMessage, UIStrings.Path_Is_Invalid)
        {
        }

        public override bool IsValid(string value)
        {
            try
            {
                Directory.CreateDirectory(value);
                string probe = Path.Combine(value, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
