/*
 * Carries the outcome of a support package build: the Support folder path, and a message that
 * stays null on success and holds failure text otherwise.
 */
using System;

namespace Alvovio.Installation.InstallClasses
{
    public class SupportPackageEventArgs : EventArgs
    {
        #region Constructors (1)

        public SupportPackageEventArgs(string supportPackgePath, string message)
        {
            SupportPackgePath = supportPackgePath;
            Message = message;
        }

        #endregion Constructors
        #region Properties (2)

        public string Message { get; set; }
        public string SupportPackgePath { get; private set; }

        #endregion Properties
    }
}
