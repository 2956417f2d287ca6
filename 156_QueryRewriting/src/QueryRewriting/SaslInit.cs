/*
 * Value built with D(0x41) and 192 that has setters only: the mechanism through kj with index 0,
 * raw response bytes with index 1, and the host name through kc with index 2.
 */
namespace QueryRewriting
{
    internal sealed class SaslInit : EncodedValue
    {
        public SaslInit()
        {
            W(EncodedValue.D(0x41L));
            c(192);
        }

        public void SetMechanism(string g)
        {
            c(EncodedValue.kj(g), 0);
        }

        public void SetInitialResponse(byte[] b)
        {
            c(EncodedValue.kL(b), 1);
        }

        public void SetHostname(string g)
        {
            c(EncodedValue.kc(g), 2);
        }
    }
}
