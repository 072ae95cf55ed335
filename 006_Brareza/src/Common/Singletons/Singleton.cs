using System;

namespace Brareza.Common.Singletons
{
	/// <summary>
	/// Holds one value, created by the given factory on first use.
	/// </summary>
	public class Singleton<T>
	{
		private readonly Lazy<T> _value;

		/// <summary>
		/// With threadSafe set, only one thread runs the factory when several ask at once.
		/// </summary>
		public Singleton(bool threadSafe, Func<T> factory)
		{
			_value = new Lazy<T>(factory, threadSafe);
		}

		public T Value
		{
			get { return _value.Value; }
		}
	}
}
