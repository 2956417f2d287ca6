/*
 * Implements the Nss overrides by forwarding each call to the HNJ held in source, keeping no other
 * state.
 */
using System.Data.SqlTypes;

namespace fpp240k
{
    internal class HNK : Nss
    {
        private HNJ source;

        public override void Fa()
        {
            source.Q();
        }

        public override void Fi()
        {
            source.e();
        }

        public override void Yw(int value)
        {
            source.Q(value);
        }

        public override int FZ()
        {
            int result = source.j();
            return result;
        }

        public override bool Fc()
        {
            // Makes the same source.j() call as FZ and reports true only for a positive result, so
            // zero and negatives give false.
            bool result = source.j() > 0;
            return result;
        }

        public override void YG(int count)
        {
            // A new count-byte array is passed with count to source.K on every call and then
            // dropped; a negative count makes the allocation throw.
            byte[] skipped = new byte[count];
            source.K(skipped, count);
        }

        public override int MM(byte[] buffer, int offset, int count)
        {
            int result = source.Q(buffer, offset, count);
            return result;
        }
    }
}
