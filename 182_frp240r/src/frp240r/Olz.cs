/*
 * Builds the full statement text while the object is being constructed. The base OlS receives null
 * SQL, and Y then stores the result of BuildStatement. BuildStatement quotes the table name and
 * calls the subclass's Z, so an override of Z runs before the subclass's own constructor body. FC
 * wraps the stored SQL from x() in a YTY. h and t set and read a plain integer index.
 */
namespace frp240r {
        internal abstract class Olz : OlS {
                private int index = 0;

                protected internal Olz(int batch, JMJ<JMJ<object>> rows, JFY<JbG> columns, OGV owner, OSW source) : base(null, owner, source) {
                        this.Y(BuildStatement(batch, rows, source.AZ().W(), columns, owner));
                }

                private string BuildStatement(int batch, JMJ<JMJ<object>> rows, JbN table, JFY<JbG> columns, OGV owner) {
                        JzF name = table.Cb();
                        OKc text = new OKc();
                        // The schema part and its trailing dot are left out when cJ.vm rejects it.
                        // Schema public with table orders gives "public"."orders", and both parts
                        // have inner double quotes doubled by OlS.P.
                        if (!cJ.vm(name.P())) {
                                text.NH('"').NH(OlS.P(name.P())).NH("\".");
                        }
                        text.NH('"').NH(OlS.P(name.k())).NH('"');
                        string tableName = text.ToString();
                        return Z(batch, rows, tableName, columns, owner).ToString();
                }

                public abstract int Dr(int p0);

                protected internal abstract OKc Z(int p0, JMJ<JMJ<object>> p1, string p2, JFY<JbG> p3, OGV p4);

                protected internal override YJS FC(YTX type, bool first, bool second) {
                        return new YTY(YTX.fvI, first, second, x(), V(), this, 0, "");
                }

                public void h(int value) {
                        index = value;
                }

                public int t() {
                        return index;
                }
        }
}
