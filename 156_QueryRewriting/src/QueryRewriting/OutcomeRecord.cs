/*
 * Value built with D(41) and 192 that has setters only: a reason text with index 0 and a numeric
 * code with index 1.
 */
namespace QueryRewriting
{
    internal sealed class OutcomeRecord : EncodedValue
    {
        public OutcomeRecord()
        {
            W(EncodedValue.D(41L));
            c(192);
        }

        public void SetReason(string g)
        {
            c(EncodedValue.kc(g), 0);
        }

        public void SetCode(long g)
        {
            c(EncodedValue.S(g), 1);
        }
    }
}
