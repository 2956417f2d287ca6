/*
 * Writes an insert command for a batch of rows into a writer supplied by the caller, and returns
 * an empty array instead of the built bytes. Column positions are resolved once, from the first
 * row's lookup table, by lower-cased column name. Each row then becomes a uYz document named by
 * its index, with one field per column in cxp. WriteField chooses a data type for each value and
 * stores it through urh.t. When cxt.R is set, ordered false is written after the documents.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
namespace dgp200P
{
    internal sealed class uSl : uua
    {
        private readonly YQB[] rows;
        private readonly uuh writer;
        public uSl(IE context, uNQ command, YQB[] rows, YaP builder, uuh writer) : base(context, command, builder)
        {
            this.rows = rows;
            this.writer = writer;
        }
        protected internal override byte[] AV()
        {
            // With no rows, nothing is written to the writer, not even the insert key.
            bool flag = this.rows == null || this.rows.Length == 0;
            byte[] result;
            if (flag)
            {
                result = new byte[0];
            }
            else
            {
                this.writer.M();
                this.writer.D("insert", 2);
                this.writer.H(this.cxo.s());
                this.writer.a();
                this.writer.D("documents", 4);
                int[] columnIndexes = new int[this.cxp.G()];
                // The lookup comes from rows[0] only, so every row must share that layout. A
                // column missing from it makes the int cast of the null entry throw.
                System.Collections.Hashtable columnLookup = this.rows[0].PA();
                int num = 0;
                using (lTT<lTE> enumerator = this.cxp.u())
                {
                    while (enumerator.MoveNext())
                    {
                        lTE current = enumerator.Current;
                        // For example, a column named CustomerId is looked up as customerid.
                        string key = current.a().ToLower();
                        columnIndexes[num] = (int)columnLookup[key];
                        num++;
                    }
                }
                int rowIndex = 0;
                while (true)
                {
                    flag = rowIndex >= this.rows.Length;
                    if (flag)
                    {
                        break;
                    }
                    uYz document = new uYz();
                    // Documents are named by row index in the invariant culture: 0, 1, 2 and so
                    // on.
                    document.P = rowIndex.ToString(CultureInfo.InvariantCulture);
                    document.cwl = 3;
                    YQB row = this.rows[rowIndex];
                    System.Collections.ArrayList values = row.PE();
                    for (int i = 0; i < this.cxp.G(); i++)
                    {
                        lTE column = this.cxp.u(i);
                        int valueIndex = columnIndexes[i];
                        string value = (string)values[valueIndex];
                        // A null value becomes lEh.f() rather than an empty string.
                        flag = (value != null);
                        lEh literal;
                        if (flag)
                        {
                            literal = new lEh(lET.cHc, value);
                        }
                        else
                        {
                            literal = lEh.f();
                        }
                        this.WriteField(document, column, literal);
                    }
                    uIa.D(document, this.writer);
                    rowIndex++;
                }
                this.writer.a();
                flag = this.cxt.R;
                if (flag)
                {
                    this.writer.D("ordered", 8);
                    this.writer.H("false");
                    this.writer.a();
                }
                this.writer.x();
                // The built command stays in the caller's writer; the returned array is always
                // empty.
                result = new byte[0];
            }
            return result;
        }
        private void WriteField(uYz document, lTE column, lEh value)
        {
            string sourceName = uru.k(this.l, this.cxt);
            int dataType;
            // Values that are lEh.f() or of kind lET.cHa get type 10 without any lookup.
            bool flag = value == lEh.f() || value.a() == lET.cHa;
            if (flag)
            {
                dataType = 10;
            }
            else
            {
                flag = (column.q() != null);
                if (flag)
                {
                    dataType = uuG.t(column.q().L().o());
                }
                else
                {
                    dataType = uIa.e(this.g, sourceName, this.l.v(), column.s(), value.i());
                }
                // A result of 10 from either branch triggers a second lookup with null in place of
                // g.
                flag = (dataType == 10);
                if (flag)
                {
                    dataType = uIa.e(null, sourceName, this.l.v(), column.s(), value.i());
                }
            }
            // Type 7 is refined again by uIa.D, using cxt.X.
            flag = (dataType == 7);
            if (flag)
            {
                dataType = uIa.D(dataType, value, this.cxt.X);
            }
            urI field = urI.s(column.s(), column.s(), ",", this.cxt.D[0]);
            string text = uIa.a(value, dataType, false);
            urh.t(field, document, dataType, text);
        }
    }
}
