/*
 * Comparer for list rows that reads one named property or field from each row's held object and
 * orders rows by it. Version-aware comparison is used when requested.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// Sorts list items (IListViewItem) by a member of the objects they hold (IListViewItem.Item),
	/// e.g. "Name" or "Version"; StringVersion compares the values as version numbers.
	/// </summary>
	public class ItemComparer : IComparer
	{
		private readonly string _member;
		private readonly SpecialItemCompareType _compareType;

		public ItemComparer(string member)
			: this(member, SpecialItemCompareType.None)
		{
		}

		public ItemComparer(string member, SpecialItemCompareType compareType)
		{
			_member = member;
			_compareType = compareType;
		}

		public int Compare(object x, object y)
		{
			object a = MemberValue(x);
			object b = MemberValue(y);
			// A null value sorts before any non-null value, and two nulls are equal.
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;

			Version va, vb;
			// If either value fails to parse as a Version, the general comparison below applies.
			// So "10.0" sorts after "9.1" only when both parse.
			if (_compareType == SpecialItemCompareType.StringVersion
				&& Version.TryParse(a.ToString(), out va) && Version.TryParse(b.ToString(), out vb))
				return va.CompareTo(vb);
			// The types must match because CompareTo implementations typically throw for an
			// argument of another type.
			if (a is IComparable && a.GetType() == b.GetType())
				return ((IComparable)a).CompareTo(b);
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
		}

		private object MemberValue(object listItem)
		{
			IListViewItem item = listItem as IListViewItem;
			object value = item != null ? item.Item : listItem;
			if (value == null)
				return null;
			// Looks up a public property first, then a public field. If neither exists, the
			// object's own text is used.
			PropertyInfo property = value.GetType().GetProperty(_member);
			if (property != null)
				return property.GetValue(value, null);
			FieldInfo field = value.GetType().GetField(_member);
			return field != null ? field.GetValue(value) : value.ToString();
		}
	}
}
