/*
 * Builds and parses packets of a binary protocol with a 24-byte header. For sending, r writes a
 * header and a body into packetBuffer, and e sends those bytes and clears the buffer. X, d, U, C,
 * w and V only choose the opcode (31, 32, 33, 33, 181, 7) and the two byte arrays. For receiving,
 * i appends bytes and r() moves state from 1 (waiting for the header) to 2 (waiting for the body)
 * to 3 (complete), filling in status, key and value. One instance wraps the send buffer and
 * another the receive buffer.
 */
namespace sybeLio {
    using System.Data.SqlTypes;

    sealed class sqX {

        /// <summary>
        /// A shared empty array used for a missing key or value and for empty request parts.
        /// </summary>
        public static byte[] g = new byte[]{};
        static byte[] AgentName = new byte[]{(byte)83, (byte)97, (byte)109, (byte)112, (byte)108, (byte)101, (byte)32, (byte)67, (byte)111, (byte)117, (byte)99, (byte)104, (byte)98, (byte)97, (byte)115, (byte)101, (byte)32, (byte)68, (byte)97, (byte)116, (byte)97, (byte)32, (byte)80, (byte)114, (byte)111, (byte)118, (byte)105, (byte)100, (byte)101, (byte)114};
        static byte[] HelloFeatures = new byte[]{0, 12};
        public static byte[] t = new byte[]{(byte)80, (byte)76, (byte)65, (byte)73, (byte)78};
        public static byte[] K = new byte[]{(byte)83, (byte)67, (byte)82, (byte)65, (byte)77, (byte)45, (byte)83, (byte)72, (byte)65, (byte)49};

        private sYX packetBuffer;
        private int state;
        private int bodyLength;
        private int keyLength;
        private int valueLength;
        private int extrasLength;
        private int status;
        private byte[] key;
        private byte[] value;

        internal sqX(sYX buffer) {
            this.packetBuffer = buffer;
            this.state = 1;
        }

        internal bool X() {
            bool isReady = this.state == 3;
            return isReady;
        }

        internal int J() {
            int statusCode = this.status;
            return statusCode;
        }

        internal byte[] w() {
            byte[] value = this.value;
            return value;
        }

        internal void i(byte[] buffer, int offset, int length) {
            
            // A complete packet refuses further data, so the caller must create a new sqX for each
            // reply.
            if (this.X()) {
                throw new Na ("Couchbase", "Attempting to feed data into already full KV packet");
            }

            this.packetBuffer.HF(buffer, offset, length);
            this.r();
        }

        internal void r() {
            byte[] hdr;
            byte[] buffer;
            int idx;

            switch (state) {
            case 1:
                if (this.packetBuffer.gs() < 24) {
                    break;
                }
        
                // All buffered bytes are taken and the buffer is cleared. Bytes past the first 24
                // are put back, so data that arrived together with the header counts toward the
                // body.
                hdr = this.packetBuffer.gm();
                this.packetBuffer.go();
                sYr hdrBuf = new sYr(hdr);
        
                // Read order after skipping 2 bytes: key length, extras length, 1 byte skipped,
                // status, then total body length.
                hdrBuf.nb(2);
                this.keyLength = hdrBuf.gR();
                this.extrasLength = hdrBuf.gH();

                hdrBuf.nb(1);
                this.status = hdrBuf.gR();
                // The value length is what is left of the body. For example, a body of 30 with key
                // 0 and extras 4 gives a value of 26.
                this.valueLength = hdrBuf.gI() - (this.keyLength + this.extrasLength);
                this.bodyLength = keyLength + extrasLength + valueLength;
        
                if (hdr.Length > 24) {
                    this.packetBuffer.HF(hdr, 24, hdr.Length - 24);
                }
                this.state = 2;
        
                // When the body is already buffered, or its length is 0, this recurses straight
                // away so that a packet delivered in one chunk reaches state 3 in one call.
                if (this.bodyLength == 0 || this.packetBuffer.gs() >= this.bodyLength) {
                    this.r();
                }
                break;
            case 2:
                if (this.packetBuffer.gs() < this.bodyLength) {
                    break;
                }
        
                buffer = this.packetBuffer.gm();
                idx = 0;
                
                if (keyLength == 0) {
                    this.key = sqX.g;
                } else {
                    this.key = new byte[keyLength];
                    lOG.N(buffer, idx, this.key, 0, this.keyLength);
                    idx += keyLength;
                }

                // The extras bytes are skipped and not kept.
                idx += extrasLength;

                if (this.valueLength == 0) {
                    this.value = sqX.g;
                } else {
                    this.value = new byte[this.valueLength];
                    lOG.N(buffer, idx, this.value, 0, this.valueLength);
                }
        
                this.state = 3;
                break;
            }
        }

        internal void e(sWI socket) {
            byte[] buffer = this.packetBuffer.gm();
            socket.B(buffer);
            this.packetBuffer.go();
        }

        /// <summary>
        /// The first array's length goes into the field the parser reads as key length, the
        /// extras-length byte is written as 0, and the body length covers both arrays, so the first
        /// array travels as the key.
        /// </summary>
        internal void r(int opCode, byte[] extras, byte[] payload) {
            
            int bodyLen = extras.Length + payload.Length;
            this.packetBuffer.Tn(128); // Magic
            this.packetBuffer.Tn(opCode);
            this.packetBuffer.Tv(extras.Length);
            this.packetBuffer.Tn(0);
            this.packetBuffer.Tn(0);
            this.packetBuffer.Tv(0);
            this.packetBuffer.nu(bodyLen);
            this.packetBuffer.nu(1); // opaque
            this.packetBuffer.nF(0);
            this.packetBuffer.nH(extras);
            this.packetBuffer.nH(payload);
        }

        internal void X(sWI socket) {
            this.r(31, sqX.AgentName, sqX.HelloFeatures);
            this.e(socket);
        }

        internal void d(sWI socket) {
            this.r(32, g, g);
            this.e(socket);
        }
        
        internal void U(sWI socket, byte[] mech, byte[] step) {
            this.r(33, mech, step);
            this.e(socket);
        }

        internal void C(sWI socket, byte[] mech, byte[] step) {
            this.r(33, mech, step);
            this.e(socket);
        }

        internal void w(sWI socket) {
            this.r(181, g, g);
            this.e(socket);
        }
        
        internal void V(sWI socket) {
            this.r(7, g, g);
            this.e(socket);
        }
    }
}
