/*
 * Converts RfcNative header, record, entry and block structures to and from flat byte arrays with
 * a fixed layout. Character fields hold a fixed number of chars, stored as UTF-16 when unicode is
 * set or in the platform default encoding cut to one byte per char otherwise. Integers are written
 * with BitConverter in machine byte order. Pointer fields follow IntPtr.Size, and in 64-bit
 * processes four zero bytes follow the three uint fields so the next pointer starts at an 8-byte
 * offset. Each Deserialize method reads the offsets its Serialize counterpart writes, so both
 * sides need the same unicode flag and process bitness.
 */
using System;
using System.Text;

namespace QueryRewriting
{
    internal sealed class RecordSerializer
    {
        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian at two bytes per char, which every unicode size
        /// below assumes; what Encoding.Default is depends on the platform.
        /// </summary>
        static Encoding GetEncoding(bool unicode)
        {
            if (unicode) return Encoding.Unicode;
            return Encoding.Default;
        }

        /// <summary>
        /// Returns the stream's whole contents as a new array and closes the stream, so callers
        /// only ever hold the array.
        /// </summary>
        static byte[] ToArrayAndClose(System.IO.MemoryStream ms)
        {
            ms.Flush();
            byte[] arreglo = ms.ToArray();
            ms.Close();
            return arreglo;
        }

        static void WriteIntPtr(System.IO.MemoryStream ms, IntPtr v)
        {
            byte[] arreglo = null;
            // The width follows the running process: 4 bytes in a 32-bit process and 8 in a 64-bit
            // one. ReadIntPtr makes the same test, so reader and writer must run with the same
            // bitness.
            if (IntPtr.Size == 4)
            {
                arreglo = BitConverter.GetBytes(v.ToInt32()); // IntPtr is 4 bytes
            }
            else
            {
                arreglo = BitConverter.GetBytes(v.ToInt64()); // IntPtr is 8 bytes
            }
            ms.Write(arreglo, 0, arreglo.Length);
        }

        static IntPtr ReadIntPtr(byte[] arreglo, int index)
        {
            if (IntPtr.Size == 4)
            {
                return new IntPtr(BitConverter.ToInt32(arreglo, index)); // IntPtr is 4 bytes
            }
            else
            {
                return new IntPtr(BitConverter.ToInt64(arreglo, index)); // IntPtr is 8 bytes
            }
        }

        static void WriteUInt32(System.IO.MemoryStream ms, uint val)
        {
            byte[] arreglo = BitConverter.GetBytes(val);
            ms.Write(arreglo, 0, arreglo.Length);
        }

        static uint ReadUInt32(byte[] arreglo, int index)
        {
            uint val = BitConverter.ToUInt32(arreglo, index);
            return (val);
        }

        static void WriteInt32(System.IO.MemoryStream ms, int val)
        {
            byte[] arreglo = BitConverter.GetBytes(val);
            ms.Write(arreglo, 0, arreglo.Length);
        }

        static int ReadInt32(byte[] arreglo, int index)
        {
            int val = BitConverter.ToInt32(arreglo, index);
            return (val);
        }

        static void WriteChars(System.IO.MemoryStream ms, char[] fld, int fldmax, bool unicode)
        {
            // Pads with '\0' or truncates to exactly fldmax chars, and the bytes to the field's
            // width, so every field has a fixed width even where a char takes several bytes; a
            // null array becomes fldmax zero chars.
            Array.Resize<char>(ref fld, fldmax);
            byte[] bytes = GetEncoding(unicode).GetBytes(fld);
            Array.Resize<byte>(ref bytes, unicode ? fldmax * 2 : fldmax);
            ms.Write(bytes, 0, bytes.Length);
        }

        static char[] ReadChars(byte[] arreglo, int index, int fldmax, bool unicode, out int bytesread)
        {
            // The byte count comes from fldmax and the flag, not from decoding, so the index
            // always advances by exactly the width WriteChars wrote. For example, 33 chars take 66
            // bytes with unicode.
            bytesread = fldmax;
            if (unicode) bytesread *= 2;
            char[] result = GetEncoding(unicode).GetChars(arreglo, index, bytesread);
            return (result);
        }

        static void WriteChar(System.IO.MemoryStream ms, char val, bool unicode)
        {
            char[] one = new char[1] { val };
            byte[] bytes = GetEncoding(unicode).GetBytes(one);
            // Pads or cuts the bytes to one, or two with unicode, so a single-char field keeps its
            // width.
            Array.Resize<byte>(ref bytes, unicode ? 2 : 1);
            ms.Write(bytes, 0, bytes.Length);
        }

        static char ReadChar(byte[] arreglo, int index, bool unicode, out int bytesread)
        {
            bytesread = 1;
            if (unicode) bytesread *= 2;
            char[] result = GetEncoding(unicode).GetChars(arreglo, index, bytesread);
            char val = result[0];
            return (val);
        }

        /// <summary>
        /// Reads a field at index and moves index past it, so consecutive calls walk the layout in
        /// order.
        /// </summary>
        static char[] NextChars(byte[] arreglo, ref int index, int fldmax, bool unicode)
        {
            int size;
            char[] result = ReadChars(arreglo, index, fldmax, unicode, out size);
            index += size;
            return (result);
        }

