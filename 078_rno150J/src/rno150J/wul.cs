/*
 * Runs a multi-connection TCP server. XMZ accepts sockets while under a connection limit and
 * builds a connection object for each one. It copies its own settings into that object, stores it
 * in C under a decimal id made from the socket's hash code, and starts it on a thread-pool worker.
 * Connection callbacks return through public methods that forward to an owner-supplied listener,
 * and those methods drop entries from C on failed connect or disconnect. XSp adds a MySQL-style
 * layer with databases, user grants, settings and a separate event sink. XSe is a fixed four-entry
 * character-set table used to encode and decode text, and XSO is a name-to-values attribute store
 * whose index-based members throw.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;

namespace rno150J
{
    internal class XMZ : XMS
    {
        #region Class Variables
        
        /// <summary>
        /// Connection limit. RC and RB compare C.Count against it, and f and A write and read it
        /// under lock Y.
        /// </summary>
        protected internal int u = 100000;
        /// <summary>
        /// Incremented in r when a connection reports code 0, decremented in v on disconnect, and
        /// reset to 0 at the end of RV.
        /// </summary>
        protected internal int cjy = 0;
        /// <summary>
        /// Reentry guard for RV. It is set under lock Y and cleared in RV's finally block, so a
        /// failed shutdown can be retried.
        /// </summary>
        private bool closing = false;
        /// <summary>
        /// Backing value for Ra and VZ. RB copies it into every new connection through Ra(VZ()).
        /// </summary>
        protected internal bool cka = false;
        /// <summary>
        /// Set only when the owner is a pOA. It receives the j and L callbacks instead of the
        /// listener.
        /// </summary>
        protected internal pOA J = null;
        /// <summary>
        /// A single instance handed to every XMY built in eF through Ex, so all connections share
        /// it.
        /// </summary>
        protected pCp O = new pCp();
        /// <summary>
        /// Live connections keyed by id. RB adds entries, r removes them on a nonzero code, v
        /// removes them on disconnect, and RV waits until the dictionary is empty.
        /// </summary>
        public XFA C = new XFA();
        /// <summary>
        /// Returned by w and copied into each new connection through El.
        /// </summary>
        private byte[] eol = XTp.l;
        private bool lineMode = false;
        /// <summary>
        /// Copied into each new connection through CR. Set it through i(int) so that cig is updated
        /// too.
        /// </summary>
        private int timeout = 0;
        /// <summary>
        /// Copied into each new connection through EK. Both MaxLineLength and DefaultMaxLineLength
        /// in CC read and write it.
        /// </summary>
        private int maxLineLength = 2048;
        /// <summary>
        /// Set only when the owner is a pOC. It is the target of aO, aZ, E, tI, Q(string) and ta,
        /// and each of those does nothing while it is null.
        /// </summary>
        private pOC listener = null;
		
		#endregion

        #region Methods
        
		/// <summary>
		/// The owner is checked against pOC and pOA separately, so one owner may fill both listener
		/// and J. For a pOA owner, base.i(false) and cjn = true are set as well.
		/// </summary>
		public XMZ(object owner, object context):base(owner, context)
		{
			if (owner is pOC)
			{
				listener = (pOC) owner;
			}
			CR(0);
			if (XTJ.S() >= 6)
			{
				EN(16384);
				Ei(16384);
			}
			m = false;
			base.J = true;
			if (owner is pOA)
			{
				J = (pOA) owner;
				base.i(false);
				cjn = true;
			}
		}
		
		/// <summary>
		/// Turning on while the XTp Q flag is false first runs the full RV shutdown, then hands the
		/// value to the base.
		/// </summary>
		public override void CV(bool value)
		{
			if (value && !((XTp) this).Q)
			{
				RV();
			}
			base.CV(value);
		}

        public void c(object connectionId)
		{
			// X throws XTv 126 for an unknown id, so this fails before ER is reached.
			X(connectionId).ER(false);
		}
		
		public void v()
		{
			RV();
		}
		
		/// <summary>
		/// Shuts down in two phases. Under lock Y it checks and sets closing, then calls
		/// base.c(false) and ignores XTv. Outside the lock it closes every connection and waits for
		/// C to empty. A second RV that arrives while closing is set returns at once.
		/// </summary>
		public virtual void RV()
		{
            lock (this.Y)
            {
                if (closing)
                {
                    return;
                }
                
                closing = true;
                try
                {
                    base.c(false);
                }
                catch (XTv)
                {}
            }
			
			// This phase runs after lock Y is released, so connection callbacks that take Y, such
			// as X, can still proceed while connections close.
			try
			{
				// Enumerates a clone because closing a connection can remove it from C, which
				// would break enumeration of the live dictionary.
				IEnumerator keys = XTH.G((XFA) C.Clone());
				while (keys.MoveNext())
				{
					object connectionId = keys.Current;
					// An earlier close in this loop may already have removed this id, so it is
					// checked again before X, which would throw for a missing id.
					if (C.ContainsKey(connectionId))
					{
						X(connectionId).c(false, false);
					}
				}
				// Lv is called repeatedly until XTH.o reports an empty C, that is, until every
				// connection has removed itself through r or v.
				while (XTH.o(C) > 0)
				{
					Lv();
				}
				cjy = 0;
			}
			finally
			{
				closing = false;
			}
		}
		
		public override void Ra(bool value)
		{
			cka = value;
		}
		
		public override bool VZ()
		{
			return cka;
		}

        /// <summary>
        /// Handles one config key. When config.G() is true the current value is returned as a
        /// string; otherwise the new value is read as int (A), string (f) or bool (X) and "" is
        /// returned. Example: a get of MaxConnections with u = 100000 returns "100000". Keys not
        /// listed fall through to base.CC.
        /// </summary>
        protected internal override String CC(XTN config)
		{
			if (config.i("MaxConnections"))
			{
				if (config.G())
				{
					return string.Concat(A());
				}
				
				f(config.A());
			}
			else if (config.i("MaxLineLength") || config.i("DefaultMaxLineLength"))
			{
				if (config.G())
				{
					return string.Concat(this.p());
				}
				
				v(config.A());
			}
			else if (config.i("SSLProvider"))
			{
				if (config.G())
				{
					// A null provider is reported as an empty string rather than null.
					return VP() ?? "";
				}
					
				Vd(config.f());
			}
			else if (config.i("SSLCipherStrength"))
			{
				if (config.G())
				{
					return string.Concat(VY());
				}
				
				VO(config.A());
			}
			else if (config.i("SSLEnabledProtocols"))
			{
				if (config.G())
				{
					return string.Concat(Vd());
				}
				
				VZ(config.A());
			}
			else if (config.i("SSLSecurityFlags"))
			{
				if (config.G())
				{
					return string.Concat(VO());
				}
				
				RI(config.A());
			}
			else if (config.i("SSLClientMode"))
			{
                if (config.G())
                {
                    return string.Concat(RI());
                }

                // SSLClientMode is stored on the base through i(bool), not in a field here.
                base.i(config.X());
			}
			else
			{
				return base.CC(config);
			}

            return "";
		}

        public byte[] w()
		{
			return eol;
		}
		
		public bool i()
		{
			return lineMode;
		}
		
		public int X()
		{
			return timeout;
		}
		
		/// <summary>
		/// Stores the timeout and passes true to cig.NC only for a positive value. For example,
		/// i(30) gives NC(true), while i(0) or i(-1) gives NC(false).
		/// </summary>
		public virtual void i(int value)
		{
			timeout = value;
			cig.NC(value > 0);
		}
		
		public int p()
		{
			return maxLineLength;
		}
		
		public void v(int value)
		{
			maxLineLength = value;
		}

        /// <summary>
        /// True while fewer than u connections are held.
        /// </summary>
        protected internal override bool RC()
		{
			return C.Count < u;
		}

        /// <summary>
        /// Decides whether to accept a socket. The one-element array acts as an out flag: it starts
        /// as "below the limit", and aO may overwrite it. With u = 2 and two live connections it
        /// starts false, and a listener can still set it true. On accept, a connection is built,
        /// given every server setting, registered in C and started on the thread pool. The final
        /// flag is returned.
        /// </summary>
        protected internal override bool RB(System.Net.Sockets.Socket socket)
		{
			bool[] accept;
			bool[] initial = new [] {C.Count < u};
			accept = initial;
			aO(XTH.u(socket), XTH.A(socket), accept);
			if (accept[0])
			{
				// The id is the socket's hash code written in decimal, such as "46104728". The
				// callbacks cast ids back to string.
				string connectionId = string.Concat(socket.GetHashCode());
				XMR connection = this.eF(socket, connectionId);
				connection.D(false);
				connection.CR(X());
				connection.El(w());
				connection.A(this.i());
				connection.EK(this.p());
				connection.ET(rM());
				connection.Ev(rX());
				connection.EW(ro());
				connection.Ei(rh());
				connection.EN(rY());
				connection.K(this.N());
				connection.S(((XMR) this).r());
				connection.Vd(VP());
				connection.VO(VY());
				connection.G(E());
				connection.VZ(Vd());
				connection.RI(VO());
				connection.v(this.b());
				connection.N(base.i());
				connection.Vd(VP());
				connection.i(false);
				connection.Rt(Rt());
				connection.Ra(VZ());
				// Registered before the worker is queued, because r, v and X only act on ids
				// already present in C.
				XTH.c((IDictionary) C, connectionId, connection);
                ThreadPool.QueueUserWorkItem(new WaitCallback(j), connection);
			}
			return accept[0];
		}

        /// <summary>
        /// Runs on a thread-pool worker. It starts the connection with c(true, false) while holding
        /// that connection's own sync object from XTp.j(), not the server's lock Y.
        /// </summary>
        protected internal virtual void j(Object state)
        {
            XMY connection = (XMY) state;
            Object sync = ((XTp) connection).j();
            lock (sync)
            {
                connection.c(true, false);
            }
        }

        /// <summary>
        /// Default factory. The new XMY shares the server's lock Y and the O instance. XSp
        /// overrides this.
        /// </summary>
        protected internal virtual XMR eF(System.Net.Sockets.Socket socket, String connectionId)
        {
            XMY created = new XMY(this, socket, this.Y, connectionId);
            created.Ex(this.O);
            XMR connection = created;
            return connection;
        }

        public void f(int value)
        {
            lock (this.Y)
            {
                u = value;
            }
        }
		
		public int A()
		{
			int value;
			lock (this.Y)
			{
				value = u;
			}
			return value;
		}
		
		public XFA T()
		{
			return C;
		}

        /// <summary>
        /// Looks up an id under lock Y and throws XTv with code 126, "Invalid connectionID.", when
        /// it is absent.
        /// </summary>
        protected internal XMR X(Object connectionId)
        {
            Object found = null;
            lock (this.Y)
            {
                found = XTH.l((IDictionary) C, connectionId);
            }
            if (found == null)
            {
                throw new XTv(126, "Invalid connectionID.");
            }
            XMR connection = (XMR) found;
            return connection;
        }

        /// <summary>
        /// Default accept hook. With no listener, the flag stays as RB set it, which is the
        /// connection-limit check.
        /// </summary>
        protected internal virtual void aO(String remoteHost, int remotePort, bool[] accept)
        {
            if (listener != null)
            {
                listener.a(remoteHost, remotePort, accept);
            }
        }

        /// <summary>
        /// Reports a connect result. Ids not in C are ignored. Code 0 increments cjy. A nonzero
        /// code removes the entry after notifying, and C is checked again because the handler of aZ
        /// may already have removed it.
        /// </summary>
        public void r(Object connectionId, int code, String description)
        {
            if (C.ContainsKey(connectionId))
            {
                if (code == 0)
                {
                    cjy++;
                }
                aZ((String) connectionId, code, description);
                if (code != 0 && C.ContainsKey(connectionId))
                {
                    C.A(connectionId);
                }
            }
        }

        protected internal virtual void aZ(String connectionId, int code, String description)
        {
            if (listener != null)
            {
                listener.I(connectionId, code, description);
            }
        }

        public void Q(Object connectionId, byte[] data, bool complete)
        {
            E((String) connectionId, data, complete);
        }

        protected internal virtual void E(String connectionId, byte[] data, bool complete)
        {
            if (listener != null)
            {
                listener.t(connectionId, data, complete);
            }
        }

        /// <summary>
        /// Disconnect: notifies through tI first, then decrements cjy and removes the entry. A
        /// repeated call for the same id finds nothing and does nothing.
        /// </summary>
        public void v(Object connectionId, int code, String description)
        {
            if (C.ContainsKey(connectionId))
            {
                tI((String) connectionId, code, description);
                cjy--;
                C.A(connectionId);
            }
        }

        protected internal virtual void tI(String connectionId, int code, String description)
        {
            if (listener != null)
            {
                listener.n(connectionId, code, description);
            }
        }

        /// <summary>
        /// The object id is cast to string, so an id of another type throws InvalidCastException.
        /// </summary>
        public void G(Object connectionId)
        {
            Q((String) connectionId);
        }

        public virtual void Q(String connectionId)
        {
            if (listener != null)
            {
                listener.P(connectionId);
            }
        }

        public void K(Object connectionId, int code, String message)
        {
            ta((String) connectionId, code, message);
        }

        /// <summary>
        /// Sends the listener a single string made of the id, ": " and the message. The code is
        /// passed separately.
        /// </summary>
        protected internal virtual void ta(String connectionId, int code, String message)
        {
            if (listener != null)
            {
                listener.P(code, connectionId + ": " + message);
            }
        }

        /// <summary>
        /// Goes to J, the pOA owner, not to listener.
        /// </summary>
        public virtual void j(Object connectionId, String message)
        {
            if (J != null)
            {
                J.T((String) connectionId, message);
            }
        }

        /// <summary>
        /// The one-element accept array is passed through so J can set the decision in place.
        /// </summary>
        public virtual void L(Object connectionId, byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept)
        {
            if (J != null)
            {
                J.o((String) connectionId, certEncoded, certSubject, certIssuer, status, accept);
            }
        }
        #endregion
    }

    /// <summary>
    /// Only for a pOF owner: stores it and calls N(0), ignoring any XTv that N throws.
    /// </summary>
    internal class XSX : XMZ, XSW
	{
        private pOF handler;

        public XSX(object owner, object context)
            : base(owner, context)
        {
			if (owner is pOF)
			{
				handler = (pOF) owner;
				try
				{
					this.N(0);
				}
				catch (XTv)
				{}
			}
		}
    }

    /// <summary>
    /// MySQL-style server. Subclasses must supply eJ to build each connection. Its database list,
    /// grants and settings are read by the connection code through H, b(user), u(user), c() and
    /// l().
    /// </summary>
    internal abstract class XSp : XSX
    {
        /// <summary>
        /// Event sink, set when the owner is an XSq. It replaces the listener as the target of the
        /// overridden hooks.
        /// </summary>
        private XSq events;
        private XFW<XMv> databases;
        /// <summary>
        /// Stays null until the first j(user, password) call, and b(user) returns null while it is
        /// null.
        /// </summary>
        private XFW<pWC> grants;
        /// <summary>
        /// Last value seen by v(string, int). Starting at -1 means any first value other than -1
        /// counts as a change.
        /// </summary>
        private int version;
        private bool started;
        private bool internalDataTrace;
        private pWJ settings;
        private bool enableTransactions;
        private bool enableGrant;
        internal abstract XMM eJ(System.Net.Sockets.Socket socket, string connectionId);
        /// <summary>
        /// Holds only the connections whose D(IsSslRequired()) returned true in eF. This is
        /// separate from C, and v(string, int) walks it.
        /// </summary>
        private XFA connections = new XFA();

        /// <summary>
        /// The XSX constructor runs first, so for a pOF owner N(0) is replaced here by N(2).
        /// </summary>
        protected internal XSp(Object owner, Object context)
            : base(owner, context)
        {
            if (owner is XSq)
            {
                this.events = (XSq) owner;
            }
            databases = new XFW<XMv>();
            grants = null;
            version = -1;
            this.started = false;
            internalDataTrace = false;
            settings = new pWJ(this);
            enableTransactions = false;
            enableGrant = false;
            this.N(2);
        }

        public pWJ c()
        {
            pWJ result = settings;
            return result;
        }

        public bool l()
        {
            bool result = enableTransactions;
            return result;
        }

        /// <summary>
        /// Linear search that skips null entries and returns the first database whose name matches
        /// by XFY.i, or null.
        /// </summary>
        public XMv H(string name)
        {
            if (databases != null)
            {
                for (int i = 0; i < databases.b(); i++)
                {
                    XMv database = databases.G(i);
                    if (database != null && XFY.i(name, database.l()))
                    {
                        XMv result = database;
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the value of a named database. An unknown name is ignored without error.
        /// </summary>
        public void b(string name, string value)
        {
            XMv database = H(name);
            if (database != null)
            {
                database.j(value);
            }
        }

        /// <summary>
        /// Creates the grant list on first use and adds a grant for host "%" with the password run
        /// through pWC.i. Adding the same user again appends a second grant, and b(user) returns
        /// the first one.
        /// </summary>
        public void j(String user, String password)
        {
            if (grants == null)
            {
                grants = new XFW<pWC>();
            }
            pWC grant = new pWC("%", user, pWC.i(password));
            grants.Add(grant);
        }

        /// <summary>
        /// Rejects a null or empty name and a name that H already finds, throwing XTv in both
        /// cases.
        /// </summary>
        public void r(string name, string value)
        {
            if (name == null || name == "")
            {
                throw new XTv(XSY.p("The database name cannot be empty."));
            }
            if (H(name) != null)
            {
                 throw new XTv(XSY.p("The database '{0}' already exists.", name));
            }
            XMv database = new XMv(name, value);
            databases.Add(database);
        }

        /// <summary>
        /// Starts at most once. started is set only after c(true) succeeds, so a failed start can
        /// be retried, and RV resets it so the server can be started again. A failure is rethrown
        /// as a new XTv built from XTv.c(ex).
        /// </summary>
        public void G()
        {
            if (!this.started)
            {
                try
                {
                    ((XMS) this).c(true);
                    this.started = true;
                }
                catch (XTv ex)
                {
                    throw new XTv(XTv.c(ex));
                }
            }
        }

        /// <summary>
        /// Adds server keys before those handled by XMZ. Keys that settings.u recognizes are passed
        /// to settings.i with the value string, and any remaining key goes to base.CC.
        /// </summary>
        protected internal override string CC(XTN config)
        {
            if (config.i("InternalDataTrace"))
            {
                if (config.G())
                {
                    return string.Concat(internalDataTrace);
                }

                internalDataTrace = config.X();
            }
            else if (config.i("EnableTransactions"))
			{
                if (config.G())
                {
                    return string.Concat(enableTransactions);
                }

                enableTransactions = config.X();
			}
			else if (config.i("RequireSSL"))
			{
                if (config.G())
                {
                    // A get of RequireSSL reports whether a certificate is currently set through
                    // Rt.
                    return string.Concat(IsSslRequired());
                }
					
				// RequireSSL=false clears the certificate; true keeps the one that is set.
				if (!config.X())
					Rt(null);
			}
			else if (config.i("EnableGrant"))
			{
                if (config.G())
                {
                    return string.Concat(enableGrant);
                }
					
				enableGrant = config.X();
			}
            else if (settings.u(config.w()))
            {
                settings.i(config.w(), config.f());
            }
            else
            {
                return base.CC(config);
            }

            return "";
        }

        /// <summary>
        /// Returns the first grant whose user matches, scanning under lock Y. It returns null when
        /// no grants exist or XUG.DB(user) is true.
        /// </summary>
        internal pWC b(String user)
		{
			if (grants != null && !XUG.DB(user))
			{
				lock (Y)
				{
					foreach (pWC grant in grants)
					{
						if (XFY.i(user, grant.f()))
						{
							pWC result = grant;
                            return result;
						}
				    }
				}
			}
			return null;
		}
		
		/// <summary>
		/// Always returns a new list, never null. When enableGrant is on, only databases whose
		/// A(user) is true are included; otherwise all are. The list is empty when XUG.DB(user) is
		/// true.
		/// </summary>
		internal XFW<XMv> u(String user)
		{
			XFW<XMv> list = new XFW<XMv>();
			if (databases != null && !XUG.DB(user))
			{
				lock (this.Y)
				{
					foreach (XMv database in this.databases)
					{
						if (enableGrant && !database.A(user))
						{
							continue;
						}
						list.Add(database);
					}
				}
			}
			XFW<XMv> result = list;
			return result;
		}

        /// <summary>
        /// Default login check accepts every login. Subclasses override it to refuse.
        /// </summary>
        public virtual void J(String connectionId, String user, String password, String database, String host, bool[] accept)
        {
            accept[0] = true;
        }

        protected internal override void aZ(String connectionId, int code, String description)
        {
            if (this.events != null)
            {
                this.events.tt(connectionId, code, description);
            }
        }

        /// <summary>
        /// Sets the flag true before the event, so RB's connection-limit check is replaced here.
        /// Only the event sink can veto the socket.
        /// </summary>
        protected internal override void aO(String remoteHost, int remotePort, bool[] accept)
        {
            accept[0] = true;
            if (this.events != null)
            {
                this.events.tB(remoteHost, remotePort, accept);
            }
        }

        protected internal override void tI(String connectionId, int code, String description)
        {
            if (this.events != null)
            {
                this.events.tn(connectionId, code, description);
            }
        }

        protected internal override void ta(String connectionId, int code, String message)
        {
            if (this.events != null)
            {
                this.events.te(connectionId, code, message);
            }
        }

        protected internal void o(String connectionId, byte[] data)
        {
            if (this.events != null)
            {
                this.events.eU(connectionId, data);
            }
        }

        protected internal void E(String connectionId, byte[] data)
        {
            if (this.events != null)
            {
                this.events.eg(connectionId, data);
            }
        }

        /// <summary>
        /// Traces a message at level 3. Direction 0 adds "Request: ", 1 adds "Response: ", and any
        /// other value leaves it unprefixed. Example: Q("7", 1, "OK") calls V(3, "7", 0, "Response:
        /// OK", null, null).
        /// </summary>
        public void Q(String connectionId, int direction, String message)
        {
            if (this.events != null)
            {
                if (direction == 0)
                {
                    message = "Request: " + message;
                }
                else if (direction == 1)
                {
                    message = "Response: " + message;
                }
                this.events.V(3, connectionId, 0, message, null, null);
            }
        }

        /// <summary>
        /// The event is raised while holding lock Y, so handlers run with that lock held.
        /// </summary>
        public virtual void m(String connectionId, String user, String detail)
        {
            lock (this.Y)
            {
                if (this.events != null)
                {
                    this.events.th(connectionId, user, detail);
                }
            }
        }

        public override void L(Object connectionId, byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept)
        {
            if (this.events != null)
            {
                this.events.C(connectionId as String, certEncoded, certSubject, certIssuer, status, accept);
            }
        }

        /// <summary>
        /// Builds the connection through eJ and tracks it in connections only when
        /// D(IsSslRequired()) returns true. The created connection is returned either way, so RB
        /// still registers it in C.
        /// </summary>
        protected internal override XMR eF(System.Net.Sockets.Socket socket, String connectionId)
        {
            XMM created = eJ(socket, connectionId);
            if (created.D(IsSslRequired()))
            {
                connections.v(connectionId, created);
            }
            XMM connection = created;
            return connection;
        }

        public override void RV()
        {
            base.RV();
            lock (this.Y)
            {
                this.started = false;
            }
        }

        /// <summary>
        /// Notifies both sides: base.ta sends to the listener, and te goes to the event sink.
        /// </summary>
        public void N(string connectionId, int code, string message)
        {
            base.ta(connectionId, code, message);
            if (this.events != null)
            {
                this.events.te(connectionId, code, message);
            }
        }

        /// <summary>
        /// An XSR response becomes an error event with its code and message. With InternalDataTrace
        /// on, an XST result set is traced as its non-null rows, each followed by CRLF, and XSl or
        /// XSU responses are traced as "OK". Example: rows "a" and "b" give "Response: a\r\nb\r\n".
        /// An empty result set traces nothing.
        /// </summary>
        public void D(string connectionId, Object response)
        {
            if (response is XSR)
            {
                ta(connectionId, ((XSR) response).u(), ((XSR) response).A());
            }
            if (internalDataTrace)
            {
                if (response is XST)
                {
                    XST resultSet = (XST) response;
                    XAZ rows = resultSet.u();
                    XOW text = new XOW();
                    if (rows != null)
                    {
                        for (int i = 0; i < rows.c(); i++)
                        {
                            Object row = rows.K(i);
                            if (row != null)
                            {
                                text.CB(row.ToString()).CB("\r\n");
                            }
                        }
                    }
                    if (text.j() > 0)
                    {
                        Q(connectionId, 1, text.ToString());
                    }
                }
                else if (response is XSl)
                {
                    Q(connectionId, 1, "OK");
                }
                else if (response is XSU)
                {
                    Q(connectionId, 1, "OK");
                }
            }
        }

        /// <summary>
        /// Records a new version value and calls hA on every tracked connection except the caller.
        /// Example: version 3 and v("x", 4) set 4 and notify all other connections; a following
        /// v("y", 4) does nothing.
        /// </summary>
        internal void v(string connectionId, int value)
        {
            XFG enumerator;
            string key;
            if (value != version)
            {
                version = value;
                enumerator = connections.i();
                while (enumerator.Ld())
                {
                    key = (string) enumerator.LY();
                    if (!key.Equals(connectionId))
                    {
                        ((XMM) connections.j(key)).hA();
                    }
                }
            }
        }

        /// <summary>
        /// SSL counts as required exactly when a certificate is set through Rt.
        /// </summary>
        private bool IsSslRequired()
        {
            bool result = Rt() != null;
            return result;
        }
    }

    /// <summary>
    /// CharacterSet.
    /// </summary>
    internal sealed class XSe
    {
        private int id;
        private int minBytesPerChar;
        private int maxBytesPerChar;
        private string name;
        private string collation;
        private string description;
        private bool isDefault;
        private bool isCompiled;
        private string netEncoding;
        private string altEncoding;
        /// <summary>
        /// Allocated zero-filled with the given length in the constructor. y hands out this same
        /// array.
        /// </summary>
        private byte[] charBoundary;

        /// <summary>
        /// CharacterSet.
        /// </summary>
        private XSe(int id, string name, string collation, bool isDefault, bool isCompiled, int minBytesPerChar, string netEncoding, string altEncoding, int boundaryLength, string description, int maxBytesPerChar)
        {
            this.id = id;
            this.name = name;
            this.collation = collation;
            this.isDefault = isDefault;
            this.isCompiled = isCompiled;
            this.minBytesPerChar = minBytesPerChar;
            this.netEncoding = netEncoding;
            this.altEncoding = altEncoding;
            charBoundary = new byte[boundaryLength];
            this.description = description;
            this.maxBytesPerChar = maxBytesPerChar;
        }

        public int K()
        {
            return id;
        }

        public string p()
        {
            return name;
        }

        public string E()
        {
            return collation;
        }

        public bool v()
        {
            return isDefault;
        }

        public bool G()
        {
            return isCompiled;
        }

        public int N()
        {
            return minBytesPerChar;
        }

        public string f()
        {
            return description;
        }

        public int w()
        {
            return maxBytesPerChar;
        }

        /// <summary>
        /// Gets the character boundary buffer of a character set.
        /// </summary>
        public static byte[] y(int csIndex)
        {
            XSe charset = K(csIndex);
            if (charset != null)
            {
                return charset.charBoundary;
            }
            else
            {
                return new byte[1];
            }
        }

        /// <summary>
        /// Gets the .NET encoding name of a character set.
        /// </summary>
        public static string T(int csIndex)
        {
            // Returns null both for an unknown id and for the binary entry, whose .NET encoding is
            // null.
            XSe charset = K(csIndex);
            if (charset != null)
            {
                return charset.netEncoding;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// First-match search over table e by name using XFY.i. Returns null when nothing matches.
        /// </summary>
        public static XSe D(string charsetName)
        {
            for (int i = 0; i < e.Length; i++)
            {
                XSe charset = e[i];
                if (XFY.i(charsetName, charset.p()))
                {
                    XSe result = charset;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as D, but over collation names.
        /// </summary>
        public static XSe c(string collationName)
        {
            for (int i = 0; i < e.Length; i++)
            {
                XSe charset = e[i];
                if (XFY.i(collationName, charset.E()))
                {
                    XSe result = charset;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Exact match on the numeric id. Example: 33 returns the utf8 entry, and 99 returns null.
        /// </summary>
        public static XSe K(int charsetId)
        {
            for (int i = 0; i < e.Length; i++)
            {
                XSe charset = e[i];
                if (charsetId == charset.id)
                {
                    XSe result = charset;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// DecodeWithCsName.
        /// </summary>
        public static string K(byte[] buf, int csIndex)
        {
            // A null buffer gives "". An unknown or binary id decodes as "utf8". If decoding with
            // that name throws, it is retried with a null encoding name.
            string str;
            if (buf == null)
            {
                str = "";
            }
            else
            {               
                str = T(csIndex);
                if (str == null)
                {
                    str = "utf8";
                }
                try
                {
                    return XTK.aG(buf, str);
                }
                catch (Exception)
                {
                    return XTK.aG(buf, null);
                }
            }

            return str;
        }

        /// <summary>
        /// EncodeWithCSName.
        /// </summary>
        public static byte[] p(string str, int csIndex)
        {
            // A null string gives an empty array, and any encoding failure also gives an empty
            // array rather than an exception. An unknown or binary id encodes as "utf8".
            if (str == null)
            {
                return new byte[0];
            }
                        
            string str2 = T(csIndex);
            if (str2 == null)
            {
                str2 = "utf8";
            }
            try
            {
                return XTK.oR(str, str2);
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// The only instances, since the constructor is private. The columns are id, name,
        /// collation, default flag, compiled flag, minimum bytes per character, .NET encoding,
        /// alternate encoding, boundary length, description and maximum bytes per character. Ids
        /// and names are unique, so the first-match lookups are unambiguous.
        /// </summary>
        public static XSe[] e = new[]
        {
            new XSe(33, "utf8", "utf8_general_ci", true, true, 1, "utf-8", "utf-8", 1, "UTF-8 Unicode", 3),
            new XSe(8, "latin1", "latin1_swedish_ci", true, true, 1, "latin1", "latin1", 1, "cp1252 West European", 1),
            new XSe(24, "gb2312", "gb2312_chinese_ci", true, true, 1, "gb2312", "gb2312", 1, "GB2312 Simplified Chinese", 2),
            new XSe(63, "binary", "binary", true, true, 1, null, null, 1, "Binary", 1)
        };
    }

    internal class XSJ
    {
        private int length;
        private byte sequence;

        public XSJ()
        {
            Reset();
        }

        private void Reset()
        {
            length = 0;
            sequence = 0;
        }

        /// <summary>
        /// Stores the packet length and sequence. The cast keeps only the low 8 bits of the
        /// sequence. The status returned is always 0.
        /// </summary>
        public int o(pWW packet)
        {
            int status = 0;
            length = packet.D();
            sequence = (byte) packet.T();
            int result = status;
            return result;
        }
    }

    internal class XSC
    {
        #region Constructor
        public XSC()
        {
        }
        #endregion

        #region Constants
        public static long t = 1073741824L;
        public static string R = "mysql_native_password";
        public static string a = "mysql_clear_password";
        public static string o = "mysql_old_password";
        public static string K = "authentication_windows_client";
        public static string B = "auth_test_plugin";
        public static short O = 16;
        #endregion
    }

    internal sealed class XSA
    {
        #region Constructor
        public XSA()
        {
        }
        #endregion

        #region Constants
        public static string b = "EvdeFen MySQL Remoting";
        public static string H = "5.0.0";
        public static string A = "utf8";
        #endregion
    }

    /// <summary>
    /// Exception that carries an integer code next to its message. j returns the code.
    /// </summary>
    internal sealed class XSF : Exception
    {
        private int code;

        public XSF(int code, string message)
            : base(message)
        {
            this.code = code;
        }

        public int j()
        {
            int result = code;
            return result;
        }
    }

    internal sealed class XSO : XCW
    {
        /// <summary>
        /// Maps a lowercased attribute name to its list of values. Every name-based member
        /// lowercases first, so lookups ignore case.
        /// </summary>
        private XFF<string, XFW<string>> attributes = new XFF<string, XFW<string>>();

        public XSO()
	    {
        }

        /// <summary>
        /// Always returns null, whatever the name.
        /// </summary>
        public String Lg(String name)
        {
            String value = null;
            return value;
        }

	    public void ea(String name, String value)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

        public String LP(String name)
        {
            String value = et(name, 0);

            return value;
        }

        /// <summary>
        /// Returns "" when the name is absent or its list is empty. Otherwise the index goes to G
        /// without a range check here.
        /// </summary>
        public String et(String name, Int32 index)
        {
            name = name.ToLower();
            if (this.attributes.ContainsKey(name) == true) {
                XFW<String> array = this.attributes.c(name);
                if(array != null && array.b() > 0)
                {
                    return array.G(index);
                }
            }

            return "";
        }

	    /// <summary>
	    /// Returns the number of distinct names. The name argument is not used.
	    /// </summary>
	    public Int32 LY(String name)
	    {
            Int32 count = this.attributes.E();

		    return count;
	    }

        public String[] Ls()
	    {
		    String[] strArray = this.Ld("");
		    return strArray;
	    }

        /// <summary>
        /// Returns every stored name, in lowercase form. The name argument is not used.
        /// </summary>
        public String[] Ld(String name)
        {
            XFW<String> names = new XFW<String>();
            XFG enumerator = this.attributes.T();
            while (enumerator.Ld() == true)
            {
                names.Add((String) enumerator.LY());
            }

            String[] strArray = (String[]) names.ToArray(typeof(String));

            return strArray;
        }

	    /// <summary>
	    /// Writes at index 0, replacing the first value when one exists and appending otherwise.
	    /// </summary>
	    public void en(String name, String value)
        {
            this.aU(name, value, 0);
        }

        public void ee(String name, String value)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

        /// <summary>
        /// Creates the list on first use. An index inside the list replaces that slot, and any
        /// other index, including -1 or one past the end, appends. Example: with ["a"] stored,
        /// aU("X", "b", 5) gives ["a", "b"].
        /// </summary>
        public void aU(String name, String value, Int32 index)
        {
            name = name.ToLower();
            XFW<String> array = null;
            if (this.attributes.ContainsKey(name) == true) {
                array = this.attributes.c(name);
            }

            if (array == null)
            {
                array = new XFW<String>();
                this.attributes.c(name, array);
            }

            if(index > -1 && index < array.b())
            {
                array[index] = value;
            }
            else
            {
                array.Add(value);
            }
        }

        /// <summary>
        /// Clears every attribute, whatever name is passed.
        /// </summary>
        public void LO(String name)
        {
            this.attributes.Clear();
        }

        /// <summary>
        /// Replaces all attributes with those of values, wrapping each source list in a new XFW.
        /// Null values leaves the store empty, and a non-XSO argument fails at the cast after the
        /// clear.
        /// </summary>
        public void LZ(XCW values)
        {
            this.LO("");
            XSO attrs = (XSO) values;
            if (attrs != null)
            {
                XFG enumerator = attrs.attributes.T();
                while (enumerator.Ld() == true)
                {
                    String key = (String) enumerator.LY();
                    XFW<String> array = attrs.attributes.c(key);
                    this.attributes.c(key, new XFW<String>(array));
                }
            }
        }

        public void CI(bool flag)
        {
        }

        /// <summary>
        /// Always reports false. CI above accepts a flag but stores nothing.
        /// </summary>
        public bool LF()
        {
            bool flag = false;

            return flag;
        }

        public Hashtable LJ()
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

	    public void Ca(Hashtable ht)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

        public Int32 Ct(String name)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

        public ArrayList LU()
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

	    public void Cn(ArrayList names)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

	    public void eh(String attrID, ArrayList vals)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

        public String LP(Int32 nAttrID)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

	    public String et(Int32 nAttrID, Int32 index)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }

        public Int32 LY(Int32 nAttrID)
        {
            throw new XeW("MySqlDataItem", "Not supported.");
        }
    }
}
