/*
 * Typed view over an EncodedValue whose constructor passes D(21) to W and 192 to c, with getters
 * that pass an index and a default and setters that pass a value and an index. The indexes are not
 * always paired by name: SetHandleId uses index 1, which TransferCount reads, and IsResumable
 * passes 2, the index ReceivedBytes reads.
 */
namespace QueryRewriting
{
    internal sealed class DeliveryInfo : EncodedValue
    {
        public long TransferCount()
        {
            return W(base.k(1), 0L);
        }

        public long ReceivedBytes()
        {
            return W(base.k(2), 0L);
        }

        public bool IsAborted()
        {
            return I(base.k(3), false);
        }

        /// <summary>
        /// Returns a new DeliveryOutcome on each call, filled through kh from k(4); SetOutcomeValue
        /// passes its value with the same index 4.
        /// </summary>
        public DeliveryOutcome Outcome()
        {
            DeliveryOutcome outcome = new DeliveryOutcome();
            outcome.kh(base.k(4));
            return outcome;
        }

        public bool IsResumable()
        {
            return N(2);
        }

        public void SetMore(bool g)
        {
            c(EncodedValue.F(g), 0);
        }

        public void SetHandleId(long g)
        {
            c(EncodedValue.S(g), 1);
        }

        public void SetAborted(bool g)
        {
            c(EncodedValue.F(g), 3);
        }

        public void SetOutcomeValue(DeliveryOutcome h)
        {
            c(h, 4);
        }

        public void SetBatchable(bool g)
        {
            c(EncodedValue.F(g), 5);
        }

        /// <summary>
        /// Every new instance already has index 5 set to true through SetBatchable.
        /// </summary>
        public DeliveryInfo()
        {
            W(EncodedValue.D(21L));
            base.c(192);
            SetBatchable(true);
        }
    }
}
