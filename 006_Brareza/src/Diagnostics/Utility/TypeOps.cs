using System;
using System.Reflection;
using System.Runtime;

namespace Brareza.Diagnostics.Utility
{
	/// <summary>
	/// Helpers for working with types.
	/// </summary>
	public static class TypeOps
	{

		/// <summary>
		/// Function for returning the first non-null type given
		/// </summary>
		public static Type Choose(params Type[] arParams)
		{
			// Returns the first non-null entry. An empty or all-null argument list gives null.
			foreach (Type t in arParams)
			{
				if (t != null)
					return t;
			}
			return null;
		}

		/// <summary>
		/// Determines a if a type is equal to or a subclass of a specified type
		/// </summary>
		/// <param name="a">Type to test</param>
		/// <param name="b">Base type</param>
		public static bool IsSubclassOrEqual(Type a, Type b)
		{
			if (a.Equals(b))
				return true;

			if (a.IsSubclassOf(b))
				return true;

			// GetInterfaceMap throws when a does not implement b, for example when a is itself an
			// interface. The catch turns that into false.
			try
			{
				// Check to see if this is an interface
				if (b.IsInterface)
				{
					// Get the class interface that is now mapped to b
					return (a.GetInterfaceMap(b).InterfaceType != null);
				}
			}
			catch
			{ }

			return false;

		}

		public static readonly Type[] 			EmptyTypeArray = new Type[] {};
		public static readonly ParameterModifier[] EmptyModifierArray = new ParameterModifier[] {};

		public static Type FindType(string sType, bool bThrow)
		{
			try
			{
				if ((sType != null) && (sType.Length > 0))
				{
					// Without an assembly-qualified name, Type.GetType searches only the calling
					// assembly and mscorlib, so every loaded assembly is scanned next.
					Type t = Type.GetType(sType, false);
					if (t != null) return t;
					foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
					{
						t = asm.GetType(sType, false);
						if (t != null) return t;
					}
					// Null or empty names skip this block and return null even when bThrow is set.
					if (bThrow)
						throw new Exception(string.Format("Could not find Type '{0}'", sType));
				}
			}
			catch
			{
				// With bThrow false, every failure, load errors included, is swallowed and null is
				// returned.
				if (bThrow)
					throw;
			}
			return null;
		}

		public static Type FindType(string sType)
		{
			return TypeOps.FindType(sType, false);
		}

		public static object CreateInstance(Type t, params object[] args)
		{
			return Activator.CreateInstance(t, args);
		}


    }
}
