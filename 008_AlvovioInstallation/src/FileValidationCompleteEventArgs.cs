using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// The end of a validation pass: whether every file matched its hash, and the most failed
    /// validations any one file has had in a row.
    /// </summary>
    public class FileValidationCompleteEventArgs : EventArgs
    {
        private readonly bool _validated;
        private readonly int _maxFileValidationFailureCount;

        public FileValidationCompleteEventArgs(bool validated, int maxFileValidationFailureCount)
        {
            _validated = validated;
            _maxFileValidationFailureCount = maxFileValidationFailureCount;
        }

        public bool Validated
        {
            get { return _validated; }
        }

        public int MaxFileValidationFailureCount
        {
            get { return _maxFileValidationFailureCount; }
        }
    }
}
