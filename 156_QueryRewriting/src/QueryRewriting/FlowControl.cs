/*
 * Value built with D(22); NextIncomingId and its setter share index 0, SetDrain uses index 1, and
 * ErrorInfo turns k(2) into an ErrorCondition or null.
 */
namespace QueryRewriting
{
    internal sealed class FlowControl : EncodedValue
    {
        public long NextIncomingId()
        {
            return W(k(0), 0L);
        }

        public ErrorCondition ErrorInfo()
        {
            return ErrorCondition.FromFrame(k(2));
        }

        public void SetNextIncomingId(long g)
        {
            c(EncodedValue.S(g), 0);
        }

        public void SetDrain(bool g)
        {
            c(EncodedValue.F(g), 1);
        }

        public FlowControl()
        {
            W(EncodedValue.D(22L));
            c(192);
        }
    }
}
