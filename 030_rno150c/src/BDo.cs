/*
 * Writes rows as a data array wrapped as box.j followed by parentheses, with column names and
 * types appended at the end. fL writes the opening, Mi writes each row as an array of quoted
 * values, fC writes the column names and types and then closes, and Mu wraps an error the same
 * way. LoadColumns takes the columns from the current operation, which is found through the BYn on
 * box.u or through the _opname value in K. The prov:*@type keys of the first metadata row can
 * replace those columns. A * column turns on collecting new names from each row, so names first
 * seen in later rows still appear in the footer.
 */
using System;

namespace rno150c
{
    internal sealed class BDo : BDA, Bii, Big
    {
        public BYF K = null;
        private BDn operation = null;
        private bool allColumns = false;
        private BvD columnNames = new BvD();
        private BvS columnTypes = new BvS();
        /// <summary>
        /// This flag decides whether a comma comes before the next row's bracket, which keeps the
        /// data array well formed.
        /// </summary>
        private bool firstRow = true;

        public override void Mi(BDi output, BYF item)
        {
            if (!firstRow)
            {
                P.XB(",");
            }
            P.XB("[");
            if (allColumns)
            {
                // With allColumns set, names not yet known are appended in the order the row gives
                // them. Earlier columns keep their positions, and later rows gain the new columns.
                BvD names = item.sh(null, false);
                for (int i = 0; i < names.p(); i++)
                {
                    if (!columnNames.Contains(names.D(i)))
                    {
                        columnNames.Add(names.D(i));
                    }
                }
            }
            for (int i = 0; i < columnNames.p(); i++)
            {
                if (i > 0)
                {
                    P.XB(",");
                }
                P.XB("\"");
                // Each value passes through l before it is wrapped in quotes, in the order of
                // columnNames.
                P.XB(l(item.t((string)columnNames.D(i))));
                P.XB("\"");
            }
            P.XB("]");
            firstRow = false;
            this.p(output);
        }

        public override void fL(BDi output)
        {
            if (K == null)
            {
                K = output.K();
            }
            // When box.u has entries, its w() value, cast to BYn, supplies the operation.
            // Otherwise the operation is looked up in box.b by the _opname value.
            if (output.box.u.R() > 0)
            {
                BYn script = (BYn)output.box.u.w();
                if (script != null)
                {
                    operation = script.m();
                }
            }
            else
            {
                string operationName = K.sB("_opname", false);
                if (operationName != null)
                {
                    operation = (BDn)output.box.b.w(operationName);
                }
            }
            LoadColumns();
            P.XB(output.box.j);
            P.XB("({\"data\":[");
        }

        public override void fC(BDi output)
        {
            P.XB("],");
            P.XB("\"columnnames\":[");
            for (int i = 0; i < columnNames.p(); i++)
            {
                if (i > 0)
                {
                    P.XB(",");
                }
                P.XB("\"");
                P.XB(l(columnNames.D(i).ToString()));
                P.XB("\"");
            }
            P.XB("],\"columntypes\":[");
            for (int i = 0; i < columnNames.p(); i++)
            {
                if (i > 0)
                {
                    P.XB(",");
                }
                // A column with no recorded type is reported as string.
                string type = "string";
                string name = (string)columnNames.D(i);
                if (columnTypes.ContainsKey(name))
                {
                    type = (string)columnTypes.w(name);
                }
                P.XB("\"");
                P.XB(l(type));
                P.XB("\"");
            }
            P.XB("]})");
            this.p(output);
        }

        public override void Mu(BDi output, BYm error)
        {
            P.XB(output.box.j);
            P.XB("(");
            base.Mu(output, error);
            P.XB(")");
            this.p(output);
        }

        private void LoadColumns()
        {
            if (operation == null)
            {
                return;
            }
            BvD columns = new BvD();
            // Q takes priority when it is non-empty, then bok. If neither is set, only the prov
            // metadata below can add columns.
            if (operation.Q != null && operation.Q.p() > 0)
            {
                columns = operation.Q;
            }
            else if (operation.bok != null)
            {
                columns = operation.bok;
            }
            for (int i = 0; i < columns.p(); i++)
            {
                BBe column = (BBe)columns.D(i);
                string name = column.W.ToLower();
                if (name.Equals("*"))
                {
                    allColumns = true;
                }
                else
                {
                    columnNames.Add(name);
                    if (column.K != null && column.K.Length > 0)
                    {
                        columnTypes.S(name, column.K);
                    }
                }
            }
            // When the first metadata row has prov:*@type keys, they replace the column list
            // completely. Types already taken from the operation still win over the metadata's
            // types. For prov:id@type, BAB.c receives 5 and the key length minus 5, which is 7;
            // the two 5s match the five-character prov: prefix and @type suffix.
            if (K.fL().p() > 0)
            {
                BYF meta = (BYF)K.fL().t(0);
                BvD typeKeys = meta.x("prov:*@type");
                if (typeKeys.p() > 0)
                {
                    columnNames.Clear();
                    for (int i = 0; i < typeKeys.p(); i++)
                    {
                        string key = (string)typeKeys.t(i);
                        string name = BAB.c(key, 5, key.Length - 5);
                        columnNames.Add(name);
                        if (!columnTypes.ContainsKey(name))
                        {
                            columnTypes.S(name, meta.t(key));
                        }
                    }
                }
            }
        }
    }
}
