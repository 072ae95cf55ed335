/*
 * Each method calls one stored procedure through DatabaseAbilities.ExecuteNonQuery, passing its
 * arguments as named parameters, and returns that call's Int32 result. RegisterClass in ItemHelper
 * reaches them through the shared Instance to record a class's type and assembly, its replicable
 * flag for a product, and its hierarchy direction.
 */
using System;
using System.Data;
using System.Data.Common;
using Brareza.NS.DataAccessLayer;

namespace Brareza.NS.ItemManagement.DataAccessLayer
{
    public class ItemDataAccessLayer
    {
		private static readonly object _sync = new object();
		private static ItemDataAccessLayer _instance = null;
		/// <summary>
		/// Created on first read. The second null check inside the lock stops two threads that both
		/// saw null from each building an instance.
		/// </summary>
		public static ItemDataAccessLayer Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_sync)
					{
						if (_instance == null)
						{
							_instance = new ItemDataAccessLayer();
						}
					}
				}
				return _instance;
			}
		}

        public Int32 spClassInsUpd(Guid Guid, String Type, String Assembly)
        {
            return DatabaseAbilities.ExecuteNonQuery(CommandType.StoredProcedure, "spClassInsUpd",
                "@Guid", Guid,
                "@Type", Type,
                "@Assembly", Assembly
                );
        }

        public Int32 spClassProductReplicationInsUpd(Guid ClassGuid, Guid ProductGuid, bool Replicable)
        {
            return DatabaseAbilities.ExecuteNonQuery(CommandType.StoredProcedure, "spClassProductReplicationInsUpd",
                "@ClassGuid", ClassGuid,
                "@ProductGuid", ProductGuid,
                "@Replicable", Replicable
                );
        }

		/// <summary>
		/// Direction arrives already mapped by RegisterClass: 1, 2 or 3, with the not-supported
		/// value 128 passed as 0.
		/// </summary>
		public Int32 spHierarchyClassDirectionInsUpd(Guid ClassGuid, int Direction)
		{
			return DatabaseAbilities.ExecuteNonQuery(CommandType.StoredProcedure, "spHierarchyClassDirectionInsUpd",
				"@ClassGuid", ClassGuid,
				"@Direction", Direction
			);
		}
    }
}
