/*
 * Abstract base for protocol packets that holds the packet type, connection, execution context and
 * the header and response flags its subclasses pass in. It builds an Encoding once, from a name
 * the connection supplies. Each instance takes an id from a shared static counter, and that id
 * labels the packet only when no context is given. A reserved flag lets one caller claim the
 * packet through O and release it through AA. Virtual members return neutral defaults (0, null,
 * false) for subclasses to override.
 */
using System.Text;

namespace frp240r
{
    abstract class YJS : OSi
    {
        private readonly YTX packetType;
        private bool header;
        private readonly OlF executionContext;
        private readonly OGV dbConnection;
        private bool reserved = false;
        /// <summary>
        /// nextId is static, so it is set to 0 before any instance exists: the first packet gets
        /// "wi0" and the next gets "wi1".
        /// </summary>
        private readonly string packetId = string.Concat("wi", nextId++);
        private static int nextId = 0;
        private Encoding encoding;
        private bool withResponse;
        private JMJ<string> messages;

        protected internal YJS(YTX type, bool isheader, bool includeResponse, OGV connection, OlF context)
        {
            packetType = type;
            header = isheader;
            executionContext = context;
            dbConnection = connection;
            withResponse = includeResponse;
        }

        public YTX Aw()
        {
            var ret = packetType;
            return ret;
        }

        public OGV n()
        {
            var ret = dbConnection;
            return ret;
        }

        public OlF P()
        {
            var ret = executionContext;
            return ret;
        }

        public string AN()
        {
            // The context's label wins; packets built without a context, such as login and logout,
            // fall back to their own "wi" id.
            var ret = executionContext == null ? packetId : executionContext.vU();
            return ret;
        }

        public bool AH()
        {
            var ret = header;
            return ret;
        }

        public bool AD()
        {
            var ret = withResponse;
            return ret;
        }

        public string q()
        {
            var ret = dbConnection.AD();
            return ret;
        }

        public Encoding B()
        {
            Encoding ret;
            // The encoding is looked up by the connection's AD name on the first call and cached;
            // Encoding.GetEncoding throws if that name is unknown.
            if (encoding == null)
                encoding = Encoding.GetEncoding(dbConnection.AD());
            ret = encoding;
            return ret;
        }

        public void q(string s)
        {
            // The list is created by the first message, so s returns null until q has been called
            // at least once.
            if (messages == null)
                messages = new JMJ<string>();
            messages.Add(s);
        }

        public JMJ<string> s()
        {
            var ret = messages;
            return ret;
        }

        public virtual int eb()
        {
            var ret = 0;
            return ret;
        }

        public virtual OSi Av()
        {
            OSi ret = null;
            return ret;
        }

        public bool L()
        {
            var ret = reserved;
            return ret;
        }

        public void AA()
        {
            reserved = false;
        }

        public bool O()
        {
            bool ret;
            // A claim fails if the packet is already reserved. A successful claim also clears the
            // header flag, so AH stays false even after AA releases the packet.
            if (L())
                ret = false;
            else
            {
                reserved = true;
                header = false;
                ret = true;
            }
            return ret;
        }

        public virtual bool Ae()
        {
            var ret = false;
            return ret;
        }

        public virtual OGX eC()
        {
            OGX ret = null;
            return ret;
        }

        public virtual OPu em()
        {
            OPu ret = null;
            return ret;
        }
    }
}
