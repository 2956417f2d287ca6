/*
 * Maps HANA type names and codes to a second name and code by scanning one flat table in order.
 * Find treats each of its four arguments as an optional filter, with null meaning any value. It
 * turns the first row that passes every filter into a new DataTypeInfo, or returns null when no
 * row does. The offset constants and RowLength decide how the table is read, so every row must
 * keep exactly six entries.
 */
using System;
namespace SapHanaConnector {
    internal sealed class DataTypeMap {
        /// <summary>
        /// Some codes appear twice, so a lookup by code alone returns the earlier row. Find(null,
        /// 6, null, null) yields REAL, never FLOAT, and code 2 yields SMALLINT, not SMALLDECIMAL.
        /// With every argument null the VARCHAR row comes back.
        /// </summary>
        public static DataTypeInfo Find(string typeName, System.Nullable<int> typeCode, string sqlName,
            System.Nullable<int> sqlCode) {
            // Steps six entries at a time, so index always points at a row's name entry.
            for (int index = 0; index < Types.Length; index += RowLength) {
                // Names are compared through SettingMatcher.Af, not with ==.
                if (typeName != null && !SettingMatcher.Af((string)Types[index + NameIndex], typeName)) {
                    continue;
                }

                if (typeCode.HasValue && typeCode.Value != (int)Types[index + CodeIndex]) {
                    continue;
                }

                if (sqlName != null && !SettingMatcher.Af((string)Types[index + SqlNameIndex], sqlName)) {
                    continue;
                }

                if (sqlCode.HasValue && sqlCode.Value != (int)Types[index + SqlCodeIndex]) {
                    continue;
                }

                // Fields fill in constructor order: the SQL code lands in Size, a fifth entry of 1
                // gives IsSigned and a sixth entry of 1 gives IsNullable. For example,
                // Find("DECIMAL", null, null, null) yields ("DECIMAL", 5, "DECIMAL", 7, true,
                // true).
                return new DataTypeInfo((string)Types[index + NameIndex], (int)Types[index + CodeIndex],
                    (string)Types[index + SqlNameIndex], (int)Types[index + SqlCodeIndex], (int)Types[index + LengthIndex] == 1,
                    (int)Types[index + ScaleIndex] == 1);
            }

            return null;
        }

        private static readonly int NameIndex = 0, CodeIndex = 1,
            SqlNameIndex = 2, SqlCodeIndex = 3, LengthIndex = 4, ScaleIndex = 5, RowLength = 6;

        /// <summary>
        /// Each row reads name, code, SQL name, SQL code, length flag and scale flag; only DECIMAL
        /// sets the scale flag.
        /// </summary>
        private static readonly object[] Types = new object[] {
            "VARCHAR", 9, "VARCHAR", 16, 1, 0,
            "NVARCHAR", 11, "VARCHAR", 16, 1, 0,
            "ALPHANUM", 55, "VARCHAR", 16, 1, 0,
            "BOOLEAN", 28, "BIT", 3, 0, 0,
            "TINYINT", 1, "SMALLINT", 14, 0, 0,
            "SMALLINT", 2, "SMALLINT", 10, 0, 0,
            "INTEGER", 3, "INTEGER", 11, 0, 0,
            "BIGINT", 4, "BIGINT", 12, 0, 0,
            "REAL", 6, "FLOAT", 15, 0, 0,
            "FLOAT", 6, "FLOAT", 15, 1, 0,
            "DOUBLE", 7, "DOUBLE", 8, 0, 0,
            "SMALLDECIMAL", 2, "DECIMAL", 7, 0, 0,
            "DECIMAL", 5, "DECIMAL", 7, 1, 1,
            "VARBINARY", 13, "BINARY", 1, 1, 0,
            "BLOB", 27, "BINARY", 1, 0, 0,
            "CLOB", 25, "BINARY", 1, 0, 0,
            "NCLOB", 26, "BINARY", 1, 0, 0,
            "TEXT", 51, "BINARY", 1, 0, 0,
            "SHORTTEXT", 52, "BINARY", 1, 1, 0,
            "BINTEXT", 53, "BINARY", 1, 0, 0,
            "TIME", 15, "TIME", 17, 0, 0,
            "DATE", 14, "DATE", 5, 0, 0,
            "SECONDDATE", 62, "DATE", 6, 0, 0,
            "TIMESTAMP", 16, "TIMESTAMP", 6, 0, 0
        };
    }
}
