using djo160V;
using System;

namespace djo160V
{
    /// <summary> The main control for TDS Proxy Server. </summary>
    internal class Qjy
    {
        public QjA[] i;
        public Int16 r;
        public Int32 H;
        public string W;
        public long D;
        public Qjd j;
        public QTR S;
        public string O;
        public string cop;
        public long coq;
        public string Q;
        public QjM m;
        public Qjg y;
        public System.DateTime cor;
        public Qjg M;
    }

    /// <summary> Connection object shared by the command handlers of a session. </summary>
    sealed class QjC : QjK
    {
        private QjP session = null;
        private QjZ pendingBatch = null;

        /// <summary> Simple constructor. </summary>
        /// <param name="session">Session object shared by threads.</param>
        public QjC(QjP session)
            : base()
        {
            this.session = session;
        }
        public long Xk()
        {
            long value = this.session.H().D;
            return value;
        }

        /// <summary> Get the collation of the session. </summary>
        public Qjd XD()
        {
            Qjd collation = this.session.H().j;
            return collation;
        }

        /// <summary> Write a packet back to client. </summary>
        public void gS(short packetType, byte[] data, int status)
        {
            this.session.s(packetType, data, status, false);
        }

        /// <summary> Get the ODBC execution context by the name of a data store. </summary>
        public gB XA(string name)
        {
            gB context = this.session.N(name);
            return context;
        }
        public string CZ(QTg statement, bool flag)
        {
            string result = this.session.a(statement, flag);
            return result;
        }
        public bool gk(short packetType, byte[] data, int status)
        {
            bool result = this.session.s(packetType, data, status, true);
            return result;
        }
        public void Xr(QjZ batch)
        {
            // Only one pending batch is kept at a time. Passing null clears it, which is how the
            // statement code signals that no rows are left to send.
            this.pendingBatch = batch;
        }
        public QjZ XM()
        {
            QjZ batch = this.pendingBatch;
            return batch;
        }
        /// <summary>
        /// The statement code checks this to decide whether a completion packet can be sent yet.
        /// While a batch is pending, completion is deferred.
        /// </summary>
        public bool XA()
        {
            bool hasBatch = this.pendingBatch != null;
            return hasBatch;
        }
    }

    /// <summary> Manages the connection options of a session. </summary>
    class QjM
    {		/// <summary> Option list. </summary>
        private QjE[] options;

        /// <summary> Simple constructor. Creates the supported options. </summary>
        public QjM()
            : base()
        {
            options = new QjE[3];
            options[0] = new QjE("NO_BROWSETABLE", Qji.N);
            options[1] = new QjE("XACT_ABORT", Qji.N);
            options[2] = new QjE("COLLATIONNAME", Qji.t((short)128, QTT.m(38735446068L)));
        }

        /// <summary> Change status of options. </summary>
        /// <data> name is the name of option need to change, value is the new status to be set. </data>
        public short s(String name, string value)
        {
            // Names are matched through jRw.P. The first option that matches decides the result,
            // and its type key picks the branch.
            foreach (QjE option in options)
            {
                if (!jRw.P(name, option.s()))
                {
                    continue;
                }
                switch (option.a().cnz)
                {
                    // Only a value of "ON" switches an option on. Null or any other text switches
                    // it off and yields 186 rather than 185.
                    case 104:
                        {
                            bool isOn = Matches(value, "ON");
                            option.P(isOn);
                            return isOn ? (short)185 : (short)186;
                        }
                    // Options of this type key are acknowledged with 249 and their value is left
                    // unchanged.
                    case 231:
                        {
                            return (short)249;
                        }
                    default:
                        throw new QTw(16, QTQ.bH);
                }
            }
            // Reached only when no option matches the name.
            throw new QTw(16, QTQ.bl);
        }

        /// <summary> Get option. </summary>
        /// <data> name is the name of the option. </data>
        public QjE j(string name)
        {
            foreach (QjE option in options)
            {
                if (jRw.P(name, option.s()))
                {
                    return option;
                }
            }
            return null;
        }

        /// <summary> Check if value matches expected. </summary>
        private static bool Matches(string value, string expected)
        {
            return value != null && jRw.P(value, expected);
        }
    }

    /// <summary> Connection option. </summary>
    class QjE
    {
        /// <summary> Name of the option. </summary>
        private string name = null;

        /// <summary> Type key of the option. </summary>
        private Qji key = null;

        /// <summary> Value of the option. </summary>
        private object value = null;

        /// <summary> Simple construtor. </summary>
        /// <data> name is the name of option, key is its type key. </data>
        public QjE(string name, Qji key)
        {
            this.name = name;
            this.key = key;
        }

