/*
 * Replaces the merge step of the temporary-table transfer it inherits from TempTableWriter. It
 * picks among calls on g by options.J and options.V, and when options.J is set it first finds a
 * key column name among the temporary table's columns.
 */
namespace QueryEngine {
    internal sealed class CdcWriter : TempTableWriter {
        public CdcWriter(DatabaseMetaDataBase metaData, ILogSink2 logger, int mode) : base(metaData, logger, mode) {
        }

        protected internal override void MergeTempTable(TableInfo tempTable, TableInfo table, SyncOptions options) {
            if (options.J) {
                IColumnInfo[] tempColumns = g.Eq(tempTable.I(), tempTable.V(), tempTable.A(), null);
                string keyColumn = null;
                foreach (IColumnInfo column in tempColumns) {
                    // The first column whose mf() matches options.C under StringUtil.Ay wins. When
                    // g.drb.duy is true, Xy() no longer has to hold.
                    if ((column.Xy() || g.drb.duy) && StringUtil.Ay(column.mf(), options.C)) {
                        keyColumn = column.mf();
                        break;
                    }
                }
                // No match, including an empty column array, ends the merge with this exception
                // before any call on g.
                if (keyColumn == null)
                    throw new CdcException("[CDC Destination]", "Cannot find the column: " + options.C);

                if (options.V) {
                    g.H(tempTable, tempColumns, keyColumn, table, options);
                } else {
                    g.I(tempTable, tempColumns, keyColumn, table, options);
                    g.A(tempTable, tempColumns, keyColumn, table, options);
                }
            } else {
                if (options.V) {
                    g.lm(tempTable, table, options);
                } else {
                    g.A(tempTable, table, options);
                    g.C(tempTable, table, options);
                }
            }
        }
    }
}
