using System;
using System.Threading;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Brareza.Diagnostics.Utility
{
	/// <summary>
	/// Pseudorandom number helpers using a per-thread generator.
	/// </summary>
	public class RandomOps
	{
		/// <summary>
		/// Seed source for the per-thread generators. It is shared across threads, so it is only
		/// read under the lock.
		/// </summary>
		static readonly Random _global = new Random(Environment.TickCount);
		/// <summary>
		/// Each thread gets its own Random, since one Random instance must not be used from several
		/// threads at once.
		/// </summary>
		[ThreadStatic]
		static Random _local;
		public static Random Randomizer
		{
			get
			{
				if (_local != null)
					return _local;
				// Seeding from one locked generator gives threads created in the same tick
				// different seeds. Seeding each from TickCount alone could repeat sequences.
				lock (_global)
				{
					Interlocked.Exchange(ref _local, new Random(_global.Next()));
					return _local;
				}
			}
		}

		// Compute a pseudorandom double
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static double NextDouble()
		{
			return RandomOps.Randomizer.NextDouble();
		}

		// Compute a pseudorandom long
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static long Next(long min, long max)
		{
			return (long)NextInteger(min, max);
		}

		// Compute a pseudorandom double
		public static double NextInteger(double min, double max)
		{
			// Use min-shifting to avoid some potential problems
			double rnd = RandomOps.Randomizer.NextDouble();
			// Adding .5 before truncation rounds to the nearest value, so max itself can be
			// returned. Example: min 1, max 3, rnd .8 gives 1 + 1.6 + .5 = 3.1, which becomes 3.
			return (long)(.5 + min + (max - min) * rnd);
		}



		// Compute a pseudorandom int between min and max
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static int Next(int min, int max)
		{
			// Random.Next(min, max) excludes max, unlike the long overload above, which can return
			// max.
			return RandomOps.Randomizer.Next(min, max);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static int Next(int max)
		{
			return RandomOps.Randomizer.Next(max);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[TargetedPatchingOptOut("Performance critical")]
		public static int Next()
		{
			return RandomOps.Randomizer.Next();
		}

	}
}