        /// <summary> Get name. </summary>
        public string s()
        {
            string result = this.name;
            return result;
        }
        /// <summary> Get key object. </summary>
        public Qji a()
        {
            Qji result = this.key;
            return result;
        }
        /// <summary> Get value. </summary>
        public object y()
        {
            object result = this.value;
            return result;
        }

        /// <summary> Set value. </summary>
        /// <data> newValue is the value to be set. </data>
        public void P(object newValue)
        {
            this.value = newValue;
        }

        /// <summary> Judge if the name of this option is the given name. </summary>
        /// <data> other is the name of option to be judged. </data>
        public bool l(string other)
        {
            // This uses exact, case-sensitive Equals, unlike the jRw.P lookup in QjM.
            bool result = this.name.Equals(other);
            return result;
        }
    }

    /// <summary> Server properties list. </summary>
    class Qjg
    {
        private jXi<QjE> properties;
        /// <summary> Simple constructor. </summary>        
        public Qjg()
            : base()
        {
            this.properties = new jXi<QjE>();
        }

        /// <summary> Add a property into list with name and key. </summary>
        /// <data> name is the name of property to be add, key is the key of property. </data>
        public void G(string name, Qji key)
        {
            QjE property = this.t(name);
            // Duplicate names are rejected, so each name appears in the list at most once.
            if (property != null)
            {
                throw new QTw(15, QTQ.RE(name));
            }
            property = new QjE(name, key);
            this.properties.Add(property);
        }

        /// <summary> Set value of a property. </summary>
        /// <data> name is the name of property to be set, value is value to be set. </data>
        public void a(string name, object value)
        {
            QjE property = this.t(name);
            if (property == null)
            {
                // A property must be added with G before a value can be set.
                throw new QTw(15, QTQ.G(name));
            }
            property.P(value);
        }

        /// <summary> Get a property by name. </summary>
        /// <data> name is a name of property. </data>
        public QjE t(string name)
        {
            foreach (QjE property in this.properties)
            {
                if (property.l(name))
                {
                    return property;
                }
            }
            return null;
        }
    }

    /// <summary> Message of log in. </summary>
    sealed class QjF
    {
        /// <summary> Build a message with a user name. </summary>
        /// <data> userName is user name. </data>
        public static string e(string userName)
        {
            string message = "The user '" + userName + "' has successfully logged in.";
            return message;
        }
    }

    /// <summary> List of response tokens. </summary>
    sealed class QjL
    {
        internal static char[] m;

        /// <summary> Add token. </summary>
        /// <data> token is the item to be add. </data>
        public void P(QTX token)
        {
            this.tokens.Add(token);
        }

        /// <summary> Check if all tokens have been sent. </summary>
        public bool N()
        {
            QTX last = GetLastToken();
            // The list counts as complete when its last token exists and has bit 1 of m clear. An
            // empty list is never complete.
            return last != null && (last.N.m & 1) == 0;
        }

        /// <summary> Merge all tokens in the list into one token which will be returned. </summary>
        public QTX V()
        {
            QTX merged = null;
            QjQ buffer = new QjQ();
            QTX last = null;
            jXi<QTX> sorted = SortByType(this.tokens);
            // Tokens are merged in the order they were added. The R counts are summed and the
            // payloads concatenated, and the header fields come from the first token.
            foreach (QTX token in this.tokens)
            {
                if (merged == null)
                {
                    merged = new QTX();
                    merged.N.j = token.N.j;
                    merged.N.b = token.N.b;
                    merged.N.d = 1;
                    merged.N.n = token.N.n;
                }
                merged.N.R += token.N.R;
                try
                {
                    buffer.y(token.a);
                }
                catch (System.IO.IOException ex)
                {
                    throw new QTw(16, jOQ.u(ex));
                }
                // The merged payload is refreshed after each token, so it holds every token
                // appended so far.
                merged.a = buffer.e();
                last = token;
            }
            if (last != null)
            {
                // The final m flags come from the last token, which is what N() inspects.
                merged.N.m = last.N.m;
            }
            // The list is emptied after merging. An empty list returns null.
            this.tokens.Clear();
            return merged;
        }

        /// <summary> Sort the list by type of token. </summary>
        /// <data> list is the list to be sorted. </data>
        private static jXi<QTX> SortByType(jXi<QTX> list)
        {
            jXi<QTX> sorted = new jXi<QTX>();
            sorted.H(list);
            for (int index = 0; index < sorted.V(); index++)
            {
                QTX current = sorted.c(index);
                for (int other = index + 1; other < sorted.V(); other++)
                {
                    QTX candidate = sorted.c(other);
                    // This is a selection-style pass that moves tokens with a smaller d earlier.
                    if (candidate.N.d < current.N.d)
                    {
                        sorted.F(candidate, index);
                        sorted.F(current, other);
                    }
                }
            }
            return sorted;
        }

