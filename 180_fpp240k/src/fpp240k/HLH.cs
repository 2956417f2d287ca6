/*
 * Holds a one-character code and a zero-terminated text taken from the payload. If the first byte
 * is zero, both entries stay empty strings.
 */
#pragma warning disable 163
#pragma warning disable 219


namespace fpp240k
{
    internal sealed class HLH : HKy
    {

        private string[] buffer = new string[] { "", "" };

        public override MessageType Qj()
        {
            return BackendMessageType.g;
        }

        protected internal override byte[] PQ(byte[] data, HeH connection)
        {

            if (data[0] != (byte)0)
            {

                buffer[0] = A(data, 0, 1);
                int nb = T(data, 0);
                // For "Xab\0", T returns 4, so nb - 2 is 2 and the text is "ab", read from offset
                // 1.
                buffer[1] = A(data, 1, nb - 2);
            }

            return data;

        }

        public string[] S()
        {
            return buffer;
        }
    }
}
