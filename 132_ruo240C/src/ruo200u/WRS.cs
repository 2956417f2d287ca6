/*
 * Pairs a WRC record with a byte array; the parameterless constructor makes a new WRC.
 */
namespace ruo200u
{
    internal class WRS
    {
        public WRC S;
        public byte[] dmc;
        public WRS() : this(new WRC())
        {
        }
        public WRS(WRC a)
        {
            this.S = a;
        }
    }
}
