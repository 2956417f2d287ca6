/*
 * Abstract base for one coding step. It holds a CoderInfo, input and output stream lists sized
 * from it, and a file path. Construction sizes the stream lists, and streams are then attached by
 * index before Execute runs the subclass's work. ValidateOutputSizes can afterwards confirm each
 * sized output was filled. CreateCoder turns a CoderInfo into the matching subclass and applies
 * its properties.
 */
namespace Compression
{
    internal abstract class CoderBase
    {
        /// <summary>
        /// Set through SetFilePath. CoderConfigurator uses it to give an AES coder the item's
        /// password.
        /// </summary>
        protected internal string FilePath;
        protected internal InputStreamList InputStreams = new InputStreamList();
        protected internal OutStreamList OutputStreams = new OutStreamList();
        private CoderInfo info;
        
        public abstract void Execute();

        protected internal CoderBase(CoderInfo fom)
        {
            this.SetInfo(fom);
        }

        /// <summary>
        /// Builds the CoderInfo from the method id, which sets the name and keeps the single-stream
        /// defaults.
        /// </summary>
        protected internal CoderBase(long id)
        {
            CoderInfo fom = CoderInfo.FromMethodId(id);
            if (fom == null)
            {
                throw new PgpException("Not supported coder id:" + id);
            }
            this.SetInfo(fom);
        }
		
        /// <summary>
        /// Resizes both stream lists to the counts in the info, so set it before attaching streams
        /// by index.
        /// </summary>
        public void SetInfo(CoderInfo fom)
        {
            info = fom;
            OutputStreams.Q(fom.NumOutStreams);
            InputStreams.Q(fom.NumInStreams);
        }

        public CoderInfo GetInfo()
        {
            CoderInfo tmp = info;
            return tmp;
        }

        public virtual void SetInputStream(int idx, InStream inStream)
        {
            InputStreams.l(idx, inStream);
        }

        public virtual void SetOutputStream(int idx, OutStream outStream)
        {
            OutputStreams.l(idx, outStream);
        }

        public OutStream GetOutputStream(int idx)
        {
            OutStream tmp = OutputStreams.G(idx);
            return tmp;
        }

        public InStream GetInputStream(int idx)
        {
            InStream tmp = InputStreams.a(idx);
            return tmp;
        }

        /// <summary>
        /// Only outputs with a known size (greater than 0) are checked. For example, size 100 with
        /// 80 bytes processed throws, while size 0 is never checked.
        /// </summary>
        public void ValidateOutputSizes()
        {
            for (int i = 0; i < OutputStreams.i(); i++)
            {
                OutStream outStream = OutputStreams.G(i);
                long out_len = outStream.GetSize();
                if (out_len > 0 && outStream.GetProcessedSize() < out_len)
                {
                    throw new PgpException("Code error");
                }
            }
        }

        public virtual byte[] GetProperties()
        {
            byte[] prop = new byte[0];
            return prop;
        }

        public virtual void SetProperties(byte[] prop)
        {

        }

        public virtual bool SupportsProperties()
        {
            bool use = false;
            return use;
        }

        public virtual void SetFilePath(string pwd)
        {
            this.FilePath = pwd;
        }
		
        /// <summary>
        /// Returns the output stream count, or 1 when the list is null.
        /// </summary>
        public int GetStreamCount()
        {
            int outstream = 1;
			if (OutputStreams != null) {
                outstream = OutputStreams.i();
            }
			return outstream;
        }
	
        /// <summary>
        /// encoding selects the encoder or decoder of a pair. Id 0x030401 returns null before any
        /// properties are applied, and unknown ids also give null. Every created coder receives
        /// fom.Properties through SetProperties.
        /// </summary>
        public static CoderBase CreateCoder(CoderInfo fom, bool encoding)
        {
            CoderBase coder = null;

            if (0x030101L == fom.MethodId)
            {
                if (encoding)
                {
                    coder = new LzmaEncoder();
                }
                else
                {
                    coder = new LzmaDecoder();
                }
            }
            else if (33L == fom.MethodId)
            {
                if (encoding)
                {
                    coder = new Lzma2Encoder();
                }
                else
                {
                    coder = new Lzma2Decoder();
                }
            }
            else if (0x030401L == fom.MethodId) {
                return null;
            }
            else if (0x03030103L == fom.MethodId || 3L == fom.MethodId)
            {
                coder = new FilterCoder(encoding, fom);
            }
            else if (0x040202L == fom.MethodId)
            {
                coder = new DeflateCoder(encoding);
            }
            else if (0x00L == fom.MethodId)
            {
                coder = new CopyCoder();
            }
            else if (0x040108L == fom.MethodId)
            {
                coder = new Bzip2Coder(encoding);
            }
            else if (0x6F10701L == fom.MethodId)
            {
                coder = new AesCoder(encoding);
            }

            if (coder != null)
            {
				coder.SetProperties(fom.Properties);
            }
            return coder;
        }
    }
}
