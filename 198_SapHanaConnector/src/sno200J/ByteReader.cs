/*
 * Static helpers that give named entry points for reading numbers: the array methods forward to
 * static members of VVc, the others to members of a VVX instance, and none adds checks or
 * conversion of its own.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ByteReader
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so every member is
        /// reached statically.
        /// </summary>
        private ByteReader()
        {
        }

        public static long GetLong(byte[] array, int offset)
        {
            return VVc.o(array, offset);
        }

        public static int GetInt(byte[] array, int offset)
        {
            return VVc.P(array, offset);
        }

        /// <summary>
        /// GetInt and GetInt32 both call VVc.P, so they return the same value for the same input;
        /// ReadInt and ReadInt32 likewise share lw.
        /// </summary>
        public static int GetInt32(byte[] array, int offset)
        {
            return VVc.P(array, offset);
        }

        public static int ReadInt(VVX reader)
        {
            return reader.lw();
        }

        public static int GetShort(byte[] array, int offset)
        {
            return VVc.K(array, offset);
        }

        public static int GetByte(byte[] array, int offset)
        {
            return VVc.n(array, offset);
        }

        public static int ReadInt32(VVX reader)
        {
            return reader.lw();
        }

        public static int ReadShort(VVX reader)
        {
            return reader.lO();
        }

        public static long ReadLong(VVX reader)
        {
            return reader.lU();
        }

        public static int ReadByte(VVX reader)
        {
            return reader.lC();
        }
    }
}
