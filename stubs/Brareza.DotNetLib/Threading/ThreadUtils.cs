// Stands in for Brareza.DotNetLib.Threading.ThreadUtils of the vendor's .NET platform library: starts and
// stops the objects a service hosts.
using System;
using System.Collections;
using System.Linq;
using Brareza.DotNetLib.Configuration;
using Brareza.DotNetLib.Logging;

namespace Brareza.DotNetLib.Threading
{
	public static class ThreadUtils
	{
		/// <summary>
		/// Creates each configured object by its type name and calls its Start(string) with the configured
		/// path, adding it to <paramref name="started"/>. A type that cannot be found or started throws;
		/// the objects started before it stay in the list.
		/// </summary>
		public static void StartObjects(HostedObjectConfiguration[] objects, ref ArrayList started)
		{
			if(started == null)
			{
				started = new ArrayList();
			}
			foreach(HostedObjectConfiguration config in objects ?? new HostedObjectConfiguration[0])
			{
				Type type = FindType(config.Type);
				object hosted = Activator.CreateInstance(type);
				type.GetMethod("Start", new[] {typeof(string)}).Invoke(hosted, new object[] {config.ConfigPath});
				started.Add(hosted);
				AtrsLog.ReportProfile("Started hosted object " + config.Type);
			}
		}

		/// <summary>
		/// Calls Stop() on each object, last started first when <paramref name="reverseOrder"/> is set, and
		/// empties the list. A failing object is logged and the others are still stopped.
		/// </summary>
		public static void StopObjects(ArrayList objects, bool reverseOrder)
		{
			object[] toStop = objects.ToArray();
			if(reverseOrder)
			{
				Array.Reverse(toStop);
			}
			foreach(object hosted in toStop)
			{
				try
				{
					hosted.GetType().GetMethod("Stop", Type.EmptyTypes).Invoke(hosted, null);
				}
				catch(Exception e)
				{
					AtrsLog.ReportException(e, "Failed to stop hosted object " + hosted.GetType().FullName);
				}
			}
			objects.Clear();
		}

		private static Type FindType(string typeName)
		{
			// The service's assembly may be loaded from another folder than the application base
			// (mono-service), so loaded assemblies are searched too.
			Type type = Type.GetType(typeName, false)
				?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.Split(',')[0].Trim(), false)).FirstOrDefault(t => t != null);
			if(type == null)
			{
				throw new TypeLoadException("The hosted object type '" + typeName + "' was not found.");
			}
			return type;
		}
	}
}
