using System.Text;

using ruo240r;

namespace ruo240C {
    /// <summary>
    /// This class represents a table column's collation
    /// by decoding the 5 byte collation info sent by the server.
    /// </summary>
    internal class KzR {
        /// <summary>
        /// The low 20 bits of the reordered value are the locale id.
        /// </summary>
        private static long LcidMask = 0xFFFFFL;

        private string _locale;
        private long _info;
        private int _lcid;
        private byte _flags;
        private byte _version;
        private byte _sortId;
        private byte[] _infoBytes = new byte[5];
        private System.Text.Encoding _encoding;

        public KzR (string locale, long collation) {
            _locale = locale;
            _info = collation;

            // Reverses the five low bytes of collation: the byte at bits 32-39 moves to 0-7 and
            // bits 0-7 move to 32-39; higher bytes are dropped.
            long lcid = (0xFFL & (collation >> 32)) | (0xFF00L & (collation >> 16)) | (0xFF0000L & collation) | (0xFF000000L & (collation << 16)) | (0xFF00000000L & (collation << 32));
         
            _lcid = (int)(lcid & LcidMask);
            // Flags are bits 20 to 27, overlapping the version nibble at bits 28 to 31.
            _flags = (byte)((lcid >> 20) & 0xFF);
            _version = (byte)((lcid >> 28) & 0x0F);
            // The sort id is the fifth byte.
            _sortId = (byte)((lcid >> 32) & 0xFF);

            // The bytes are in the reordered order, lowest first.
            _infoBytes[0] = (byte)((lcid >> 0) & 0xFF);
            _infoBytes[1] = (byte)((lcid >> 8) & 0xFF);
            _infoBytes[2] = (byte)((lcid >> 16) & 0xFF);
            _infoBytes[3] = (byte)((lcid >> 24) & 0xFF);
            _infoBytes[4] = (byte)((lcid >> 32) & 0xFF);

            // Flag bit 0x40 forces Kqv.U; otherwise the encoding comes from sort id and locale id,
            // so these fields must be set first.
            if ((_flags & 0x40) == 0x40) {
                _encoding = Kqv.U;
            } else {
                _encoding = Kqv.m(f() & 0xFF, n());
            }
        }
        
        /// <summary>
        /// Returns the locale info.
        /// </summary>
        public string G () {
            return _locale;
        }

        /// <summary>
        /// Returns the byte encoding of the value using the collation's character set.
        /// </summary>
        public byte[] W (string value) {
            try {
                return KWU.I(value, _encoding);
            } catch (System.IO.IOException e) {
                // I/O errors surface as code 0.
                throw new KqY(0, KaK.E(e));
            }
        }

        /// <summary>
        /// Returns the character encoding corresponding to this collation's character set info.
        /// </summary>
        public System.Text.Encoding b () {
            return _encoding;
        }

        public string p (byte[] buf, int offset, int length) {
            try {
                return KqW.L(buf, offset, length, _encoding);
            } catch (System.IO.IOException e) {
                throw new KqY(0, KaK.E(e));
            }
        }

        public long v () {
            return _info;
        }

        public int n () {
            return _lcid;
        }

        public byte f () {
            return _sortId;
        }
    }
}
