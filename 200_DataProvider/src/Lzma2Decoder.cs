/*
 * Decodes an LZMA stream whose dictionary size comes from a one-byte property. Code checks the
 * property, then copies decoder output to the bound output in 1 MiB chunks until a read returns
 * zero or less, and flushes it. BindInput and BindOutput keep the stream wrappers Code uses, so
 * both must run before Code.
 */
using System.IO;



namespace DataProvider
{
    internal sealed class Lzma2Decoder : CoderFactory
    {
        public Lzma2Decoder() : base(33)
        {
        }

        public override void Code()
        {
            try
            {
                // The property must be exactly one byte with a value of at most 37.
                if ((properties).Length != 1 || (((properties)[0] & 0xff) > 37))
                {
                    throw new LzmaException("Unsupported LZMA2 properties");
                }

                // The base is 2 or 3, chosen by the low bit, shifted left by half the byte plus
                // 11. Example: 16 gives 2 << 19 = 1048576, 17 gives 3 << 19, and 37 gives 3 << 29,
                // still within int.
                int dictionarySize = (2 | (properties)[0] & 1);
                dictionarySize <<= ((properties)[0] >> 1) + 11;

                LzmaDecoder decoder = new LzmaDecoder(inputStream, dictionarySize);

                int chunkSize = 1048576;
                byte[] buffer = new byte[chunkSize];
                for (; ; )
                {
                    int read = decoder.d(buffer, 0, chunkSize);
                    if (read <= 0)
                    {
                        break;
                    }

                    outputStream.WriteRange(buffer, 0, read);
                }
                outputStream.FlushStream();
            }
            catch (IOException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        public override void SetProperties(byte[] data)
        {
            properties = data;
        }

        public override void BindInput(int index, Coder input)
        {
            base.BindInput(index, input);
            inputStream = input.AsCprHandle();
        }

        public override void BindOutput(int index, IDataSink2 output)
        {
            base.BindOutput(index, output);
            outputStream = output.bXt();
        }

        private StreamWrapper inputStream;
        private StreamWrapper outputStream;
        private byte[] properties;
    }
}
