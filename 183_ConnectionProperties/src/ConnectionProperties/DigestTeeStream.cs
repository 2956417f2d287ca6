/*
 * Forwards every write to an inner BodyStream and passes the same bytes, tagged with a label, to a
 * logger's WX method. Either target may be null and is then skipped. Flush and Close reach only
 * the inner stream.
 */
namespace ConnectionProperties
{
    internal sealed class DigestTeeStream : BodyStream
    {
        private ILogger logger = null;
        private string label = null;
        /// <summary>
        /// Reused for every single-byte write, so the logger receives the same array on each call
        /// with only its first element changed.
        /// </summary>
        private byte[] singleByte = new byte[1];
        private BodyStream inner = null;
        
        public DigestTeeStream(BodyStream inner, ILogger logger, string label)
        {
            this.logger = logger;
            this.label = label;
            this.inner = inner;
        }
        
        public override void WriteByte(int b)
        {
            if (this.inner != null)
            {
                this.inner.WriteByte(b);
            }
            if (this.logger != null)
            {
                this.singleByte[0] = (byte)(b & 255);
                this.logger.WX(this.label, this.singleByte, 0, 1);
            }
        }
        
        public override void Write(byte[] b)
        {
            this.Write(b, 0, b.Length);
        }
        
        /// <summary>
        /// The inner stream is written first, then the logger gets the same range of bytes.
        /// </summary>
        public override void Write(byte[] b, int offset, int count)
        {
            if (this.inner != null)
            {
                this.inner.Write(b, offset, count);
            }
            if (this.logger != null)
            {
                this.logger.WX(this.label, b, offset, count);
            }
        }
        
        public override void Flush()
        {
            if (this.inner != null)
            {
                this.inner.Flush();
            }
        }
        
        public override void Close()
        {
            if (this.inner != null)
            {
                this.inner.Close();
            }
        }
    }
}
