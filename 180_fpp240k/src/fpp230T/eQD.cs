namespace fpp230T
{
    internal sealed class eQD : eQT
    {
        protected internal override string oY()
        {
            string text;
            text = "INSERT INTO ";
            return text;
        }

        protected internal override string ob()
        {
            string text;
            text = " VALUES ";
            return text;
        }

        protected internal eQD(int kind, pKJ<pKJ<object>> rows, euT connection, eho query) : base(kind, rows, connection, query)
        {
            return;
        }

        /// <summary>
        /// Appends rows as "(..), (..)" and consumes them from the front of rows. It stops before
        /// the row that would push the text past the limit, so the rows left behind go into the
        /// next statement.
        /// </summary>
        protected internal override eeD Yx(int kind, pKJ<pKJ<object>> rows, string tableName, puJ<pWG> columns, euT connection)
        {
            eeD builder;
            int lastLength;
            int maxLength;
            int batchIndex;
            eQF limiter;
            bool separatorNeeded;
            pKJ<object> row;
            builder = base.Yx(kind, rows, tableName, columns, connection);
            separatorNeeded = false;
            lastLength = 0x00;
            maxLength = connection.FF();
            batchIndex = 0x00;
            limiter = new eQF(maxLength, connection.FP());
            while (rows.lC() > 0)
            {
                // The limiter can shrink the allowed length for each row, based on the current
                // text and the row's position in the batch.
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
                // Cuts the row that went over the limit and leaves it in rows. The first row is
                // always kept, even if it is too long, so the prefix stays and the row is consumed.
                if (builder.R() > maxLength && lastLength > 0x00)
                {
                    builder.L(lastLength);
                    break;
                }
                // A row is removed only after it is known to fit, or when it is the first row. Removing
                // it earlier would lose a row that did not fit.
                rows.RemoveAt(0x00);
                lastLength = builder.R();
            }
            return builder;
        }
    }
}