        static char NextChar(byte[] arreglo, ref int index, bool unicode)
        {
            int size;
            char result = ReadChar(arreglo, index, unicode, out size);
            index += size;
            return (result);
        }

        public static byte[] SerializeHeader(RfcNative.RecordHeader header, bool unicode)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            WriteInt32(ms, (int)header.D);
            WriteChars(ms, header.emj, 33, unicode);
            WriteChars(ms, header.M, 513, unicode);
            // Pads the three fields to a multiple of 4 bytes. Without unicode, 33+513 = 546 chars
            // give 546 bytes plus 2 zero bytes, 552 in all with the int. With unicode they give
            // 1092 bytes and no padding, 1096 in all.
            int size = 546;
            if (unicode) size *= 2;
            size = size % 4;
            if (size > 0)
            {
                byte[] dummy = new byte[size];
                ms.Write(dummy, 0, size);
            }
            return (ToArrayAndClose(ms));
        }

        public static void DeserializeHeader(byte[] arreglo, ref RfcNative.RecordHeader header, bool unicode)
        {
            // The padding after the last field is never read.
            header.D = (RfcNative.HeaderKind)ReadInt32(arreglo, 0);
            int offset = 4;
            header.emj = NextChars(arreglo, ref offset, 33, unicode);
            header.M = NextChars(arreglo, ref offset, 513, unicode);
        }

