/*
 * Encodes or decodes a Deflate stream, with the direction fixed at construction. Code uses input
 * and output slot 0 and turns IOException into ArchiveException. Both paths copy in 4096-byte
 * chunks until a read returns zero or less. Each closes its encoder or decoder in a finally block,
 * so a failed read still closes it.
 */
using System.IO;


namespace DataProvider
{
    internal sealed class DeflateStreamCoder : CoderFactory
    {
        public DeflateStreamCoder(bool encode) : base(262408)
        {
            this.encode = encode;
        }

        public override void Code()
        {
            Coder input = baM(0);
            IDataSink2 output = baJ(0);

            try
            {
                if (encode)
                {
                    Encode(input, output);
                }
                else
                {
                    Decode(input, output);
                }
            }
            catch (IOException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// Writes every input chunk into a DeflateEncoder over the output's wrapper; closing the
        /// encoder comes after the last chunk.
        /// </summary>
        private void Encode(Coder input, IDataSink2 output)
        {
            DeflateEncoder encoder = new DeflateEncoder(output.bXt());

            try
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = input.Read(buffer, 0, 4096)) > 0)
                {
                    encoder.WriteRange(buffer, 0, count);
                }
            }
            finally
            {
                encoder.CloseStream();
            }
        }

        /// <summary>
        /// Reads from a CompressedWriterBase over the input's wrapper and copies what it returns to
        /// the output until it returns zero or less.
        /// </summary>
        private void Decode(Coder input, IDataSink2 output)
        {
            CompressedWriterBase decoder = new CompressedWriterBase(input.AsCprHandle());

            try
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = decoder.ReadInto(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, count);
                }
            }
            finally
            {
                decoder.CloseStream();
            }
        }

        private bool encode = true;
    }
}
