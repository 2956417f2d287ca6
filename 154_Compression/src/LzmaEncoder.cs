/*
 * Encoder for method 0x030101. A level chosen through SetLevel picks the dictionary size and
 * fast-byte count before encoding. After Execute, the engine's property bytes are kept so
 * GetProperties can return them. Streams are cached from the SetInputStream and SetOutputStream
 * overrides, so both must be set before Execute.
 */
namespace Compression
{
    internal sealed class LzmaEncoder:
		CoderBase
    {
        private ByteStream stream_in = null;
        private ByteStream stream_out = null;
        private byte[] hstream = null;
		/// <summary>
		/// Starts at 1. CoderConfigurator sets it from GetItemHostSystem, which yields 1 to 5 or a
		/// context fallback.
		/// </summary>
		private int level = 1;
        public LzmaEncoder():
            base(0x030101L)
        {
        }

        /// <summary>
        /// Empty until Execute has run and captured the engine's properties.
        /// </summary>
        public override byte[] GetProperties()
        {
            byte[] qu3;
            if (hstream != null)
            {
                qu3 = hstream;
            }
            else
            {
                qu3 = new byte[0];
            }
            return qu3;
        }
		
		public void SetLevel(int level) {
            this.level = level;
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

        public override void Execute()
        {
            long inSize = GetInputStream(0).GetSize();
            long outSize = GetOutputStream(0).GetSize();
            // An output size of 0 is passed to the engine as -1.
            if(outSize == 0)
                outSize = -1;
            try
            {
                LzmaEncoderEngine yCoder = new LzmaEncoderEngine();
                T(yCoder);
                yCoder.qq(this.stream_in, stream_out, inSize, outSize, null);
                try
                {
                    // After encoding, the engine writes its properties through Sb into a
                    // BufferStream. Those bytes are kept for GetProperties.
                    BufferStream outPut = new BufferStream();
                    yCoder.Sb(outPut);
                    this.hstream = outPut.j();
                }
                catch (System.IO.IOException e2)
                {
                    throw new PgpException(e2);
                }
            }
            catch (System.IO.IOException e)
            {
                throw new PgpException(e);
            }
        }
        
        /// <summary>
        /// Levels map as follows: 1 or less gives a 256 KiB dictionary, 2 gives 1 MiB, 3 gives 16
        /// MiB, 4 gives 32 MiB and 5 or more gives 64 MiB. The fast-byte count rises from 32 to 64
        /// at level 4. For example, level 3 sends 16777216 and 32. The initial 131072 is replaced
        /// in every branch.
        /// </summary>
        private void T(LzmaEncoderEngine encoder)
        {
            int dicSize = 131072;
            int fc = 32;
            if (level <= 1)
            {
                dicSize = 262144;
            }
            else if (level == 2)
            {
                dicSize = 1048576;
            }
            else if (level == 3)
            {
                dicSize = 16777216;
            }
            else if (level == 4)
            {
                dicSize = 32 * 1024 * 1024;
                fc = 64;
            }
            else
            {
                dicSize = 64 * 1024 * 1024;
                fc = 64;
            }
            encoder.bg(new EncoderPropertyId[] { EncoderPropertyId.DictionarySize, EncoderPropertyId.NumFastBytes }, new object[] { dicSize, fc });
        }
    }
}
