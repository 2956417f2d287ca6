/*
 * Decodes the values of one data row message, type Bwg.v, using column metadata and per-column
 * format codes supplied by the caller. M walks the payload, and DecodeValue turns each value's
 * bytes into text or a typed object.
 */
using System;

namespace fpp220m {
    internal sealed class BCa : BCK {
        public override BwF SZ() {
            BwF type = Bwg.v;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            return data;
        }

        public object[] M(System.Text.Encoding encoding, JyP[] columns, short[] formats) {
            byte[] data = M();
            int offset = 0;
            // The payload starts with a 2-byte value count; each value then has a 4-byte length
            // and that many bytes. Example: count 2 with lengths -1 and 3 reads the lengths at
            // offsets 2 and 6, decodes bytes 10 to 12, and ends at offset 13.
            int count = BTr.L(data, offset);
            object[] values = new object[count];
            offset += 2;
            for (int index = 0; index < count; index++) {
                int length = BTr.v(data, offset);
                offset += 4;
                // A length of -1 leaves the slot null and skips no data bytes. Values whose index
                // is past the end of formats or columns also stay null, but their bytes are still
                // skipped so later offsets stay aligned.
                if (length != -1) {
                    if (index < formats.Length && index < columns.Length) {
                        values[index] = DecodeValue(data, offset, length, columns[index].W(), formats[index] != 0, encoding);
                    }
                    offset += length;
                }
            }
            return values;
        }

        private object DecodeValue(byte[] data, int offset, int length, int type, bool binary, System.Text.Encoding encoding) {
            // A zero format code means text, decoded with the given encoding. In binary format,
            // type codes without a case return null.
            if (!binary) {
                return encoding.GetString(data, offset, length);
            }
            switch (type) {
            case 11:
                return BTr.v(data, offset);
            case 10:
                return BTr.L(data, offset);
            case 12:
                return BTr.E(data, offset);
            case 15:
                // BitConverter reads in the host's byte order, so on little-endian hosts
                // BTr.v(data, offset, n) is applied to the n bytes first.
                if (System.BitConverter.IsLittleEndian) {
                    BTr.v(data, offset, 4);
                }
                return System.BitConverter.ToSingle(data, offset);
            case 8:
                if (System.BitConverter.IsLittleEndian) {
                    BTr.v(data, offset, 8);
                }
                return System.BitConverter.ToDouble(data, offset);
            case 3:
                return data[offset] != 0;
            default:
                return null;
            }
        }
    }
}
