/*
 * Turns one cell of the current row into a value for a requested target type code, as the GetValue
 * override of ResultSetBase. A cell with its stringVal flag set may first go through
 * ValueCodec.ConvertValue with the column's VE() and VS(). For any other cell, the value comes
 * from whichever typed field is flagged. Most paths end in the inherited ConvertValue, using the
 * code that ResolveLength picks.
 */
namespace DataProviders {
    internal class ColumnValueReader : ResultSetBase {
        public ColumnValueReader(TTableSchema schema, TRowSet rowSet, NameResolver resolver, DatabaseContext context)
            : base(schema, rowSet, resolver, context) {
        }

        public ColumnValueReader(ConnectionContext2 connection, TTableSchema schema, TOperationHandle operationHandle, ISessionContext session, int fetchSize, int maxRows, NameResolver resolver, DatabaseContext context)
            : base(connection, schema, operationHandle, session, fetchSize, maxRows, resolver, context) {
        }

        public override object GetValue(int column, int targetType) {
            object value;
            TRow row = this.currentRowSet.h()[rowIndex];
            TColumnValue cell = row.e()[column];
            if (cell.__isset.stringVal) {
                value = cell.N().i();
                // When the target is 16 and the column's VE() is also 16, the text comes back with
                // no conversion at all. Any other VE() goes through ValueCodec first and then
                // through the final ConvertValue.
                if (targetType == 16) {
                    if (this.columns[column].VE() == targetType) {
                        return value;
                    }

                    value = ValueCodec.ConvertValue((string) value, this.columns[column].VE(), this.columns[column].VS());

                } else if (this.columns[column].VE() != 6 && this.columns[column].VE() != 5 && this.columns[column].VE() != 17) {
                    value = ValueCodec.ConvertValue((string) value, this.columns[column].VE(), this.columns[column].VS());

                }

                // A string cell whose VE() is 6, 5 or 17 arrives here still unconverted unless the
                // target was 16. With target -99 it is converted once, by the column's own VE()
                // rather than by ResolveLength.
                if (targetType == -99) {
                    if (this.columns[column].VE() == 6 || this.columns[column].VE() == 5 || this.columns[column].VE() == 17) {
                        return ConvertValue(value, this.columns[column].VE(), this.columns[column].VS());

                    }

                }

            } else {
                // The typed fields are tried in this fixed order. A cell with none of these flags
                // set, and no stringVal, throws an exception that names the column's VE().
                if (cell.__isset.i16Val) {
                    value = cell.B().W();
                } else if (cell.__isset.i32Val) {
                    value = cell.e().i();
                } else if (cell.__isset.i64Val) {
                    value = cell.v().O();
                } else if (cell.__isset.boolVal) {
                    value = cell.F().F();
                } else if (cell.__isset.byteVal) {
                    value = cell.X().e();
                } else if (cell.__isset.doubleVal) {
                    value = cell.r().K();
                } else {
                    throw new AnalysisException("ResultSet", "It doesn't support the data type [" + this.columns[column].VE() + "].");

                }

            }

            return ConvertValue(value, ResolveLength(targetType, column), this.columns[column].VS());
        }

    }

}
