/*
 * Reads the authentication type from the first four bytes of the payload and copies whatever
 * payload data that type carries. The predicate methods each compare the stored type with one
 * fixed code, and PQ uses them to choose how many bytes to copy.
 */
#pragma warning disable 163
#pragma warning disable 219


namespace fpp240k
{
    /// <summary>
    /// AuthenticationRequest (B): the kind of authentication the server asks for.
    /// </summary>
    internal sealed class HKq : HKy
    {
        private int authType;
        private byte[] payload;

        public override MessageType Qj()
        {
            return BackendMessageType.x;
        }

        public byte[] f()
        {
            return payload;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {

            // The type must be read first, because the predicates called next all test it.
            authType = NAD.J(data, 0);

            if (C())
            {
                // For type 4, exactly two bytes are copied, from offsets 4 and 5.
                payload = new byte[2];
                payload[0] = data[4];
                payload[1] = data[5];
            }
            else if (I() || L() || S() || J() || B() || n() || R())
            { // AUTHENTICATION_*
                // For types 5, 7, 8, 10, 11, 12 and 13 (when R allows it), every byte after the
                // four-byte type is copied. Any other type leaves payload as it was, which is null
                // on a fresh instance.
                payload = new byte[data.Length - 4];
                for (int i = 0, j = 4; i < payload.Length; )
                {
                    payload[i++] = data[j++];
                }
            }

            return data;

        }

        public bool K()
        {
            return authType == 0;
        }

        public bool d()
        {
            return authType == 3;
        }

        public bool C()
        {
            return authType == 4;
        }

        public bool I()
        {
            return authType == 5;
        }

        public bool L()
        {
            return authType == 10;
        }

        public bool S()
        {
            return authType == 11;
        }

        public bool J()
        {
            return authType == 12;
        }

        public bool B()
        {
            return authType == 7;
        }

        public bool n()
        {
            return authType == 8;
        }

        public bool q()
        {
            return authType == 14;
        }

        public bool R()
        {
            // Type 13 counts only while NBf.dhe is set. Otherwise it falls outside the copying
            // branch above.
            return authType == 13 && NBf.dhe;
        }

        public bool y()
        {
            return authType == 1819948090;
        }
    }
}
