/*
 * Value built with D(19) and 192 holding timing settings with indexes 0 to 8; every numeric getter
 * passes default 0 and IsPersistent passes false. Because the getters cannot tell a stored 0 from
 * the default, the Has methods pass the same index to base.N, but index 1 has no such method. Some
 * indexes are shared by members with different names: index 6 is used by BackoffTime,
 * HasRetryLimit and SetRetryLimit, and index 7 is read by LeaseTime and HasLeaseTime but set by no
 * method here.
 */
namespace QueryRewriting
{
    internal sealed class LinkTimers : EncodedValue
    {
        public long OpenTimeout()
        {
            return W(base.k(0), 0L);
        }

        public long CloseTimeout()
        {
            return W(base.k(1), 0L);
        }

        public long IdleTimeout()
        {
            return W(base.k(2), 0L);
        }

        public long SendTimeout()
        {
            return W(base.k(3), 0L);
        }

        public long ReceiveTimeout()
        {
            return W(base.k(4), 0L);
        }

        public long RetryInterval()
        {
            return W(base.k(5), 0L);
        }

        public long BackoffTime()
        {
            return W(base.k(6), 0L);
        }

        public long LeaseTime()
        {
            return W(base.k(7), 0L);
        }

        public bool IsPersistent()
        {
            return I(base.k(8), false);
        }

        public bool HasOpenTimeout()
        {
            return base.N(0);
        }

        public bool HasIdleTimeout()
        {
            return base.N(2);
        }

        public bool HasSendTimeout()
        {
            return base.N(3);
        }

        public bool HasReceiveTimeout()
        {
            return base.N(4);
        }

        public bool HasRetryInterval()
        {
            return base.N(5);
        }

        public bool HasRetryLimit()
        {
            return base.N(6);
        }

        public bool HasLeaseTime()
        {
            return base.N(7);
        }

        public void SetOpenTimeout(long g)
        {
            c(EncodedValue.S(g), 0);
        }

        public void SetCloseTimeout(long g)
        {
            c(EncodedValue.S(g), 1);
        }

        public void SetIdleTimeout(long g)
        {
            c(EncodedValue.S(g), 2);
        }

        public void SetSendTimeout(long g)
        {
            c(EncodedValue.S(g), 3);
        }

        public void SetReceiveTimeout(long g)
        {
            c(EncodedValue.S(g), 4);
        }

        public void SetRetryInterval(long g)
        {
            c(EncodedValue.S(g), 5);
        }

        /// <summary>
        /// Passes index 6, the one BackoffTime reads.
        /// </summary>
        public void SetRetryLimit(long g)
        {
            c(EncodedValue.S(g), 6);
        }

        public void SetPersistent(bool g)
        {
            c(EncodedValue.F(g), 8);
        }

        public LinkTimers()
        {
            W(EncodedValue.D(19L));
            c(192);
        }
    }
}
