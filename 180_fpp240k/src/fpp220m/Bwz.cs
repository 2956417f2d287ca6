using System;

namespace fpp220m
{
    /// <summary>
    /// Builds one batched DELETE of the form WHERE ("a","b") IN ((..),(..)) and consumes as many
    /// rows from the front of the list as fit under the connection's length limit.
    /// </summary>
    internal sealed class Bwz : Bwy
    {
        private int rowCount;
        protected internal Bwz(int count, Jou<Joy> keys, JhP<JhP<object>> rows, Bdn connection, BoT context) : base(count, rows, keys, connection, context)
        {
        }
        protected internal override Xrd o(int count, JhP<JhP<object>> rows, string table, Jou<Joy> keys, Bdn connection)
        {
            Xrd query = new Xrd();
            query.Nx("DELETE FROM ").Nx(table).Nx(" WHERE (");
            bool hasColumns = false;
            JoP<Joy> columns = keys.D();
            try
            {
                while (columns.MoveNext())
                {
                    Joy column = columns.Current;
                    if (hasColumns)
                    {
                        query.Nx(",");
                    }
                    // Column names are wrapped in double quotes as they stand, with no escaping of
                    // quotes inside the name.
                    query.Nx('"').Nx(column.B()).Nx('"');
                    hasColumns = true;
                }
            }
            finally
            {
                if (columns != null)
                {
                    ((IDisposable)columns).Dispose();
                }
            }
            query.Nx(") IN (");
            bool hasRows = false;
            // Length of the query after the last row that fit, so an oversized row can be cut back
            // off.
            int lastLength = 0;
            int maxLength = connection.EE();
            int blockIndex = 0;
            Bwe calculator = new Bwe(maxLength, connection.EI());
            while (rows.Jd() > 0)
            {
                // The limit is recomputed per row because the calculator takes the current query
                // and block index into account.
                maxLength = calculator.H(query, blockIndex++);
                JhP<object> row = rows.gw(0);
                if (hasRows)
                {
                    query.Nx(", (");
                }
                else
                {
                    query.Nx("(");
                }
                BTT.k(connection, query, row);
                query.Nx(")");
                hasRows = true;
                // A row is removed from the input only once it fits, or when it is the first row of
                // the batch. Any other row that overflows is truncated away and left at the head of
                // the list for the next batch.
                if (!(query.O() > maxLength) || lastLength == 0)
                {
                    lastLength = query.O();
                    rowCount++;
                    rows.RemoveAt(0);
                }
                else
                {
                    // Truncates back to the end of the last row that fit.
                    query.E(lastLength);
                    break;
                }
            }
            return query.Nx(")");
        }
        public override int hu()
        {
            return rowCount;
        }
        /// <summary>
        /// Only the first statement reports a count.
        /// </summary>
        public override int lt(int index)
        {
            return ((index == 0) ? xm() : 0);
        }
    }
}
