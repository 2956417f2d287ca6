/*
 * Hands pages from producers to a reader through a fixed ring of bankCount gOA banks. Page p goes
 * to slot p % bankCount in round p / bankCount. VN() stores a page through Put, which blocks until
 * that bank is empty and on the matching round. Q() takes the next page in readIndex order and
 * never blocks. Each bank's bpo is 0 when empty and 1 when full, and its y holds the round it
 * accepts next. Ag() drops the banks, after which VN and Q can no longer be used.
 */
namespace dwo240f
{
    using System.Threading;

    /// <summary>
    /// <para>Read ahead page provider</para>
    /// </summary>
    internal class gOW<T> : IA, gJD<T>
    {
        private int mode;

        private int bankCount;

        private AtomicCounter readIndex;

        private AtomicCounter writeIndex;

        private gOA<T>[] banks;

        private fk connection;

        public gOW(int count, int pagingMode, fk logger)
        {
            mode = pagingMode;
            bankCount = count;
            connection = logger;

            readIndex = new AtomicCounter(0);
            writeIndex = new AtomicCounter(0);
            banks = new gOA<T>[bankCount];
            for (int index = 0; index < bankCount; index++)
            {
                banks[index] = new gOA<T>(0);
            }
        }

        /// <summary>
        /// <para>Puts a page in to place (from scanner)</para>
        /// </summary>
        public void VN(int pageNumber, gEA<T> page)
        {
            // In mode 2 the caller's page number is ignored and writeIndex hands out 0, 1, 2 and
            // so on.
            bool sequential = mode == 2;
            if (sequential)
            {
                // Next Page Request, Download a page file.
                pageNumber = writeIndex.a();
            }

            Put(pageNumber, page);
        }

        /// <summary>
        /// <para>Gets a page</para>
        /// </summary>
        public gEA<T> Q(long start)
        {
            gEA<T> page = Take(start);
            return page;
        }

        /// <summary>
        /// <para>Close</para>
        /// </summary>
        public void Ag()
        {
            banks = null;
        }

        public int H()
        {
            int index = readIndex.w();
            return index;
        }

        private gEA<T> Take(long start)
        {
            gEA<T> page = null;

            int pageNumber = readIndex.w();
            int slot = pageNumber % bankCount;
            int round = pageNumber / bankCount;

            // next
            gOA<T> bank = banks[slot];
            // check progress
            long now;
            bool ready;

            lock (bank)
            {
                // Returns null at once unless the bank holds the page for this exact round. For
                // example, with 4 banks, page 6 sits in slot 2 for round 1 and can be read only
                // after page 2 has been taken from that slot.
                ready = bank.bpo.w() == 1 && bank.y == round;
                if (!ready)
                {
                    return null;
                }

                page = bank.bpp; // read
                // Taking the page advances the bank to the next round and marks it empty, then
                // wakes producers waiting on that bank.
                bank.y = round + 1; // flipping
                readIndex.a(); // progress
                bank.bpo.n(0); // swap-out
                Notify(bank); // notify
            }

            if (page != null)
            {
                // check time
                now = JAA.t();
                if (connection != null)
                {
                    connection.gW(2, qC.c, "[Read] page [{0} {1}/{2}], rows[{3}], time [{4}].", pageNumber, slot, round, bank.bpp.Lq(), now - start);
                }
            }

            return page;
        }

        /// <summary>
        /// <para>Puts a page into its bank, waiting until the bank is free</para>
        /// </summary>
        private void Put(int pageNumber, gEA<T> page)
        {
            int slot = pageNumber % bankCount;
            int round = pageNumber / bankCount;

            if (connection != null)
            {
                connection.gW(2, qC.c, "[Download ] prepare push page [{0}, {1}/{2}], rows [{3}].", pageNumber, slot, round, page.Lq());
            }

            // get a bank
            gOA<T> bank = banks[slot];

            // check time
            long start = JAA.t();

            long end; 

            // Waits in 20 ms steps, re-checking each time, until the bank has reached this page's
            // round and is empty; with 4 banks, page 6 waits until page 2 has been read from slot
            // 2. An interrupt during a wait just leads to another check.
            lock (bank)
            { 
                // page zero is the first page.
                while (round != bank.y || bank.bpo.w() != 0)
                { 
                    // block
                    Wait(bank, 20);
                }

                // complete progress
                bank.bpp = page; // set
                bank.bpo.n(1); // swap-in
            }

            // check time
            end = JAA.t();
            if (connection != null)
            {
                connection.gW(2, qC.c, "[Download ] push page [{0}, {1}/{2}] rows [{3}] time [{4}].", pageNumber, slot, round, page.Lq(), end - start);
            }
        }

        private void Wait(object target, int timeout)
        {
            try
            {
                // Must be called while holding the lock on target, as both callers do.
                System.Threading.Monitor.Wait(target, timeout);
            }
            catch (System.Threading.ThreadInterruptedException)
            {
            }
        }

        private void Notify(object target)
        {
            System.Threading.Monitor.PulseAll(target);
        }
    }
}
