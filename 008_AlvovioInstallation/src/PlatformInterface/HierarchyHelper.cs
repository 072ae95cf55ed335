using System;
using System.Data.SqlClient;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// The platform's hierarchy as its database (Database.PreconfigureDatabase) records it: the servers
	/// joined to this one above (parent) and below (children), and whether replication runs between them.
	/// </summary>
	public static class HierarchyHelper
	{
		public static bool IsChildSMP()
		{
			return Count("SELECT COUNT(*) FROM HierarchyNode WHERE Relation = @relation", "Parent") > 0;
		}

		public static bool IsParentSMP()
		{
			return Count("SELECT COUNT(*) FROM HierarchyNode WHERE Relation = @relation", "Child") > 0;
		}

		public static bool IsHierarchy()
		{
			return IsChildSMP() || IsParentSMP();
		}

		/// <summary>
		/// More than one level: this server has both a parent and children.
		/// </summary>
		public static bool IsNTierHierarchy()
		{
			return IsChildSMP() && IsParentSMP();
		}

		private static int Count(string sql, string relation)
		{
			using (SqlConnection connection = Database.Open())
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				command.Parameters.AddWithValue("@relation", relation);
				return Convert.ToInt32(command.ExecuteScalar());
			}
		}
	}
}
