/*
 * Links a PasswordBox two-way to a SecureString through an attached property: a change on the
 * view-model side is written into the box, and each edit in the box is written back as the box's
 * SecurePassword. A shared flag stops each direction from triggering the other.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Installation.WPF.Controls
{
    /// <summary>
    /// PasswordBox has no bindable password: this attached property carries the box's
    /// SecurePassword to the view model's SecureString property, and a value the view model sets
    /// (an empty one, or the replacement of a stored password) back into the box.
    /// </summary>
    public static class SecurePasswordBinding
    {
        public static readonly DependencyProperty SecurePasswordProperty = DependencyProperty.RegisterAttached(
            "SecurePassword", typeof(SecureString), typeof(SecurePasswordBinding),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSecurePasswordChanged));

        /// <summary>
        /// Set while either handler is writing; both return at once while it is set. Being static,
        /// it is shared by every box.
        /// </summary>
        private static bool _updating;

        public static SecureString GetSecurePassword(DependencyObject box)
        {
            return (SecureString)box.GetValue(SecurePasswordProperty);
        }

        public static void SetSecurePassword(DependencyObject box, SecureString value)
        {
            box.SetValue(SecurePasswordProperty, value);
        }

        private static void OnSecurePasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = (PasswordBox)d;
            // Removing before adding keeps exactly one handler on the box however often this
            // callback runs. The box reports typed text only after the property has changed once.
            box.PasswordChanged -= OnPasswordChanged;
            box.PasswordChanged += OnPasswordChanged;
            if (_updating)
            {
                return;
            }
            _updating = true;
            SecureString value = e.NewValue as SecureString;
            if (value == null || value.Length == 0)
            {
                box.Clear();
            }
            else
            {
                // The password passes through an unmanaged BSTR to become a string; ZeroFreeBSTR
                // in finally wipes and frees that copy even if setting Password throws.
                IntPtr bstr = Marshal.SecureStringToBSTR(value);
                try
                {
                    box.Password = Marshal.PtrToStringBSTR(bstr);
                }
                finally
                {
                    Marshal.ZeroFreeBSTR(bstr);
                }
            }
            _updating = false;
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_updating)
            {
                return;
            }
            _updating = true;
            PasswordBox box = (PasswordBox)sender;
            SetSecurePassword(box, box.SecurePassword);
            _updating = false;
        }
    }
}
