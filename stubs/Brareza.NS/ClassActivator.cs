// Stands in for Brareza.NS.ClassActivator, which creates an instance of a class registered in the
// NS class registry by its class GUID. Here the registry is every loaded type that carries a
// GuidAttribute.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Brareza.NS.Exceptions;

namespace Brareza.NS
{
	public static class ClassActivator
	{
		private static readonly ConcurrentDictionary<Guid, Type> _classes = new ConcurrentDictionary<Guid, Type>();

		/// <summary>
		/// Creates an instance of the class with this GUID; throws AeXException when no loaded
		/// class has it.
		/// </summary>
		public static object CreateInstance(Guid classGuid)
		{
			Type type;
			if (!_classes.TryGetValue(classGuid, out type))
			{
				type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => !a.IsDynamic)
					.SelectMany(LoadableTypes)
					.FirstOrDefault(t => !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(GuidAttribute), false) && t.GUID == classGuid);
				if (type == null)
				{
					throw new AeXException("Class " + classGuid.ToString("B") + " is not registered.");
				}
				_classes[classGuid] = type;
			}
			return Activator.CreateInstance(type, true);
		}

		private static Type[] LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null).ToArray();
			}
		}
	}
}
