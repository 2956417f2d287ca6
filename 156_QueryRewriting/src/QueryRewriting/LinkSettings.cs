/*
 * Value built with D(20) and 192 whose setters use indexes 0 to 6, 9 and 10, and whose getters use
 * 0, 1, 4, 5 and 6. The constructor passes durable true and a delivery count of 0, so every new
 * instance has both set.
 */
namespace QueryRewriting
{
    internal sealed class LinkSettings : EncodedValue
    {
        public long MaxMessageSize()
        {
            return W(k(0), 0L);
        }

        public long InitialCredit()
        {
            return W(k(1), 0L);
        }

        public bool SettlesFirst()
        {
            return I(k(4), false);
        }

        public bool IsSettled()
        {
            return I(k(5), false);
        }

        public int RoleCode()
        {
            // Passes no default to kF, unlike the other getters.
            return kF(k(6));
        }

        public bool HasPartialDelivery()
        {
            // Passes 1, the index SetInitialCredit uses.
            return base.N(1);
        }

        public void SetMaxMessageSize(long g)
        {
            c(EncodedValue.S(g), 0);
        }

        public void SetInitialCredit(long g)
        {
            c(EncodedValue.S(g), 1);
        }

        public void SetDeliveryTag(byte[] b)
        {
            c(EncodedValue.kL(b), 2);
        }

        public void SetDeliveryCount(long g)
        {
            c(EncodedValue.S(g), 3);
        }

        public void SetSettlesFirst(bool g)
        {
            c(EncodedValue.F(g), 4);
        }

        public void SetSettled(bool g)
        {
            c(EncodedValue.F(g), 5);
        }

        public void SetRoleCode(int k)
        {
            c(EncodedValue.O(k), 6);
        }

        public void SetAutoSettle(bool g)
        {
            c(EncodedValue.F(g), 9);
        }

        public void SetDurable(bool g)
        {
            c(EncodedValue.F(g), 10);
        }

        public LinkSettings()
        {
            W(EncodedValue.D(20L));
            c(192);
            SetDurable(true);
            SetDeliveryCount(0L);
        }
    }
}
