using System.Runtime.CompilerServices;
using EvdeFen.Apache.Thrift.Transport;
using EvdeFen.ODBC.apachehive.Implementation;
using EvdeFen.Sqlg.BDATo.QRY3;

namespace fi220i
{
    /// <summary>
    /// StaticResultSet is the data ResultSet class created directly as a TRowSet from the execution result.
    /// Data from a specific column returns as a TColumn object type.
    /// The method to extract data refers to the index corresponding to the row and seqc index corresponding to the column in the column object and imparts the corresponding data type on the data and returns the object.
    /// </summary>
    internal class QdP : Qdj
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tableSchema">TableSchema instance</param>
        /// <param name="rowSet">TRowSet instance</param>
        /// <param name="properties">Properties instance</param>
        /// <param name="hiveSettings">HiveSettings instance</param>
        public QdP(TTableSchema tableSchema, TRowSet rowSet, Qdw properties, yG hiveSettings) : base(tableSchema, rowSet, properties, hiveSettings) {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="conn">Connection instance</param>
        /// <param name="tableSchema">TableSchema instance</param>
        /// <param name="operationHandle">TOperationHandle instance</param>
        /// <param name="client">Client instance</param>
        /// <param name="fetchSize">fetch size</param>
        /// <param name="properties">Properties instance</param>
        /// <param name="hiveSettings">HiveSettings instance</param>
        public QdP(oyB conn, TTableSchema tableSchema, TOperationHandle operationHandle, Qde client, int fetchSize, Qdw properties, yG hiveSettings) : base(conn, tableSchema, operationHandle, client, fetchSize, properties, hiveSettings) {
        }
        #endregion
        #region Member Function
        public override object cH(int columnIndex, int targetType) {
            TColumn column = rowSet.d()[columnIndex]; object value, result;
            if(column.__isset.stringVal) {
                // The null bitmap is checked before the value is read, so a null is returned
                // before any conversion.
                if(IsNullAt(rowPosition, column.e().M())) { result = null; return result; } if(targetType == 16) {
                    if(columns[columnIndex].U() == targetType) { result = column.e().x()[rowPosition]; return result; } value = conv.R(column.e().x()[rowPosition], columns[columnIndex].U(), columns[columnIndex].V()); } else {
                    // Types 6, 5 and 17 keep the raw string here and are converted below through
                    // ConvertValue.
                    if(! (columns[columnIndex].U() == 6 || columns[columnIndex].U() == 5 || columns[columnIndex].U() == 17)) { value = conv.R(column.e().x()[rowPosition], columns[columnIndex].U(), columns[columnIndex].V()); } else { value = column.e().x()[rowPosition]; } }
                if(targetType == - 99) {
                    if(columns[columnIndex].U() == 6 || columns[columnIndex].U() == 5 || columns[columnIndex].U() == 17) { result = ConvertValue(value, columns[columnIndex].U()); return result; } } } else if(column.__isset.binaryVal) { if(IsNullAt(rowPosition, column.n().h())) { result = null; return result; }
                    if(columns[columnIndex].U() == targetType) { result = column.n().x()[rowPosition]; return result; } value = column.n().x()[rowPosition]; } else if(column.__isset.boolVal) {
                    if(IsNullAt(rowPosition, column.O().b())) { result = null; return result; } if(columns[columnIndex].U() == targetType) { result = column.O().x()[rowPosition]; return result; } value = column.O().x()[rowPosition]; } else if(column.__isset.byteVal) {
                    if(IsNullAt(rowPosition, column.l().b())) { result = null; return result; } if(columns[columnIndex].U() == targetType) { result = column.l().x()[rowPosition]; return result; } value = column.l().x()[rowPosition]; } else if(column.__isset.doubleVal) {
                    // For doubles the raw value is returned only when the column type is 8 and
                    // that type was requested.
                    if(IsNullAt(rowPosition, column.Y().j())) { result = null; return result; } if(columns[columnIndex].U() == 8 && columns[columnIndex].U() == targetType) { result = column.Y().p()[rowPosition]; return result; } value = column.Y().p()[rowPosition]; } else if(column.__isset.i16Val) {
                    if(IsNullAt(rowPosition, column.j().p())) { result = null; return result; } if(columns[columnIndex].U() == targetType) { result = column.j().C()[rowPosition]; return result; } value = column.j().C()[rowPosition]; } else if(column.__isset.i32Val) {
                    if(IsNullAt(rowPosition, column.U().k())) { result = null; return result; } if(columns[columnIndex].U() == targetType) { result = column.U().x()[rowPosition]; return result; } value = column.U().x()[rowPosition]; } else if(column.__isset.i64Val) {
                    if(IsNullAt(rowPosition, column.h().Q())) { result = null; return result; } if(columns[columnIndex].U() == targetType) { result = column.h().A()[rowPosition]; return result; } value = column.h().A()[rowPosition]; } else {
                    // Reached when the column has none of the known value lists set.
                    throw new jt("ResultSet", "It doesn't support the data type [" + columns[columnIndex].U() + "].");
                }
            result = ConvertValue(value, ResolveTargetType(targetType, columnIndex)); return result;
        }
        #endregion
    }
}
