/*
 * Builds a batched DELETE that matches rows by a tuple of columns. Yx writes the quoted column
 * tuple, then appends row tuples until the length limit from eQF is reached. Rows it writes are
 * removed from the shared rows list, so the caller can build further statements from what is left.
 */
using System;
namespace fpp230T
{
    internal sealed class eQv : eQm
    {
        protected internal eQv(int kind, puJ<pWG> columns, pKJ<pKJ<object>> rows, euT connection, eho query) : base(kind, rows, columns, connection, query)
        {
            return;
        }

        public override int KT(int index)
        {
            int result;
            // Only index 0 reports a value, taken from Wv; every other index reports 0.
            result = (index == 0x00 ? this.Wv() : 0x00);
            return result;
        }

        protected internal override eeD Yx(int kind, pKJ<pKJ<object>> rows, string tableName, puJ<pWG> columns, euT connection)
        {
            eeD builder;
            pWG column;
            bool separatorNeeded;
            puz<pWG> columnEnumerator;
            int lastLength;
            int maxLength;
            int batchIndex;
            eQF limiter;
            pKJ<object> row;
            eeD result;
            builder = new eeD();
            // For columns a, b and table "t", the text starts as DELETE FROM "t" WHERE ("a","b")
            // IN (.
            builder.CS("DELETE FROM ").CS(tableName).CS(" WHERE (");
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
            builder.CS(") IN (");
            separatorNeeded = false;
            lastLength = 0x00;
            maxLength = connection.FF();
            batchIndex = 0x00;
            limiter = new eQF(maxLength, connection.FP());
            while (rows.lC() > 0)
            {
                // The limiter may return a different maximum for each row position.
                maxLength = limiter.L(builder, batchIndex++);
                row = rows.MT(0x00);
                if (separatorNeeded)
                {
                    builder.CS(", (");
                }
                else
                {
                    builder.CS("(");
                }
                eWp.w(connection, builder, row);
                builder.CS(")");
                separatorNeeded = true;
                // The first row is always kept, even if it is too long, so the header stays and
                // the row is consumed; a later row that is too long is cut off and left in rows.
                if (builder.R() > maxLength && lastLength > 0x00)
                {
                    builder.L(lastLength);
                    break;
                }
                // Only rows left in the list are available for a later statement.
                rows.RemoveAt(0x00);
                lastLength = builder.R();
            }
            // The closing parenthesis is added after the loop, so the IN list is closed both on a
            // normal end and after a break.
            result = builder.CS(")");
            return result;
        }
    }
}
