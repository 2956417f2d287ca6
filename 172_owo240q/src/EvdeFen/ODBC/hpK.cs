/*
 * Tracks rows added to a batch statement and groups consecutive rows that share a key into hpd
 * batches. Each batch covers a half-open range of row numbers. ot adds one row at a time. hs later
 * turns the batches into one 0 or 1 result per row, and Uh finds the exception belonging to the
 * batch that holds a given row. hY ends the batches and resets the count.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace EVDEFEN.ODBC
{
    internal sealed class hpK : KT
    {
        private Af connection;
        private Int32 rowCount;
        private gCg<hpd> batches;
        private hlY stageInfo;
        /// <summary>
        /// Filled by hs; until then Uo answers 0 for every index.
        /// </summary>
        private Int32[] results = null;

        public hpK(Af connection)
        {
            this.connection = connection;
            this.batches = new gCg<hpd>();
        }

        public void ob(Yr statement, gAT key)
        {
            ot(statement, key, null);
        }
        /// <summary>
        /// A row joins the last batch when its key equals that batch's key. When the key changes,
        /// the last batch is closed at the current row number and a new batch starts there. For
        /// example, keys A, A, B give batches [0,2) and [2,...).
        /// </summary>
        public void ot(Yr statement, gAT key, reV parameters)
        {
            hpd batch = null;
            if (this.batches.Ms() > 0)
            {
                batch = this.batches.qk(this.batches.Ms() - 1);
            }
            if (batch == null)
            {
                batch = new hpd(this.rowCount, key, this, this.connection);
                this.batches.Add(batch);
            }
            else if (key.Equals(batch.D()) == false)
            {
                batch.u(this.rowCount);
                batch = new hpd(this.rowCount, key, this, this.connection);
                this.batches.Add(batch);
            }
            if (parameters != null) batch.W(parameters);
            // rowCount grows for every call, with or without parameters, so it doubles as the next
            // row number.
            this.rowCount++;
        }

        /// <summary>
        /// Calls P on each batch before dropping them and setting the row count back to zero.
        /// </summary>
        public void hY()
        {
            Int32 i = 0;
            while (i < this.batches.Ms())
            {
                this.batches.qk(i).P();
                i++;
            }
            this.batches.Clear();
            this.rowCount = 0;
            this.batches = new gCg<hpd>();
        }

        public Int32[] hs()
        {
            results = new Int32[rowCount];

            for (Int32 i = 0; i < this.batches.Ms(); i++)
            {
                hpd batch = this.batches.qk(i);
                // Only the last batch is still open, so its end is set to the final row count
                // here.
                if (i + 1 == this.batches.Ms()) batch.u(this.rowCount);

                Int32 cnt = batch.u();
                Int32[] range = batch.i();

                // Within a batch, the first cnt rows are marked 1 and the rest 0. For example,
                // range [2,5) with cnt 2 gives results[2]=1, results[3]=1 and results[4]=0.
                for (int j = 0, k = range[0]; (k < this.rowCount && k < range[1]); j++, k++)
                {
                    if (j < cnt)
                    {
                        results[k] = 1;
                    }
                    else
                    {
                        results[k] = 0;
                    }
                }
            }
            Int32[] item = this.results;
            return item;
        }

        public Int32 Uo(Int32 index)
        {
            Int32 item;
            if (this.results != null)
            {
                item = this.results[index];
            }
            else
            {
                item = 0;
            }
            return item;
        }

        /// <summary>
        /// Finds the batch whose range contains index, and returns its exception. It returns null
        /// when no batch covers the index.
        /// </summary>
        public Exception Uh(Int32 index)
        {
            Int32 num = 0;
            while (num < this.batches.Ms())
            {
                hpd batch = this.batches.qk(num);
                Int32[] range = batch.i();
                if ((index >= range[0]) && (index < range[1]))
                {
                    Exception item = batch.A();
                    return item;
                }
                num++;
            }
            Exception result = null;
            return result;
        }

        public Int32 hk()
        {
            Int32 item = rowCount;
            return item;
        }

        public void oz(String name, String value)
        {
        }

        public hlY D()
        {
            hlY item = this.stageInfo;
            return item;
        }
        public void c(hlY stageInfo)
        {
            this.stageInfo = stageInfo;
        }
    }
}
