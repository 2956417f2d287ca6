/*
 * Abstract base for requests handed to Heu, which picks a handler by the kind that QP returns. It
 * holds the kind, the connection, an optional NAL context, active and sync flags, notices that are
 * collected lazily, and a claim flag. The virtual members return neutral defaults (0, null or
 * false) until subclasses override them. Each instance gets its own id, which QN uses when there
 * is no context.
 */
using System;
using System.Text;

namespace fpp240k
{
    internal abstract class HeH : NGu
    {
        private Hey kind;
        private NAL context;
        private NBq connection;
        private bool active;
        private LpZ<string> notices;
        private Encoding encoding;
        private bool sync;
        private bool claimed = false;
        /// <summary>
        /// The id is "wi" followed by the static counter's value at construction: the first
        /// instance gets wi0, the next wi1.
        /// </summary>
        private string id = "wi" + counter++;

        protected internal HeH(Hey kind, bool active, bool sync, NBq connection, NAL context)
        {
            this.kind = kind;
            this.active = active;
            this.context = context;
            this.connection = connection;
            this.sync = sync;
        }

        public Hey QP()
        {
            return kind;
        }

        public NBq T()
        {
            return connection;
        }

        public NAL E()
        {
            return context;
        }

        public String QN()
        {
            return context == null ? id : context.rY();
        }

        public bool Qk()
        {
            return active;
        }

        public bool Qw()
        {
            return sync;
        }

        public string g()
        {
            return connection.Oh();
        }

        public Encoding u()
        {
            if (encoding == null)
            {
                // The encoding is resolved once, by passing the string from connection.Oh() to
                // Encoding.GetEncoding, and then cached. A name GetEncoding does not know throws
                // on the first call.
                encoding = Encoding.GetEncoding(connection.Oh());
            }
            return encoding;
        }

        public void K(string notice)
        {
            // The list is created by the first K call, so m returns null until a notice has been
            // added.
            if (notices == null)
            {
                notices = new LpZ<String>();
            }
            notices.Add(notice);
        }

        public LpZ<String> m()
        {
            return notices;
        }

        public virtual int aM()
        {
            return 0;
        }

        public virtual NGu QG()
        {
            return null;
        }

        public bool H()
        {
            return claimed;
        }

        public void QU()
        {
            claimed = false;
        }

        /// <summary>
        /// Claims the request once. The first call sets claimed, clears active and returns true;
        /// later calls return false until QU resets claimed. QU does not restore active.
        /// </summary>
        public bool W()
        {
            if (H())
            {
                return false;
            }
            else
            {
                claimed = true;
                active = false;
                return true;
            }
        }

        public virtual bool Qt()
        {
            return false;
        }

        public virtual NZy ah()
        {
            return null;
        }

        public virtual NTL ax()
        {
            return null;
        }

        static int counter = 0;
    }
}
