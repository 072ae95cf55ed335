using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// The products the platform has configured, as its database (Database.PreconfigureDatabase) lists them.
	/// </summary>
	public static class ProductConfiguration
	{
		public static Guid[] GetConfiguredProductGuids()
		{
			List<Guid> guids = new List<Guid>();
			using (SqlConnection connection = Database.Open())
			using (SqlCommand command = new SqlCommand("SELECT ProductGuid FROM ProductConfiguration", connection))
			using (SqlDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					guids.Add(reader.GetGuid(0));
				}
			}
			return guids.ToArray();
		}
	}
}
