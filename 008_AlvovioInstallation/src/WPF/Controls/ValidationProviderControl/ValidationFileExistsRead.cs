/*
 * Checks a path by actually opening the file for reading, and turns any failure into a false
 * result instead of an exception.
 */
using System;
using System.IO;

namespace Alvovio.Installation.WPF.Controls.ValidationProviderControl
{
    /// <summary>
    /// Fails unless the file exists and can be opened for reading.
    /// </summary>
    public class ValidationFileExistsRead : ValidationRule
    {
        public ValidationFileExistsRead(string errorMessage) : base(errorMessage, UIStrings.Path_Is_Invalid)
        {
        }

        public override bool IsValid(string value)
        {
            try
            {
                // The stream is disposed at once, so the check holds no lock on the file; a null
                // or empty path throws and so fails.
                using (File.OpenRead(value))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
