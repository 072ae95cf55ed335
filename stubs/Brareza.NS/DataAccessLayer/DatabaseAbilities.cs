// Stands in for Brareza.NS.DataAccessLayer.DatabaseAbilities, the NS platform's command runners.
// Commands run on the database context open on this thread (a new one when none is).
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Brareza.NS.ContextManagement;

namespace Brareza.NS.DataAccessLayer
{
	public static class DatabaseAbilities
	{
		/// <summary>
		/// parameters are name/value pairs; a null value is sent as NULL.
		/// </summary>
		public static int ExecuteNonQuery(CommandType commandType, string commandText, params object[] parameters)
		{
			using (DatabaseContext context = DatabaseContext.GetContext())
			using (SqlCommand command = (SqlCommand)context.CreateCommand(commandText))
			{
				command.CommandType = commandType;
				for (int i = 0; i + 1 < parameters.Length; i += 2)
					command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
				return command.ExecuteNonQuery();
			}
		}

		public static int ExecuteNonQuery(string sql)
		{
			return ExecuteNonQuery(CommandType.Text, sql);
		}

		/// <summary>
		/// The first column of the first row as an int; def when there is no row or it is NULL.
		/// </summary>
		public static int ExecuteScalarInt(string sql, string parameterName, object value, int def)
		{
			using (DatabaseContext context = DatabaseContext.GetContext())
			using (SqlCommand command = (SqlCommand)context.CreateCommand(sql))
			{
				command.Parameters.AddWithValue(parameterName, value ?? DBNull.Value);
				object result = command.ExecuteScalar();
				return result == null || result is DBNull ? def : Convert.ToInt32(result);
			}
		}

		/// <summary>
		/// Whether a package node is one to run against this database: elements are; comments,
		/// text and other nodes are not.
		/// </summary>
		public static bool IsApplicable(XmlNode node)
		{
			return node != null && node.NodeType == XmlNodeType.Element;
		}
	}
}
