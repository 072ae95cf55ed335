/*
 * Translates each listed ADO.NET DbType to the SqlDbType used by SQL Server parameters through one
 * shared, prebuilt dictionary. Several DbTypes share one SQL type: Date, DateTime and Time all
 * give DateTime, Byte and SByte both give TinyInt, and the unsigned integers give the signed SQL
 * type of the same width.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace Brareza.Database
{
    public class DatabaseContextTypeMap : Dictionary<DbType, SqlDbType>
    {
        /// <summary>
        /// Filled once by the collection initializer when the class is first used. Looking up a
        /// DbType that has no entry here, such as Xml, throws KeyNotFoundException through the
        /// indexer, so callers needing a fallback should use TryGetValue.
        /// </summary>
        public static readonly DatabaseContextTypeMap Instance = new DatabaseContextTypeMap()
        {
            { DbType.AnsiString, SqlDbType.VarChar },
            { DbType.AnsiStringFixedLength, SqlDbType.Char },
            { DbType.Binary, SqlDbType.VarBinary },
            { DbType.Boolean, SqlDbType.Bit },
            { DbType.Byte, SqlDbType.TinyInt },  // it's UNSIGNED
            { DbType.Currency, SqlDbType.Money },
            { DbType.Date, SqlDbType.DateTime },
            { DbType.DateTime, SqlDbType.DateTime },
            { DbType.Decimal, SqlDbType.Decimal },
            { DbType.Double, SqlDbType.Float },
            { DbType.Guid, SqlDbType.UniqueIdentifier },
            { DbType.Int16, SqlDbType.SmallInt },
            { DbType.Int32, SqlDbType.Int },
            { DbType.Int64, SqlDbType.BigInt },
            { DbType.Object, SqlDbType.Variant },
            { DbType.SByte, SqlDbType.TinyInt },
            { DbType.Single, SqlDbType.Real },
            { DbType.String, SqlDbType.NVarChar },
            { DbType.StringFixedLength, SqlDbType.NChar },
            { DbType.Time, SqlDbType.DateTime },
            { DbType.UInt16, SqlDbType.SmallInt },
            { DbType.UInt32, SqlDbType.Int },
            { DbType.UInt64, SqlDbType.BigInt },
            { DbType.VarNumeric, SqlDbType.VarBinary }
        };
    }
}
