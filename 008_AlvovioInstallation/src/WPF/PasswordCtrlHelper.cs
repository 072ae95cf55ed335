using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Alvovio.Installation.WPF
{
    /// <summary>
    /// A password box shows a replacement instead of a stored password; the replacement marks
    /// the box as unchanged, so the stored password is used.
    /// </summary>
    public static class PasswordCtrlHelper
    {
        private const string Replacement = "\u0001\u0002\u0003\u0004\u0005\u0006\u0007\u0008";

        public static SecureString GetPasswordReplacement()
        {
            SecureString replacement = new SecureString();
            foreach (char c in Replacement)
            {
                replacement.AppendChar(c);
            }
            replacement.MakeReadOnly();
            return replacement;
        }

        public static bool IsPasswordChanged(SecureString password)
        {
            if (password == null || password.Length != Replacement.Length)
            {
                return true;
            }
            IntPtr bstr = Marshal.SecureStringToBSTR(password);
            try
            {
                return Marshal.PtrToStringBSTR(bstr) != Replacement;
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
        }
    }
}
