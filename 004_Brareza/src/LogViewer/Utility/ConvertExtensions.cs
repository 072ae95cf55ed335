using System;

namespace Brareza.LogViewer.Utility
{
	public static class ConvertExtensions
	{
		/// <summary>
		/// The GUID the value holds or spells, else Guid.Empty.
		/// </summary>
		public static Guid Obj2Guid(this object value)
		{
			if (value is Guid)
				return (Guid)value;
			Guid guid;
			return value != null && Guid.TryParse(value.ToString().Trim(), out guid) ? guid : Guid.Empty;
		}
	}
}
