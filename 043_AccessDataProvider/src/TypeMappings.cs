/*
 * Holds eleven static name-to-integer lookup tables shared by all code in the application domain,
 * one for each naming scheme, such as data, SQL, OLE DB, CLR, column, index and keyword types.
 */
using System.Collections.Generic;

namespace AccessDataProvider {
    internal sealed class TypeMappings {
        /// <summary>
        /// A Dictionary supports concurrent reads only while nothing writes to it, so changes to
        /// these shared tables must not overlap with lookups.
        /// </summary>
        internal static Dictionary<string, int> DataTypes;
        internal static Dictionary<string, int> SqlTypes;
        internal static Dictionary<string, int> OleDbTypes;
        internal static Dictionary<string, int> DbTypes;
        internal static Dictionary<string, int> ClrTypes;
        internal static Dictionary<string, int> ColumnTypes;
        internal static Dictionary<string, int> IndexTypes;
        internal static Dictionary<string, int> ObjectTypes;
        internal static Dictionary<string, int> FunctionTypes;
        internal static Dictionary<string, int> OperatorTypes;
        internal static Dictionary<string, int> KeywordTypes;
    }
}
