/*
 * Builds a byte array for an update command on the table from G. The command names the table and
 * holds an "updates" list whose entries each have a filter "q" and an update "u" made of a "$set".
 * Each entry also has "multi" and "upsert" flags copied as text from bph.bpx and bph.bpy. Without
 * row hints, a single entry "0" uses the criteria m and the column list a unchanged. With hints,
 * each row gets its own entry: the value of every column in a is read from that row, the "_id"
 * column becomes the filter, and every other column becomes a set value.
 */
namespace mivavik170B {
    using EvdeFen.Sql;
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class ggV : gwI {
        private readonly wxs[] rows;

        protected internal ggV(EvdeFen.Sql.IDataConnection conn, gHI props, wxs[] rows) : base(conn, props) {
            this.rows = rows;
        }

        protected internal override byte[] oN() {
            gwu writer = new gwu(null);
            writer.n();
            writer.n("update", 2);
            writer.h(this.G.GetName());
            writer.T();
            writer.n("updates", 4);
            if (this.rows == null || this.rows.Length <= 0) {
                writer.n("0", 3);
                writer.n("q", 3);
                this.s(writer, this.m);
                writer.T();
                writer.n("u", 3);
                this.AppendSet(writer, this.a);
                writer.T();
                writer.n("multi", 8);
                writer.h(this.bph.bpx.ToString());
                writer.T();
                writer.n("upsert", 8);
                writer.h(this.bph.bpy.ToString());
                writer.T();
                writer.T();
            }
            else {
                for (int i = 0; i < this.rows.Length; i++) {
                    SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
                    // Stays null if a has no "_id" column, and in that case null is passed to s as
                    // this entry's filter.
                    SqlCriteria sqlCriterium = null;
                    SqlCollectionEnum<SqlColumn> enumerator = this.a.GetEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            SqlColumn current = enumerator.Current;
                            // The name is passed through VD.vB only for the row lookup; the
                            // unconverted name is used when building the criterion and the set
                            // column.
                            string columnName = VD.vB(current.GetColumnName());
                            string str = "";
                            // A failed lookup leaves the empty string, so the column is still
                            // written with "" as its value.
                            try {
                                str = this.rows[i].rl(columnName);
                            }
                            catch (Exception) {
                            }
                            // Every value is typed as STRING, whatever the column's own type is.
                            SqlExpression sqlValueExpression = new SqlValueExpression(new SqlValue(SqlValueType.STRING, str));
                            // Each match reassigns the filter, so if several columns match "_id",
                            // the last one wins.
                            if (VD.Z("_id", current.GetColumnName())) {
                                sqlCriterium = new SqlCriteria(new SqlGeneralColumn("_id"), ComparisonType.EQUAL, sqlValueExpression);
                            }
                            else {
                                SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(current.GetColumnName(), sqlValueExpression);
                                sqlColumns.Add(sqlGeneralColumn);
                            }
                        }
                    }
                    finally {
                        if (enumerator != null) {
                            enumerator.Dispose();
                        }
                    }

                    writer.n(i.ToString(), 3);
                    writer.n("q", 3);
                    this.s(writer, sqlCriterium);
                    writer.T();
                    writer.n("u", 3);
                    this.AppendSet(writer, sqlColumns);
                    writer.T();
                    writer.n("multi", 8);
                    writer.h(this.bph.bpx.ToString());
                    writer.T();
                    writer.n("upsert", 8);
                    writer.h(this.bph.bpy.ToString());
                    writer.T();
                    writer.T();
                }
            }
            writer.T();
            writer.C();
            byte[] num = writer.D();
            return num;
        }

        private void AppendSet(gwu writer, SqlCollection<SqlColumn> columns) {
            // Each column becomes a column = value criterion written through s, so the pairs under
            // "$set" are written by the same path that writes filter criteria.
            writer.n("$set", 3);
            SqlCollectionEnum<SqlColumn> enumerator = columns.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    SqlColumn current = enumerator.Current;
                    SqlCriteria sqlCriterium = new SqlCriteria(new SqlGeneralColumn(current.GetColumnName()), ComparisonType.EQUAL, current.GetValueExpr());
                    this.s(writer, sqlCriterium);
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            writer.T();
        }
    }
}
