/*
 * Decodes one data row from the bytes cached by the base class into an object array. Each column
 * is read as text with the given encoding, or as binary by the type code from binaryTypes. PQ does
 * no parsing itself, so all decoding happens when K is called.
 */
#pragma warning disable 219
using System;

namespace fpp240k
{
    internal sealed class HLJ : HKy
    {

        public override MessageType Qj()
        {
            return BackendMessageType.k;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {
            return data;
        }

        /// <summary>
        /// Null column values stay null.
        /// </summary>
        public object[] K(System.Text.Encoding encoding, eeA[] binaryTypes, short[] formatCodes)
        {
            byte[] cache = p();

            object[] row; // To be returned
            int bufpos = 0;
            // The layout is a two-byte column count, then for each column a four-byte length
            // followed by that many value bytes.
            int rowslength = NAD.C(cache, bufpos); // 2 octets
            row = new object[rowslength];
            bufpos = bufpos + 2;

            for (int i = 0; i < rowslength; i++)
            {
                int columnLength = NAD.J(cache, bufpos);
                bufpos = bufpos + 4; // jump to data

                // A length of -1 marks a null. The slot stays null and the offset has already
                // moved past the length, so no value bytes are skipped.
                if (columnLength == -1)
                {
                    continue;
                }

                // Columns without a matching format code or binary type also stay null, but their
                // bytes are still stepped over below.
                if (i < formatCodes.Length && i < binaryTypes.Length)
                {
                    row[i] = r(cache, bufpos, columnLength, binaryTypes[i].n(), (formatCodes[i] != 0), encoding);
                }

                // For example, with two columns where the first has length -1 and the second has
                // length 3, the reads land at offsets 2 and 6. The value is taken from bytes 10 to
                // 12, and bufpos ends at 13.
                bufpos = bufpos + columnLength; // Next pack's start index
            }
            return row;
        }

        /// <summary>
        /// Binary values are decoded by type code: 11, 10 and 12 as integers of growing width, 15
        /// as float, 8 as double and 3 as a nonzero-byte boolean. Any other code gives null.
        /// </summary>
        private object r(byte[] buf, int idx, int size, int ftype, bool isBinary, System.Text.Encoding encoding)
        {

            object buffer = null;
            if (isBinary)
            {
                switch (ftype)
                {
                    case 11: // int
                        buffer = NAD.J(buf, idx);
                        break;
                    case 10: // smallint
                        buffer = NAD.C(buf, idx);
                        break;
                    case 12: // long integer
                        buffer = NAD.X(buf, idx);
                        break;
                    case 15:
                        // On little-endian machines NAD.K is applied to the value's bytes, because
                        // BitConverter reads them in machine order.
                        if (BitConverter.IsLittleEndian)
                        {
                            NAD.K(buf, idx, 4);
                        }

                        buffer = System.BitConverter.ToSingle(buf, idx);
                        break;
                    case 8:
                        if (BitConverter.IsLittleEndian)
                        {
                            NAD.K(buf, idx, 8);
                        }

                        buffer = System.BitConverter.ToDouble(buf, idx);
                        break;
                    case 3: // boolean
                        buffer = buf[idx] != 0x00;
                        break;

                    default:
                        buffer = null;
                        break;
                }
            }
            else
            {
                // In text format the size bytes are decoded as they are, whatever the column's
                // type code.
                buffer = encoding.GetString(buf, idx, size);
            }

            return buffer;

        }

    }
}
