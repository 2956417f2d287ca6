/*
 * Policy value built with D(0x70) and 192; its getters supply defaults for indexes that yield
 * nothing: priority 4, TTL and absolute expiry -1, and flags false. The priority and TTL setters
 * check ranges and pass null for negative input.
 */
namespace QueryRewriting
{
    internal sealed class DeliveryPolicy : EncodedValue
    {
        public DeliveryPolicy()
        {
            W(EncodedValue.D(0x70L));
            c(192);
        }

        public bool Durable()
        {
            return I(base.k(0), false);
        }

        public int Priority()
        {
            return (base.k(1) == null) ? 4 : kF(base.k(1));
        }

        public long TimeToLive()
        {
            return W(base.k(2), -1L);
        }

        public bool FirstAcquirer()
        {
            return I(base.k(3), false);
        }

        public long AbsoluteExpiry()
        {
            return W(base.k(4), -1L);
        }

        public void SetDurableFlag(bool g)
        {
            c(EncodedValue.F(g), 0);
        }

        public void SetPriorityValue(int v)
        {
            // 256 throws code 0xca, a negative value such as -1 passes null with index 1, and 0 to
            // 255 go through O.
            if (v > 0xff)
            {
                throw new PgpException(0xca, "The maximum valid priority is 255.");
            }
            if (v < 0)
            {
                c(null, 1);
            }
            else
            {
                c(EncodedValue.O(v), 1);
            }
        }

        public void SetTimeToLiveValue(long v)
        {
            // Same rule with an upper limit of 0xffffffff (4294967295); SetAbsoluteExpiry below
            // has no range check.
            if (v > 0xffffffffL)
            {
                throw new PgpException(0xca, "The maximum valid TTL is 4294967295.");
            }
            if (v < 0L)
            {
                c(null, 2);
            }
            else
            {
                c(EncodedValue.S(v), 2);
            }
        }

        public void SetFirstAcquirer(bool g)
        {
            c(EncodedValue.F(g), 3);
        }

        public void SetAbsoluteExpiry(long g)
        {
            c(EncodedValue.S(g), 4);
        }
    }
}
