namespace fi240Q
{
    using System;
    using System.Collections;

    /// <summary>
    /// QUIC Stream Set
    /// </summary>
    internal sealed partial class IIe
    {
        private Hashtable mStreams;

        private long mNextStreamIndex;

        private long[] mNextStreamIndices = new long[4];

        private CLQ mClosed;

        private long mClientBidiId;

        private long mClientUniId;

        private long mServerBidiId;

        private long mServerUniId;

        /// <summary>
        /// Construct Stream Set
        /// </summary>
        public IIe(IhN connection)
        {
            this.mStreams = new Hashtable();
            this.mNextStreamIndex = 0L;
            this.goc = null;
            this.mClosed = new CLQ();
            this.mClientBidiId = 0L;
            this.mClientUniId = 0L;
            this.mServerBidiId = 0L;
            this.mServerUniId = 0L;
            this.goc = connection;
        }

        /// <summary>
        /// Open a new stream.
        /// </summary>
        public IIA w(bool isBiDi, bool local)
        {
            // A new id is allocated on every call, even when CanOpen later refuses it and null is
            // returned.
            long streamId = NewStreamId(isBiDi, local);
            IIA iIA = B(streamId);
            return iIA;
        }

        /// <summary>
        /// Open a new stream with Stream Id.
        /// </summary>
        public IIA B(long streamId)
        {
            IIA iIA;
            bool flag = CanOpen(streamId);
            if (!flag)
            {
                iIA = null;
            }
            else
            {
                IIA iIA2 = new IIA(goc, streamId);
                // The stream is registered under its id only after CanOpen has passed. A null
                // result means the limit for that type has been reached.
                KWN.v(mStreams, streamId, iIA2);
                iIA = iIA2;
            }

            return iIA;
        }

        /// <summary>
        /// Get stream according to stream id.
        /// </summary>
        public IIA n(long streamId)
        {
            IIA iIA = (IIA)KWN.C(mStreams, streamId);
            return iIA;
        }

        /// <summary>
        /// Get all streams.
        /// </summary>
        public CLQ y()
        {
            CLQ cLQ = new CLQ();
            IEnumerator enumerator = KWN.j(mStreams);
            while (enumerator.MoveNext())
            {
                cLQ.Add(KWN.C(mStreams, enumerator.Current));
            }

            CLQ result = cLQ;
            return result;
        }

        /// <summary>
        /// Close a stream.
        /// </summary>
        public void x(long streamId)
        {
            mStreams.Remove(streamId);
            // Closed ids are kept so h(long) can still answer for them. The list is only cleared
            // by replacing the whole set.
            mClosed.Add(streamId);
        }

        /// <summary>
        /// Close all streams.
        /// </summary>
        public void m()
        {
            IEnumerator enumerator = KWN.j(mStreams);
            while (enumerator.MoveNext())
            {
                mClosed.Add(enumerator.Current);
            }

            mStreams.Clear();
        }

        /// <summary>
        /// Check if stream is closed.
        /// </summary>
        public bool h(long streamId)
        {
            // This is a linear scan over every id ever closed.
            int i = 0;
            while (i < mClosed.Count)
            {
                long num = (long)mClosed[i];
                bool flag = num == streamId;
                if (!flag)
                {
                    i++;
                    continue;
                }

                bool result = true;
                return result;
            }

            bool result2 = false;
            return result2;
        }

        /// <summary>
        /// Get Current Client Bidirectional Stream Id.
        /// </summary>
        public long h()
        {
            long x = mClientBidiId;
            return x;
        }

        /// <summary>
        /// Set Current Client Bidirectional Stream Id.
        /// </summary>
        public void I(long value)
        {
            mClientBidiId = value;
        }

        /// <summary>
        /// Get Current Client Unidirectional Stream Id.
        /// </summary>
        public long n()
        {
            long l = mClientUniId;
            return l;
        }

        /// <summary>
        /// Set Current Client Unidirectional Stream Id.
        /// </summary>
        public void o(long value)
        {
            mClientUniId = value;
        }

        /// <summary>
        /// Get Current Server Bidirectional Stream Id.
        /// </summary>
        public long B()
        {
            long result = mServerBidiId;
            return result;
        }

        /// <summary>
        /// Set Current Server Bidirectional Stream Id.
        /// </summary>
        public void Q(long value)
        {
            mServerBidiId = value;
        }

        /// <summary>
        /// Get Current Server Unidirectional Stream Id.
        /// </summary>
        public long T()
        {
            long r = mServerUniId;
            return r;
        }

        /// <summary>
        /// Set Current Server Unidirectional Stream Id.
        /// </summary>
        public void T(long value)
        {
            mServerUniId = value;
        }

        /// <summary>
        /// Check if a stream with the id can be opened.
        /// </summary>
        private bool CanOpen(long streamId)
        {
            // The limit is chosen by the id's type bits and by which side this end is, according
            // to goc.C(). The open count must stay strictly below it, so a limit of 0 opens
            // nothing.
            int num = (int)(streamId & 3);
            int num2 = CountStreams(num);
            long num3 = 0L;
            bool flag;
            bool flag2 = num == 0;
            if (!flag2)
            {
                flag2 = num == 1;
                if (!flag2)
                {
                    flag2 = num == 2;
                    if (!flag2)
                    {
                        num3 = (goc.C() ? n() : T());
                    }
                    else
                    {
                        num3 = (goc.C() ? T() : n());
                    }
                }
                else
                {
                    num3 = (goc.C() ? h() : this.B());
                }
            }
            else
            {
                num3 = (goc.C() ? this.B() : h());
            }

            flag = num2 < num3;
            return flag;
        }

        /// <summary>
        /// Count open streams of a type.
        /// </summary>
        private int CountStreams(int type)
        {
            int num = 0;
            IEnumerator enumerator = KWN.j(mStreams);
            while (enumerator.MoveNext())
            {
                long num2 = (long)enumerator.Current;
                bool flag = (num2 & 3) == type;
                if (flag)
                {
                    num++;
                }
            }

            int result = num;
            return result;
        }

        /// <summary>
        /// New Stream Id.
        /// </summary>
        private long NewStreamId(bool isBiDi, bool local)
        {
            // The shift leaves the low two type bits free, and the mask keeps the id non-negative.
            // For example, index 3, remote and unidirectional gives 12 + 1 + 2 = 15.
            int type = (local ? 0 : 1) + (isBiDi ? 0 : 2);
            long num = (mNextStreamIndices[type] << 2) & long.MaxValue;
            bool flag = local;
            if (!flag)
            {
                num++;
            }

            flag = isBiDi;
            if (!flag)
            {
                num += 2;
            }

            // Each of the four types has its own counter, so the ids of any one type are
            // consecutive.
            mNextStreamIndices[type]++;
            mNextStreamIndex++;
            long result = num;
            return result;
        }
    }
}
