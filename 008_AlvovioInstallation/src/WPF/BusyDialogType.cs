/*
 * Bit flags for busy dialog behavior; each option is a distinct bit, so options combine by OR, and
 * none equals zero.
 */
#pragma warning disable 0419
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Alvovio.Installation.WPF
{
    [Flags]
    public enum BusyDialogType
    {
        Default = 0x1,    
        NoCancel = 0x2,
        WithCancelButton = 0x4,
        ShowImmediately = 0x8
    }
}
