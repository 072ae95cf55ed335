using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Installation.UI
{
	/// <summary>
	/// Small progress window for work running elsewhere: a message, a progress bar (set by
	/// ProgressPercentage, or moving by itself with AutoProgress) and an optional Cancel button.
	/// Every member may be called from any thread; CloseDialog closes it once the work is done.
	/// </summary>
	public class WorkingDialog : SkinnedFormBase
	{
		private readonly Label _message;
		private readonly ProgressBar _progress;
		private readonly Button _cancel;
		private readonly Timer _autoTimer;
		private volatile bool _closed;

		public WorkingDialog(string message)
			: base(SkinnedFormMode.ApplyFormCaptionPageTitleAndHelpText)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 110);

			_message = new Label { AutoSize = false, AutoEllipsis = true, Location = new Point(12, 12), Size = new Size(356, 34), Text = message };
			_progress = new ProgressBar { Location = new Point(12, 50), Size = new Size(356, 18), Minimum = 0, Maximum = 100 };
			_cancel = new Button { Location = new Point(293, 76), Size = new Size(75, 23), Text = UIStrings.Cancel, Visible = false };
			_cancel.Click += (s, e) =>
			{
				_cancel.Enabled = false;
				if (CancelClick != null)
					CancelClick(this, e);
				CloseDialog();
			};
			Controls.Add(_message);
			Controls.Add(_progress);
			Controls.Add(_cancel);

			_autoTimer = new Timer { Interval = 500 };
			_autoTimer.Tick += (s, e) => _progress.Value = _progress.Value >= _progress.Maximum - 5 ? 10 : _progress.Value + 5;
		}

		/// <summary>Raised when the user clicks Cancel; the dialog then closes.</summary>
		public event EventHandler CancelClick;

		public bool IsClosed
		{
			get { return _closed; }
		}

		public string Message
		{
			set { OnUIThread(() => _message.Text = value); }
		}

		/// <summary>0..100; values outside are brought into range.</summary>
		public int ProgressPercentage
		{
			set { OnUIThread(() => _progress.Value = Math.Max(0, Math.Min(100, value))); }
		}

		/// <summary>True moves the bar by itself until the dialog closes or this is set false.</summary>
		public bool AutoProgress
		{
			set { OnUIThread(() => _autoTimer.Enabled = value); }
		}

		public bool ShowCancelButton
		{
			set { OnUIThread(() => _cancel.Visible = value); }
		}

		/// <summary>
		/// Closes the dialog from any thread; a dialog not shown yet closes as soon as it shows.
		/// </summary>
		public void CloseDialog()
		{
			_closed = true;
			OnUIThread(() =>
			{
				_autoTimer.Stop();
				if (Visible)
					Close();
			});
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_closed)
				Close();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_closed = true;
			_autoTimer.Stop();
			base.OnFormClosed(e);
		}

		private void OnUIThread(Action action)
		{
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(action);
			else
				action();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_autoTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
