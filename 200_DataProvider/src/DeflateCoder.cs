/*
 * Compresses or decompresses a raw Deflate stream, with the direction fixed at construction. Code
 * takes input and output slot 0 and turns any IOException into ArchiveException. Both directions
 * move data in 4096-byte chunks until a read returns zero or less.
 */
using System.IO;




namespace DataProvider
{
    internal sealed class DeflateCoder : CoderFactory
    {
        public DeflateCoder(bool compress) : base(262658)
        {
            this.compress = compress;
        }

        public override void Code()
        {
            Coder input = baM(0);
            IDataSink2 output = baJ(0);

            try
            {
                if (compress)
                {
                    Compress(input, output);
                }
                else
                {
                    Decompress(input, output);
                }
            }
            catch (IOException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// Feeds each input chunk to the compressor at level 9. q() is called in finally, so it
        /// runs even when reading fails.
        /// </summary>
        private void Compress(Coder input, IDataSink2 output)
        {
            DeflateCompressor compressor = new DeflateCompressor(output.bXt(), level, null);

            try
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = input.Read(buffer, 0, 4096)) > 0)
                {
                    compressor.A(buffer, 0, count);
                }
            }
            finally
            {
                compressor.q();
            }
        }

        /// <summary>
        /// Reads decompressed bytes from a decompressor over the input's wrapper and writes them
        /// out. s() runs before the first read, and CloseStream runs in finally.
        /// </summary>
        private void Decompress(Coder input, IDataSink2 output)
        {
            DeflateDecompressor decompressor = new DeflateDecompressor(input.AsCprHandle());

            try
            {
                decompressor.s();
                byte[] buffer = new byte[4096];
                int count;
                while ((count = decompressor.ReadInto(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, count);
                }
            }
            finally
            {
                decompressor.CloseStream();
            }
        }

        private int level = 9;

        private bool compress = true;
    }
}
