/*
 * Reads a CmsContent source and hands its bytes back Base64-encoded, either one byte at a time or
 * in blocks. ReadByte serves bytes from the encoded buffer and calls FillBuffer whenever that
 * buffer runs dry. Each fill reads from the source after the bytes held back last time. It encodes
 * only whole 3-byte groups and keeps the 0 to 2 leftover bytes in pending for the next fill. Every
 * 76 output characters, two separator bytes from CryptoSettings are inserted, counted by
 * lineLength across fills. The '=' padding for the leftover bytes is written only once the source
 * stops returning data.
 */
namespace QueryRewriting
{
    internal sealed class Base64EncodingStream : CmsContent
    {
        private static char[] alphabet;
        /// <summary>
        /// One fill takes at most 196608 input bytes. That makes at most 65536 groups, or 262144
        /// characters, plus two separator bytes per 19 groups, which stays under 327680.
        /// </summary>
        private byte[] encoded = new byte[65536 * 5];
        private int position = 0;
        private int available = 0;
        private int lineLength = 0;
        private CmsContent source = null;
        /// <summary>
        /// Sized to hold the 0 to 2 input bytes that did not complete a 3-byte group in the
        /// previous fill.
        /// </summary>
        private byte[] pending = new byte[0];
        static Base64EncodingStream()
        {
            alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/".ToCharArray();
        }
        public Base64EncodingStream(CmsContent input)
        {
            source = input;
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            // The first byte is read outside the try, so an exception there propagates. An
            // IOException after at least one byte ends the call early with the count read so far.
            int value = this.ReadByte();
            if (value == -1)
            {
                return -1;
            }
            buffer[offset] = (byte)value;
            int read = 1;
            try
            {
                while (read < count)
                {
                    value = this.ReadByte();
                    if (value == -1)
                    {
                        break;
                    }
                    buffer[offset + read] = (byte)value;
                    read++;
                }
            }
            catch (System.IO.IOException)
            {
            }
            return read;
        }
        public override int Read(byte[] buffer)
        {
            int read = Read(buffer, 0, buffer.Length);
            return read;
        }
        public override int ReadByte()
        {
            if (position >= this.available)
            {
                // This is a loop because a fill can produce no output while bytes are still
                // pending. For example, if the source returns a single byte, no whole group forms.
                // Refilling continues until output appears or nothing is pending.
                do
                {
                    FillBuffer();
                }
                while (this.available == 0 && pending.Length > 0);
                if (this.available == 0)
                {
                    return -1;
                }
            }
            return encoded[position++] & 255;
        }
        public override void Flush()
        {
            source.Flush();
        }
        private void FillBuffer()
        {
            byte[] input = new byte[196608];
            ArrayUtil.U(pending, 0, input, 0, pending.Length);
            int read = source.Read(input, pending.Length, input.Length - pending.Length);
            int total = (read < 0 ? 0 : read) + pending.Length;
            // Each fill overwrites the encoded buffer from the start, so ReadByte calls it only
            // after position has reached available.
            this.available = position = 0;
            int groups = total / 3;
            pending = new byte[total % 3];
            ArrayUtil.U(input, total - pending.Length, pending, 0, pending.Length);
            for (int group = 0; group < groups; group++)
            {
                int start = group * 3;
                // Each 3-byte group becomes four 6-bit indexes into the alphabet. For example, 77,
                // 97, 110 ("Man") gives indexes 19, 22, 5, 46, which is "TWFu".
                encoded[this.available++] = (byte)alphabet[input[start] >> 2 & 63];
                encoded[this.available++] = (byte)alphabet[(input[start] << 4 & 48) + (input[start + 1] >> 4 & 15)];
                encoded[this.available++] = (byte)alphabet[(input[start + 1] << 2 & 60) + (input[start + 2] >> 6 & 3)];
                encoded[this.available++] = (byte)alphabet[input[start + 2] & 63];
                this.lineLength += 4;
                // lineLength rises from 0 in steps of 4, so it reaches 76 exactly after 19 groups.
                // It persists across fills, so a line can continue over a fill boundary.
                if (this.lineLength == 76)
                {
                    encoded[this.available++] = CryptoSettings.w[0];
                    encoded[this.available++] = CryptoSettings.l[0];
                    this.lineLength = 0;
                }
            }
            // The tail is padded with '=' only once the source reports no more bytes,
            // which is taken as the end of input.
            if (read <= 0 && pending.Length > 0)
            {
                // One leftover byte, such as 77, gives indexes 19 and 16 ("TQ") followed by two
                // '=' characters. Two leftover bytes give three characters and one '='.
                if (pending.Length == 1)
                {
                    encoded[this.available++] = (byte)alphabet[pending[0] >> 2 & 63];
                    encoded[this.available++] = (byte)alphabet[pending[0] << 4 & 48];
                    encoded[this.available++] = (byte)'=';
                    encoded[this.available++] = (byte)'=';
                }
                else if (pending.Length == 2)
                {
                    encoded[this.available++] = (byte)alphabet[pending[0] >> 2 & 63];
                    encoded[this.available++] = (byte)alphabet[(pending[0] << 4 & 48) + (pending[1] >> 4 & 15)];
                    encoded[this.available++] = (byte)alphabet[pending[1] << 2 & 60];
                    encoded[this.available++] = (byte)'=';
                }
                pending = new byte[0];
                this.lineLength += 4;
                if (this.lineLength == 76)
                {
                    encoded[this.available++] = CryptoSettings.w[0];
                    encoded[this.available++] = CryptoSettings.l[0];
                    this.lineLength = 0;
                }
            }
        }
    }
}
