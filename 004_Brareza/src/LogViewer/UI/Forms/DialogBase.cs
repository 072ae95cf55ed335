using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Brareza.LogViewer.Settings;

namespace Brareza.LogViewer.UI.Forms
{
	/// <summary>
	/// Base of the viewer's windows: error and balloon messages that never block, and per-window settings keys.
	/// </summary>
	public class DialogBase : Form
	{
		private static DialogBase _lastShown;
		private readonly ToolTip _balloon = new ToolTip { IsBalloon = true };

		/// <summary>
		/// Reports an error from outside a window's handlers: to the trace, to stderr and, while a window is open, in its balloon.
		/// </summary>
		public static void ShowExternal(Exception exception)
		{
			ShowExternal(exception.ToString());
		}

		public static void ShowExternal(string text)
		{
			Trace.WriteLine(text);
			Console.Error.WriteLine(text);
			DialogBase form = _lastShown;
			if (form != null && form.WindowCreated && !form.IsDisposed)
				form.BeginInvoke(new Action<string>(form.ShowBalloonWarning), text);
		}

		public void ShowException(Exception exception)
		{
			Trace.WriteLine(exception.ToString());
			ShowBalloonWarning(exception.Message);
		}

		/// <summary>
		/// The last text shown in the balloon.
		/// </summary>
		public string LastBalloonText { get; private set; }

		public void ShowBalloonTip(string text)
		{
			ShowBalloon(ToolTipIcon.Info, text);
		}

		public void ShowBalloonWarning(string text)
		{
			ShowBalloon(ToolTipIcon.Warning, text);
		}

		private void ShowBalloon(ToolTipIcon icon, string text)
		{
			LastBalloonText = text;
			if (!WindowCreated || IsDisposed)
				return;
			_balloon.ToolTipIcon = icon;
			_balloon.ToolTipTitle = Text;
			_balloon.Show(text, this, ClientSize.Width / 2, ClientSize.Height / 2, 5000);
		}

		public bool IsControlDown
		{
			get { return (ModifierKeys & Keys.Control) != 0; }
		}

		public bool WindowCreated { get; private set; }

		/// <summary>
		/// Bounds of the window when last in the normal state.
		/// </summary>
		public Rectangle LastNormalPosition { get; set; }

		/// <summary>
		/// The folder the last file dialog used, kept in the settings.
		/// </summary>
		public string RecentDirectory
		{
			get
			{
				List<string> values = ProjectSettings.Settings.GetValues(DSP("recentDirectory"));
				return values != null && values.Count > 0 ? values[0] : Directory.GetCurrentDirectory();
			}
			set
			{
				ProjectSettings.Settings.SetValues(DSP("recentDirectory"), new List<string> { value });
			}
		}

		/// <summary>
		/// The settings key of this window for name.
		/// </summary>
		public string DSP(string name)
		{
			return GetType().Name + "." + name;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			WindowCreated = true;
			_lastShown = this;
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			WindowCreated = false;
			if (_lastShown == this)
				_lastShown = null;
			base.OnHandleDestroyed(e);
		}

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			if (WindowState == FormWindowState.Normal)
				LastNormalPosition = Bounds;
		}
	}
}
