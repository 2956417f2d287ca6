/*
 * Value built with D(0x11) and 0xc0 whose getters use indexes 0 to 4 and whose setters use 1 to 4,
 * so Priority at index 0 has no setter here. Every getter defaults to 0 except MaxSize, which
 * gives 0xffffffff.
 */
namespace QueryRewriting
{
    internal sealed class TransferHeader : EncodedValue
    {
        public int Priority()
        {
            return m(k(0), 0);
        }

        public long Durability()
        {
            return W(k(1), 0L);
        }

        public long TimeToLive()
        {
            return W(k(2), 0L);
        }

        public long DeliveryCount()
        {
            return W(k(3), 0L);
        }

        public long MaxSize()
        {
            return W(k(4), 0xffffffffL);
        }

        public void SetDurability(long g)
        {
            c(EncodedValue.S(g), 1);
        }

        public void SetTimeToLiveValue(long g)
        {
            c(EncodedValue.S(g), 2);
        }

        public void SetDeliveryCountValue(long g)
        {
            c(EncodedValue.S(g), 3);
        }

        public void SetMaxSize(long g)
        {
            c(EncodedValue.S(g), 4);
        }

        public TransferHeader()
        {
            W(EncodedValue.D(0x11L));
            c(0xc0);
        }
    }
}
