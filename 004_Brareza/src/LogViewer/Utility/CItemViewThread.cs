using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;

namespace Brareza.LogViewer.Utility
{
	/// <summary>
	/// Names of the NS items whose GUIDs the log shows, read from the NS database on a background
	/// thread and kept in a cache. Without an NS database here nothing is found.
	/// </summary>
	public static class CItemViewThread
	{
		private static readonly Dictionary<Guid, CItemView> Cache = new Dictionary<Guid, CItemView>();
		private static readonly Queue<Guid> Pending = new Queue<Guid>();
		private static Thread _thread;

		public class CItemView
		{
			public Guid ClassGuid;
			public string Type;
			public string Assembly;
			public string Name;

			public string FormatTooltip(Guid itemGuid)
			{
				return string.Format("Name: {0}\nGuid: {1}\nClass: {2}\nType: {3}\nAssembly: {4}", Name, itemGuid, ClassGuid, Type, Assembly);
			}
		}

		/// <summary>
		/// The item is in the cache.
		/// </summary>
		public static bool Contains(Guid itemGuid)
		{
			lock (Cache)
			{
				CItemView item;
				return Cache.TryGetValue(itemGuid, out item) && item != null;
			}
		}

		/// <summary>
		/// The cached item; unknown ones are looked up in the background, or now when wait.
		/// </summary>
		public static CItemView GetItem(Guid itemGuid, bool wait)
		{
			lock (Cache)
			{
				CItemView item;
				if (Cache.TryGetValue(itemGuid, out item))
					return item;
			}
			if (wait)
				return Resolve(itemGuid);

			lock (Pending)
			{
				Pending.Enqueue(itemGuid);
				if (_thread == null)
				{
					_thread = new Thread(Run) { IsBackground = true, Name = "Item resolver" };
					_thread.Start();
				}
			}
			return null;
		}

		public static void ClearCache()
		{
			lock (Cache)
				Cache.Clear();
		}

		private static void Run()
		{
			while (true)
			{
				Guid guid;
				lock (Pending)
				{
					if (Pending.Count == 0)
					{
						_thread = null;
						return;
					}
					guid = Pending.Dequeue();
				}
				Resolve(guid);
			}
		}

		private static CItemView Resolve(Guid itemGuid)
		{
			CItemView item = null;
			string connection = SmpAPI.IsNs7 ? SmpAPI.GetValue("DBDsn") : null;
			if (!string.IsNullOrEmpty(connection) && connection.Contains("="))
			{
				try
				{
					using (SqlConnection db = new SqlConnection(connection))
					using (SqlCommand cmd = db.CreateCommand())
					{
						db.Open();
						cmd.CommandText = "SELECT i.Name, i.ClassGuid, c.Type, c.Assembly FROM Item i LEFT JOIN Class c ON c.Guid = i.ClassGuid WHERE i.Guid = @guid";
						cmd.Parameters.AddWithValue("@guid", itemGuid);
						using (SqlDataReader reader = cmd.ExecuteReader())
							if (reader.Read())
								item = new CItemView
								{
									Name = reader.IsDBNull(0) ? null : reader.GetString(0),
									ClassGuid = reader.IsDBNull(1) ? Guid.Empty : reader.GetGuid(1),
									Type = reader.IsDBNull(2) ? null : reader.GetString(2),
									Assembly = reader.IsDBNull(3) ? null : reader.GetString(3)
								};
					}
				}
				catch (Exception)
				{
					// The database cannot be reached: the item stays unknown.
				}
			}
			lock (Cache)
				Cache[itemGuid] = item;
			return item;
		}
	}
}