        /// <summary> Get the last token in the list. </summary>
        private QTX GetLastToken()
        {
            if (this.tokens.V() > 0)
            {
                return tokens.c(tokens.V() - 1);
            }
            return null;
        }
        private jXi<QTX> tokens = new jXi<QTX>();
    }

    /// <summary> ODBC contexts per data store. </summary>
    sealed class QjU
    {
        private Qjy server;
        /// <summary>hash map for caching</summary>
        private jXH<string, gB> contexts = new jXH<string, gB>();

        /// <summary> Simple constructor. </summary>
        public QjU(Qjy server)
        {
            this.server = server;
        }

        /// <summary> Create the odbc context by the name of a data store </summary>
        public gB t(string name)
        {
            // A null name maps to the built-in function store.
            if (name == null)
            {
                name = "DB_BUILD_IN_FUNCTION";
            }
            lock (contexts)
            {
                // Keys are upper-cased, so store names differ from each other only in ways other
                // than case. The lock keeps concurrent callers from creating two contexts for one
                // store.
                string key = name.ToUpper();
                if (contexts.ContainsKey(key))
                {
                    return contexts.P(key);
                }
                gB context = new gB("TDS Remoting ODBC");
                string cacheName = GetCacheName(name);
                // An empty cache name means no configured source matched. The context is then
                // created without preloaded entries.
                if (cacheName != null && cacheName.Length > 0)
                {
                    gs reader = new gs(cacheName);
                    gU entry;
                    while ((entry = reader.V()) != null)
                    {
                        if (entry.Q != null)
                        {
                            context.w(entry.Q, entry.u);
                        }
                    }
                }
                // The context is initialised before it is cached, so callers never receive one
                // that is half set up.
                context.qV();
                contexts.u(key, context);
                return context;
            }
        }
        public void K()
        {
            lock (contexts)
            {
                jXA keys = contexts.N();
                while (keys.YW())
                {
                    string key = (string)keys.Yi();
                    gB context = contexts.P(key);
                    try
                    {
                        // A failure while closing one context is ignored, so the remaining
                        // contexts are still closed and the map is still cleared.
                        context.qf();
                    }
                    catch (System.Exception) {}
                }
                contexts.Clear();
            }
        }

        /// <summary> Get a cache name for the specified data store. </summary>
        private string GetCacheName(string name)
        {
            if (name != null && this.server != null && this.server.i != null)
            {
                foreach (QjA source in this.server.i)
                {
                    if (source != null && jRw.P(name, source.l))
                    {
                        return source.a;
                    }
                }
            }
            // Returns an empty string rather than null when nothing matches.
            return "";
        }
    }

    /// <summary> A list of cursors. </summary>
    sealed class Qjs
    {
        private jXi<QQd> cursors;

        /// <summary> Simple constructor. </summary>
        public Qjs()
            : base()
        {
            cursors = new jXi<QQd>();
        }

        /// <summary> Add a cursor into the list. </summary>
        public void K(QQd cursor)
        {
            cursors.Add(cursor);
        }

        /// <summary>
        ///  Find a cursor in the cursor pool with the specified identity value.
        /// </summary>
        public QQd R(int cursorId)
        {
            // A linear search returns the first cursor with the id, or null.
            foreach (QQd cursor in cursors)
            {
                if (cursor.u() == cursorId)
                {
                    return cursor;
                }
            }
            return null;
        }

        /// <summary> Close all cursors in the list. </summary>
        public void t()
        {
            // Cursors are closed but not removed from the list.
            foreach (QQd cursor in cursors)
            {
                cursor.P();
            }
        }
    }

    /// <summary> Pending batch of rows sent to the client. </summary>
    class QjZ
    {
        /// <summary> ODBC statement. </summary>
        internal QQQ t;
        /// <summary> Column information. </summary>
        internal QQj i;
        /// <summary> Number of rows sent. </summary>
        internal int X;
        internal QjQ p;

        /// <summary> Simple constructor. </summary>        
        public QjZ(QQQ statement, QQj rows, int rowCount)
        {
            this.X = rowCount;
            this.i = rows;
            this.t = statement;
            this.p = new QjQ();
        }

        /// <summary> Finish the batch and report the number of rows to the client. </summary>
        public void l(QjK connection)
        {
            // Sends the completion for the total number of rows delivered through the batch, using
            // command 193.
            this.t.p(connection, this.p, 193, this.X);
        }

        /// <summary> Accumulate the specified value to number of rows. </summary>
        /// <data> count = The value to be added. </data>       
        public void K(int count)
        {
            // The count is accumulated because each resumed send reports only the rows it sent
            // itself.
            this.X += count;
        }

        /// <summary> Continue sending the rows of the batch to the client. </summary>
        public void F(QjK connection)
        {
            this.t.W(connection, this.i, this.p, true);
        }
    }
}
