/*
 * Builds a special-columns catalog result in ODBC column order and computes each row's type and
 * size fields in AddResult. The item's DataType text is turned into a Type by
 * ConnectionStringCodec.c, and then into a numeric SQL type code using the constructor's options.
 * The size is clamped, may switch string columns to the text type, and feeds the buffer length.
 * COLUMN_SIZE is read from the attribute named by ODBC_COLUMN_TYPE_COLUMN_SIZE, which AddResult
 * writes last.
 */
using System;
using CalendarEvents;

namespace TorreDex
{
    internal sealed class OdbcSpecialColumnsResult : OdbcRSBResult
    {
        public static string ODBC_COLUMN_TYPE_COLUMN_SIZE = "ODBC_COLUMN_TYPE_COLUMN_SIZE";

        private const int SCOPE = 1;
        private const int COLUMN_NAME = 2;
        private const int DATA_TYPE = 3;
        private const int TYPE_NAME = 4;
        private const int COLUMN_SIZE = 5;
        private const int BUFFER_LENGTH = 6;
        private const int DECIMAL_DIGITS = 7;
        private const int PSEUDO_COLUMN = 8;
        
        bool accessLinked = false;
        /// <summary>
        /// A value of 0 turns the key-size cap off. Likewise, 0 for maxColumnSize and a negative
        /// mapToLongVarchar turn their rules off.
        /// </summary>
        private int limitKeySize = 0;
        private int maxColumnSize = 0;
        private int mapToLongVarchar = -1;
        private int envOdbcVer = 3;
        private bool mapToWVarchar = true;
        private bool mapToInt = false;

        public OdbcSpecialColumnsResult(
            int limitKeySize,
            int maxColumnSize,
            int mapToLongVarchar,
            bool mapToWVarchar,
            bool mapToInt,
            int envOdbcVer)
        {
            this.limitKeySize = limitKeySize;
            this.maxColumnSize = maxColumnSize;
            this.mapToLongVarchar = mapToLongVarchar;
            this.envOdbcVer = envOdbcVer;
            this.mapToWVarchar = mapToWVarchar;
            this.mapToInt = mapToInt;
        }

        public override string TableName
        {
            get { return "SpecialColumns"; }
        }

        public override void Initialize()
        {
            base.AddColumnDefine(
                    SCOPE,
                    "SCOPE",
                    ColumnType.Smallint,
                    "SCOPE"
                );

            base.AddColumnDefine(
                COLUMN_NAME,
                "COLUMN_NAME",
                ColumnType.Varchar,
                "ColumnName"
            );

            base.AddColumnDefine(
                DATA_TYPE,
                "DATA_TYPE",
                ColumnType.Smallint,
                "DATA_TYPE"
            );

            base.AddColumnDefine(
                TYPE_NAME,
                "TYPE_NAME",
                ColumnType.Varchar,
                "TYPE_NAME"
            );

            base.AddColumnDefine(
                COLUMN_SIZE,
                "COLUMN_SIZE",
                ColumnType.Integer,
                OdbcSpecialColumnsResult.ODBC_COLUMN_TYPE_COLUMN_SIZE
            );

            base.AddColumnDefine(
                BUFFER_LENGTH,
                "BUFFER_LENGTH",
                ColumnType.Integer,
                "BUFFER_LENGTH"
            );

            base.AddColumnDefine(
                DECIMAL_DIGITS,
                "DECIMAL_DIGITS",
                ColumnType.Smallint,
                "DECIMAL_DIGITS"
            );

            base.AddColumnDefine(
                PSEUDO_COLUMN,
                "PSEUDO_COLUMN",
                ColumnType.Smallint,
                "PSEUDO_COLUMN"
            );
        }

        public override void AddResult(AttributeItemBase item)
        {
            // Each step writes its result back into the item's attributes, which GetValue later
            // reads by the names set in Initialize.
            item.SetAttr("SCOPE", string.Empty);

            string dataType = item.GetAttr("DataType");

            Type netType = ConnectionStringCodec.c(dataType);

            int dbType = TypeIdentity.TypeNETToSql(netType, envOdbcVer, mapToWVarchar, mapToInt);
            item.SetAttr("DATA_TYPE", "" + dbType);

            TypeIdentityItem<SQL_Type> tinfoType = TypeIdentity.FindSQLTypeIdentity((SQL_Type)dbType);

            if (tinfoType != null && tinfoType.TypeInfo != null)
            {
                item.SetAttr("TYPE_NAME", tinfoType.TypeInfo.type_name ?? string.Empty);
            }
            else
            {
                item.SetAttr("TYPE_NAME", dataType);
            }

            // Size falls back to 0 when the ColumnSize text does not convert. It is then capped at
            // maxColumnSize and, for key columns, at limitKeySize: with caps of 255 and 100, a key
            // column of 300 ends at 100 and a non-key column ends at 255.
            int columnSize = 0;
            try
            {
                columnSize = Convert.ToInt32(item.GetAttr("ColumnSize"));
            }
            catch
            {
            }
            if (maxColumnSize > 0 && columnSize > maxColumnSize)
            {
                columnSize = maxColumnSize;
            }


            // A column counts as a key unless IsKey converts to false, so an unreadable IsKey
            // still gets the key-size cap.
            bool isKeyed = true;
            try
            {
                isKeyed = Convert.ToBoolean(item.GetAttr("IsKey"));
            }
            catch
            {
            }
            if (isKeyed && limitKeySize > 0 && columnSize > limitKeySize)
            {
                columnSize = limitKeySize;
            }

            // String columns larger than mapToLongVarchar get type code -1 and type name text.
            // With a threshold of 4000, a 255 string stays as mapped while a 5000 one is switched.
            // This runs after both caps, so it sees the capped size.
            if (mapToLongVarchar >= 0 && columnSize > mapToLongVarchar)
            {
                if (netType == typeof(string))
                {
                    dbType = -1;
                    item.SetAttr("DATA_TYPE", "" + dbType);
                    item.SetAttr("TYPE_NAME", "text");
                }
            }

            // Buffer length uses the size as capped above, before the type-3 branch below can
            // widen it to the precision.
            int bufferLength = TypeIdentity.GetTypeBufferSize(netType, columnSize, mapToWVarchar);
            item.SetAttr("BUFFER_LENGTH", "" + bufferLength);

            // dbType holds -1 after the text switch, so a switched column never enters this
            // branch. For code 3 the size is raised to NumericPrecision when that is larger, and
            // the scale becomes DECIMAL_DIGITS; other codes get empty text.
            if (dbType == 3)
            {
                int numericPrecision = 0;
                try
                {
                    numericPrecision = Convert.ToInt32(item.GetAttr("NumericPrecision"));
                }
                catch
                {

                }
                if (numericPrecision > columnSize)
                {
                    columnSize = numericPrecision;
                }

                int numericScale = 0;
                try
                {
                    numericScale = Convert.ToInt32(item.GetAttr("NumericScale"));
                }
                catch
                {

                }
                item.SetAttr("DECIMAL_DIGITS", "" + numericScale);

            }
            else
            {
                item.SetAttr("DECIMAL_DIGITS", string.Empty);
            }

            // Written last, so the reported size includes the precision adjustment above.
            item.SetAttr(OdbcSpecialColumnsResult.ODBC_COLUMN_TYPE_COLUMN_SIZE, columnSize.ToString());            
            item.SetAttr("PSEUDO_COLUMN", "" + 0);
            base.AddResult(item);
        }
    }
}
