using System;
using System.Collections.Generic;

namespace Brareza.LogViewer.Framework
{
	/// <summary>
	/// Items per second over the last few sampling intervals.
	/// </summary>
	public class SamplingSpeedCalc
	{
		private readonly long _intervalTicks;
		private readonly int _samples;
		private readonly Queue<KeyValuePair<long, long>> _buckets = new Queue<KeyValuePair<long, long>>();
		private long _bucketStart = -1;
		private long _bucketCount;

		/// <param name="intervalSeconds">length of one sample</param>
		/// <param name="samples">number of finished samples the speed is averaged over</param>
		public SamplingSpeedCalc(double intervalSeconds, int samples)
		{
			_intervalTicks = Math.Max(1, (long)(intervalSeconds * TimeSpan.TicksPerSecond));
			_samples = Math.Max(1, samples);
		}

		/// <summary>
		/// Adds count items seen at ticks and returns the current speed in items per second.
		/// </summary>
		public double Next(long count, long ticks)
		{
			if (_bucketStart < 0)
				_bucketStart = ticks;
			while (ticks - _bucketStart >= _intervalTicks)
			{
				_buckets.Enqueue(new KeyValuePair<long, long>(_bucketStart, _bucketCount));
				while (_buckets.Count > _samples)
					_buckets.Dequeue();
				_bucketStart += _intervalTicks;
				_bucketCount = 0;
				if (ticks - _bucketStart >= _intervalTicks * _samples)
				{
					_buckets.Clear();
					_bucketStart = ticks - (ticks - _bucketStart) % _intervalTicks;
				}
			}
			_bucketCount += count;

			long total = _bucketCount;
			foreach (KeyValuePair<long, long> b in _buckets)
				total += b.Value;
			long span = (_buckets.Count * _intervalTicks) + Math.Max(ticks - _bucketStart, 1);
			return total * (double)TimeSpan.TicksPerSecond / span;
		}

		public void Reset()
		{
			_buckets.Clear();
			_bucketStart = -1;
			_bucketCount = 0;
		}
	}
}
