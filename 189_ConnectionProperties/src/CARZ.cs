namespace ConnectionProperties {
    internal sealed class Asn1Reader {
        // The data being parsed
        private byte[] data = EmptyBytes.f;
        //	Current position of the parser
        private int position = 0;
        // Points to the first byte that should NOT be read beyond
        private int end = 0;
        private ChainNode chainHead = null;
        private int[] offsets = null;
        // Receives a copy of every run of bytes read, when set
        private ByteBuffer2 recorder = null;
        //********************************************************
        // Constructs a new Asn1Reader object to parse a range of
        // ASN.1 data within the specified byte array.
        //********************************************************
        public Asn1Reader(byte[] value, int start2) {
            data = value;
            position = start2;
            this.end = value.Length;
        }
        //***************************************************
        // Ensures that there are an additional n bytes
        // available to read. Throws EdiException if not.
        //***************************************************
        private void EnsureAvailable(int n) {
            bool mbReturn = false;
            mbReturn = Available() >= n;
            if (!mbReturn) {
                throw new EdiException(447, "CAsnParser: no more ASN.1 data to read.");
            }
        }
        //****************************************************
        // Returns the number of bytes that are available to
        // read.
        //****************************************************
        private int Available() {
            int mbReturn = 0;
            mbReturn = this.end - position;
            return mbReturn;
        }
        //**************************************************
        // Skips the next n bytes.
        //**************************************************
        private void Skip(int lengthOffset) {
            ReadBytes(lengthOffset);
        }
        //*****************************************************
        // Returns the byte at the current position and advance
        // to the next byte.
        //***************************************************
        private int ReadOctet() {
            byte[] octets = ReadBytes(1);
            int mbReturn = octets[0] & 0xFF;
            return mbReturn;
        }
        //*****************************************************
        // Returns the next n bytes at the current position
        // and advance to the next byte.
        //*****************************************************
        private byte[] ReadBytes(int count) {
            byte[] mbReturn = EmptyBytes.f;
            EnsureAvailable(count);
            byte[] subset = StringUtil.V(data, position, count);
            position = position + count;
            AdvanceChain(count);
            if (this.recorder != null) {
                this.recorder.m(subset);
            }
            mbReturn = subset;
            return mbReturn;
        }
        private byte[] ReadIndefiniteContents() {
            int index = position;
            while (index < this.end - 1) {
                if (data[index] == 0 && data[index + 1] == 0) {
                    byte[] octets = ReadBytes(index - position);
                    // skip the 2 zeros that end the contents
                    Skip(2);
                    return octets;
                }
                index = index + 1;
            }
            throw new EdiException(446, "CAsnParser: Can not find the 0x00, 0x00.");
        }
        //******************************************************
        // Adds n to the length of every node in the chain
        //******************************************************
        private void AdvanceChain(int n) {
            ChainNode node = chainHead;
            while (node != null) {
                node.Length = node.Length + n;
                node = node.Next;
            }
        }
        //*********************************************************************
        // Returns the offset of the next element from the start of the ASN.1.
        //*********************************************************************
        public int Position() {
            int mbReturn = 0;
            mbReturn = position;
            return mbReturn;
        }
        //********************************************************
        // Returns the type (tag) of the next ASN.1 element.
        //********************************************************
        public int ReadTag() {
            int mbReturn = 0;
            mbReturn = ReadOctet();
            return mbReturn;
        }
        //********************************************************
        // Returns the length of the next ASN.1 element.
        //********************************************************
        public long ReadLength() {
            long mbReturn = 0;
            mbReturn = 0;
            int lengthOctet = ReadOctet();
            if ((lengthOctet & 0x80) > 0) {
                // 0x84 -> 4
                lengthOctet = lengthOctet & 0x7F;
                if (lengthOctet == 0) {
                    // Indefinite length
                    return -1;
                }
                if (lengthOctet > 8) {
                    // Maximum allowed for 64-bit number length spec
                    throw new EdiException(446, "CAsnParser: Invalid encoding for the element length.");
                }
                mbReturn = 0;
                byte[] octets = ReadBytes(lengthOctet);
                for (int i = 0; i < lengthOctet; ++i) {
                    mbReturn = mbReturn << 8 | octets[i] & 0xFF;
                }
            }
            else {
                // Definite length
                mbReturn = lengthOctet;
            }
            if (mbReturn < 0) {
                throw new EdiException(446, "CAsnParser: Invalid encoding for the element length.");
            }
            return mbReturn;
        }
        //**********************************************************
        // Returns true if the next two bytes are the end-of-contents
        // marker (0x00, 0x00).
        //***************************************************
        public bool AtEndOfContents() {
            bool mbReturn = Available() >= 2 && data[position] == 0 && data[position + 1] == 0;
            return mbReturn;
        }
        //************************************************************
        // Extracts and returns the next ASN.1 element.
        //************************************************************
        public byte[] ReadElement() {
            byte[] mbReturn = EmptyBytes.f;
            int tag = ReadOctet();
            long length = ReadLength();
            if (length == -1) {
                if ((tag & 0x20) != 0) {
                    throw new EdiException(446, "CAsnParser: Indefinite element contains children.");
                }
                mbReturn = ReadIndefiniteContents();
            }
            else {
                if (length <= 2147483647L) {
                    mbReturn = ReadBytes((int) length);
                }
                else {
                    throw new EdiException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
                }
            }
            return mbReturn;
        }
    }
    internal sealed class ChainNode {
        public long Length;
        public ChainNode Next = null;
        public ChainNode Previous = null;
        public ChainNode() {
        }
    }
}