        public static byte[] SerializeRecord(RfcNative.DataRecord record, bool unicode)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Field order and widths must match DeserializeRecord exactly. They add up to 554
            // chars, so a record is 554 bytes, or 1108 with unicode, with no padding.
            WriteChars(ms, record.D, 65, unicode);
            WriteChars(ms, record.M, 101, unicode);
            WriteChars(ms, record.I, 101, unicode);
            WriteChars(ms, record.g, 3, unicode);
            WriteChars(ms, record.A, 9, unicode);
            WriteChars(ms, record.b, 4, unicode);
            WriteChars(ms, record.U, 13, unicode);
            WriteChars(ms, record.s, 2, unicode);
            WriteChar(ms, record.X, unicode);
            WriteChars(ms, record.Q, 3, unicode);
            WriteChars(ms, record.K, 5, unicode);
            WriteChars(ms, record.Y, 5, unicode);
            WriteChar(ms, record.C, unicode);
            WriteChar(ms, record.t, unicode);
            WriteChars(ms, record.N, 5, unicode);
            WriteChar(ms, record.E, unicode);
            WriteChars(ms, record.v, 5, unicode);
            WriteChars(ms, record.J, 5, unicode);
            WriteChars(ms, record.l, 9, unicode);
            WriteChar(ms, record.m, unicode);
            WriteChars(ms, record.emi, 5, unicode);
            WriteChars(ms, record.e, 2, unicode);
            WriteChars(ms, record.O, 5, unicode);
            WriteChars(ms, record.H, 41, unicode);
            WriteChars(ms, record.F, 161, unicode);
            return (ToArrayAndClose(ms));
        }

        public static void DeserializeRecord(byte[] arreglo, ref RfcNative.DataRecord record, bool unicode)
        {
            // Each field starts where the previous one ended, so reordering or resizing one field
            // shifts every later one.
            int offset = 0;
            record.D = NextChars(arreglo, ref offset, 65, unicode);
            record.M = NextChars(arreglo, ref offset, 101, unicode);
            record.I = NextChars(arreglo, ref offset, 101, unicode);
            record.g = NextChars(arreglo, ref offset, 3, unicode);
            record.A = NextChars(arreglo, ref offset, 9, unicode);
            record.b = NextChars(arreglo, ref offset, 4, unicode);
            record.U = NextChars(arreglo, ref offset, 13, unicode);
            record.s = NextChars(arreglo, ref offset, 2, unicode);
            record.X = NextChar(arreglo, ref offset, unicode);
            record.Q = NextChars(arreglo, ref offset, 3, unicode);
            record.K = NextChars(arreglo, ref offset, 5, unicode);
            record.Y = NextChars(arreglo, ref offset, 5, unicode);
            record.C = NextChar(arreglo, ref offset, unicode);
            record.t = NextChar(arreglo, ref offset, unicode);
            record.N = NextChars(arreglo, ref offset, 5, unicode);
            record.E = NextChar(arreglo, ref offset, unicode);
            record.v = NextChars(arreglo, ref offset, 5, unicode);
            record.J = NextChars(arreglo, ref offset, 5, unicode);
            record.l = NextChars(arreglo, ref offset, 9, unicode);
            record.m = NextChar(arreglo, ref offset, unicode);
            record.emi = NextChars(arreglo, ref offset, 5, unicode);
            record.e = NextChars(arreglo, ref offset, 2, unicode);
            record.O = NextChars(arreglo, ref offset, 5, unicode);
            record.H = NextChars(arreglo, ref offset, 41, unicode);
            record.F = NextChars(arreglo, ref offset, 161, unicode);
        }

        public static byte[] SerializeEntry(RfcNative.EntryHeader entrada)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            WriteIntPtr(ms, entrada.D);
            WriteUInt32(ms, entrada.emk);
            WriteUInt32(ms, entrada.M);
            WriteUInt32(ms, entrada.I);
            // Padding that puts eml at an 8-byte offset. An entry is 20 bytes in a 32-bit process
            // and 32 bytes in a 64-bit one.
            if (IntPtr.Size == 8) WriteUInt32(ms, 0);
            WriteIntPtr(ms, entrada.eml);
            return (ToArrayAndClose(ms));
        }

        public static void DeserializeEntry(byte[] source, int start, ref RfcNative.EntryHeader target)
        {
            target.D = ReadIntPtr(source, start);
            target.emk = ReadUInt32(source, start + IntPtr.Size);
            target.M = ReadUInt32(source, start + IntPtr.Size + 4);
            target.I = ReadUInt32(source, start + IntPtr.Size + 8);
            int offset = 0;
            if (IntPtr.Size == 8) offset = 4;
            // In a 64-bit process the fields sit at start+0 (D), +8 (emk), +12 (M) and +16 (I),
            // then 4 padding bytes, and eml at +24.
            target.eml = ReadIntPtr(source, start + IntPtr.Size + 12 + offset);
        }

        public static byte[] SerializeEntries(RfcNative.EntryHeader[] entries)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Entries are placed back to back with no count or separator, so a reader derives the
            // count from the array length.
            for (int i = 0; i < entries.Length; i++)
            {
                byte[] arreglo = SerializeEntry(entries[i]);
                ms.Write(arreglo, 0, arreglo.Length);
            } //for
            return (ToArrayAndClose(ms));
        }

        public static void DeserializeEntries(byte[] arreglo, ref RfcNative.EntryHeader[] entries)
        {
            int offset2 = 0;
            if (IntPtr.Size == 8) offset2 = 4;
            // Matches the size SerializeEntry writes: 4*2+12 = 20, or 8*2+12+4 = 32.
            int bsize = IntPtr.Size * 2 + 12 + offset2;
            int remaining = arreglo.Length;
            int source = 0;
            int index = 0;

            // Only whole records are read; trailing bytes shorter than bsize are ignored. The
            // array is filled in place and never resized, so it must already have an element for
            // each record, or indexing throws IndexOutOfRangeException.
            while (remaining >= bsize)
            {
                DeserializeEntry(arreglo, source, ref entries[index]);
                remaining -= bsize;
                source += bsize;
                index++;
            } //while
        }

        public static byte[] SerializeBlock(RfcNative.BlockHeader entrada)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            WriteIntPtr(ms, entrada.D);
            WriteUInt32(ms, entrada.d);
            WriteUInt32(ms, entrada.B);
            WriteUInt32(ms, entrada.R);
            // Same padding as SerializeEntry, placing M at an 8-byte offset. A block is 28 bytes
            // in a 32-bit process and 40 bytes in a 64-bit one.
            if (IntPtr.Size == 8) WriteUInt32(ms, 0);
            WriteIntPtr(ms, entrada.M);
            WriteInt32(ms, (int)entrada.emn);
            WriteInt32(ms, entrada.I);
            return (ToArrayAndClose(ms));
        }

        public static byte[] SerializeBlocks(RfcNative.BlockHeader[] blocks)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            for (int i = 0; i < blocks.Length; i++)
            {
                byte[] arreglo = SerializeBlock(blocks[i]);
                ms.Write(arreglo, 0, arreglo.Length);
            } //for
            return (ToArrayAndClose(ms));
        }

        public static void DeserializeBlock(byte[] arreglo, int start, ref RfcNative.BlockHeader target)
        {
            target.D = ReadIntPtr(arreglo, start);
            target.d = ReadUInt32(arreglo, start + IntPtr.Size);
            target.B = ReadUInt32(arreglo, start + IntPtr.Size + 4);
            target.R = ReadUInt32(arreglo, start + IntPtr.Size + 8);
            int offset = 0;
            if (IntPtr.Size == 8) offset = 4;
            target.M = ReadIntPtr(arreglo, start + IntPtr.Size + 12 + offset);
            target.emn = (RfcNative.BlockKind)ReadInt32(arreglo, start + IntPtr.Size * 2 + 12 + offset);
            target.I = ReadInt32(arreglo, start + IntPtr.Size * 2 + 16 + offset);
        }

        public static void DeserializeBlocks(byte[] arreglo, ref RfcNative.BlockHeader[] blocks)
        {
            int offset3 = 0;
            if (IntPtr.Size == 8) offset3 = 4;
            // Block size is 4*2+20 = 28, or 8*2+20+4 = 40, matching SerializeBlock.
            int bsize = IntPtr.Size * 2 + 20 + offset3;
            int remaining = arreglo.Length;
            int source = 0;
            int index = 0;

            // As in DeserializeEntries, leftover bytes are skipped, and blocks must already have
            // an element for each record.
            while (remaining >= bsize)
            {
                DeserializeBlock(arreglo, source, ref blocks[index]);
                remaining -= bsize;
                source += bsize;
                index++;
            } //while
        }

    }
}
