/*
 * Holds a column's display name, internal type and data type.
 */
using System.Data.Common;

namespace NetSuiteConnector {
	sealed class ColumnInfo {
		internal string Name = "";
		internal string InternalType = "";
		internal string DataType = "";
	}
}
