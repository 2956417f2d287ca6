/*
 * Rewrites result column names into a new column array in G. The starting name is mu() when
 * present, else mf(). With a length limit or the alias flag set, each name goes through Gzs.Q,
 * which gets a running table of names already produced in this call. With an identifier pattern,
 * names then pass through an IdentifierSanitizer built from it. With neither option set, G is set
 * to the incoming array itself.
 */
namespace QueryEngine
{
    internal sealed class ColumnNameMapper : IStatusListener
    {
        private int lengthLimit;

        private bool useAlias;

        private string identifierPattern;

        public ColumnNameMapper()
        {
            lengthLimit = 0;
            useAlias = false;
            identifierPattern = null;
        }

        public void SetLengthLimit(int a)
        {
            lengthLimit = a;
        }

        public void SetUseAlias(bool a)
        {
            useAlias = a;
        }

        public void SetIdentifierPattern(string a)
        {
            identifierPattern = a;
        }

        public void qm(StatusMessage a)
        {
            bool flag = lengthLimit > 0 || useAlias;
            bool flag2 = !StringUtil.wF(identifierPattern);
            if (flag || flag2)
            {
                int num = a.s.Length;
                a.G = new IColumnInfo[num];
                IdentifierSanitizer sanitizer = null;
                SyncHashtable<string, string> names = null;
                TableInfo table = null;
                for (int i = 0; i < num; i++)
                {
                    IColumnInfo column = a.s[i];
                    string text = (column.mu() == null) ? column.mf() : column.mu();
                    if (flag)
                    {
                        bool flag3 = names == null;
                        if (flag3)
                        {
                            names = new SyncHashtable<string, string>();
                        }
                        flag3 = table == null;
                        if (flag3)
                        {
                            table = new TableInfo("");
                        }
                        // Each result is recorded under the empty table's g() prefix plus its mU
                        // form in brackets. Gzs.Q therefore sees every earlier name from the same
                        // call.
                        text = Gzs.Q(names, table, text, lengthLimit, useAlias);
                        names.Put(table.g() + "[" + StringUtil.mU(text) + "]", text);
                    }
                    if (flag2)
                    {
                        bool flag3 = sanitizer == null;
                        if (flag3)
                        {
                            // The sanitizer is built once per call and reused for every column.
                            sanitizer = new IdentifierSanitizer(identifierPattern);
                        }
                        text = sanitizer.Sanitize(text);
                    }
                    // Only the name changes; mJ, mc, mq, mf and the original column are passed
                    // through as they are.
                    a.G[i] = ColumnDefinition3.G(column.mJ(), column.mc(), column.mq(), column.mf(), text, column);
                }
            }
            else
            {
                a.G = a.s;
            }
        }
    }
}
