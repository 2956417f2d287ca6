/*
 * Base for the objects that feed one package entry to a WgR handler. The constructor sends two
 * option strings to the connection. vL registers this object as the connection's y and records the
 * entry name. HK cuts incoming bytes into segments that end in byte 62 and carries an unfinished
 * tail over to the next call. The remaining icP and icH callbacks do nothing.
 */
namespace rxo200P
{
    internal abstract class WXe : icP, icH
    {
        protected iUR connection;
        protected string entryName;
        protected WgR handler;
        protected byte[] pending;

        protected WXe(iUR source)
        {
            this.connection = source;
            this.connection.V("WriteToProgressEvent=true");
            this.connection.V("WriteToFile=false");
        }

        public abstract void vi();
        public abstract bool vO();

        public virtual void vL(string name)
        {
            this.connection.y = this;
            this.entryName = name;
        }

        public void k(WgR target)
        {
            handler = target;
        }

        public void Gw(int code, string[] values)
        {
        }

        /// <summary>
        /// Does nothing when data or handler is null, and an empty segment ends the loop. Bytes
        /// left in pending are fed in ahead of the new chunk. So a segment split across two chunks
        /// reaches vC whole on the second call, and whatever is still unfinished goes back into
        /// pending.
        /// </summary>
        public virtual void HK(byte[] data, string source, long position, int count)
        {
            iRd collected;
            WXs splitter;
            string element;
            bool skip = data == null || handler == null;
            if (!skip)
            {
                collected = new iRd();
                if (pending != null)
                {
                    collected.m(pending);
                    pending = null;
                }

                collected.m(data);
                splitter = new WXs(collected);
                while (splitter.B())
                {
                    element = splitter.c();
                    if (element == null || element.Length <= 0)
                    {
                        break;
                    }

                    handler.vC(element);
                }

                pending = splitter.Q();
            }
        }

        public void Gf(string[] names, bool[] flags)
        {
        }

        public void S(string text, int first, int second, string detail, bool[] flags)
        {
        }

        public void GH(int code, bool[] flags)
        {
        }

        public void Nf(int code)
        {
        }
    }
}
