/*
 * Sorts added items into batches of consecutive items that share a group, tracks how many items
 * have been added, and later turns the batches into per-row states. QV opens a new batch whenever
 * the group differs from the last batch's group. Each batch starts at the running count and is
 * closed at the next batch's start. AZ closes the final batch and fills rowStates, which It reads
 * back. IH finds the batch that covers a row and returns that batch's exception. Ap closes every
 * batch and resets the object for reuse.
 */
namespace owo240q
{
    using System;
    using vc = tM;
    using sR = sp;
    using ka = NBK;
    using mRD = jm;
    using ezh = Aps;

    internal sealed class NBD : ka
    {
        private vc connection;
        private int count;
        private epX<NBT> batches;
        private NeY context;
        /// <summary>
        /// Stays null until AZ runs, so It returns 0 for every row before then.
        /// </summary>
        private int[] rowStates = null;

        public NBD(vc connection)
        {
            this.connection = connection;
            batches = new epX<NBT>();
        }

        public void QZ(sR item, ezh group)
        {
            QV(item, group, null);
        }

        /// <summary>
        /// Only consecutive runs share a batch. Groups A, A, B give the ranges [0,2) and [2,3), and
        /// A, B, A gives three batches. count still rises when detail is null.
        /// </summary>
        public void QV(sR item, ezh group, mRD detail)
        {
            NBT batch = null;
            if (batches.HF() > 0)
            {
                batch = batches.tC(batches.HF() - 1);
            }
            if (batch == null)
            {
                batch = new NBT(count, group, this, connection);
                batches.Add(batch);
            }
            else
            {
                if (!group.Equals(batch.J()))
                {
                    // The old batch is closed at the current count before the new batch starts
                    // there, so the ranges never overlap.
                    batch.h(count);
                    batch = new NBT(count, group, this, connection);
                    batches.Add(batch);
                }
            }
            if (detail != null)
            {
                batch.b(detail);
            }
            count++;
        }

        /// <summary>
        /// Calls the no-argument h on every batch, then empties the list and zeroes count, so the
        /// next QV starts a fresh batch at row 0.
        /// </summary>
        public void Ap()
        {
            for (var index = 0; index < batches.HF(); index++)
            {
                batches.tC(index).h();
            }
            batches.Clear();
            count = 0;
            batches = new epX<NBT>();
        }

        public int[] AZ()
        {
            rowStates = new int[count];
            for (var index = 0; index < batches.HF(); index++)
            {
                NBT batch = batches.tC(index);
                // QV never closes the last batch, so it is closed here at the final count.
                if (index + 1 == batches.HF())
                {
                    batch.h(count);
                }
                var processed = batch.o();
                int[] range = batch.b();

                int i, j;
                // The first `processed` rows of a range get 1 and the rest get 0. For example,
                // range [2,5) with 2 processed sets rows 2 and 3 to 1 and row 4 to 0. The j <
                // count test stops writes past the array.
                for (i = 0, j = range[0]; j < count && j < range[1]; i++, j++)
                {
                    rowStates[j] = i < processed ? 1 : 0;
                }
            }
            int[] result = rowStates;
            return result;
        }

        /// <summary>
        /// A row outside 0..count-1 throws once AZ has run.
        /// </summary>
        public int It(int row)
        {
            int state;
            if (rowStates != null)
            {
                state = rowStates[row];
            }
            else
            {
                state = 0;
            }
            return state;
        }

        /// <summary>
        /// Does a linear scan over half-open ranges and returns null when no batch covers the row.
        /// </summary>
        public Exception IH(int row)
        {
            for (var index = 0; index < batches.HF(); index++)
            {
                NBT batch = batches.tC(index);
                int[] range = batch.b();
                if (row >= range[0] && row < range[1])
                {
                    return batch.S();
                }
            }
            return null;
        }

        public int IM()
        {
            var result = count;
            return result;
        }

        public void AM(string a, string b)
        {
        }

        public NeY J()
        {
            NeY result = context;
            return result;
        }

        public void E(NeY value)
        {
            context = value;
        }
    }
}
