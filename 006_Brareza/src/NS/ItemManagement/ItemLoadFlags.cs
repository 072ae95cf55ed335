using System;

namespace Brareza.NS.ItemManagement
{
	/// <summary>
	/// How an item is loaded.
	/// </summary>
	[Flags]
	public enum ItemLoadFlags
	{
		None = 0,
		/// <summary>
		/// The item may be changed and saved.
		/// </summary>
		Writeable = 1,
	}
}
