using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Alvovio.Installation.WPF
{
    /// <summary>
    /// Runs work off the UI thread while a small busy box with the message stays over the open
    /// window. With no window open (unattended runs), or when called off the UI thread, the work
    /// just runs. Without ShowImmediately the box appears only when the work lasts longer than half
    /// a second. Unless NoCancel, its Cancel button ends the wait with OperationCanceledException
    /// and sets CancelRequested, which stops the calls of the objects the work reaches through
    /// CancelProxy.
    /// </summary>
    public sealed class BusyDialog : IBusyDialog
    {
        private const int ShowDelay = 500;

        private readonly string _message;
        private readonly BusyDialogType _type;
        private Form _form;
        private Label _label;
        private TaskCompletionSource<bool> _cancelled;

        private BusyDialog(string message, BusyDialogType type)
        {
            _message = message;
            _type = type;
        }

        /// <summary>
        /// The busy box, owner of prompts raised while the work runs; null before it is shown.
        /// </summary>
        /// <summary>
        /// Set by the Cancel button until the next work starts.
        /// </summary>
        public static volatile bool CancelRequested;

        public object Dialog
        {
            get { return _form; }
        }

        public static BusyDialog Get(string message, BusyDialogType type = BusyDialogType.Default)
        {
            return new BusyDialog(message, type);
        }

        public async Task Execute(Action action, string message = null, BusyDialogType dlgType = BusyDialogType.Default)
        {
            BusyDialogType type = _type | dlgType;
            CancelRequested = false;
            Task work = Task.Run(action);
            Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            // The box belongs to the UI thread: work started elsewhere (or with no window) just runs.
            if (owner == null || owner.InvokeRequired)
            {
                await work;
                return;
            }

            if ((type & BusyDialogType.ShowImmediately) == 0)
            {
                await Task.WhenAny(work, Task.Delay(ShowDelay));
            }
            if (!work.IsCompleted)
            {
                Show(owner, message ?? _message, (type & BusyDialogType.NoCancel) == 0);
                if (await Task.WhenAny(work, _cancelled.Task) != work)
                {
                    Close();
                    throw new OperationCanceledException();
                }
            }
            await work;
        }

        private void Show(Form owner, string message, bool withCancel)
        {
            if (_form == null)
            {
                _cancelled = new TaskCompletionSource<bool>();
                _form = new Form
                {
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    ControlBox = false,
                    ShowInTaskbar = false,
                    StartPosition = FormStartPosition.CenterParent,
                    ClientSize = new Size(360, withCancel ? 100 : 64),
                    Text = SimSkin.Current.AppName
                };
                _label = new Label { Dock = DockStyle.Top, Height = 64, TextAlign = ContentAlignment.MiddleCenter };
                _form.Controls.Add(_label);
                if (withCancel)
                {
                    Button cancel = new Button { Text = UIStrings.Cancel, Location = new Point(142, 68) };
                    cancel.Click += (s, e) =>
                    {
                        CancelRequested = true;
                        _cancelled.TrySetResult(true);
                    };
                    _form.Controls.Add(cancel);
                }
                _form.Show(owner);
            }
            _label.Text = message;
            _form.Refresh();
        }

        public void Close()
        {
            if (_form != null)
            {
                _form.Close();
                _form.Dispose();
                _form = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
