/*
 * Describes list columns: ListColumn holds a name, tooltip text, a ListColumnStyle and an
 * IComparer, all set once in the constructor and exposed read-only. ListColumnStyle pairs a
 * Windows Forms SizeType with a float width, and both types are serializable.
 */
using System;

namespace Alvovio.Installation.UI.Controls
{
	[Serializable]
	public class ListColumn 
	{
		private string _name;
		private string _tip;
		private ListColumnStyle _style;
		private System.Collections.IComparer _comparer;

		public ListColumn( string name, string tooltip, ListColumnStyle style, System.Collections.IComparer comparer )
		{
			_name = name;
			_tip = tooltip;
			_style = style;
			_comparer = comparer;
		}

		public string Name
		{
			get { return _name; }
		}

		public string TooltipText
		{
			get { return _tip; }
		}

		public ListColumnStyle ColumnStyle
		{
			get { return _style; }
		}

		public System.Collections.IComparer ItemComparer
		{
			get { return _comparer; }
		}
	}

	[Serializable]
	public class ListColumnStyle
	{
		/// <summary>
		/// Unlike ListColumn's read-only properties, these are public fields that can be changed
		/// after construction.
		/// </summary>
		public System.Windows.Forms.SizeType SizeType;
		public float Width;

		public ListColumnStyle( System.Windows.Forms.SizeType sizetype, float width )
		{
			this.SizeType = sizetype;
			this.Width = width;
		}
	}
}
