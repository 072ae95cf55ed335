using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.UI
{
	/// <summary>
	/// Base of the installer's windows: the skin's caption and icon, a header with the page title and
	/// its help text, and the watermark image in the lower right corner.
	/// </summary>
	public class SkinnedFormBase : Form
	{
		/// <summary>
		/// ApplyEverything also sets the skin's icon and watermark; the other mode only the caption,
		/// page title and help text.
		/// </summary>
		public enum SkinnedFormMode
		{
			ApplyEverything,
			ApplyFormCaptionPageTitleAndHelpText
		}

		private readonly SkinnedFormMode _mode;
		private readonly Panel _header;
		private readonly Label _pageTitle;
		private readonly Label _helpText;
		private Image _watermark;

		public SkinnedFormBase()
			: this(SkinnedFormMode.ApplyEverything)
		{
		}

		public SkinnedFormBase(SkinnedFormMode mode)
		{
			_mode = mode;

			_pageTitle = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 22, Font = new Font(SystemFonts.DefaultFont.FontFamily, 11F, FontStyle.Bold), ForeColor = SimSkin.Current.TitleTextColor };
			_helpText = new Label { AutoSize = false, Dock = DockStyle.Fill, ForeColor = SimSkin.Current.HelpTextColor };
			_header = new Panel { Dock = DockStyle.Top, Height = 0, Padding = new Padding(10, 6, 10, 4), BackColor = Color.Transparent };
			_header.Controls.Add(_helpText);
			_header.Controls.Add(_pageTitle);
			_header.Paint += Header_Paint;
			Controls.Add(_header);

			Text = SimSkin.Current.AppName;
			if (mode == SkinnedFormMode.ApplyEverything)
			{
				Icon = SimSkin.Current.AppIcon;
				_watermark = SimSkin.Current.WatermarkImage;
			}
			else
			{
				ShowIcon = false;
			}
		}

		/// <summary>
		/// The title shown in the header; the header shows only while a title or help text is set.
		/// </summary>
		public string PageTitle
		{
			get { return _pageTitle.Text; }
			set { _pageTitle.Text = value; UpdateHeader(); }
		}

		public string HelpText
		{
			get { return _helpText.Text; }
			set { _helpText.Text = value; UpdateHeader(); }
		}

		/// <summary>
		/// Drawn in the lower right corner; null draws none.
		/// </summary>
		public Image Watermark
		{
			get { return _watermark; }
			set { _watermark = value; Invalidate(); }
		}

		protected SkinnedFormMode Mode
		{
			get { return _mode; }
		}

		/// <summary>
		/// Ends the application: closes every window and leaves the message loop (Program.Main frees
		/// the contexts after it).
		/// </summary>
		public void Shutdown()
		{
			LogActivity.ReportInfo(string.Format("{0} shutting down the application", GetType().Name));
			Application.Exit();
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// The header stays docked above whatever the form adds after it.
			if (_header != null && e.Control != _header)
				_header.SendToBack();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_watermark != null)
			{
				e.Graphics.DrawImage(_watermark, ClientSize.Width - _watermark.Width, ClientSize.Height - _watermark.Height, _watermark.Width, _watermark.Height);
			}
		}

		private void UpdateHeader()
		{
			bool show = !string.IsNullOrEmpty(_pageTitle.Text) || !string.IsNullOrEmpty(_helpText.Text);
			_header.Height = show ? 70 : 0;
		}

		private void Header_Paint(object sender, PaintEventArgs e)
		{
			using (Pen line = new Pen(SimSkin.Current.HeaderLineColor, 2F))
			using (Pen shadow = new Pen(SimSkin.Current.HeaderLineShadowColor))
			{
				e.Graphics.DrawLine(line, 0, _header.Height - 3, _header.Width, _header.Height - 3);
				e.Graphics.DrawLine(shadow, 0, _header.Height - 1, _header.Width, _header.Height - 1);
			}
		}
	}
}
