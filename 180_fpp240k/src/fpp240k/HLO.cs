/*
 * Backend message for an empty query. Whether receiving it is an error depends on the flag passed
 * to the constructor.
 */
using System;

namespace fpp240k
{
    internal sealed class HLO : HKy
    {
        private bool emptyHoldsNull = false;

        public HLO(bool b)
        {
            emptyHoldsNull = b;
        }

        public override MessageType Qj()
        {
            return BackendMessageType.u;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            // With the flag off, the message is accepted and the payload is returned unchanged.
            if (emptyHoldsNull)
            {
                throw new Exception("Query sentence is empty");
            }

            return data;
        }
    }
}
