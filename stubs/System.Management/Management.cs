// Stands in for System.Management (WMI): ManagementScope, ObjectQuery, ManagementObjectSearcher,
// ManagementObjectCollection, ManagementObject and ManagementException, for the queries the installer makes.
// The default namespace (root\cimv2) answers "select ... from Win32_LogicalDisk" from the mounted drives;
// other classes and namespaces throw ManagementException (invalid class / invalid namespace), as WMI does
// where no provider is installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ManagementException : SystemException
	{
		public ManagementException(string message)
			: base(message)
		{
		}
	}

	public class ManagementScope
	{
		public ManagementScope()
			: this(@"root\cimv2")
		{
		}

		public ManagementScope(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}

	public class ObjectQuery
	{
		public ObjectQuery(string queryString)
		{
			QueryString = queryString;
		}

		public string QueryString { get; private set; }
	}

	public class ManagementBaseObject
	{
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal ManagementBaseObject(Dictionary<string, object> properties)
		{
			foreach (KeyValuePair<string, object> property in properties)
				_properties[property.Key] = property.Value;
		}

		public object this[string propertyName]
		{
			get
			{
				object value;
				if (!_properties.TryGetValue(propertyName, out value))
					throw new ManagementException("Not found");
				return value;
			}
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		internal ManagementObject(Dictionary<string, object> properties)
			: base(properties)
		{
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		private readonly List<ManagementObject> _objects;

		internal ManagementObjectCollection(List<ManagementObject> objects)
		{
			_objects = objects;
		}

		public int Count
		{
			get { return _objects.Count; }
		}

		public ManagementObjectEnumerator GetEnumerator()
		{
			return new ManagementObjectEnumerator(_objects);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public class ManagementObjectEnumerator : IEnumerator
		{
			private readonly List<ManagementObject> _objects;
			private int _index = -1;

			internal ManagementObjectEnumerator(List<ManagementObject> objects)
			{
				_objects = objects;
			}

			public ManagementBaseObject Current
			{
				get { return _objects[_index]; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				return ++_index < _objects.Count;
			}

			public void Reset()
			{
				_index = -1;
			}
		}
	}

	public class ManagementObjectSearcher
	{
		private readonly ManagementScope _scope;
		private readonly ObjectQuery _query;

		public ManagementObjectSearcher(string queryString)
			: this(new ManagementScope(), new ObjectQuery(queryString))
		{
		}

		public ManagementObjectSearcher(string scope, string queryString)
			: this(new ManagementScope(scope), new ObjectQuery(queryString))
		{
		}

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			_scope = scope ?? new ManagementScope();
			_query = query;
		}

		/// <summary>Runs the query.</summary>
		public ManagementObjectCollection Get()
		{
			// A path naming another machine, such as \\server\root\cimv2, counts as an invalid
			// namespace here, while WMI would run the query on that machine.
			string path = _scope.Path.Replace('/', '\\').TrimStart('\\');
			if (path.StartsWith(@".\", StringComparison.Ordinal))
				path = path.Substring(2);
			if (!string.Equals(path, @"root\cimv2", StringComparison.OrdinalIgnoreCase))
				throw new ManagementException("Invalid namespace");
			// Only the class name after "from" is read: the select list and any where clause are
			// ignored, so every listed drive comes back, where WMI would return just the rows the
			// where clause keeps.
			Match match = Regex.Match(_query.QueryString, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase);
			if (!match.Success || !string.Equals(match.Groups[1].Value, "Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase))
				throw new ManagementException("Invalid class");
			return new ManagementObjectCollection(LogicalDisks());
		}

		/// <summary>The mounted drives: DriveType 3 (local disk) for fixed drives, 2 removable, 4 network, 5 CD.</summary>
		private static List<ManagementObject> LogicalDisks()
		{
			List<ManagementObject> disks = new List<ManagementObject>();
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				int type;
				switch (drive.DriveType)
				{
					case DriveType.Fixed: type = 3; break;
					case DriveType.Removable: type = 2; break;
					case DriveType.Network: type = 4; break;
					case DriveType.CDRom: type = 5; break;
					default: continue;
				}
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// Only these four properties exist here; reading any other, such as DeviceID,
				// throws "Not found", though Win32_LogicalDisk defines it.
				properties["Caption"] = drive.Name.TrimEnd('\\', '/');
				properties["DriveType"] = (uint)type;
				try
				{
					properties["FreeSpace"] = (ulong)drive.AvailableFreeSpace;
					properties["Size"] = (ulong)drive.TotalSize;
				}
				catch (IOException)
				{
					// A drive whose sizes cannot be read, such as an empty CD drive, is left out
					// here, whereas WMI lists it with null sizes.
					continue;
				}
				disks.Add(new ManagementObject(properties));
			}
			return disks;
		}
	}
}
