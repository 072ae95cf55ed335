using System.Text;

namespace Brareza.Profiling.Support
{
	/// <summary>
	/// Hands out StringBuilders from a one-per-thread pool, so building short strings does not
	/// allocate a new builder each time.
	/// </summary>
	public static class StringBuilderOps
	{
		/// <summary>
		/// Builders that grew larger than this are not kept.
		/// </summary>
		private const int MaxPooledCapacity = 4096;

		[System.ThreadStatic]
		private static StringBuilder _pooled;

		/// <summary>
		/// An empty builder: the pooled one when it is free, else a new one.
		/// </summary>
		public static StringBuilder Get()
		{
			StringBuilder sb = _pooled;
			if (sb == null)
				return new StringBuilder(256);
			_pooled = null;
			sb.Clear();
			return sb;
		}

		/// <summary>
		/// Returns the text built, gives the builder back to the pool and clears the caller's
		/// reference.
		/// </summary>
		public static string Exit(ref StringBuilder sb)
		{
			string text = sb.ToString();
			if (sb.Capacity <= MaxPooledCapacity)
				_pooled = sb;
			sb = null;
			return text;
		}
	}
}
