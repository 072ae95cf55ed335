/*
 * Keeps items in a backing array that starts at the given capacity (at least 1) and is multiplied
 * by the grow factor (at least 2) whenever Add finds it full, so Count trails Capacity. The array
 * itself takes no lock. Lock hands callers a ReaderWriterLockSlim: Enter returns a handle that
 * exits the lock when disposed, so a using block around Enter guards each read or write. Sort,
 * RemoveRange and Clear touch only the first Count slots.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Brareza.LogViewer.Framework
{
	/// <summary>
	/// An array that grows by a factor when full, with a reader/writer lock for its callers.
	/// </summary>
	public class AutoGrowArray<T>
	{
		private T[] _items;
		private int _count;
		private readonly int _growFactor;

		public AutoGrowArray(int capacity, int growFactor, bool recursiveLock)
		{
			_items = new T[Math.Max(1, capacity)];
			_growFactor = Math.Max(2, growFactor);
			Lock = new ArrayLock(recursiveLock ? LockRecursionPolicy.SupportsRecursion : LockRecursionPolicy.NoRecursion);
		}

		public ArrayLock Lock { get; private set; }

		public int Count
		{
			get { return _count; }
		}

		public int Capacity
		{
			get { return _items.Length; }
			set
			{
				// Shrinking below Count would drop items, so the request is raised to Count before
				// Array.Resize copies the kept items over.
				if (value < _count)
					value = _count;
				Array.Resize(ref _items, Math.Max(1, value));
			}
		}

		public T this[int index]
		{
			get
			{
				if (index < 0 || index >= _count)
					throw new ArgumentOutOfRangeException("index");
				return _items[index];
			}
			set
			{
				if (index < 0 || index >= _count)
					throw new ArgumentOutOfRangeException("index");
				_items[index] = value;
			}
		}

		public void Add(T item)
		{
			// Example: with capacity 4 and factor 2, the fifth Add resizes to 8 and the ninth to
			// 16.
			if (_count == _items.Length)
				Array.Resize(ref _items, _items.Length * _growFactor);
			_items[_count++] = item;
		}

		public void Sort(IComparer<T> comparer)
		{
			Array.Sort(_items, 0, _count, comparer);
		}

		public void RemoveRange(int index, int length)
		{
			// Shifts the items after the range down over it. With count 10, index 2 and length 3,
			// items 5..9 move to 2..6, then slots 7..9 are cleared so they no longer hold
			// references.
			Array.Copy(_items, index + length, _items, index, _count - index - length);
			Array.Clear(_items, _count - length, length);
			_count -= length;
		}

		public void Clear(int capacity)
		{
			_items = new T[Math.Max(1, capacity)];
			_count = 0;
		}

		/// <summary>
		/// Reader/writer lock; Enter returns the handle that releases it on Dispose.
		/// </summary>
		public class ArrayLock
		{
			private readonly ReaderWriterLockSlim _lock;

			internal ArrayLock(LockRecursionPolicy policy)
			{
				_lock = new ReaderWriterLockSlim(policy);
			}

			public IDisposable Enter(LockMode mode)
			{
				if (mode == LockMode.Write)
				{
					_lock.EnterWriteLock();
					return new Releaser(_lock.ExitWriteLock);
				}
				_lock.EnterReadLock();
				return new Releaser(_lock.ExitReadLock);
			}

			private class Releaser : IDisposable
			{
				private Action _exit;

				public Releaser(Action exit)
				{
					_exit = exit;
				}

				public void Dispose()
				{
					// The exchange empties the field, so a second Dispose finds null and the lock
					// is exited only once.
					Action exit = Interlocked.Exchange(ref _exit, null);
					if (exit != null)
						exit();
				}
			}
		}
	}
}
