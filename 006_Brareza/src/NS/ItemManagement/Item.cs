using System;

namespace Brareza.NS.ItemManagement
{
	public class Item
	{
		/// <summary>
		/// Has no effect here. RegisterClass calls it after writing a product link.
		/// </summary>
		public static void InvalidateCachedItem(Guid itemGuid)
		{
		}
	}
}
