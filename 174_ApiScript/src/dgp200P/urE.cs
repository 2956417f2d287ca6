/*
 * Holds the fields of a reply header: a uhf header, flags, cursor id, starting offset and returned
 * count. It also builds a uNf from the last three. The static a reads a 36-byte header from a uhr
 * stream and decodes it into an urE through uNN.u.
 */
using dgp200P;

namespace dgp200P
{
    internal class urE
    {
        private uhf header;
        private int flags;
        private long cursorID;
        private int startingFrom;
        private int numberReturned;
        private uNf cursorInfo;

        protected internal urE(uhf udpHeader, int flags, long cursorID, int startingFrom, int numberReturned)
        {
            this.header = udpHeader;
            this.flags = flags;
            this.cursorID = cursorID;
            this.startingFrom = startingFrom;
            this.numberReturned = numberReturned;

            this.Initialize();
        }

        private void Initialize()
        {
            this.cursorInfo = new uNf(this.cursorID, this.startingFrom, this.numberReturned);
        }

        public uhf M()
        {
            uhf header = this.header;
            return header;
        }

        public bool o()
        {
            bool hasFlag = false;
            // Tests the bit with value 2 in flags.
            hasFlag = (this.flags & 2) > 0;
            return hasFlag;
        }

        public int q()
        {
            int returned = this.numberReturned;
            return returned;
        }

        public long k()
        {
            long cursor = this.cursorID;
            return cursor;
        }

        public static urE a(uhr stream, int requestID)
        {
            // A single AS call fills the 36-byte array. A result of 0 or less throws with the
            // request id; a shorter positive read is still decoded.
            byte[] headerBytes = new byte[36];
            int read;
            read = stream.AS(headerBytes);
            bool failed = false;
            failed = read <= 0;
            if (failed)
            {
                throw uNS.u("readHeader", "Unable to read the header of reply message response to {0}.", new object[]
                {
                    requestID
                });
            }
            urE reply = uNN.u(headerBytes, 0);
            return reply;
        }
    }
}
