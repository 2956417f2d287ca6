/*
 * Builds a byte array for a delete command on the table from G. The command names the table, then
 * holds a "deletes" list whose entries each carry a filter "q" and a "limit". The limit is "1" or
 * "0" depending on bph.A. With no row hints, one entry numbered "0" uses the criteria in m.
 * Otherwise each hinted row gets its own entry, numbered by its index and filtering on that row's
 * "_id" value.
 */
namespace mivavik170B {
    using EvdeFen.Sql;
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class ggH : gwI {
        private readonly wxs[] rows;

        protected internal ggH(EvdeFen.Sql.IDataConnection conn, gHI props, wxs[] hints) : base(conn, props) {
            rows = hints;
        }

        protected internal override byte[] oN() {
            gwu writer = new gwu(null);
            writer.n();
            writer.n("delete", 2);
            writer.h(this.G.GetName());
            writer.T();
            writer.n("deletes", 4);
            // A null or empty hint array falls back to the single criteria-based entry instead of
            // producing an empty list.
            if (this.rows == null || this.rows.Length <= 0) {
                writer.n("0", 3);
                writer.n("q", 3);
                this.s(writer, this.m);
                writer.T();
                writer.n("limit", 1);
                if (this.bph.A) {
                    writer.h("1");
                }
                else {
                    writer.h("0");
                }
                writer.T();
                writer.T();
            }
            else {
                for (int i = 0; i < this.rows.Length; i++) {
                    string str = "";
                    try {
                        // If reading "_id" from the row throws, the exception is swallowed and the
                        // filter compares against the empty string, so the entry is still written.
                        str = this.rows[i].rl("_id");
                    }
                    catch (Exception) {
                    }
                    // Entries are keyed by array index, so three rows give "0", "1" and "2".
                    writer.n(i.ToString(), 3);
                    writer.n("q", 3);
                    SqlCriteria sqlCriterium = new SqlCriteria(new SqlGeneralColumn("_id"), ComparisonType.EQUAL, new SqlValueExpression(new SqlValue(SqlValueType.STRING, str)));
                    this.s(writer, sqlCriterium);
                    writer.T();
                    writer.n("limit", 1);
                    if (this.bph.A) {
                        writer.h("1");
                    }
                    else {
                        writer.h("0");
                    }
                    writer.T();
                    writer.T();
                }
            }
            writer.T();
            writer.C();
            byte[] num = writer.D();
            return num;
        }
    }
}
