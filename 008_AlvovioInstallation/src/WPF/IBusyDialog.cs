/*
 * Internal disposable contract that runs an action as a task, given a message and BusyDialogType
 * flags.
 */
#pragma warning disable 0419
using System;
using System.Windows;
using System.Threading.Tasks;

namespace Alvovio.Installation.WPF
{
    internal interface IBusyDialog : IDisposable
    {
        Task Execute(Action action, string message, BusyDialogType dlgType);
    }
}
