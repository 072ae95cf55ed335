using System;

namespace Brareza.LogViewer.Framework
{
	/// <summary>
	/// Tells when a period (in ticks, 10,000,000 a second) has passed since it last fired.
	/// </summary>
	public class TimeoutCheck
	{
		private readonly long _timeout;
		private long _last;

		/// <param name="timeoutTicks">the period</param>
		/// <param name="expired">true: the first Check fires at once</param>
		public TimeoutCheck(long timeoutTicks, bool expired)
		{
			_timeout = timeoutTicks;
			_last = expired ? 0 : DateTime.UtcNow.Ticks;
		}

		public bool IsExpired
		{
			get { return DateTime.UtcNow.Ticks - _last >= _timeout; }
		}

		/// <summary>
		/// True when the period has passed; the period then starts again.
		/// </summary>
		public bool Check()
		{
			long now = DateTime.UtcNow.Ticks;
			if (now - _last < _timeout)
				return false;
			_last = now;
			return true;
		}

		public void Reset()
		{
			_last = DateTime.UtcNow.Ticks;
		}
	}
}
