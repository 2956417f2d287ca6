namespace ruo240C
{
    using System;
    internal sealed class KCO : KWx, KCt, Gd
    {
        protected internal KsH F;
        protected internal tU dka;
        protected internal RG m;
        /// <summary>
        /// Created in Bg with 4096, d.P, d.g and this object. uT updates it together with F.
        /// </summary>
        protected internal KdU dkb;
        protected internal readonly KxE d;
        protected internal short o;
        protected internal long R;
        /// <summary>
        /// Channel used by every command. C replaces it with a new KdP at each login, and uB can
        /// also set it.
        /// </summary>
        internal KdE N;
        protected internal readonly string v;
        private KWi session;
        private long sessionMarker;
        protected internal GYl<int, string> Y;
        private KWz loginHandler;
        private Uq loginCallbacks;
        private il connectionSettings;
        private dd listener;
        /// <summary>
        /// Autocommit flag. It stays true until uJ(false) or BJ succeeds.
        /// </summary>
        protected internal bool L = true;
        /// <summary>
        /// Last isolation level applied by ui. The value -1 matches no key, so the first ui call
        /// with a known level always sends its statement.
        /// </summary>
        protected internal int T = -1;
        private bool reusable = true;
        private int transactionMode = ImplicitTransaction;
        public KCO(tU options, RG charset, KxE properties, string connectionId)
        {
            d = properties;
            o = 0;
            this.R = properties.dir;
            v = connectionId;
            dka = options;
            this.m = charset;
        }
        public void k(Uq b)
        {
            loginCallbacks = b;
        }
        public void uB(KdE b)
        {
            this.N = b;
        }
        public void I(KWz b)
        {
            loginHandler = b;
        }
        public void S(il b)
        {
            connectionSettings = b;
        }
        /// <summary>
        /// r runs first and always builds a new F, so Bg never reuses a transport from an earlier
        /// call. The transport is opened only if it is not already open, and a second O check turns
        /// a failed open into an exception.
        /// </summary>
        public void Bg()
        {
            r();
            if (!F.O())
            {
                F.L(dka);
                dkb = new KdU(4096, d.P, d.g, this);
                F.S(dkb);
                F.Ev(true);
                if (d.dit)
                {
                    F.y();
                }
                if (!F.O())
                {
                    throw KqO.D("TDSConnection", "The connection fails.", new object[0]);
                }
            }
            try
            {
                this.C();
            }
            catch (KWq)
            {
                // KWq is rethrown unchanged so the caller can inspect it; KCa uses its j and H
                // values to connect again. Every other failure is wrapped in tP tagged Login.
                throw;
            }
            catch (System.Exception ex)
            {
                throw new tP("Login", ex);
            }
        }
        /// <summary>
        /// The login steps run in a fixed order. A new KdP is built over F and dkb and handed, with
        /// dkb, to the handler before Ba yields the login. The login's BB step runs before the
        /// optional callback PF, and BT runs after it. R is refreshed from d.dir only at the end
        /// and passed with the new N to dkb.D.
        /// </summary>
        protected internal void C()
        {
            this.N = new KdP(F, dkb, o, 4096);
            this.N.F = dka;
            this.N.dla = v;
            this.N.dlb = this.m;
            loginHandler.y(this.N);
            loginHandler.f(dkb);
            KWC login = loginHandler.Ba();
            login.BB();
            if (loginCallbacks.Pg() != null)
            {
                loginCallbacks.Pg().PF();
            }
            login.BT();
            this.R = d.dir;
            dkb.D(this.N, this.R);
        }
        public bool BR()
        {
            return this.@as();
        }
        /// <summary>
        /// Closing brackets are doubled so the name stays inside one bracketed identifier; for
        /// example, a]b becomes USE [a]]b].
        /// </summary>
        public void D(string database)
        {
            string escaped = database == null ? null : database.Replace("]", "]]");
            KxF command = new KxF(this.N, this.BN(), UK.KM("USE [{0}]", new string[] { escaped }));
            KWt result = command.Bh();
            result.Ta();
            result.q();
        }
        /// <summary>
        /// Shuts down dkb first, then closes F only if it is open. F is cleared either way, so a
        /// later Bg must rebuild it.
        /// </summary>
        public void BV()
        {
            if (dkb != null)
            {
                dkb.q();
            }
            if (F != null)
            {
                if (F.O())
                {
                    F.t();
                }
                F = null;
            }
        }
        public KxE BM()
        {
            return d;
        }
        /// <summary>
        /// Double-checked lazy creation under a lock on this object, so concurrent callers get the
        /// same KCU.
        /// </summary>
        public KWi BN()
        {
            if (this.session == null)
            {
                lock (this)
                {
                    if (this.session == null)
                    {
                        this.session = new KCU(this);
                    }
                }
            }
            return this.session;
        }
        public long k()
        {
            return this.sessionMarker;
        }
        public void H(long b)
        {
            this.sessionMarker = b;
        }
        public KdE Bu()
        {
            return this.N;
        }
        public void uT(int b)
        {
            F.x(b);
            dkb.y(b);
        }
        protected internal void r()
        {
            F = new KsH(d.x, d.d);
            if (connectionSettings != null)
            {
                F.E(connectionSettings);
            }
            F.r(false);
            F.x(d.P);
            F.U("ReduceMemoryAllocation=true");
            if (d.H != null)
            {
                // Options from d.H are added after the fixed ReduceMemoryAllocation option. Their
                // enumerator is disposed even if adding one fails.
                Kts<string> extraOptions = d.H.v();
                try
                {
                    while (extraOptions.MoveNext())
                    {
                        F.U(extraOptions.Current);
                    }
                }
                finally
                {
                    if (extraOptions != null)
                    {
                        ((System.IDisposable)extraOptions).Dispose();
                    }
                }
            }
            F.EO(this);
            // When d.s is set, F.v runs only if d.k is non-empty, and F.z gets IMPLICIT; otherwise
            // F.z gets NONE.
            if (d.s)
            {
                if (!UK.Eq(d.k))
                {
                    F.v(d.w, d.k, d.r, d.f);
                }
                F.j(d.l);
                F.z("IMPLICIT");
            }
            else
            {
                F.z("NONE");
            }
            if (d.dit)
            {
                F.y(true);
                F.C(d.W);
                F.f(d.diu);
                F.v(d.h);
                // d.v is passed to F.O only when d.c is empty or matches Password. F.q runs only
                // when d.Z is set and d.c matches Public_Key.
                if (UK.Eq(d.c) || UK.Xd("Password", d.c))
                {
                    F.O(d.v);
                }
                F.A(d.J);
                // A d.X of 5 or more adds the LogSSHPackets=true option.
                if (d.X >= 5)
                {
                    F.U("LogSSHPackets=true");
                }
                if (!UK.Eq(d.Z) && UK.Xd("Public_Key", d.c))
                {
                    F.q(d.div, d.Z, d.uI, d.uu);
                }
                if (!UK.Eq(d.c))
                {
                    F.k(d.c);
                }
            }
            if (!UK.Eq(d.A))
            {
                F.EN(d.A);
                F.EE(d.K);
                if (!UK.Eq(d.q))
                {
                    F.Ey(d.q);
                    F.EC(d.b);
                }
                string proxyType = d.E;
                // The proxy type maps none to 0, tunnel to 1, socks4 to 2 and socks5 to 3. Any
                // other value leaves F.Ef uncalled.
                if (KOR.O(proxyType, "none"))
                {
                    F.Ef(0);
                }
                else if (KOR.O(proxyType, "tunnel"))
                {
                    F.Ef(1);
                }
                else if (KOR.O(proxyType, "socks4"))
                {
                    F.Ef(2);
                }
                else if (KOR.O(proxyType, "socks5"))
                {
                    F.Ef(3);
                }
            }
            F.H(v);
        }
        public void uJ(bool autoCommit)
        {
            if (autoCommit == L)
            {
                return;
            }
            string statement = autoCommit ? "set implicit_transactions off IF @@TRANCOUNT > 0 COMMIT TRAN" : "set implicit_transactions on";
            KxF command = new KxF(this.N, this.BN(), statement);
            KWt result = null;
            try
            {
                result = command.Bh();
                while (result.Ta())
                {
                }
            }
            finally
            {
                if (result != null)
                {
                    result.q();
                }
            }
            L = autoCommit;
        }
        public bool BF()
        {
            return L;
        }
        /// <summary>
        /// A level that is not one of the four keys is ignored: nothing is sent and T keeps its old
        /// value. Example: ui(4096) sends the read committed statement and sets T to 4096, and a
        /// second ui(4096) returns at once.
        /// </summary>
        public void ui(int level)
        {
            if (T == level)
            {
                return;
            }
            // The statement map is built once, under a lock on this object, and later calls share
            // it.
            if (Y == null)
            {
                lock (this)
                {
                    if (Y == null)
                    {
                        Y = new GYl<int, string>();
                        Y.f(256, "set transaction isolation level read uncommitted");
                        Y.f(4096, "set transaction isolation level read committed");
                        Y.f(65536, "set transaction isolation level repeatable read");
                        Y.f(1048576, "set transaction isolation level serializable");
                    }
                }
            }
            if (Y.ContainsKey((object)level))
            {
                KxF command = new KxF(this.N, this.BN(), Y.E(level));
                KWt result = null;
                try
                {
                    result = command.Bh();
                    while (result.Ta())
                    {
                    }
                }
                finally
                {
                    if (result != null)
                    {
                        result.q();
                    }
                }
                T = level;
            }
        }
        public int Bc()
        {
            return T;
        }
        public void BJ()
        {
            // transactionMode switches to explicit before BEGIN TRAN is sent. L is set to false
            // only after the statement's results are drained.
            transactionMode = ExplicitTransaction;
            KxF command = new KxF(this.N, this.BN(), "BEGIN TRAN");
            KWt result = null;
            try
            {
                result = command.Bh();
                while (result.Ta())
                {
                }
                L = false;
            }
            finally
            {
                if (result != null)
                {
                    result.q();
                }
            }
        }
        public void Be()
        {
            KxF command;
            KWt result;
            // In implicit mode with autocommit off, the commit is guarded so it does nothing when
            // no transaction is open.
            if (!L && transactionMode == ImplicitTransaction)
            {
                command = new KxF(this.N, this.BN(), "IF @@TRANCOUNT > 0 COMMIT TRAN");
                result = null;
                try
                {
                    result = command.Bh();
                    while (result.Ta())
                    {
                    }
                }
                finally
                {
                    if (result != null)
                    {
                        result.q();
                    }
                }
            }
            // In explicit mode the commit is unguarded, and the mode returns to implicit afterwards.
            if (transactionMode == ExplicitTransaction)
            {
                command = new KxF(this.N, this.BN(), "COMMIT TRAN");
                result = null;
                try
                {
                    result = command.Bh();
                    while (result.Ta())
                    {
                    }
                    transactionMode = ImplicitTransaction;
                }
                finally
                {
                    if (result != null)
                    {
                        result.q();
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors Be. In implicit mode with autocommit off it sends a guarded rollback. In
        /// explicit mode it sends an unguarded ROLLBACK TRAN and returns the mode to implicit once
        /// the results are drained.
        /// </summary>
        public void Bo()
        {
            KxF command;
            KWt result;
            if (!L && transactionMode == ImplicitTransaction)
            {
                command = new KxF(this.N, this.BN(), "IF @@TRANCOUNT > 0 ROLLBACK TRAN");
                result = null;
                try
                {
                    result = command.Bh();
                    while (result.Ta())
                    {
                    }
                }
                finally
                {
                    if (result != null)
                    {
                        result.q();
                    }
                }
            }
            if (transactionMode == ExplicitTransaction)
            {
                command = new KxF(this.N, this.BN(), "ROLLBACK TRAN");
                result = null;
                try
                {
                    result = command.Bh();
                    while (result.Ta())
                    {
                    }
                    transactionMode = ImplicitTransaction;
                }
                finally
                {
                    if (result != null)
                    {
                        result.q();
                    }
                }
            }
        }
        public string E()
        {
            return v;
        }
        public bool Bi()
        {
            return reusable;
        }
        public void uu(bool b)
        {
            reusable = b;
        }
        public bool @as()
        {
            return F != null && F.O();
        }
        public void sl(int b, string e)
        {
        }
        public void Q(string b, int e, string f)
        {
        }
        public void sY(byte[] b, bool e)
        {
        }
        /// <summary>
        /// Null clears the listener. A non-null object that is not a dd leaves the current listener
        /// unchanged.
        /// </summary>
        public void A(object b)
        {
            if (b == null)
            {
                listener = null;
            }
            else if (b is dd)
            {
                listener = (dd)b;
            }
        }
        /// <summary>
        /// Notifies the listener through Yl unless the connection id marks a sub-connection.
        /// </summary>
        public void sg(int b, string e)
        {
            if (listener != null && !IsSubConnection())
            {
                listener.Yl();
            }
        }
        public void sV(int b, string e)
        {
        }
        public void u()
        {
        }
        public void w(byte[] b, string e, string f, string g, bool[] i)
        {
        }
        public void sP(string b)
        {
        }
        /// <summary>
        /// True when the id contains -sub after its first character. For example, abc-sub1 matches,
        /// while -sub1 does not because IndexOf returns 0.
        /// </summary>
        private bool IsSubConnection()
        {
            return !UK.Eq(v) && v.IndexOf("-sub") > 0;
        }
        private static readonly int ImplicitTransaction = 0;
        private static readonly int ExplicitTransaction = 1;
    }
}
