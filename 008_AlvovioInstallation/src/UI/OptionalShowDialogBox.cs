using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Installation.UI
{
	/// <summary>
	/// A question the user may choose not to be asked again: "Do not show this again" writes false to
	/// the configuration setting that decides whether the question is shown (AimConfigRegistrySetting).
	/// </summary>
	public class OptionalShowDialogBox : SkinnedFormBase, IPromptDialog
	{
		private readonly Label _information;
		private readonly CheckBox _doNotShow;
		private readonly Button _ok;
		private readonly Button _cancel;

		public OptionalShowDialogBox()
			: base(SkinnedFormMode.ApplyFormCaptionPageTitleAndHelpText)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(420, 150);

			_information = new Label { AutoSize = false, Location = new Point(12, 12), Size = new Size(396, 70) };
			_doNotShow = new CheckBox { AutoSize = true, Location = new Point(12, 88), Text = "Do not show this again" };
			_ok = new Button { Location = new Point(252, 115), Size = new Size(75, 23), DialogResult = DialogResult.OK };
			_cancel = new Button { Location = new Point(333, 115), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.Add(_information);
			Controls.Add(_doNotShow);
			Controls.Add(_ok);
			Controls.Add(_cancel);
			AcceptButton = _ok;
			CancelButton = _cancel;
		}

		/// <summary>The boolean configuration setting that shows (true) or hides (false) this question.</summary>
		public SimConfigurationSetting AimConfigRegistrySetting { get; set; }

		public string OkButtonText
		{
			get { return _ok.Text; }
			set { _ok.Text = value; }
		}

		public string CancelButtonText
		{
			get { return _cancel.Text; }
			set { _cancel.Text = value; }
		}

		public string InformationText
		{
			get { return _information.Text; }
			set { _information.Text = value; }
		}

		public string Message
		{
			get { return InformationText; }
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (_doNotShow.Checked)
			{
				SimRegistry.SetSimSetting(AimConfigRegistrySetting, false);
			}
			base.OnFormClosed(e);
		}
	}
}
