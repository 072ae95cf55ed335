// Stands in for Brareza.NS.DataAccessLayer.DataAccessLayer<T>, which writes the bodies of the
// abstract stored-procedure methods of a data access class T. Each method runs the procedure its
// [ProcedureName] names through SqlClient, on the database context of the thread (DatabaseContext),
// its arguments sent as parameters @<parameter name>. [CallingConventionByDelimitedList] sends list
// arguments as text joined by the delimiter (the null marker for a null item), at most its batch
// size of items per call. A list result is filled from the rows by the [ColumnNumber] of the row
// class' fields; [ReturnValue(RecordsAffected)] returns the number of rows changed. The attributes
// (Brareza.Database.DataAccessLayer.Attributes, 006) are read by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Brareza.NS.ContextManagement;

namespace Brareza.NS.DataAccessLayer
{
	public abstract class DataAccessLayer<T> where T : class
	{
		private static readonly Lazy<T> _instance = new Lazy<T>(Build, true);
		private static MethodInfo[] _methods;

		/// <summary>
		/// The one instance of T, its abstract methods made.
		/// </summary>
		public static T Instance
		{
			get { return _instance.Value; }
		}

		/// <summary>
		/// Derives a class from T whose every abstract method passes its index and arguments to
		/// Execute.
		/// </summary>
		private static T Build()
		{
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(typeof(T).Name + "DataAccess"), AssemblyBuilderAccess.Run);
			TypeBuilder type = assembly.DefineDynamicModule(typeof(T).Name + "DataAccess")
				.DefineType(typeof(T).FullName + "DataAccess", TypeAttributes.Public | TypeAttributes.Sealed, typeof(T));
			_methods = typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsAbstract).ToArray();
			MethodInfo execute = typeof(DataAccessLayer<T>).GetMethod("Execute", BindingFlags.Static | BindingFlags.NonPublic);

			for (int index = 0; index < _methods.Length; index++)
			{
				MethodInfo method = _methods[index];
				Type[] parameters = method.GetParameters().Select(p => p.ParameterType).ToArray();
				MethodBuilder body = type.DefineMethod(method.Name,
					(method.Attributes & ~(MethodAttributes.Abstract | MethodAttributes.NewSlot)) | MethodAttributes.Virtual | MethodAttributes.Final,
					method.ReturnType, parameters);
				ILGenerator il = body.GetILGenerator();
				il.Emit(OpCodes.Ldc_I4, index);
				il.Emit(OpCodes.Ldc_I4, parameters.Length);
				il.Emit(OpCodes.Newarr, typeof(object));
				for (int i = 0; i < parameters.Length; i++)
				{
					il.Emit(OpCodes.Dup);
					il.Emit(OpCodes.Ldc_I4, i);
					il.Emit(OpCodes.Ldarg, i + 1);
					if (parameters[i].IsValueType)
						il.Emit(OpCodes.Box, parameters[i]);
					il.Emit(OpCodes.Stelem_Ref);
				}
				il.Emit(OpCodes.Call, execute);
				if (method.ReturnType == typeof(void))
					il.Emit(OpCodes.Pop);
				else
					il.Emit(OpCodes.Unbox_Any, method.ReturnType);
				il.Emit(OpCodes.Ret);
				type.DefineMethodOverride(body, method);
			}
			return (T)Activator.CreateInstance(type.CreateType());
		}

		protected static object Execute(int index, object[] arguments)
		{
			MethodInfo method = _methods[index];
			ParameterInfo[] parameters = method.GetParameters();
			string procedure = (string)AttributeArgument(method, "ProcedureNameAttribute", 0) ?? method.Name;
			object delimiter = AttributeArgument(method, "CallingConventionByDelimitedListAttribute", 0);
			string nullValue = (string)AttributeArgument(method, "CallingConventionByDelimitedListAttribute", 1);
			int batchSize = (int)(AttributeArgument(method, "CallingConventionByDelimitedListAttribute", 2) ?? int.MaxValue);
			bool recordsAffected = AttributeArgument(method, "ReturnValueAttribute", 0) != null;

			// A list argument longer than the batch size is sent in several calls.
			int list = Array.FindIndex(arguments, a => a is IList && delimiter != null);
			List<object> items = list < 0 ? null : ((IList)arguments[list]).Cast<object>().ToList();
			IList rows = typeof(IList).IsAssignableFrom(method.ReturnType) ? (IList)Activator.CreateInstance(method.ReturnType) : null;
			int affected = 0;
			for (int start = 0; start == 0 || (items != null && start < items.Count); start += batchSize)
			{
				using (DatabaseContext context = DatabaseContext.GetContext())
				using (SqlCommand command = (SqlCommand)context.CreateCommand(procedure))
				{
					command.CommandType = CommandType.StoredProcedure;
					for (int i = 0; i < parameters.Length; i++)
					{
						object value = arguments[i];
						if (i == list)
							value = string.Join(delimiter.ToString(), items.Skip(start).Take(batchSize).Select(item => item == null ? nullValue : item.ToString()));
						command.Parameters.AddWithValue("@" + parameters[i].Name, value ?? DBNull.Value);
					}

					if (rows == null)
					{
						affected += command.ExecuteNonQuery();
						continue;
					}
					Type rowType = method.ReturnType.GetGenericArguments()[0];
					using (SqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
							rows.Add(ReadRow(reader, rowType));
					}
				}
			}
			if (rows != null)
				return rows;
			return recordsAffected || method.ReturnType == typeof(int) ? (object)affected : null;
		}

		private static object ReadRow(SqlDataReader reader, Type rowType)
		{
			object row = Activator.CreateInstance(rowType);
			foreach (FieldInfo field in rowType.GetFields())
			{
				object column = AttributeArgument(field, "ColumnNumberAttribute", 0);
				if (column == null || (int)column >= reader.FieldCount)
					continue;
				object value = reader.GetValue((int)column);
				if (value is DBNull)
					value = null;
				else if (field.FieldType == typeof(Guid) && !(value is Guid))
					value = new Guid(value.ToString());
				else if (!field.FieldType.IsInstanceOfType(value))
					value = Convert.ChangeType(value, field.FieldType);
				field.SetValue(row, value);
			}
			return row;
		}

		/// <summary>
		/// The constructor argument at position of the member's attribute with this type name,
		/// or null when the member has no such attribute.
		/// </summary>
		private static object AttributeArgument(MemberInfo member, string attributeName, int position)
		{
			CustomAttributeData attribute = member.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.Name == attributeName);
			return attribute == null ? null : attribute.ConstructorArguments[position].Value;
		}
	}
}
