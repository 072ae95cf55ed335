/*
 * Relays progress reports to a WorkingDialog through Progress<T>, so updates run on the context
 * that built the adapter and are dropped while the dialog is closed or hidden.
 */
using System;
using System.Windows.Threading;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.Model
{
	public class ProgressAdapter : IProgress<IProgress>
	{
		private readonly WorkingDialog _dialog;
		private readonly IProgress<IProgress> _progress;

		public ProgressAdapter(WorkingDialog dialog)
		{
			_dialog = dialog;

			// Force the callback to execute on the UI thread
			_progress = new Progress<IProgress>(prog =>
				{
					if (_dialog.IsClosed)
						return;

					// Setting an opacity greater than 0 makes our window visible
					if (_dialog.Opacity <= 0)
						return;

					// The cast truncates the value toward zero, so 42.9 shows as 42.
					_dialog.ProgressPercentage = (int)prog.Value;
					_dialog.Message = prog.Message;
				});
		}

		public void Report(IProgress value)
		{
			_progress.Report(value);
		}
	}
}
