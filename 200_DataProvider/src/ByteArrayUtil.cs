/*
 * Static helpers for byte arrays. Slice clamps a requested range to the array before copying it
 * into a new array, and DecodeBytes wraps any failure of its conversion in a DetailedException
 * built with "Converter2".
 */
using System;

namespace DataProvider {
    using System;

    internal class ByteArrayUtil {
        public static byte[] Slice(byte[] data, int offset, int count)
{
            byte[] result;
            bool isNull = data == null;
            if (isNull) {
                result = Empty;
            } else {
                // The offset is clamped into 0..data.Length first, then count into 0..(data.Length
                // - offset). For a 10-byte array, offset 12 and count 5 become 10 and 0, giving a
                // zero-length result.
                isNull = offset >= 0;
                if (!isNull) {
                    offset = 0;
                } else {
                    isNull = offset <= data.Length;
                    if (!isNull) {
                        offset = data.Length;
                    }
                }

                isNull = count >= 0;
                if (!isNull) {
                    count = 0;
                }

                isNull = count <= data.Length - offset;
                if (!isNull) {
                    count = data.Length - offset;
                }

                result = CopyRange(data, offset, count);
            }

            return result;
        }

        private static byte[] CopyRange(byte[] data, int offset, int count)
{
            byte[] copy = new byte[count];
            Clock.U(data, offset, copy, 0, count);
            byte[] result = copy;
            return result;
        }

        internal static byte[] DecodeBytes(byte[] data, int offset, int count)
{
            try {
                return StringUtil.xI((StringUtil.tJ(data, offset, count)));
            } catch (Exception ex) {
                throw new DetailedException("Converter2", StringUtil.xB(ex), ex);
            }
        }

        /// <summary>
        /// Slice returns this shared instance for null input instead of allocating a new one.
        /// </summary>
        public static byte[] Empty = new byte[0];


    }

}
