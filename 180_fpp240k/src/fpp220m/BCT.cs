/*
 * Holds an authentication request from the server. gm reads a 4-byte type code from the body and,
 * for some codes, keeps the bytes that follow it. Each boolean method tests the code against one
 * fixed value (0, 3, 4, 5, 7, 8, 10, 11, 12 or 14). f returns the kept bytes, which stay null for
 * codes 0, 3 and 14.
 */
namespace fpp220m
{
    internal sealed class BCT : BCK
    {
        private int authType;
        private byte[] authData;
        public byte[] f()
        {
            byte[] result = authData;
            return result;
        }
        public bool L()
        {
            bool result = authType == 0;
            return result;
        }
        public bool M()
        {
            bool result = authType == 3;
            return result;
        }
        public bool s()
        {
            bool result = authType == 4;
            return result;
        }
        public bool v()
        {
            bool result = authType == 5;
            return result;
        }
        public bool H()
        {
            bool result = authType == 10;
            return result;
        }
        public bool X()
        {
            bool result = authType == 11;
            return result;
        }
        public bool W()
        {
            bool result = authType == 12;
            return result;
        }
        public bool E()
        {
            bool result = authType == 7;
            return result;
        }
        public bool G()
        {
            bool result = authType == 8;
            return result;
        }
        public bool Y()
        {
            bool result = authType == 14;
            return result;
        }
        public override BwF SZ()
        {
            BwF result = Bwg.q;
            return result;
        }
        protected internal override byte[] gm(byte[] data, Bum network)
        {
            // The type code fills the first four bytes of the body; any payload starts at offset
            // 4.
            this.authType = BTr.v(data, 0);
            if (s())
            {
                // Code 4 keeps exactly two bytes, those at offsets 4 and 5.
                this.authData = new byte[2];
                this.authData[0] = data[4];
                this.authData[1] = data[5];
            }
            else if (v() || H() || X() || W() || E() || G())
            {
                // Codes 5, 7, 8, 10, 11 and 12 keep everything after the code; for example, a
                // 16-byte body yields 12 bytes of authData.
                this.authData = new byte[data.Length - 4];
                int i = 0;
                int position = 4;
                while (i < this.authData.Length)
                {
                    this.authData[i++] = data[position++];
                }
            }
            byte[] result = data;
            return result;
        }
    }
}
