/*
 * Writes integers either through a VVm instance or straight into a byte array at a given offset.
 * The Put methods split the bytes themselves, masking each one with 255, so any int is accepted
 * and bits above the written width are dropped.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ByteWriter
    {
        private ByteWriter()
        {
        }

        public static void WriteByte(VVm writer, int value)
        {
            writer.Ia(value);
        }

        public static void PutByte(byte[] array, int offset, int value)
        {
            // 300 is stored as 44, since only value & 255 survives.
            array[offset] = (byte)(value & 255);
        }

        public static void WriteSignedByte(VVm writer, int value)
        {
            writer.Ia(value);
        }

        public static void WriteShort(VVm writer, int value)
        {
            writer.IY(value);
        }

        public static void WriteUnsignedShort(VVm writer, int value)
        {
            writer.dC(value);
        }

        public static void WriteInt(VVm writer, int value)
        {
            writer.IN(value);
        }

        /// <summary>
        /// Stores the low byte first: 16909060 (0x01020304) lands as 04 03 02 01, and -1 gives FF
        /// FF FF FF. The array needs four bytes from offset, or indexing throws, possibly after the
        /// earlier bytes were already stored.
        /// </summary>
        public static void PutInt(byte[] array, int offset, int value)
        {
            array[offset] = (byte)(255 & value);
            array[offset + 1] = (byte)(255 & value >> 8);
            array[offset + 2] = (byte)(255 & value >> 16);
            array[offset + 3] = (byte)(255 & value >> 24);
        }

        /// <summary>
        /// Low byte first, keeping only the low 16 bits: 70000 (0x11170) is stored as 70 11.
        /// </summary>
        public static void PutShort(byte[] array, int offset, int value)
        {
            array[offset] = (byte)(255 & value);
            array[offset + 1] = (byte)(255 & value >> 8);
        }

        /// <summary>
        /// High byte first, the reverse of PutShort: 0x1234 gives 12 34.
        /// </summary>
        public static void PutShortBigEndian(byte[] array, int offset, int value)
        {
            array[offset] = (byte)(255 & value >> 8);
            array[offset + 1] = (byte)(255 & value);
        }

        public static void WriteInt32(VVm writer, int value)
        {
            writer.IN(value);
        }

        /// <summary>
        /// Stores the same bytes as PutInt, just as WriteInt32 makes the same IN call as WriteInt.
        /// </summary>
        public static void PutInt32(byte[] array, int offset, int value)
        {
            array[offset] = (byte)(255 & value);
            array[offset + 1] = (byte)(255 & value >> 8);
            array[offset + 2] = (byte)(255 & value >> 16);
            array[offset + 3] = (byte)(255 & value >> 24);
        }

        public static void WriteLong(VVm writer, long value)
        {
            writer.Iz(value);
        }
    }
}
