/*
 * Adapts query generation to a gLg key hint and to joined tables. op narrows the selected columns
 * to the hint's column plus, when G has a join, the columns that belong to other tables. fK
 * rewrites criteria on "P_id" to "_id", using metadata from the table info. It also wraps criteria
 * on a joined table's columns in an "$elemMatch" under the name from that table's gLg.
 */
namespace mivavik170B {
    using System;
    using System.Runtime.CompilerServices;
    using EvdeFen.Sql;

    internal sealed class gwz : gwA {
        private readonly gLg keyHint;

        protected internal gwz(IDataConnection conn, gHI props, gLg hint) : base(conn, props) {
            keyHint = hint;
        }

        protected internal override wgD<gws> op(SqlCollection<SqlColumn> columns) {
            SqlCollection<SqlColumn> collections = new SqlCollection<SqlColumn>();
            SqlGeneralColumn column = new SqlGeneralColumn(keyHint.A());
            collections.Add(column);
            // Without a join only the hint column is kept, and the incoming columns are ignored.
            if (!base.G.HasJoin()) {
                return base.op(collections);
            }
            int num = 0;
            while (num < columns.Size()) {
                SqlColumn column1 = columns.Get(num);
                bool flag = false;
                // Columns with no table, or whose table name matches G's alias, belong to the main
                // table and are dropped; only other tables' columns are added after the hint
                // column.
                if (column1.GetTable() == null || VD.Z(base.G.GetAlias(), column1.GetTableName())) {
                    flag = true;
                }
                if (!flag) {
                    collections.Add(column1);
                }
                num++;
            }
            return base.op(collections);
        }

        protected internal override void fK(gwu writer, SqlCriteria criteria) {
            int right;
            SqlColumnMeta columnMetum;
            SqlExpression left = criteria.GetLeft();
            SqlExpression right1 = criteria.GetRight();
            if (!(left is SqlColumn)) {
                base.fK(writer, criteria);
                return;
            }
            SqlColumn sqlColumn = (SqlColumn)left;
            if (sqlColumn.GetTable() == null) {
                // For columns with no table, only "P_id" is rewritten. Its metadata comes from
                // kA.X's table info, and any failure there leaves the metadata null before
                // delegating.
                if (!VD.Z("P_id", sqlColumn.GetColumnName())) {
                    base.fK(writer, criteria);
                    return;
                }
                SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn("_id");
                try {
                    string str = gVA.i(base.G, base.bph);
                    xP tableInfo = kA.X(base.K, null, str, base.G.GetName());
                    ColumnInfo columnInfo = tableInfo.J("P_id");
                    SqlColumnMeta columnMetum1 = new SqlColumnMeta(columnInfo);
                    columnMetum = columnMetum1;
                }
                catch (Exception) {
                    columnMetum = null;
                }
                sqlGeneralColumn.SetMetadata(columnMetum);
                base.fK(writer, new SqlCriteria(sqlGeneralColumn, criteria.GetOperator(), criteria.GetRight()));
                return;
            }
            // A column whose table yields no gLg falls back to base handling.
            gLg joinHint = gLg.R(sqlColumn.GetTable(), base.K);
            if (joinHint == null) {
                base.fK(writer, criteria);
                return;
            }
            writer.n(joinHint.D(), 3);
            // "P_id" in a joined table is also renamed "_id", but with no table attached, so the
            // catalog and table-name lookups below use G.
            if (VD.Z("P_id", sqlColumn.GetColumnName())) {
                sqlColumn = new SqlGeneralColumn("_id");
            }
            // The operand type is 16 when the right side cannot be evaluated, otherwise the
            // evaluated value's data type. It feeds gwI.Ru.B only when the column has no metadata.
            if (!right1.IsEvaluatable()) {
                right = 16;
            }
            else {
                SqlValue sqlValue = right1.Evaluate();
                right = sqlValue.GetDataType();
            }
            string str1 = (sqlColumn.GetTable() == null ? gVA.i(base.G, base.bph) : gVA.i(sqlColumn.GetTable(), base.bph));
            string str2 = (sqlColumn.GetTable() == null ? base.G.GetValidName() : sqlColumn.GetTable().GetName());
            int num = (sqlColumn.GetMetadata() == null ? gwI.Ru.B(base.K, str1, str2, sqlColumn.GetColumnName(), right) : gwC.n(sqlColumn.GetMetadata().GetInfo().GetDataType()));
            writer.n("$elemMatch", 3);
            gwI.Ru.n(sqlColumn.GetColumnName(), criteria.GetOperator(), right1, num, writer);
            writer.T();
            writer.T();
        }
    }
}
