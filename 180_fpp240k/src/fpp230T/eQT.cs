/*
 * Builds the head of a row-writing statement: prefix oY, quoted table name, an optional quoted
 * column list, then ob. Subclasses such as eQD supply the keywords and append the row values after
 * this head. The base constructor passes the query's column list, so the head reflects those
 * columns.
 */
using System;
namespace fpp230T
{
    internal abstract class eQT : eQm
    {
        protected internal abstract string oY();

        protected internal abstract string ob();

        protected internal eQT(int kind, pKJ<pKJ<object>> rows, euT connection, eho query) : base(kind, rows, query.hC().k().lj(), connection, query)
        {
            return;
        }

        protected internal override eeD Yx(int kind, pKJ<pKJ<object>> rows, string tableName, puJ<pWG> columns, euT connection)
        {
            eeD builder;
            eeD result;
            pWG column;
            bool separatorNeeded;
            puz<pWG> columnEnumerator;
            builder = new eeD();
            builder.CS(oY()).CS(tableName);
            // An empty column list omits the parentheses, giving INSERT INTO "t" VALUES in eQD.
            if (columns.B() > 0)
            {
                builder.CS(" (");
                separatorNeeded = false;
                columnEnumerator = columns.s();
                try
                {
                    while (columnEnumerator.MoveNext())
                    {
                        column = columnEnumerator.Current;
                        if (separatorNeeded)
                        {
                            builder.CS(",");
                        }
                        // Each name is passed through eLu.s and wrapped in double quotes: columns
                        // a and b give ("a","b").
                        builder.CS('"').CS(eLu.s(column.w())).CS('"');
                        separatorNeeded = true;
                    }
                }
                finally
                {
                    if (columnEnumerator != null)
                    {
                        ((IDisposable)columnEnumerator).Dispose();
                    }
                }
                builder.CS(")");
            }
            builder.CS(ob());
            result = builder;
            return result;
        }

        /// <summary>
        /// One for every kind.
        /// </summary>
        public override int KT(int kind)
        {
            int result;
            result = 0x01;
            return result;
        }
    }
}
