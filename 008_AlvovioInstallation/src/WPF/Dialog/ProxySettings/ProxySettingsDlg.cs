/*
 * Builds a small WPF form in code, fills it from the proxy settings already stored, and on OK
 * writes the edited values back through RegistryHelper. Windows Forms code shows it modally
 * through IPromptDialog. The result starts as Cancel and becomes OK only after a save, so closing
 * the window any other way reports Cancel.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Win32Registry;
using FormsDialogResult = System.Windows.Forms.DialogResult;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace Alvovio.Installation.WPF.Dialog.ProxySettings
{
	/// <summary>
	/// Asks for the proxy the downloads go through (server, port, account, or automatic detection) and
	/// saves it where ProxySettings.Load reads it. OK saves; Cancel leaves the saved settings alone.
	/// </summary>
	public class ProxySettingsDlg : Window, IPromptDialog
	{
		private readonly CheckBox _autoDetect = new CheckBox { Content = "Automatically detect settings" };
		private readonly TextBox _server = new TextBox();
		private readonly TextBox _port = new TextBox();
		private readonly TextBox _user = new TextBox();
		private readonly PasswordBox _password = new PasswordBox();
		private FormsDialogResult _result = FormsDialogResult.Cancel;

		public ProxySettingsDlg()
		{
			Width = 360;
			SizeToContent = SizeToContent.Height;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			Alvovio.Installation.Helpers.ProxySettings saved = Alvovio.Installation.Helpers.ProxySettings.Load();
			if (saved != null)
			{
				_autoDetect.IsChecked = saved.AutoDetect;
				_server.Text = saved.ServerName;
				// A stored port of 0 or less shows as an empty box, and Save turns an empty box
				// back into 0.
				_port.Text = saved.Port > 0 ? saved.Port.ToString() : string.Empty;
				_user.Text = saved.UserName;
			}

			// IsDefault makes Enter click OK, and IsCancel makes Esc click Cancel.
			Button ok = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(4) };
			Button cancel = new Button { Content = UIStrings.Cancel, IsCancel = true, Width = 75, Margin = new Thickness(4) };
			// Save runs before the result is set, so an exception while writing leaves the result
			// at Cancel.
			ok.Click += (sender, e) => { Save(); _result = FormsDialogResult.OK; Close(); };
			cancel.Click += (sender, e) => Close();
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(ok);
			buttons.Children.Add(cancel);

			StackPanel panel = new StackPanel { Margin = new Thickness(8) };
			panel.Children.Add(_autoDetect);
			panel.Children.Add(new Label { Content = "Proxy server" });
			panel.Children.Add(_server);
			panel.Children.Add(new Label { Content = "Port" });
			panel.Children.Add(_port);
			panel.Children.Add(new Label { Content = "User name" });
			panel.Children.Add(_user);
			panel.Children.Add(new Label { Content = "Password" });
			panel.Children.Add(_password);
			panel.Children.Add(buttons);
			Content = panel;
		}

		private void Save()
		{
			int port;
			// TryParse leaves port at 0 when the text is not a number. For example, "80a" stores
			// 0.
			int.TryParse(_port.Text, out port);
			Alvovio.Installation.Helpers.ProxySettings settings = new Alvovio.Installation.Helpers.ProxySettings
			{
				AutoDetect = _autoDetect.IsChecked == true,
				ServerName = _server.Text,
				Port = port,
				UserName = _user.Text,
				Password = _password.SecurePassword
			};
			// WriteRegistryItem stores the object in a subkey named Proxy when ProxySettings
			// carries RegistryObject. Otherwise it stores it as one value under AimCurrentUserKey.
			new RegistryHelper(SimRegistry.BaseKey).WriteRegistryItem(SimRegistry.AimCurrentUserKey, "Proxy", settings);
		}

		public string Message
		{
			get { return string.Empty; }
		}

		FormsDialogResult IPromptDialog.DialogResult
		{
			get { return _result; }
		}

		public FormsDialogResult ShowDialog(IWin32Window win32Parent)
		{
			if (win32Parent != null)
			{
				// Setting the Win32 owner keeps the window above the Windows Forms parent and lets
				// CenterOwner center it on that parent.
				new System.Windows.Interop.WindowInteropHelper(this).Owner = win32Parent.Handle;
			}
			ShowDialog();
			return _result;
		}
	}
}
