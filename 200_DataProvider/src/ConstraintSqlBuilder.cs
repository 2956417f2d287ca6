/*
 * Builds a PRIMARY KEY constraint clause. The caller names the target table with SetTargetTable
 * first. FormatPrimaryKeyConstraint then collects the flagged columns, formats each through the
 * stored NameCaseOptions, and derives the constraint name from the table and column list.
 */
namespace DataProvider {
    internal sealed class ConstraintSqlBuilder : SqlDialect {
        // Fields - Private
        private readonly NameCaseOptions nameOptions;
        private QualifiedName targetTable;

        // Constructors, destructor
        public ConstraintSqlBuilder(NameCaseOptions options) {
            if (null == (object)options) {
                nameOptions = NameCaseOptions.P.T();
            }
            else {
                nameOptions = options.T();
            }
        }
        // Operations - Public
        public void SetTargetTable(QualifiedName table) {
            targetTable = table;
        }
        public override string FormatPrimaryKeyConstraint(ItemList2<ColumnSpec3> columns) {
            SqlBuilder keyColumns = new SqlBuilder();
            foreach (ColumnSpec3 i in columns) {
                // Only columns whose Unsigned flag is set become key columns: for a, b, c with a
                // and c flagged, the list reads "a, c" after name formatting.
                if (i.Unsigned) {
                    if (keyColumns.I() > 0) {
                        keyColumns.NM(", ");
                    }
                    keyColumns.NM(nameOptions.n(i.Label));
                }
            }
            if (keyColumns.I() > 0) {
                SqlBuilder sql = new SqlBuilder();
                sql.NM("CONSTRAINT pk_");
                // With no target table the text starts with "_". The first eight characters of the
                // SB result and of H() form the name, so both must be at least eight long or
                // Substring throws.
                string sTable = (null != (object)targetTable ? targetTable.GetQualifiedName() : "") + "_" + keyColumns.ToString();
                sql.NM(StringUtil.SB(sTable).Substring(0, 8));
                sql.NM("_");
                sql.NM(StringUtil.H().Substring(0, 8));
                sql.NM(" PRIMARY KEY(");
                sql.NM(keyColumns.ToString());
                sql.NM(")");
                return sql.ToString();
            }
            else {
                // When no column is flagged, no clause is produced and the caller gets null.
                return null;
            }
        }
    }
}
