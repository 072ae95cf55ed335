using System.IO;

namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the folder exists and its content can be listed.
    /// </summary>
    public class ValidationFolderExistsRead : ValidationRule
    {
        public ValidationFolderExistsRead(string errorMessage) : base(errorMessage, UIStrings.Path_Is_Invalid)
        {
        }

        public override bool IsValid(string value)
        {
            try
            {
                return Directory.Exists(value) && Directory.GetFileSystemEntries(value) != null;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
