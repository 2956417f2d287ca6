/*
 * Streams one package entry as text. vL opens the entry on the WXL. Each vO reads up to
 * buffer.Length bytes into an Oc, which was created for "utf-8" with this object as its receiver.
 * S forwards the characters it receives to the handler. When a read returns nothing, the entry is
 * closed and the Oc's n is called before vO reports false.
 */
namespace rxo200P
{
    internal sealed class WXO : WXe, OF
    {
        private Oc decoder;
        private byte[] buffer = new byte[10 * iUq.D];

        public WXO(WXL reader) : base(reader)
        {
            this.decoder = new Oc("utf-8", this);
        }

        public override void vL(string name)
        {
            base.vL(name);
            (this.connection as WXL).d(name);
        }

        public override bool vO()
        {
            bool result = this.ReadChunk();
            return result;
        }

        private bool ReadChunk()
        {
            int read = (this.connection as WXL).X(this.buffer, 0, this.buffer.Length);
            bool result;
            bool finished = read <= 0;
            if (!finished)
            {
                this.decoder.k(this.buffer, 0, read);
                result = true;
            }
            else
            {
                (this.connection as WXL).t();
                this.decoder.n();
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Closes the entry early when a connection exists.
        /// </summary>
        public override void vi()
        {
            bool missing = this.connection == null;
            if (!missing)
            {
                (this.connection as WXL).t();
            }
        }

        /// <summary>
        /// A WXk handler receives the character array directly; any other handler gets a new string
        /// on each call.
        /// </summary>
        public void S(char[] chars, int offset, int count)
        {
            bool plain = !(this.handler is WXk);
            if (!plain)
            {
                (this.handler as WXk).ai(chars, offset, count);
            }
            else
            {
                this.handler.vC(new string(chars, offset, count));
            }
        }
    }
}
