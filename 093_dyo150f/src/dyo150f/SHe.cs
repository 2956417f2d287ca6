/*
 * Writes query results as a JSON object wrapped in a call to the name in context.B.j. The output
 * has the form name({"data":[[...],...],"columnnames":[...],"columntypes":[...]}). qU resolves the
 * operation, loads its column list and writes the opening. Jh writes each row as an array of
 * quoted, escaped values in column order. qd closes the data array and writes the names and types.
 * Ja wraps the base error output in the same call.
 */
using System;

namespace dyo150f
{
    internal sealed class SHe : SiZ, SKM, SKw
    {
        public SPr N = null;

        private Sig operation = null;

        /// <summary>
        /// Set when the operation declares "*", so Jh adds each new column name as rows arrive.
        /// </summary>
        private bool allColumns = false;

        private SbO columnNames = new SbO();

        private SuK columnTypes = new SuK();

        private bool firstRow = true;

        public override void Jh(SiM context, SPr row)
        {
            SbO rowColumns;
            int i;

            if (!firstRow)
            {
                bos.Nt(",");
            }

            bos.Nt("[");
            // New columns are appended to the end, so earlier rows can be shorter. If row 1 has
            // a,b and row 2 has a,b,c, the output is ["1","2"] then ["1","2","3"], and columnnames
            // lists all three.
            if (allColumns)
            {
                rowColumns = row.JW(null, false);
                i = (0);
                while (i < rowColumns.w())
                {
                    if (!columnNames.Contains(rowColumns.n(i)))
                    {
                        columnNames.Add(rowColumns.n(i));
                    }

                    i++;
                }
            }

            i = (0);
            while (i < columnNames.w())
            {
                if (i > 0)
                {
                    bos.Nt(",");
                }

                bos.Nt("\"");
                bos.Nt(u(row.R((string) columnNames.n(i))));
                bos.Nt("\"");
                i++;
            }

            bos.Nt("]");
            firstRow = false;

            B(context);
        }

        public override void qU(SiM context)
        {
            Srg script;
            string operationName;

            // N defaults to context.o() and must be set before LoadColumns, which reads N.qk().
            if (N == null)
            {
                N = context.o();
            }

            // When a script is on context.B.U, its operation is used; otherwise the operation is
            // looked up by the "_opname" value in context.B.K.
            if (context.B.U.x() > 0)
            {
                script = (Srg) context.B.U.v();
                if (script != null)
                {
                    operation = script.u();
                }
            }
            else
            {
                operationName = N.Jr("_opname", false);
                if (operationName != null)
                {
                    operation = (Sig) context.B.K.o(operationName);
                }
            }

            LoadColumns();

            bos.Nt(context.B.j);
            bos.Nt("({\"data\":[");
        }

        public override void qd(SiM context)
        {
            string type, name;

            bos.Nt("],");
            bos.Nt("\"columnnames\":[");
            for (int i = 0; i < columnNames.w(); i++)
            {
                if (i > 0)
                {
                    bos.Nt(",");
                }

                bos.Nt("\"");
                bos.Nt(u(columnNames.n(i)
                                    .ToString()));
                bos.Nt("\"");
            }

            bos.Nt("],\"columntypes\":[");
            for (int i = 0; i < columnNames.w(); i++)
            {
                if (i > 0)
                {
                    bos.Nt(",");
                }

                // Columns without a recorded type are reported as "string".
                type = "string";
                name = (string) columnNames.n(i);
                if (columnTypes.ContainsKey(name))
                {
                    type = (string) columnTypes.o(name);
                }

                bos.Nt("\"");
                bos.Nt(u(type));
                bos.Nt("\"");
            }

            bos.Nt("]})");

            B(context);
        }

        public override void Ja(SiM context, Srj error)
        {
            bos.Nt(context.B.j);
            bos.Nt("(");

            base.Ja(context, error);

            bos.Nt(")");

            B(context);
        }

        /// <summary>
        /// Uses the operation's d list when it is non-empty and falls back to bnn otherwise; names
        /// are lower-cased. If no operation was found, it returns before the prov check too.
        /// </summary>
        private void LoadColumns()
        {
            SbO columns;
            int i;
            StD column;
            string name;
            SPr firstItem;
            SbO typeAttributes;
            string attributeName;
            string columnName;

            if (operation == null)
            {
                return;
            }

            columns = new SbO();
            if (operation.d != null && operation.d.w() > 0)
            {
                columns = operation.d;
            }
            else if (operation.bnn != null)
            {
                columns = operation.bnn;
            }

            for (i = 0; i < columns.w(); i++)
            {
                column = (StD) columns.n(i);
                name = column.v.ToLower();
                if (name.Equals("*"))
                {
                    allColumns = true;
                    continue;
                }

                columnNames.Add(name);

                if (column.d != null && column.d.Length > 0)
                {
                    columnTypes.u(name, column.d);
                }
            }

            // When the first item carries "prov:*@type" attributes, those replace the column
            // names, though types already set by the operation are kept.
            if (N.qk()
                .w() > 0)
            {
                firstItem = (SPr) N.qk()
                                .E(0);
                typeAttributes = firstItem.D("prov:*@type");
                if (typeAttributes.w() > 0)
                {
                    columnNames.Clear();
                }

                for (i = 0; i < typeAttributes.w(); i++)
                {
                    attributeName = (string) typeAttributes.E(i);
                    // The column name is cut from the attribute name by Sun.n between offsets 5
                    // and length − 5, and the attribute's value becomes its type.
                    columnName = Sun.n(attributeName, 5, attributeName.Length - 5);
                    columnNames.Add(columnName);
                    if (!columnTypes.ContainsKey(columnName))
                    {
                        columnTypes.u(columnName, firstItem.R(attributeName));
                    }
                }
            }
        }
    }
}
