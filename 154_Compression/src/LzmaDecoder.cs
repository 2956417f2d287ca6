/*
 * Decoder for method 0x030101, which MethodNames calls "Lzma". SetProperties stores the property
 * bytes, and SetInputStream and SetOutputStream cache Stream views of stream 0. Execute then hands
 * everything to LzmaDecoderEngine.qq. IOExceptions from the engine are rethrown as PgpException.
 */
namespace Compression
{
    internal sealed class LzmaDecoder:
		CoderBase
    {
        private ByteStream stream_in = null;
        private ByteStream stream_out = null;
        private byte[] hstream = null;
        public LzmaDecoder():
            base(0x030101L)
        {
        }

        public override void Execute()
        {
            // Sizes come from the CoderStream objects, which means the declared size or, when none
            // was set, the bytes written so far.
            long inSize = GetInputStream(0).GetSize();
            long outSize = GetOutputStream(0).GetSize();
            try
            {
                LzmaDecoderEngine yDecoder = new LzmaDecoderEngine();
                // Null or empty properties are not passed to the engine, so Sp is skipped.
                if (hstream != null && hstream.Length > 0)
                {
					yDecoder.Sp(hstream);
                }
				
				yDecoder.qq(stream_in, stream_out, inSize, outSize, null);
            }
			catch (System.IO.IOException te)
			{
				throw new PgpException(te);
			}
        }

        public override void SetProperties(byte[] prop)
        {
			hstream = prop;
        }

        public override void SetInputStream(int idx, InStream inStream)
        {
            base.SetInputStream(idx, inStream);
            this.stream_in = inStream.GetReadStream();
        }


        public override void SetOutputStream(int idx, OutStream outStream)
        {
            base.SetOutputStream(idx, outStream);
            this.stream_out = outStream.GetWriteStream();
        }
    }
}
