using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// The preview box: knows the item GUID at the caret (ItemGuid) and under the mouse (HoverGuid).
	/// </summary>
	public class MenuedRichTextBox : RichTextBox
	{
		private static readonly Regex GuidPattern = new Regex(@"\{?[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\}?");

		/// <summary>
		/// A name for what the box shows (for its menus).
		/// </summary>
		public string ContainerName { get; set; }

		/// <summary>
		/// The control the box's menus act on.
		/// </summary>
		[Browsable(false)]
		public Control CurrentControl { get; set; }

		[Browsable(false)]
		public Guid HoverGuid { get; private set; }

		[Browsable(false)]
		public Guid ItemGuid
		{
			get { return GuidAt(SelectionStart); }
		}

		[Browsable(false)]
		public bool HaveSelection
		{
			get { return SelectionLength > 0; }
		}

		[Browsable(false)]
		public bool CanCopy
		{
			get { return HaveSelection; }
		}

		/// <summary>
		/// The GUID written at that character, or Guid.Empty.
		/// </summary>
		public Guid GuidAt(int index)
		{
			string text = Text;
			foreach (Match m in GuidPattern.Matches(text))
				if (index >= m.Index && index <= m.Index + m.Length)
					return new Guid(m.Value.Trim('{', '}'));
			return Guid.Empty;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			HoverGuid = TextLength == 0 ? Guid.Empty : GuidAt(GetCharIndexFromPosition(e.Location));
		}
	}
}
