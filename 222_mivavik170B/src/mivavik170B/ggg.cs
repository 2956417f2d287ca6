/*
 * Builds a byte array for an insert command. The command names the table from h.GetTableName() and
 * holds a "documents" list, then adds "ordered" set to "false" when bph.O is true. Without row
 * hints, one document "0" is filled from each column's evaluated value expression. With hints,
 * each row becomes one document, numbered by its index, taking every column's value from that row
 * as a string. AppendValue picks a type code for each value and passes the column, document, code
 * and formatted text on to gDR.i.
 */
namespace mivavik170B {
    using EvdeFen.Sql;
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class ggg : gwI {
        private readonly wxs[] rows;

        protected internal ggg(EvdeFen.Sql.IDataConnection conn, gHI props, wxs[] rows) : base(conn, props) {
            this.rows = rows;
        }

        protected internal override byte[] oN() {
            gwu writer = new gwu(null);
            writer.n();
            writer.n("insert", 2);
            writer.h(this.h.GetTableName());
            writer.T();
            writer.n("documents", 4);
            if (this.rows == null || this.rows.Length <= 0) {
                gwB document = new gwB();
                document.y = "0";
                document.N = 3;
                SqlColumn sqlColumn = null;
                for (int i = 0; i < this.a.Size(); i++)
                {
                    sqlColumn = this.a.Get(i);
                    this.AppendValue(document, sqlColumn, sqlColumn.GetValueExpr().Evaluate());
                }
                gwI.Ru.h(document, writer);
            }
            else {
                for (int i = 0; i < this.rows.Length; i++) {
                    gwB document = new gwB();
                    document.y = i.ToString();
                    document.N = 3;
                    wxs dV = this.rows[i];
                    foreach (SqlColumn column in this.a) {
                        string str = "";
                        try {
                            string str1 = VD.vB(column.GetColumnName());
                            str = dV.rl(str1);
                        }
                        catch (Exception) {
                        }
                        // A null from the row lookup becomes the null value instance, which
                        // AppendValue maps to type code 10. A lookup that throws instead leaves ""
                        // and stores an empty string.
                        SqlValue sqlValue = (str == null ? SqlValue.GetNullValueInstance() : new SqlValue(SqlValueType.STRING, str));
                        this.AppendValue(document, column, sqlValue);
                    }
                    gwI.Ru.h(document, writer);
                }
            }
            writer.T();
            if (this.bph.O) {
                writer.n("ordered", 8);
                writer.h("false");
                writer.T();
            }
            writer.C();
            byte[] num = writer.D();
            return num;
        }

        private void AppendValue(gwB document, SqlColumn column, SqlValue value) {
            string catalog = gVA.i(this.G, this.bph);
            int dataType;
            // The type code is chosen in this order: null values get 10, columns with metadata use
            // gwC.n on the declared type, and the rest ask gwI.Ru.B using the connection, catalog,
            // table and column names and the value's own data type.
            if (value == SqlValue.GetNullValueInstance() || value.GetValueType() == SqlValueType.NULL) {
                dataType = 10;
            }
            else if (column.GetMetadata() != null) {
                dataType = gwC.n(column.GetMetadata().GetInfo().GetDataType());
            }
            else {
                dataType = gwI.Ru.B(this.K, catalog, this.G.GetName(), column.GetColumnName(), value.GetDataType());
            }
            // Only code 7 is refined once more from the actual value, through gwI.Ru.b.
            if (dataType == 7) {
                dataType = gwI.Ru.b(dataType, value);
            }
            gDw gw = gDw.T(column.GetColumnName(), column.GetColumnName(), ",", this.bph.bpw[0]);
            string str = gwI.Ru.E(value, dataType, false);
            gDR.i(gw, document, dataType, str);
        }
    }
}
