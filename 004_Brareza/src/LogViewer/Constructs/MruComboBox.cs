using System;
using System.Windows.Forms;

namespace Brareza.LogViewer.Constructs
{
	/// <summary>
	/// A combo box that keeps the texts entered with Enter, newest first, and reports the Enter.
	/// </summary>
	public class MruComboBox : ComboBox
	{
		public const int MaxItems = 20;

		public event EventHandler EnterPress;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode != Keys.Enter)
				return;
			e.Handled = true;
			e.SuppressKeyPress = true;
			Remember(Text);
			if (EnterPress != null)
				EnterPress(this, EventArgs.Empty);
		}

		public void Remember(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			int selection = SelectionStart;
			Items.Remove(text);
			Items.Insert(0, text);
			while (Items.Count > MaxItems)
				Items.RemoveAt(Items.Count - 1);
			Text = text;
			SelectionStart = Math.Min(selection, text.Length);
		}
	}
}
