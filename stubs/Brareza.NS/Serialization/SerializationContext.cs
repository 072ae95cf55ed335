// Stands in for Brareza.NS.Serialization.SerializationContext: the item (de)serialization under
// way on this thread, with its mode and parameters.
using System;
using System.Collections.Generic;

namespace Brareza.NS.Serialization
{
	public class SerializationContext : IDisposable
	{
		[ThreadStatic]
		private static SerializationContext _current;
		private readonly SerializationContext _outer;

		/// <summary>
		/// Becomes this thread's context until disposed; the one it replaced comes back then.
		/// </summary>
		public SerializationContext(SerializationMode mode)
		{
			Mode = mode;
			Parameters = new Dictionary<string, object>();
			_outer = _current;
			_current = this;
		}

		/// <summary>
		/// The context of this thread, or null when no (de)serialization is under way.
		/// </summary>
		public static SerializationContext GetContext()
		{
			return _current;
		}

		public SerializationMode Mode { get; }

		public Dictionary<string, object> Parameters { get; }

		public void Dispose()
		{
			if (_current == this)
				_current = _outer;
		}
	}
}
