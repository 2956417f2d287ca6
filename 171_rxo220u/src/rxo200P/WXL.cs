/*
 * Reads package entries one at a time through the members inherited from iUR. d selects an entry
 * and keeps its stream, X reads from that stream, and t closes it. syncRoot is the same lock that
 * the owning WXy holds.
 */
namespace rxo200P
{
    using System;
    using System.IO;

    internal sealed class WXL : iUR
    {
        private object syncRoot;
        private icW entryStream;

        public WXL(object owner, object lockObject) : base(owner, lockObject)
        {
            this.syncRoot = lockObject;
        }

        /// <summary>
        /// Runs under the shared lock and stops at the first index whose name satisfies t. If no
        /// name matches, entryStream keeps its earlier value. Any exception clears y, calls h and
        /// is passed to e. cuu ends at 1 in every case.
        /// </summary>
        public void d(string entryName)
        {
            lock (this.syncRoot)
            {
                this.q = false;
                try
                {
                    iTg entries = A();
                    for (int index = 0; index < y.n(); index++)
                    {
                        if (t(entries.X(index).V(), entryName, false))
                        {
                            this.cuu = 3;
                            Nz();
                            this.Kj(index);
                            this.entryStream = this.cvs.n(index) as icW;
                            break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    this.cuu = 1;
                    y.Clear();
                    h();
                    e(ex);
                }

                this.cuu = 1;
            }
        }

        /// <summary>
        /// Returns -1 when no entry is open or when an IOException is passed to e; otherwise it
        /// returns what yE returned.
        /// </summary>
        public int X(byte[] buffer, int offset, int count)
        {
            int read = -1;
            int result;
            bool missing = this.entryStream == null;
            if (!missing)
            {
                try
                {
                    read = this.entryStream.yE(buffer, offset, count);
                }
                catch (System.IO.IOException ex)
                {
                    e(ex);
                }
            }

            result = read;
            return result;
        }

        /// <summary>
        /// Does nothing when no stream is open. After closing, entryStream is set to null, so a
        /// second call does nothing.
        /// </summary>
        public void t()
        {
            try
            {
                bool missing = this.entryStream == null;
                if (!missing)
                {
                    this.entryStream.k(true);
                    this.entryStream.v = 0;
                    this.entryStream.KH();
                    this.entryStream = null;
                    @if();
                }
            }
            catch (System.IO.IOException ex)
            {
                e(ex);
            }
        }
    }
}
