/*
 * Runs remote function calls over two native SDK paths, picked by doj once Te has read the
 * connection type from dur. Parameters live in the lists duu, L and t, and tables live in dut. On
 * the classic path Ts, Tf and TC marshal them into the 257-slot native arrays dve, dvf and dvg,
 * and TU, Th and TG read them back afterwards; the NetWeaver path works through function handles
 * via sf and c. The expected order is Su to connect, l to load an interface, Ex to call, then Sw
 * or Reset. ZQ handles named settings, and the hooks an, np and ua receive returned data.
 */
namespace rys250J
{
    internal class inL : inn
    {
        /// <summary>
        /// Index of the current row in the selected table, or -1 for none. TT returns column
        /// metadata when it is -1 and that row's values otherwise. i, U, TG, c and Reset keep it in
        /// step with dun.
        /// </summary>
        protected internal int duo;
        protected internal bool dvc;
        protected internal bool dvd;
        /// <summary>
        /// Read and written through the ParseTables setting in ZQ. When false, TG calls sC(0) on
        /// the table again after every row, once the hooks for that row have run. l forces it to
        /// true while loading an interface and restores it afterwards.
        /// </summary>
        private bool parseTables = true;
        /// <summary>
        /// Index of the selected table in dut, or -1 when none is selected. b() and every row
        /// operation go through it, and k rejects it when it lies outside 0..X()-1.
        /// </summary>
        protected internal int dun = -1;
        /// <summary>
        /// Timeout in seconds: 60 by default and again after Reset. d stores it even when it cannot
        /// be applied natively, and ConnectClassic and RetrieveSsoTicket reapply it with force
        /// before opening a connection.
        /// </summary>
        private int timeout = 60;
        /// <summary>
        /// Encoding name used by s when reading text and type 29 values. When tQ.nd(charset) is
        /// true, System.Text.Encoding.Default is used instead. Reset leaves it unchanged.
        /// </summary>
        private string charset = null;
        /// <summary>
        /// Source of the connection settings. Te and Su read the connection type from dur.A().
        /// ConnectClassic, ConnectNetWeaver and RetrieveSsoTicket build their connection parameters
        /// from it, and most ZQ settings read or write it.
        /// </summary>
        protected internal iLU dur = new iLU();
        /// <summary>
        /// Receives the server attributes filled by GetClassicAttributes or GetNetWeaverAttributes.
        /// Both call dus.F() before filling it, and Reset calls dus.F() as well.
        /// </summary>
        protected internal iLn dus = new iLn();
        /// <summary>
        /// Table list. Only the first dvb entries are marshaled as table parameters. Entries after
        /// them are backing tables for type 17 or type 5 parameters, linked to those parameters by
        /// table index.
        /// </summary>
        protected internal iVB dut = new iVB();
        /// <summary>
        /// Parameters whose values are sent. Ts marshals them into dve, and Th reads dve back into
        /// them after a classic call. On the NetWeaver path sf writes them under the "Import"
        /// section.
        /// </summary>
        protected internal iVB duu = new iVB();
        /// <summary>
        /// Parameters received from a call. Tf allocates receive buffers for them in dvf and TU
        /// copies the results back. On the NetWeaver path they form the "Export" section, and lH
        /// only clears them before calling.
        /// </summary>
        protected internal iVB L = new iVB();
        /// <summary>
        /// Parameters of the "Changing" section. Only the NetWeaver path (sf and c) writes and
        /// reads them; the classic marshaling in Ts and Tf does not touch this list.
        /// </summary>
        protected internal iVB t = new iVB();
        /// <summary>
        /// Call mode, limited to 0 or 1 by G(int). Mode 1 routes calls through the transaction id
        /// in duw, and mode 0 calls directly. Reset does not change it.
        /// </summary>
        protected internal int duv = 0;
        /// <summary>
        /// Transaction id text. In mode 1 an empty id is created through Tp, and any length other
        /// than 25 is rejected with 812.
        /// </summary>
        protected internal iAt duw = new iAt();
        protected internal string dux = null;
        /// <summary>
        /// Integer byte-order setting, passed to every new table and to iAr.P. It stays -1 until
        /// the IntType setting (0 or 1 only) or RetrieveServerIntType sets it; ConnectClassic runs
        /// the latter while the value is neither 0 nor 1.
        /// </summary>
        protected internal int duy = -1;
        /// <summary>
        /// Set through the NonUnicodeMode setting. When false, uB and CheckLineType take the
        /// line-type lookup followed by RetrieveUnicodeStructure. When true, CheckLineType builds
        /// the table's columns itself.
        /// </summary>
        protected internal bool duz = false;
        /// <summary>
        /// Set through IncludeColumnStr (h and e(bool)). It is passed to table.G when sl loads the
        /// rows returned for a type 5 parameter.
        /// </summary>
        protected internal bool dva = false;
        /// <summary>
        /// Number of leading dut entries that TC, TG, sf and c treat as table parameters. Interface
        /// loading sets it after the backing tables have been appended behind them. For example, 2
        /// table parameters plus 1 structure give 3 tables but a dvb of 2.
        /// </summary>
        protected internal int dvb = 0;
        /// <summary>
        /// Native connection handle, where zero (dum) means not connected. Sw, Zv,
        /// RetrieveSsoTicket and the finalizer set it back to zero after closing.
        /// </summary>
        public System.IntPtr n = dum;
        /// <summary>
        /// Native input-parameter slots, 257 entries. Readers stop at the first slot whose name
        /// pointer f is zero. Ts allows at most 255 entries, so a zeroed slot always follows the
        /// last one used.
        /// </summary>
        protected iLm.eYs[] dve = new iLm.eYs[257];
        /// <summary>
        /// Native output-parameter slots, laid out like dve. Tf fills them with receive buffers and
        /// TU reads them back in the same order.
        /// </summary>
        protected iLm.eYs[] dvf = new iLm.eYs[257];
        /// <summary>
        /// Native table slots. An entry whose name pointer D is zero ends the list, which is why TC
        /// zeroes the next slot's D after each table it adds.
        /// </summary>
        protected iLm.eYc[] dvg = new iLm.eYc[257];
        /// <summary>
        /// Function description handle set by GetNetWeaverFunctionInfo. While it is zero, lH
        /// refuses to call and raises 808.
        /// </summary>
        protected System.IntPtr dvh = System.IntPtr.Zero;
        /// <summary>
        /// Function handle created from dvh for each NetWeaver call in lH. It is destroyed with Gd
        /// after the call and on the failure paths that follow its creation.
        /// </summary>
        protected System.IntPtr dvi = System.IntPtr.Zero;
        public static byte[] dul = new byte[0];
        /// <summary>
        /// Shared zero handle used as the not-connected value when n is compared.
        /// </summary>
        protected internal static System.IntPtr dum = System.IntPtr.Zero;
        /// <summary>
        /// Reset(false) clears all state without disconnecting. The loop then zeroes the table-slot
        /// pointers 0..255, so TA and the logging walks, which stop at the first zero D, start from
        /// an empty list.
        /// </summary>
        public inL(object parent, object context) : 
                base(parent, context)
        {
            this.Reset(false);
            duv = 0;
            duz = false;
            n = System.IntPtr.Zero;
            int index = 0;
            for (                ; (index < 256); index++)
            {
                dvg[index].D = System.IntPtr.Zero;
                dvg[index].V = System.IntPtr.Zero;
            }
        }
        /// <summary>
        /// On the NetWeaver path the finalizer only closes the connection through Gt. On the
        /// classic path it clears native tables (TA) and frees parameter buffers (z) before TD
        /// closes the connection. In both cases n is zeroed at the end.
        /// </summary>
        ~inL() {
            if (doj)
            {
                iLm.eYP error = default(iLm.eYP);
                if (n != System.IntPtr.Zero)
                {
                    Gt(n, ref error);
                }
                n = System.IntPtr.Zero;
            }
            else
            {
                this.TA();
                z(ref dvf);
                z(ref dve);
                if (n != System.IntPtr.Zero)
                {
                    TD(n);
                }
                n = System.IntPtr.Zero;
            }
        }
        public iLU T()
        {
            iLU result = dur;
            return result;
        }
        public iLn j()
        {
            iLn result = dus;
            return result;
        }
        public iVB e()
        {
            iVB result = duu;
            return result;
        }
        public iVB s()
        {
            iVB result = L;
            return result;
        }
        public iVB A()
        {
            iVB result = t;
            return result;
        }
        /// <summary>
        /// Replaces the settings object. Reset later calls su() on whichever object is installed,
        /// and Te reads the connection type from it on the next Su or Tw.
        /// </summary>
        public void l(iLU connection)
        {
            dur = connection;
        }
        /// <summary>
        /// Applies the timeout natively only on the classic path, and only when force is set or Tj
        /// reports a live connection. The value is converted to milliseconds, so 30 seconds becomes
        /// TX(30000). A nonzero status raises 802 with the native error text before timeout is
        /// assigned, so the stored value stays unchanged on failure.
        /// </summary>
        public void d(int seconds, bool force)
        {
            Ds status;
            if ((doj == false && (force || Tj())))
            {
                base.X();
                status = TX((seconds * 1000));
                if ((status != 0))
                {
                    throw N(802, "Failed to set the timeout on the RFC system.");
                }
            }
            timeout = seconds;
        }
        public int G()
        {
            int result = timeout;
            return result;
        }
        /// <summary>
        /// Only 0 and 1 are accepted; any other value raises 804 and leaves duv as it was. The
        /// method always returns 0.
        /// </summary>
        public int G(int mode)
        {
            int result;
            if (((mode == 0) 
                        || (mode == 1)))
            {
                duv = mode;
            }
            else
            {
                throw new iLt(804, "Invalid TransactionMode.");
            }

            result = 0;
            return result;
        }
        public int U()
        {
            int result = duv;
            return result;
        }
        public void s(string value)
        {
            dux = value;
        }
        public bool h()
        {
            bool result = dva;
            return result;
        }
        public void e(bool value)
        {
            dva = value;
        }
        public bool V()
        {
            bool result = this.parseTables;
            return result;
        }
        public bool l()
        {
            bool result = dvc;
            return result;
        }
        /// <summary>
        /// Returns the selected table without checking dun. Callers run c(false) or c(true) first
        /// whenever the selection may be invalid.
        /// </summary>
        protected internal iAP b()
        {
            iAP result = ((iAP)(dut.d(dun)));
            return result;
        }
        /// <summary>
        /// Validates dun through k. With silent true an invalid selection just returns false;
        /// otherwise k throws 432.
        /// </summary>
        protected internal bool c(bool silent)
        {
            bool result = k(dun, silent);
            return result;
        }
        /// <summary>
        /// A table index is valid when 0 &lt;= index &lt; dut.T(). With 2 tables, an index of 2 or
        /// -1 fails: it returns false when silent and throws 432 otherwise.
        /// </summary>
        protected internal bool k(int index, bool silent)
        {
            bool result;
            if (((index < 0) 
                        || (index >= dut.T())))
            {
                if ((silent == false))
                {
                    throw new iLt(432, "Invalid Table Index (out of bounds).");
                }

                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }
        public int X()
        {
            int result = dut.T();
            return result;
        }
        /// <summary>
        /// Name of the selected table, or an empty string when no valid table is selected.
        /// </summary>
        public string y()
        {
            string result;
            if ((c(true) == true))
            {
                result = b().e();
            }
            else
            {
                result = "";
            }

            return result;
        }
        /// <summary>
        /// Indexes at or above X() raise 432 before the list is read.
        /// </summary>
        public iAP y(int index)
        {
            iAP result;
            if ((index < X()))
            {
                result = ((iAP)(dut.s(index)));
            }
            else
            {
                throw new iLt(432, "Invalid Table Index (out of bounds).");
            }

            return result;
        }
        /// <summary>
        /// Resizes the table list; any new tables get flag false.
        /// </summary>
        public void P(int count)
        {
            V(count, false);
        }
        /// <summary>
        /// When count does not exceed the current size, the list is shrunk through dut.h(count).
        /// Otherwise count - T() new tables are appended, each set up with base.u, duy and flag.
        /// With 2 tables, V(5, ...) appends 3 tables, while V(0, ...) goes to dut.h(0).
        /// </summary>
        protected internal void V(int count, bool flag)
        {
            int missing;
            iAP table;
            if ((count <= dut.T()))
            {
                dut.h(count);
            }
            else
            {
                missing = (count - dut.T());
                while ((missing-- > 0))
                {
                    table = new iAP();
                    table.sl(base.u);
                    table.sf(duy);
                    table.s(flag);
                    dut.k(table);
                }
            }
        }
        /// <summary>
        /// k throws 432 for an invalid index before dun changes. The current row then becomes 0
        /// when the table has rows, or -1 when it is empty.
        /// </summary>
        public void i(int index)
        {
            k(index, false);
            dun = index;
            duo = ((TI() > 0) 
                        ? 0
                        : -1);
        }
        public void j(string value)
        {
            charset = value;
        }
        public string z()
        {
            string result = charset;
            return result;
        }
        /// <summary>
        /// A(row) hands row to the selected table's sh, and F(row) hands it to sC. Both first call
        /// c(false), which throws 432 when no valid table is selected.
        /// </summary>
        public void A(int row)
        {
            c(false);
            b().sh(row);
        }
        public void F(int row)
        {
            c(false);
            b().sC(row);
        }
        /// <summary>
        /// A row of -1 skips the table call and makes TT return column metadata instead of row
        /// values.
        /// </summary>
        public void U(int row)
        {
            if ((row != -1))
            {
                A(row);
            }

            duo = row;
        }
        /// <summary>
        /// Row count of the selected table, or 0 when nothing valid is selected.
        /// </summary>
        public int TI()
        {
            int result;
            if ((c(true) == true))
            {
                result = b().j();
            }
            else
            {
                result = 0;
            }

            return result;
        }
        /// <summary>
        /// With no current row, builds a fresh list of iLS column descriptors from the selected
        /// table, which is empty when no valid table is selected. With a current row, it reselects
        /// that row through A and returns that row's c() list.
        /// </summary>
        public iVB TT()
        {
            iVB columns;
            iAP table;
            int index;
            iVB result;
            if ((duo == -1))
            {
                columns = new iVB();
                if ((c(true) == true))
                {
                    table = b();
                    for (index = 0; (index < table.V()); index++)
                    {
                        columns.Add(new iLS(table.e(index), table.A(index), table.i(index), duy, table.X(index), table.k(index), base.u));
                    }

                }

                result = columns;
            }
            else
            {
                A(duo);
                result = b().sW(duo).c();
            }

            return result;
        }
        /// <summary>
        /// Forwards each raw row read by TG to the overridable an hook; length is not passed on.
        /// </summary>
        private void OnTableRow(string tableName, byte[] row, int length)
        {
            an(tableName, row);
        }
        /// <summary>
        /// Empty hooks for derived classes. an gets each raw row read by TG. np gets per-column
        /// calls from TG and from structure or table results in sl. ua gets each parameter read
        /// back by TU, Th and c.
        /// </summary>
        public virtual void an(string tableName, byte[] row)
        {
        }
        public virtual void np(string tableName, string columnName, int valueType, int valueLength, byte[] value)
        {
        }
        public virtual void ua(string parameterName, int parameterType, int parameterLength, byte[] value)
        {
        }
        /// <summary>
        /// On the classic path, a nonzero handle is probed through GP with a fresh error struct,
        /// and any nonzero status counts as disconnected. On the NetWeaver path a nonzero handle
        /// alone counts as connected.
        /// </summary>
        public bool Tj()
        {
            iLm.eYu error;
            bool result;
            if (doj == false)
            {
                if ((n == System.IntPtr.Zero))
                {
                    result = false;
                }
                else
                {
                    error = default(iLm.eYu);
                    error.H = null;
                    error.l = null;
                    error.T = 0;
                    if ((GP(n, ref error) != 0))
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }

                }

            }
            else
            {
                if ((n == System.IntPtr.Zero))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }

            }

            return result;
        }
        /// <summary>
        /// Te must run first so that doj and base.u match dur's connection type before a path is
        /// chosen. Connection type 4 is rejected with code -1 before any connection attempt.
        /// </summary>
        public virtual void Su()
        {
            this.Te();
            int connectionType = dur.A();
            if ((connectionType == 4))
            {
                throw new iLt(-1, "Invalid connection type. Java Connector is not supported in this edition.");
            }

            if ((doj == false))
            {
                ConnectClassic();
            }
            else
            {
                ConnectNetWeaver();
            }

        }
        /// <summary>
        /// Only connection types 1 and 2 may fetch a ticket. Te runs first, so base.u follows the
        /// type before RetrieveSsoTicket opens its temporary connection.
        /// </summary>
        public void Tw()
        {
            this.Te();
            int connectionType = dur.A();
            if ((connectionType != 1 && connectionType != 2))
            {
                throw new iLt(-1, "GetSSOTicket function is only available for Classic RFC SDK.");
            }

            RetrieveSsoTicket();
        }
        /// <summary>
        /// Closes the connection on the path given by doj and zeroes n, so Tj reports false and the
        /// next Su opens a new connection. Returns at once when not connected.
        /// </summary>
        public virtual void Sw()
        {
            iLm.eYP error;
            if ((n == System.IntPtr.Zero))
            {
                return;
            }

            base.X();
            if ((doj == false))
            {
                this.G("Start disconnecting from server using Classic RFC SDK.");
                TD(n);
                n = System.IntPtr.Zero;
                this.G("Server disconnected using Classic RFC SDK.");
            }
            else
            {
                this.G("Start disconnecting from server using NetWeaver SDK.");
                error = default(iLm.eYP);
                Gt(n, ref error);
                n = System.IntPtr.Zero;
                this.G("Server disconnected using NetWeaver SDK.");
            }

        }
        /// <summary>
        /// Classic-only abort: passes message to Gi and drops the handle. On the NetWeaver path it
        /// reports 815 through af instead.
        /// </summary>
        public virtual void Zv(string message)
        {
            if ((doj == false))
            {
                if ((n != System.IntPtr.Zero))
                {
                    this.G("Start aborting from server using Classic RFC SDK.");
                    Gi(n, message);
                    n = System.IntPtr.Zero;
                    this.G("Server aborted using Classic RFC SDK.");
                }

            }
            else
            {
                af(815, "This function can only be used with the Classic RFC SDK.");
            }

        }
        /// <summary>
        /// Fills dus from the server on the active path. Both variants raise 807 when not connected
        /// and return 0 on success.
        /// </summary>
        public virtual int SE()
        {
            int result;
            if ((doj == false))
            {
                result = GetClassicAttributes();
            }
            else
            {
                result = GetNetWeaverAttributes();
            }

            return result;
        }
        /// <summary>
        /// SK always disconnects before resetting; Za disconnects only when asked to.
        /// </summary>
        public virtual int SK()
        {
            int result = this.Reset(true);
            return result;
        }
        public virtual int Za(bool disconnect)
        {
            int result = this.Reset(disconnect);
            return result;
        }
        /// <summary>
        /// Sw runs first, while n is still valid. Then the lists and selection are cleared, z frees
        /// the dve and dvf buffers, and TA clears the table slots. parseTables, timeout, dvb, dvc
        /// and dvd return to their defaults, while duv, duy, duz, dva, dux and charset keep their
        /// values.
        /// </summary>
        private int Reset(bool disconnect)
        {
            int result;
            if ((disconnect != false))
            {
                Sw();
            }

            dur.su();
            dus.F();
            dut.Clear();
            L.Clear();
            duu.Clear();
            t.Clear();
            dun = -1;
            duo = -1;
            duw.s();
            this.z(ref dve);
            this.z(ref dvf);
            this.TA();
            this.parseTables = true;
            timeout = 60;
            dvb = 0;
            dvc = true;
            dvd = false;
            result = 0;
            return result;
        }
        public virtual void Sx()
        {
        }
        /// <summary>
        /// Appends a sent value to duu. f, u and T below append fully described entries to duu, L
        /// and t, which is how interface loading fills the lists.
        /// </summary>
        protected internal void s(string name, string value, int type)
        {
            duu.k(new iAe(name, value, type));
        }
        protected internal void f(string name, string value, string typeName, int type, int decimals, int length, string description, bool optional)
        {
            duu.k(new iAe(name, value, typeName, type, decimals, length, description, optional));
        }
        protected internal void u(string name, string value, string typeName, int type, int decimals, int length, string description, bool optional)
        {
            L.k(new iAe(name, value, typeName, type, decimals, length, description, optional));
        }
        protected internal void T(string name, string value, string typeName, int type, int decimals, int length, string description, bool optional)
        {
            t.k(new iAe(name, value, typeName, type, decimals, length, description, optional));
        }
        /// <summary>
        /// parseTables is forced true while loading, and the finally restores the caller's value
        /// even when loading throws. The NetWeaver path is used unless forceClassic is set. The
        /// classic path runs b with reversed true, so rows marked 'E' land in L and rows marked 'I'
        /// land in duu.
        /// </summary>
        public void l(string functionName, bool forceClassic, bool reconnect)
        {
            bool previous = this.parseTables;
            try
            {
                this.parseTables = true;
                if ((doj == true && forceClassic == false))
                {
                    GetNetWeaverFunctionInfo(functionName);
                    return;
                }

                b(functionName, true, reconnect);
            }
            finally
            {
                this.parseTables = previous;
            }

        }
        /// <summary>
        /// noTransaction and reconnect only affect the classic path. lH ignores them and always
        /// reconnects after a failed call.
        /// </summary>
        public virtual int Ex(string functionName, bool noTransaction, bool reconnect)
        {
            int result;
            if ((doj == false))
            {
                result = CallClassicFunction(functionName, noTransaction, reconnect);
            }
            else
            {
                result = lH(functionName);
            }

            return result;
        }
        /// <summary>
        /// For each recognized name, when setting.N() is true the current value is returned as
        /// text. Otherwise the new value is stored and "" is returned. Names not matched here are
        /// passed to base.ZQ.
        /// </summary>
        protected internal override string ZQ(iLV setting)
        {
            int intType;
            int index;
            iAe parameter;
            iLS column;
            string result;
            if (setting.l("ParseTables") == true)
            {
                if (setting.N() == true)
                {
                    result = ((this.parseTables == true) 
                                ? "True"
                                : "False");
                }
                else
                {
                    // Stored directly and used by the next TG; l overrides it temporarily while
                    // loading an interface.
                    this.parseTables = setting.q();
                    result = "";
                }

            }
            else if (setting.l("IntType") == true)
            {
                if (setting.N() == true)
                {
                    result = (duy + "");
                }
                else
                {
                    intType = setting.M();
                    // Only 0 and 1 are stored. Any other value raises 816 and leaves duy
                    // unchanged.
                    if (((intType != 0) 
                                && (intType != 1)))
                    {
                        throw new iLt(816, "Invalid int type value.");
                    }
                    else
                    {
                        duy = intType;
                        result = "";
                    }
                }

            }
            else if (setting.l("MessageServer") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.i();
                }
                else
                {
                    // Connection settings like this one are written straight to dur, and
                    // ConnectNetWeaver reads them back when it next builds its connection
                    // parameters.
                    dur.b(setting.X());
                    result = "";
                }

            }
            else if (setting.l("MessageServerService") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.sG();
                }
                else
                {
                    dur.Te(setting.X());
                    result = "";
                }

            }
            else if (setting.l("SystemID") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.N();
                }
                else
                {
                    dur.y(setting.X());
                    result = "";
                }

            }
            else if (setting.l("Group") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.X();
                }
                else
                {
                    dur.X(setting.X());
                    result = "";
                }

            }
            else if (setting.l("SncName") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.sT();
                }
                else
                {
                    dur.TT(setting.X());
                    result = "";
                }

            }
            else if (setting.l("SncQop") == true)
            {
                if (setting.N() == true)
                {
                    result = (dur.sh() + "");
                }
                else
                {
                    dur.TI(setting.M());
                    result = "";
                }

            }
            else if (setting.l("SncMode") == true)
            {
                if (setting.N() == true)
                {
                    result = (dur.sb() + "");
                }
                else
                {
                    dur.z(setting.q());
                    result = "";
                }

            }
            else if (setting.l("SncPartnerName") == true)
            {
                if (setting.N() == true)
                {
                    // An unset partner name is reported as "" rather than null.
                    result = ((dur.ss() == null) 
                                ? ""
                                : dur.ss());
                }
                else
                {
                    dur.Tj(setting.X());
                    result = "";
                }

            }
            else if (setting.l("SncLibPath") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.sC();
                }
                else
                {
                    dur.Tw(setting.X());
                    result = "";
                }

            }
            else if (setting.l("SncSSO") == true)
            {
                if (setting.N() == true)
                {
                    result = (dur.sW() + "");
                }
                else
                {
                    dur.TC(setting.M());
                    result = "";
                }

            }
            else if (setting.l("SSOTicket") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.sj();
                }
                else
                {
                    dur.Tp(setting.X());
                    result = "";
                }

            }
            else if (setting.l("GetSSOTicket") == true)
            {
                // Reading GetSSOTicket runs Tw, which opens a temporary connection, stores the
                // ticket in dur and closes the connection again. The ticket itself is then read
                // through SSOTicket. Writing this setting does nothing.
                if (setting.N() == true)
                {
                    Tw();
                }

                result = "";
            }
            else if (setting.l("RequestParamText") == true)
            {
                // The index comes from setting.T(). An index above duu.T() returns "", and writes
                // are ignored. ResponseParamText and ChangingParamText below do the same for L and
                // t.
                index = setting.T();
                if (setting.N() == true)
                {
                    if (((index > duu.T()) == false))
                    {
                        parameter = ((iAe)(duu.d(index)));
                        result = parameter.eY();
                    }
                    else
                    {
                        result = "";
                    }

                }
                else
                {
                    result = "";
                }

            }
            else if (setting.l("ResponseParamText") == true)
            {
                index = setting.T();
                if (setting.N() == true)
                {
                    if (((index > L.T()) == false))
                    {
                        parameter = ((iAe)(L.d(index)));
                        result = parameter.eY();
                    }
                    else
                    {
                        result = "";
                    }

                }
                else
                {
                    result = "";
                }

            }
            else if (setting.l("ChangingParamText") == true)
            {
                index = setting.T();
                if (setting.N() == true)
                {
                    if (((index > t.T()) == false))
                    {
                        parameter = ((iAe)(t.d(index)));
                        result = parameter.eY();
                    }
                    else
                    {
                        result = "";
                    }

                }
                else
                {
                    result = "";
                }

            }
            else if (setting.l("NonUnicodeMode") == true)
            {
                if (setting.N() == true)
                {
                    result = (duz + "");
                }
                else
                {
                    // Sets duz, which changes how uB and CheckLineType describe tables on the next
                    // interface load.
                    duz = setting.q();
                    result = "";
                }

            }
            else if (setting.l("IncludeColumnStr") == true)
            {
                if (setting.N() == true)
                {
                    result = (h() + "");
                }
                else
                {
                    this.e(setting.q());
                    result = "";
                }

            }
            else if (setting.l("ColumnStr") == true)
            {
                // TT() is evaluated twice, once for the bounds check and once for the fetch.
                // Indexes outside 0..count-1, and any write, return "".
                index = setting.T();
                if (((index >= 0) 
                            && (index < TT().T())))
                {
                    column = ((iLS)(TT().d(index)));
                    if (setting.N() == true)
                    {
                        result = column.y();
                    }
                    else
                    {
                        result = "";
                    }

                }
                else
                {
                    result = "";
                }

            }
            else if (setting.l("IncludeTableRowData") == true)
            {
                if (setting.N() == true)
                {
                    result = ((dvc == true) 
                                ? "True"
                                : "False");
                }
                else
                {
                    // Sets dvc, which Reset restores to true and l() returns.
                    dvc = setting.q();
                    result = "";
                }

            }
            else if (setting.l("X509Cert") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.sf();
                }
                else
                {
                    dur.Ts(setting.G());
                    result = "";
                }

            }
            else if (setting.l("JcoType") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.sl();
                }
                else
                {
                    dur.Tf(setting.G());
                    result = "";
                }

            }
            else if (setting.l("LimitDestinationCount") == true)
            {
                if (setting.N() == true)
                {
                    result = ((dvd == true) 
                                ? "True"
                                : "False");
                }
                else
                {
                    dvd = setting.q();
                    result = "";
                }

            }
            else if (setting.l("Charset") == true)
            {
                if (setting.N() == true)
                {
                    result = charset;
                }
                else
                {
                    // Stores the encoding name that s uses for received text. Reading it while
                    // unset returns null.
                    charset = setting.G();
                    result = "";
                }

            }
            else if (setting.l("SAPEdition") == true)
            {
                if (setting.N() == true)
                {
                    result = dur.se();
                }
                else
                {
                    dur.TA(setting.G());
                    result = "";
                }

            }
            else if (setting.l("CloudServerPort") == true)
            {
                if (setting.N() == true)
                {
                    result = (dur.sD() + "");
                }
                else
                {
                    dur.TG(setting.M());
                    result = "";
                }

            }
            else
            {
                result = base.ZQ(setting);
            }

            return result;
        }

        /// <summary>
        /// Maps dur.A() to a path: 1 gives the classic path with base.u false, 2 the classic path
        /// with base.u true, and 0 the NetWeaver path. Any other value, such as 3, leaves doj and
        /// base.u as they were.
        /// </summary>
        protected internal void Te()
        {
            int connectionType = dur.A();
            if ((connectionType == 1))
            {
                doj = false;
                base.u = false;
            }
            else if ((connectionType == 2))
            {
                doj = false;
                base.u = true;
            }
            else if ((connectionType == 0))
            {
                doj = true;
                base.u = false;
            }
        }

        /// <summary>
        /// Raises 807 when not connected. Otherwise it creates an id through GA on the classic path
        /// or Wx on the NetWeaver path, raises 802 with the native error text on failure, and
        /// stores the result in duw with length 25.
        /// </summary>
        protected internal int Tp()
        {
            char[] transactionId;
            Ds status;
            iLm.eYP error;
            Dc code;
            int result;
            if ((n == System.IntPtr.Zero))
            {
                throw new iLt(807, "Not connected to SAP system.");
            }

            // The buffer holds exactly 25 chars, the only id length the call paths accept later.
            transactionId = new char[25];
            if ((doj == false))
            {
                this.G("Start create transaction id using Classic RFC SDK.");
                status = GA(n, ref transactionId);
                if ((status != 0))
                {
                    throw N(802, "Error in creating transaction id.");
                }

                this.G("Transaction id created using Classic RFC SDK.");
            }
            else
            {
                this.G("Start create transaction id using NetWeaver SDK.");
                error = default(iLm.eYP);
                code = Wx(n, transactionId, ref error);
                if (((code != 0) 
                            || (error.I != 0)))
                {
                    throw ss(802, "Error in creating transaction id.", ref error);
                }

                this.G("Transaction id created using NetWeaver SDK.");
            }

            duw.G(new string(transactionId), 25);
            result = 0;
            return result;
        }
        /// <summary>
        /// Maps a type character to a type code through iAP.T. ParseFieldInfo treats -1 as
        /// unrecognized.
        /// </summary>
        internal int b(char type)
        {
            int result = iAP.T(type);
            return result;
        }
        /// <summary>
        /// Loads an interface on the classic path by calling RFC_GET_FUNCTION_INTERFACE with a
        /// hand-built PARAMS table. Each returned row then becomes a parameter or a table
        /// description. With reversed true, 'E' rows go to L and 'I' rows to duu; with reversed
        /// false it is the other way round. Afterwards the table parameters come first in dut,
        /// followed by one backing table per type 17 or type 5 parameter.
        /// </summary>
        protected internal void b(string functionName, bool reversed, bool reconnect)
        {
            int index = 0;
            this.G("Start get function info using Classic RFC SDK.");
            // The lists are emptied first, so FUNCNAME and NONE_UNICODE_LENGTH are the only sent
            // values and PARAMS is the only table.
            L.Clear();
            duu.Clear();
            dut.Clear();
            s("FUNCNAME", functionName, 0);
            s("NONE_UNICODE_LENGTH", "X", 0);
            iAP paramsTable = new iAP();
            paramsTable.s(false);
            paramsTable.sl(base.u);
            paramsTable.sf(duy);
            paramsTable.b("PARAMS");
            // Two row layouts exist. With base.u true every character field is twice as wide and
            // the row is 404 bytes instead of 212, while the four 4-byte integer fields keep their
            // size. For example, PARAMETER starts at 2 with width 60 instead of at 1 with width
            // 30, and POSITION starts at 184 instead of 92.
            if ((base.u == true))
            {
                paramsTable.l(404);
                paramsTable.h("PARAMCLASS", 0, 2, 'C');
                paramsTable.h("PARAMETER", 2, 60, 'C');
                paramsTable.h("TABNAME", 62, 60, 'C');
                paramsTable.h("FIELDNAME", 122, 60, 'C');
                paramsTable.h("EXID", 182, 2, 'C');
                paramsTable.h("POSITION", 184, 4, 'I');
                paramsTable.h("OFFSET", 188, 4, 'I');
                paramsTable.h("INTLENGTH", 192, 4, 'I');
                paramsTable.h("DECIMALS", 196, 4, 'I');
                paramsTable.h("DEFAULT", 200, 42, 'C');
                paramsTable.h("PARAMTEXT", 242, 158, 'C');
                paramsTable.h("OPTIONAL", 400, 2, 'C');
            }
            else
            {
                paramsTable.l(212);
                paramsTable.h("PARAMCLASS", 0, 1, 'C');
                paramsTable.h("PARAMETER", 1, 30, 'C');
                paramsTable.h("TABNAME", 31, 30, 'C');
                paramsTable.h("FIELDNAME", 61, 30, 'C');
                paramsTable.h("EXID", 91, 1, 'C');
                paramsTable.h("POSITION", 92, 4, 'I');
                paramsTable.h("OFFSET", 96, 4, 'I');
                paramsTable.h("INTLENGTH", 100, 4, 'I');
                paramsTable.h("DECIMALS", 104, 4, 'I');
                paramsTable.h("DEFAULT", 108, 21, 'C');
                paramsTable.h("PARAMTEXT", 129, 79, 'C');
                paramsTable.h("OPTIONAL", 208, 1, 'C');
            }

            // dvb of 1 limits TC and TG to PARAMS for this call. i(0) selects PARAMS so the rows
            // that come back land there.
            dvb = 1;
            dut.k(paramsTable);
            i(0);
            // noTransaction is true, so a mode-1 setting never turns the lookup into a
            // transactional call. Any failure is rethrown with the function name and the original
            // code.
            try
            {
                Ex("RFC_GET_FUNCTION_INTERFACE", true, reconnect);
            }
            catch (iLt error)
            {
                throw new iLt(error.k(), (("Error retrieving function interface: " + functionName) 
                                + (". (" 
                                + (error.c() + ")."))));
            }

            // After the call, dut[0] holds the returned PARAMS rows; a missing table raises 508.
            iAP result = ((iAP)(dut.s(0)));
            if ((result == null))
            {
                throw new iLt(508, "Error retrieving function interface.");
            }

            // Values from the lookup call are discarded before the interface rows become new
            // parameters.
            L.Clear();
            duu.Clear();
            iVB tableNames = new iVB();
            iVB tableTypes = new iVB();
            iVB tableOptional = new iVB();
            iAY importStructures = new iAY();
            iAY exportStructures = new iAY();
            for (index = 0; (index < result.j()); index++)
            {
                iAV row = result.sW(index);
                if ((row == null))
                {
                    throw new iLt(508, "Error extracting rows from table.");
                }

                // A PARAMCLASS of 'X' ends the scan. Rows whose EXID makes z return 0 are skipped.
                char paramClass = row.nfu("PARAMCLASS")[0];
                if ((paramClass == 'X'))
                {
                    break;
                }

                string exid = row.nfu("EXID");
                if ((z(exid) == 0))
                {
                    continue;
                }

                // The type code comes from the first EXID character through b(char). PARAMETER,
                // TABNAME and PARAMTEXT are trimmed of padding.
                int type = b(exid[0]);
                string name = row.nfu("PARAMETER").Trim();
                string tableName = row.nfu("TABNAME").Trim();
                int decimals = uT(row.nfu("DECIMALS"));
                int length = uT(row.nfu("INTLENGTH"));
                string text = row.nfu("PARAMTEXT").Trim();
                bool optional = tQ.Eo(row.nfu("OPTIONAL").Trim(), "X");
                // 'E' and 'I' rows become parameters in L or duu, depending on reversed. For type
                // 17 or type 5, the new entry's index (count - 1) is recorded so a backing table
                // can be attached once all table parameters exist. 'T' rows are queued by name,
                // line type and optional flag.
                switch (paramClass)
                {
                    case 'E':
                        if (reversed)
                        {
                            u(name, "", tableName, type, decimals, length, text, optional);
                            if (((type == 17) 
                                        || (type == 5)))
                            {
                                exportStructures.X((L.T() - 1));
                            }

                        }
                        else
                        {
                            f(name, "", tableName, type, decimals, length, text, optional);
                            if (((type == 17) 
                                        || (type == 5)))
                            {
                                importStructures.X((duu.T() - 1));
                            }

                        }

                        break;
                    case 'I':
                        if (reversed)
                        {
                            f(name, "", tableName, type, decimals, length, text, optional);
                            if (((type == 17) 
                                        || (type == 5)))
                            {
                                importStructures.X((duu.T() - 1));
                            }

                        }
                        else
                        {
                            u(name, "", tableName, type, decimals, length, text, optional);
                            if (((type == 17) 
                                        || (type == 5)))
                            {
                                exportStructures.X((L.T() - 1));
                            }

                        }

                        break;
                    case 'T':
                        tableNames.k(name);
                        tableTypes.k(tableName);
                        tableOptional.k(optional);
                        break;
                }

            }

            // P(0) empties dut, dropping PARAMS, before uB appends one table per 'T' row in
            // interface order.
            P(0);
            for (index = 0; (index < tableNames.T()); index++)
            {
                uB(((string)(tableNames.s(index))), ((string)(tableTypes.s(index))), ((bool)(tableOptional.s(index))), -1);
            }

            iAe parameter;
            int tableIndex;
            iAP table;
            // Backing tables are appended after the table parameters, exports first and then
            // imports. Each parameter's dze records the index of its new table, which N, sl, j and
            // s use to reach it. Type 17 tables also get sC(1).
            for (index = 0; (index < exportStructures.k()); index++)
            {
                parameter = ((iAe)(L.s(exportStructures.A(index))));
                if (((parameter.c() == 17) 
                            || (parameter.c() == 5)))
                {
                    uB(parameter.s(), parameter.z(), parameter.ee(), -1);
                    tableIndex = (dut.T() - 1);
                    table = ((iAP)(dut.s(tableIndex)));
                    if ((parameter.c() == 17))
                    {
                        table.sC(1);
                    }

                    parameter.dze = tableIndex;
                }

            }

            for (index = 0; (index < importStructures.k()); index++)
            {
                parameter = ((iAe)(duu.s(importStructures.A(index))));
                if (((parameter.c() == 17) 
                            || (parameter.c() == 5)))
                {
                    uB(parameter.s(), parameter.z(), parameter.ee(), -1);
                    tableIndex = (dut.T() - 1);
                    table = ((iAP)(dut.s(tableIndex)));
                    if ((parameter.c() == 17))
                    {
                        table.sC(1);
                    }

                    parameter.dze = tableIndex;
                }

            }

            // dvb counts only the 'T' tables, so backing tables are never marshaled as table
            // parameters. The selection moves to table 0, or to -1 when there are no tables.
            dvb = tableNames.T();
            if ((X() == 0))
            {
                dun = -1;
            }
            else
            {
                dun = 0;
            }

            this.G("Get function info done using Classic RFC SDK.");
        }
        /// <summary>
        /// Index -1 creates a new table and appends it; any other index reconfigures dut[index] in
        /// place, after c(false) has checked the current selection. A line type that tQ.Eo matches
        /// with "STRING_TABLE" gets a single unnamed column of type 'g'. Any other line type gets
        /// its columns from the server.
        /// </summary>
        protected internal virtual void uB(string name, string typeName, bool optional, int index)
        {
            iAP table;
            if ((index != -1))
            {
                c(false);
            }

            table = null;
            if ((index == -1))
            {
                table = new iAP();
            }
            else
            {
                table = ((iAP)(dut.s(index)));
            }

            table.s(false);
            table.sl(base.u);
            table.sf(duy);
            table.b(name);
            table.G(typeName);
            table.j(optional);
            if ((tQ.Eo(typeName, "STRING_TABLE") == true))
            {
                table.S("", 0, 0, 0, 'g', "");
            }
            else
            {
                iAt lineType = new iAt();
                lineType.O(typeName);
                CheckLineType(typeName, lineType, table);
                // When duz is false, the line type found by CheckLineType is expanded through
                // RetrieveUnicodeStructure. An iLt with code 802 falls back to RetrieveFieldInfo.
                // An iLt with any other code is caught, and the table keeps the columns it already
                // had.
                if ((duz == false))
                {
                    try
                    {
                        RetrieveUnicodeStructure(lineType.e(), table);
                    }
                    catch (iLt error)
                    {
                        if ((error.k() == 802))
                        {
                            RetrieveFieldInfo(lineType.e(), table);
                        }

                    }

                }

            }

            if ((index == -1))
            {
                dut.k(table);
            }

        }
        /// <summary>
        /// Frees the f, n and D buffers of all slots with FreeMemory and zeroes every field. A
        /// second call therefore frees nothing, and the zero f marks every slot as an end of list.
        /// </summary>
        protected internal void z(ref iLm.eYs[] parameters)
        {
            int index = 0;
            while (((index < parameters.Length) == true))
            {
                if (((parameters[index].f != System.IntPtr.Zero) == true))
                {
                    FreeMemory(parameters[index].f);
                }

                if (((parameters[index].n != System.IntPtr.Zero) == true))
                {
                    FreeMemory(parameters[index].n);
                }

                if (((parameters[index].D != System.IntPtr.Zero) == true))
                {
                    FreeMemory(parameters[index].D);
                }

                parameters[index].f = System.IntPtr.Zero;
                parameters[index].I = 0;
                parameters[index].n = System.IntPtr.Zero;
                parameters[index].D = System.IntPtr.Zero;
                parameters[index].j = 0;
                parameters[index].T = 0;
                index++;
            }

        }
        /// <summary>
        /// 256 or more entries raise 804. Otherwise the slots are cleared first, entries with an
        /// empty name are skipped, and the rest are packed from slot 0. For example, names A, ""
        /// and C fill slots 0 and 1, and slot 2 keeps its zero f as the terminator.
        /// </summary>
        protected internal void Ts()
        {
            int position;
            int index;
            iAe parameter;
            if ((duu.T() >= 256))
            {
                throw new iLt(804, "Maximum number of allowable parameters exceeded.");
            }

            this.z(ref dve);
            position = 0;
            for (index = 0; (index < duu.T()); index++)
            {
                parameter = ((iAe)(duu.s(index)));
                if ((parameter.s().Length == 0))
                {
                    continue;
                }

                N(parameter, ref dve[position++], false, base.u);
            }

        }
        /// <summary>
        /// Uses the same packing for L into dvf, but N is called with output true, so each slot
        /// gets a receive buffer sized for its type rather than a value.
        /// </summary>
        protected internal void Tf()
        {
            int position;
            int index;
            iAe parameter;
            if ((L.T() >= 256))
            {
                throw new iLt(804, "Maximum number of allowable parameters exceeded.");
            }

            this.z(ref dvf);
            position = 0;
            for (index = 0; (index < L.T()); index++)
            {
                parameter = ((iAe)(L.s(index)));
                if ((parameter.s().Length == 0))
                {
                    continue;
                }

                N(parameter, ref dvf[position++], true, base.u);
            }

        }
        /// <summary>
        /// Builds native tables for the first dvb entries of dut, skipping null or unnamed tables.
        /// Wc is given each table's row length and row count. Every row is serialized by table.N,
        /// copied to a temporary unmanaged buffer and added with WS. A row whose length differs
        /// from the metadata is still added, after a warning through Zt.
        /// </summary>
        protected internal void TC()
        {
            uint position;
            int index;
            iAP table;
            int rowLength;
            System.IntPtr handle;
            int row;
            int status;
            byte[] data;
            int dataIndex;
            iAt message;
            System.IntPtr buffer;
            // 256 or more tables raise 804, so at least one dvg slot stays free for the
            // terminator.
            if ((dut.T() >= 256))
            {
                throw new iLt(804, (("Maximum number of tables exceeded (" 
                                + (256 + ")."))));
            }

            // TA first clears any table slots left over from a previous call.
            TA();
            position = 0;
            for (index = 0; (index < dvb); index++)
            {
                table = ((iAP)(dut.s(index)));
                if ((table == null))
                {
                    continue;
                }

                if ((table.e().Length == 0))
                {
                    continue;
                }

                rowLength = table.i();
                // A zero handle raises 809 with the native error text.
                handle = Wc(table.e(), ((uint)(rowLength)), ((uint)(table.j())));
                if ((handle == System.IntPtr.Zero))
                {
                    throw N(809, "Unable to create internal table");
                }

                for (row = 0; (row < table.j()); row++)
                {
                    status = 0;
                    data = table.N(row, this);
                    if ((data.Length != rowLength))
                    {
                        message = new iAt();
                        message.b("Warning: table name is ");
                        message.b(table.e());
                        message.b(", row index is ");
                        message.i(row);
                        message.b(", the metadata length is ");
                        message.i(rowLength);
                        message.b(", the row data length is ");
                        message.i(data.Length);
                        message.b(", the row data is ");
                        for (dataIndex = 0; (dataIndex < data.Length); dataIndex++)
                        {
                            message.d(data[dataIndex]);
                            message.l('\u0020');
                        }

                        Zt(message.e());
                    }

                    // The per-row buffer is freed right after WS returns and before the status is
                    // checked, so it is released even when the check then throws.
                    buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                    System.Runtime.InteropServices.Marshal.Copy(data, 0, buffer, data.Length);
                    TC(handle);
                    status = WS(handle, ((uint)((row + 1))), buffer);
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(buffer);
                    buffer = System.IntPtr.Zero;
                    if ((status != 0))
                    {
                        throw N(809, "Unable to add lines to internal table");
                    }

                }

                // Records the table in the next packed slot: D holds the encoded name with its
                // char count in h, L the row length and V the handle. The next slot's D is zeroed
                // as the terminator.
                dvg[position].D = iAr.b(table.e(), base.u);
                dvg[position].h = ((uint)(table.e().Length));
                dvg[position].f = 0;
                dvg[position].L = ((uint)(rowLength));
                dvg[position].V = handle;
                dvg[position].b = 0;
                dvg[position].B = 0;
                dvg[(position + 1)].D = System.IntPtr.Zero;
                position++;
            }

        }
        /// <summary>
        /// Walks the slots up to the first zero D and calls TY on each handle. A failure there is
        /// reported through T(N(809, ...)) rather than thrown. The finally frees the name and
        /// zeroes the slot either way, so every slot up to the terminator ends up cleared.
        /// </summary>
        protected internal void TA()
        {
            int index = 0;
            for (                ; (index < 256); index++)
            {
                if ((dvg[index].D == System.IntPtr.Zero))
                {
                    break;
                }

                try
                {
                    TY(dvg[index].V);
                }
                catch (iLt)
                {
                    T(N(809, ("Error deleting internal table handle at index " + index)));
                }
                finally
                {
                    dvg[index].V = System.IntPtr.Zero;
                    if ((dvg[index].D != System.IntPtr.Zero))
                    {
                        FreeMemory(dvg[index].D);
                    }

                    dvg[index].D = System.IntPtr.Zero;
                    dvg[index].h = 0;
                    dvg[index].L = 0;
                    dvg[index].f = 0;
                    dvg[index].B = 0;
                    dvg[index].b = 0;
                    dvg[index].L = 0;
                }

            }

        }
        protected internal void TG()
        {
            ((inn)(this)).e(1);
            int index;
            for (index = 0; (index < dvb); index++)
            {
                if ((dvg[index].D == System.IntPtr.Zero))
                {
                    break;
                }

                iAP table = ((iAP)(dut.s(index)));
                if ((table == null))
                {
                    break;
                }

                string tableName = iAr.T(dvg[index].D, ((int)(dvg[index].h)), base.u);
                int rowLength = ((int)(dvg[index].L));
                if ((table.e().Equals(tableName) == false))
                {
                    throw new iLt(508, "Internal table mapping error.");
                }

                table.sC(0);
                // dun is set so that y() names this table in the np calls below.
                dun = index;
                byte[] data = new byte[rowLength];
                uint row;
                for (row = 1; true; row++)
                {
                    System.IntPtr line = GQ(dvg[index].V, row);
                    if ((line == System.IntPtr.Zero))
                    {
                        break;
                    }

                    // The same rowLength buffer is refilled for every line before it is passed to
                    // table.T and the hooks.
                    System.Runtime.InteropServices.Marshal.Copy(line, data, 0, data.Length);
                    table.T(data, this);
                    duo = (table.j() - 1);
                    OnTableRow(tableName, data, rowLength);
                    iAV current = table.sW(duo);
                    for (int column = 0; (column < current.W()); column++)
                    {
                        iLS value = ((iLS)(current.c().d(column)));
                        np(y(), value.V(), value.F(), value.s(), value.b());
                    }

                    if ((this.parseTables == false))
                    {
                        table.sC(0);
                    }

                }

            }

            // The selection resets to the first table, at row 0 when it has rows. With no tables,
            // both indexes become -1.
            if ((X() == 0))
            {
                dun = -1;
                duo = -1;
            }
            else
            {
                dun = 0;
                duo = ((TI() > 0) 
                            ? 0
                            : -1);
            }

            TA();
        }
        /// <summary>
        /// Fills a fresh eYu through TL and formats it with sT into an iLt carrying code and
        /// message. TL's status is not checked.
        /// </summary>
        protected internal iLt N(int code, string message)
        {
            iLm.eYu error;
            error = default(iLm.eYu);
            error.T = 0;
            error.H = null;
            error.l = null;
            int status = TL(ref error);
            iLt result = sT(code, message, ref error);
            return result;
        }
        /// <summary>
        /// Reads dvf back into L pairwise in order, stopping at the first slot with a zero name. sl
        /// frees each slot's name and value, and ua is then called with the updated value.
        /// </summary>
        protected internal void TU()
        {
            int position = 0;
            for (int index = 0; (index < L.T()); index++)
            {
                if ((dvf[position].f == System.IntPtr.Zero))
                {
                    break;
                }

                iAe parameter = ((iAe)(L.s(index)));
                sl(parameter, ref dvf[position++], base.u);
                ua(parameter.s(), parameter.c(), parameter.P(), parameter.e());
            }

        }
        /// <summary>
        /// Does the same for dve into duu, so sent parameters also reflect what the slots hold
        /// after the call.
        /// </summary>
        protected internal void Th()
        {
            int position = 0;
            for (int index = 0; (index < duu.T()); index++)
            {
                if ((dve[position].f == System.IntPtr.Zero))
                {
                    break;
                }

                iAe parameter = ((iAe)(duu.s(index)));
                sl(parameter, ref dve[position++], base.u);
                ua(parameter.s(), parameter.c(), parameter.P(), parameter.e());
            }

        }
        /// <summary>
        /// Traces the native slots before or after a call, only when dok is true. Direction 0 is
        /// logged as Send and anything else as Receive. dve entries carry the export label, dvf
        /// entries the import label, and then every table row is logged.
        /// </summary>
        protected internal void h(string operation, string functionName, int direction)
        {
            if ((dok == false))
            {
                return;
            }

            G(operation, functionName, direction);
            this.j(operation, functionName, direction);
            this.W(operation, functionName, direction);
        }

        /// <summary>
        /// Each walk stops at the first slot whose name pointer is zero, matching the terminator
        /// rule kept by Ts and Tf.
        /// </summary>
        protected internal void G(string operation, string functionName, int direction)
        {
            int index = 0;
            for (                ; (index < dve.Length); index++)
            {
                iLm.eYs parameter = dve[index];
                if ((parameter.f == System.IntPtr.Zero))
                {
                    break;
                }

                LogRfcParameter(operation, functionName, direction, true, ref parameter);
            }

        }

        protected internal void j(string operation, string functionName, int direction)
        {
            int index = 0;
            for (                ; (index < dvf.Length); index++)
            {
                iLm.eYs parameter = dvf[index];
                if ((parameter.f == System.IntPtr.Zero))
                {
                    break;
                }

                LogRfcParameter(operation, functionName, direction, false, ref parameter);
            }

        }

        /// <summary>
        /// LogTableRow returns false once GQ finds no line at the current 1-based index, which ends
        /// the inner loop for that table.
        /// </summary>
        protected internal void W(string operation, string functionName, int direction)
        {
            int index = 0;
            string tableName;
            int rowLength;
            int row;
            for (                ; (index < dvg.Length); index++)
            {
                iLm.eYc table = dvg[index];
                if ((table.D == System.IntPtr.Zero))
                {
                    break;
                }

                tableName = iAr.T(table.D, ((int)(table.h)), base.u);
                rowLength = ((int)(table.L));
                row = 1;
                while ((LogTableRow(operation, functionName, direction, ref table, tableName, rowLength, row) == true))
                {
                    row++;
                }

            }

        }

        /// <summary>
        /// Logs the managed lists and table layouts, only when dok is true, in the order L, duu, t,
        /// then dut.
        /// </summary>
        protected internal void e(string operation, string functionName, int direction)
        {
            if ((dok == false))
            {
                return;
            }

            A(operation, functionName, direction);
            k(operation, functionName, direction);
            i(operation, functionName, direction);
            X(operation, functionName, direction);
        }

        /// <summary>
        /// Each of these three loops stops at the first entry with an empty or null name, and all
        /// three log their entries with the Export Parameter label.
        /// </summary>
        protected internal void k(string operation, string functionName, int direction)
        {
            for (int index = 0; (index < duu.T()); index++)
            {
                iAe parameter = ((iAe)(duu.d(index)));
                if (((parameter.s() == "") 
                            || (parameter.s() == null)))
                {
                    break;
                }

                LogParameter(operation, functionName, direction, true, parameter);
            }

        }

        protected internal void A(string operation, string functionName, int direction)
        {
            for (int index = 0; (index < L.T()); index++)
            {
                iAe parameter = ((iAe)(L.d(index)));
                if (((parameter.s() == "") 
                            || (parameter.s() == null)))
                {
                    break;
                }

                LogParameter(operation, functionName, direction, true, parameter);
            }

        }

        protected internal void i(string operation, string functionName, int direction)
        {
            for (int index = 0; (index < t.T()); index++)
            {
                iAe parameter = ((iAe)(t.d(index)));
                if (((parameter.s() == "") 
                            || (parameter.s() == null)))
                {
                    break;
                }

                LogParameter(operation, functionName, direction, true, parameter);
            }

        }

        /// <summary>
        /// Logs the column layouts of every table in dut, including backing tables beyond dvb.
        /// </summary>
        protected internal void X(string operation, string functionName, int direction)
        {
            for (int index = 0; (index < dut.T()); index++)
            {
                iAP table = ((iAP)(dut.d(index)));
                LogTableParameters(operation, functionName, direction, table);
            }

        }

        /// <summary>
        /// Writes one tab-separated trace line. The name is right-aligned in 10 characters, so
        /// "ABC" becomes seven spaces followed by ABC.
        /// </summary>
        private void LogParameter(string operation, string functionName, int direction, bool export, iAe parameter)
        {
            iAt message = new iAt();
            message.b(operation);
            if ((direction == 0))
            {
                message.b("\tSend\t");
            }
            else
            {
                message.b("\tReceive\t");
            }

            message.b(functionName);
            if ((export == true))
            {
                message.b("\tExport Parameter\t");
            }
            else
            {
                message.b("\tImport Parameter\t");
            }

            message.b((("name : " 
                        + (string.Format("{0,10}", parameter.s()) + " ")) 
                        + ("len  : " 
                        + (parameter.P() + "\t"))));
            message.b(("type : " + ("" 
                        + (parameter.c() + "\t"))));
            message.b(("vlen : " + ("" 
                        + (parameter.W() + "\t"))));
            message.b(("des  : " + ("" 
                        + (parameter.q() + "\t"))));
            message.b(("val  : " + parameter.k()));
            Zt(message.e());
        }

        /// <summary>
        /// Writes one trace line per column, giving the column's length, type, description and
        /// offset.
        /// </summary>
        private void LogTableParameters(string operation, string functionName, int direction, iAP table)
        {
            int count = table.V();
            int column;
            for (column = 0; (column < count); column++)
            {
                iAt message = new iAt();
                message.b(operation);
                if ((direction == 0))
                {
                    message.b("\tSend\t");
                }
                else
                {
                    message.b("\tReceive\t");
                }

                message.b(functionName);
                message.b("\tTable Parameter\t");
                message.b(table.e());
                message.b("\t");
                message.b((("name : " + (string.Format("{0,10}", table.e(column)) + " ")) 
                            + ("len  : " 
                            + (table.A(column) + "\t"))));
                message.b(("type : " + ("" 
                            + (table.i(column) + "\t"))));
                message.b(("des  : " + ("" 
                            + (table.X(column) + "\t"))));
                message.b(("off  : " + table.k(column)));
                Zt(message.e());
            }

        }

        /// <summary>
        /// Checks the connection and the transaction id, then marshals with Ts, Tf and TC and calls
        /// either directly or through a transaction. On success it reads results back (TU, Th, TG),
        /// frees the buffers and returns 0. On failure it frees everything and throws.
        /// </summary>
        private int CallClassicFunction(string functionName, bool noTransaction, bool reconnect)
        {
            int result = 0;
            iAt message;
            string exception;
            Ds status;
            long elapsed;
            char[] transactionId;
            iAt error;
            iLt failure;
            int returnValue;
            if ((n == dum))
            {
                throw new iLt(807, "Not connected to SAP system.");
            }

            this.G("Start call function using Classic RFC SDK.");
            // In mode 1 without noTransaction, an empty id is created through Tp, and any length
            // other than 25 raises 812. For example, a 10-character id fails before anything is
            // marshaled.
            if ((noTransaction == false 
                        && (duw.c() != 25 
                        && (duv == 1))))
            {
                if ((duw.c() == 0))
                {
                    Tp();
                }
                else
                {
                    message = new iAt();
                    message.b("Invalid transaction id, the length of transaction id must be ");
                    message.i(25);
                    message.b(".");
                    throw new iLt(812, message.e());
                }

            }

            Ts();
            Tf();
            TC();
            exception = null;
            status = 0;
            // Direct call: h receives all three slot arrays and reports the remote exception name.
            // Elapsed time is measured only when base.e() is true.
            if ((noTransaction == true 
                        || (duv == 0)))
            {
                h("CallFunction", functionName, 0);
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                status = h(n, functionName, ref dve, ref dvf, ref dvg, ref exception);
                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("Classic RFC Invoke Function ", functionName, elapsed);
                }

                h("CallFunction", functionName, 1);
                this.G("RfcCallReceive is done using Classic RFC SDK.");
            }
            else
            {
                // Transactional call: fE receives only dve and dvg plus the id, and Gm runs only
                // when fE returned 0.
                transactionId = duw.e().ToCharArray();
                h("IndirectCallFunction", functionName, 0);
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                status = fE(n, functionName, ref dve, ref dvg, ref transactionId);
                if ((status == 0))
                {
                    status = Gm(n, ref transactionId);
                }

                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("Classic RFC Invoke Function ", functionName, elapsed);
                }

                this.G("RfcIndirectCallFunction is done using Classic RFC SDK.");
            }

            // The native error is captured by N before cleanup and reconnection, whose calls could
            // replace it. Buffers and table slots are then freed. When reconnect is true and the
            // connection type is not 3, the connection is closed and reopened before the saved
            // error is thrown.
            if ((status != 0))
            {
                error = new iAt();
                error.O("Error calling function \'");
                error.b(functionName);
                error.b("\'");
                if ((exception != null))
                {
                    error.b(" (SAP exception: ");
                    error.b(exception);
                    error.b(")");
                }

                failure = N(802, error.e());
                z(ref dve);
                z(ref dvf);
                TA();
                this.G("Rfc function invoking failed.");
                if ((dur.A() != 3) 
                            && (reconnect == true))
                {
                    this.G("Rfc function invoking failed, reconnect: close connection.");
                    Sw();
                    this.G("Rfc function invoking failed, reconnect: open connection.");
                    Su();
                }

                throw failure;
            }

            // Read-back must come before z, because sl frees only each slot's name and value and
            // leaves D buffers for z to release.
            TU();
            Th();
            TG();
            z(ref dve);
            z(ref dvf);
            this.G("Call function done using Classic RFC SDK.");
            returnValue = result;
            return returnValue;
        }
        /// <summary>
        /// Raises 807 when not connected and 808 when no function description exists yet. Otherwise
        /// it creates dvi from dvh and fills it through sf. It invokes directly through WE, or
        /// through a transaction handle in mode 1. Results are read back by c, then dvi is
        /// destroyed with Gd.
        /// </summary>
        protected internal int lH(string functionName)
        {
            iLm.eYP error;
            error = default(iLm.eYP);
            Dc status = 0;
            iAt message;
            string transactionInfo;
            long elapsed;
            System.IntPtr transaction;
            iLt failure;
            int result;
            if ((n == System.IntPtr.Zero))
            {
                throw ss(807, "Not connected to SAP system.", ref error);
            }

            if ((dvh == System.IntPtr.Zero))
            {
                throw ss(808, "Null function description handler, please invoke GetFunctionInfo first.", ref error);
            }

            this.G("Start call function using NetWeaver SDK.");
            // GU must return a non-zero handle with no error code; otherwise 808 is raised.
            dvi = GU(dvh, ref error);
            if (((error.I != 0) 
                        || (dvi == System.IntPtr.Zero)))
            {
                throw ss(808, "Error creating function.", ref error);
            }

            // With clearExports true, L entries only get Y.d() and are not written, while duu, t
            // and the first dvb tables are written into dvi.
            sf(functionName, dvi, true);
            // Mode 1 checks the id the same way as the classic path, creates a handle with VW,
            // then runs WP, GR, Gx and GF in that order. On any failure the exception is built
            // before Gd runs, because Gd writes into the same error struct.
            if ((duv == 1))
            {
                if ((duw.c() == 0))
                {
                    Tp();
                }
                else if ((duw.c() != 25))
                {
                    message = new iAt();
                    message.b("Invalid transaction id, the length of transaction id must be ");
                    message.i(25);
                    message.b(".");
                    throw new iLt(812, message.e());
                }

                transactionInfo = null;
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                // VW receives the id chars; a zero handle or an error code destroys dvi and raises
                // 808.
                transaction = VW(n, duw.e().ToCharArray(), ref transactionInfo, ref error);
                if (((error.I != 0) 
                            || (transaction == System.IntPtr.Zero)))
                {
                    failure = ss(808, "Error creating transaction handler.", ref error);
                    Gd(dvi, ref error);
                    throw failure;
                }

                status = WP(transaction, dvi, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    failure = ss(802, "Error invoking transaction function.", ref error);
                    Gd(dvi, ref error);
                    throw failure;
                }

                status = GR(transaction, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    failure = ss(802, "Error submitting transaction function.", ref error);
                    Gd(dvi, ref error);
                    throw failure;
                }

                status = Gx(transaction, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    failure = ss(802, "Error confirming transaction.", ref error);
                    Gd(dvi, ref error);
                    throw failure;
                }

                status = GF(transaction, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    failure = ss(802, "Destroying transaction handle failed.", ref error);
                    Gd(dvi, ref error);
                    throw failure;
                }

                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("NetWeaver RFC Invoke Function ", functionName, elapsed);
                }

            }
            else
            {
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                status = WE(n, dvi, ref error);
                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("NetWeaver RFC Invoke Function ", functionName, elapsed);
                }

            }

            // A failed call destroys dvi, then Sw and Su reconnect before the error is thrown.
            // Unlike the classic path, this happens for every connection type and takes no
            // reconnect flag.
            if (((status != 0) 
                        || (error.I != 0)))
            {
                this.G("Call function failed using NetWeaver SDK.");
                failure = ss(802, ("Error calling function " + (functionName + ".")), ref error);
                Gd(dvi, ref error);
                Sw();
                Su();
                throw failure;
            }

            // c reads the results out of dvi before Gd destroys it. A failed destroy raises 802
            // after the results are already stored.
            c(functionName, dvi);
            status = Gd(dvi, ref error);
            if (((status != 0) 
                        || (error.I != 0)))
            {
                throw ss(802, ("Error destroying function " + (functionName + ".")), ref error);
            }

            this.G("Call function done using NetWeaver SDK.");
            result = 0;
            return result;
        }
        /// <summary>
        /// Releases with FreeCoTaskMem, so every slot buffer passed here must come from the COM
        /// task allocator.
        /// </summary>
        private static void FreeMemory(System.IntPtr pointer)
        {
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pointer);
        }
        /// <summary>
        /// When both text arrays start with NUL, only a final period is ensured: "Unable to
        /// connect" becomes "Unable to connect.". Otherwise it appends ": [T] l (H)." with trailing
        /// NULs trimmed, so T 3 with l "X1" and H "K1" gives "msg: [3] X1 (K1).".
        /// </summary>
        public iLt sT(int code, string message, ref iLm.eYu error)
        {
            string text = message;
            iLt result;
            if (((error.H[0] == 0) 
                        && (error.l[0] == 0)))
            {
                if ((text.EndsWith(".") == false))
                {
                    text = (text + ".");
                }

            }
            else
            {
                text = string.Concat(text, ": [", error.T, "] ", new string(error.l).TrimEnd('\u0000'), " (", 
    new string(error.H).TrimEnd('\u0000'), ").");
            }

            result = new iLt(code, text);
            return result;
        }
        /// <summary>
        /// Copies the eYP struct into a temporary HGlobal buffer and reads it back as eYk to reach
        /// its text fields, freeing the buffer in the finally. The text is then built as in sT,
        /// with d, u and f in the roles of T, l and H.
        /// </summary>
        public iLt ss(int code, string message, ref iLm.eYP error)
        {
            iLm.eYk details;
            System.IntPtr buffer = System.IntPtr.Zero;
            string text;
            iLt result;
            try
            {
                buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(iLm.eYk)));
                System.Runtime.InteropServices.Marshal.StructureToPtr(error, buffer, true);
                details = ((iLm.eYk)(System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(iLm.eYk))));
            }
            finally
            {
                if ((buffer != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }

            }

            text = message;
            if (((details.f[0] == 0) 
                        && (details.u[0] == 0)))
            {
                if ((text.EndsWith(".") == false))
                {
                    text = (text + ".");
                }

            }
            else
            {
                text = string.Concat(text, ": [", details.d, "] ", new string(details.u).TrimEnd('\u0000'), " (", 
    new string(details.f).TrimEnd('\u0000'), ").");
            }

            result = new iLt(code, text);
            return result;
        }
        /// <summary>
        /// Nulls the array fields before Gv fills the struct. Any field still null afterwards
        /// becomes an empty string through new string(null) in GetClassicAttributes.
        /// </summary>
        protected void lG(ref iLm.eYL attributes)
        {
            attributes.G = null;
            attributes.u = null;
            attributes.w = null;
            attributes.q = null;
            attributes.r = null;
            attributes.J = null;
            attributes.A = null;
            attributes.V = null;
            attributes.T = null;
        }
        /// <summary>
        /// Logs the given 1-based line of a native table as space-separated bytes. Returns false
        /// when GQ yields no line, which ends W's loop.
        /// </summary>
        private bool LogTableRow(string operation, string functionName, int direction, ref iLm.eYc table, string tableName, int rowLength, int row)
        {
            System.IntPtr line = GQ(table.V, ((uint)(row)));
            iAt message;
            byte[] data;
            int index;
            if ((line == System.IntPtr.Zero))
            {
                return false;
            }

            message = new iAt();
            message.b(operation);
            if ((direction == 0))
            {
                message.b("\tSend\t");
            }
            else
            {
                message.b("\tReceive\t");
            }

            message.b(functionName);
            message.b("\tTable Parameter\t");
            message.b(tableName);
            message.b("\t");
            data = new byte[rowLength];
            System.Runtime.InteropServices.Marshal.Copy(line, data, 0, data.Length);
            for (index = 0; (index < data.Length); index++)
            {
                message.d(data[index]);
                message.l('\u0020');
            }

            Zt(message.e());
            return true;
        }
        /// <summary>
        /// Logs a slot's name, decoded from f with length I, together with its type code T, its
        /// length j and its value.
        /// </summary>
        private void LogRfcParameter(string operation, string functionName, int direction, bool export, ref iLm.eYs parameter)
        {
            iAt message = new iAt();
            message.b(operation);
            if ((direction == 0))
            {
                message.b("\tSend\t");
            }
            else
            {
                message.b("\tReceive\t");
            }

            message.b(functionName);
            if ((export == true))
            {
                message.b("\tExport Parameter\t");
            }
            else
            {
                message.b("\tImport Parameter\t");
            }

            string name = iAr.T(parameter.f, ((int)(parameter.I)), base.u);
            message.b((("name : " + (name + "\t")) 
                        + (("nlen : " 
                        + (parameter.I + "\t")) 
                        + ("type : " 
                        + (parameter.T + "\t")))));
            message.b(("leng : " + ("" 
                        + (parameter.j + "\t"))));
            message.b("addr : ");
            AppendParameterValue(message, ref parameter);
            Zt(message.e());
        }
        /// <summary>
        /// Formats the value behind n by type code: 8 as a 4-byte int, 9 as a 2-byte int, 10 as one
        /// byte and 7 as a double. Code 0 and every other code are shown as j raw bytes separated
        /// by spaces, or nothing when j is 0.
        /// </summary>
        private void AppendParameterValue(iAt message, ref iLm.eYs parameter)
        {
            byte[] data;
            int intValue;
            short shortValue;
            int byteValue;
            double[] number;
            int index;
            switch (parameter.T)
            {
                case 8:
                    intValue = System.Runtime.InteropServices.Marshal.ReadInt32(parameter.n);
                    message.i(intValue);
                    break;
                case 9:
                    shortValue = System.Runtime.InteropServices.Marshal.ReadInt16(parameter.n);
                    message.i(((int)(shortValue)));
                    break;
                case 10:
                    byteValue = System.Runtime.InteropServices.Marshal.ReadByte(parameter.n);
                    message.i(byteValue);
                    break;
                case 7:
                    number = new double[1];
                    System.Runtime.InteropServices.Marshal.Copy(parameter.n, number, 0, 1);
                    message.b(number[0] + "");
                    break;
                case 0:
                    data = new byte[((long)(parameter.j))];
                    if ((parameter.j != 0))
                    {
                        System.Runtime.InteropServices.Marshal.Copy(parameter.n, data, 0, ((int)(parameter.j)));
                        for (index = 0; (index < data.Length); index++)
                        {
                            message.d(data[index]);
                            message.l('\u0020');
                        }

                    }

                    break;
                default:
                    data = new byte[(long)parameter.j];
                    if ((parameter.j != 0))
                    {
                        System.Runtime.InteropServices.Marshal.Copy(parameter.n, data, 0, ((int)(parameter.j)));
                        for (index = 0; (index < data.Length); index++)
                        {
                            message.d(data[index]);
                            message.l('\u0020');
                        }

                    }

                    break;
            }

        }

        /// <summary>
        /// Calls RFC_GET_STRUCTURE_DEFINITION for tableName by writing dve, dvf and dvg slots
        /// directly, so those slots must hold no live buffers. With duz false it reads only the
        /// first FIELDS line: when its type char is 'L', the name read at X(30) goes into lineType
        /// and the method returns true. With duz true it sets the table length and adds one column
        /// per FIELDS line, skipping 'L' lines.
        /// </summary>
        private bool CheckLineType(string tableName, iAt lineType, iAP table)
        {
            bool result = false;
            System.IntPtr handle;
            string exception;
            long elapsed;
            Ds status;
            iAt message;
            System.IntPtr line;
            char dataType;
            int offset;
            int length;
            byte[] data;
            int index;
            int tableLength;
            uint row;
            iAt fieldName;
            int fieldOffset;
            int fieldLength;
            int decimals;
            try
            {
                dve[0].f = iAr.b("TABNAME", base.u);
                dve[0].I = ((uint)("TABNAME".Length));
                dve[0].T = 0;
                dve[0].n = iAr.b(tableName, base.u);
                dve[0].j = ((uint)(iAr.A(tableName, base.u)));
                dve[1].f = iAr.b("UCLEN", base.u);
                dve[1].I = ((uint)("UCLEN".Length));
                dve[1].T = 8;
                dve[1].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                System.Runtime.InteropServices.Marshal.WriteInt32(dve[1].n, X(1));
                dve[1].j = 4;
                // A zero f in dve slot 2 ends the input list after TABNAME and UCLEN. dvf slot 1
                // and dvg slot 1 are ended the same way below.
                dve[2].f = System.IntPtr.Zero;
                dvf[0].f = iAr.b("TABLENGTH", base.u);
                dvf[0].I = ((uint)("TABLENGTH".Length));
                dvf[0].T = 8;
                dvf[0].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                dvf[0].j = 4;
                dvf[1].f = System.IntPtr.Zero;
                handle = Wc("FIELDS", ((uint)(X(80))), 0);
                if ((handle == System.IntPtr.Zero))
                {
                    throw N(809, "Unable to create internal table");
                }

                dvg[0].D = iAr.b("FIELDS", base.u);
                dvg[0].h = ((uint)("FIELDS".Length));
                dvg[0].f = 0;
                dvg[0].L = ((uint)(X(80)));
                dvg[0].V = handle;
                dvg[0].b = 0;
                dvg[0].B = 0;
                dvg[1].D = System.IntPtr.Zero;
                exception = null;
                h("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 0);
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                status = h(n, "RFC_GET_STRUCTURE_DEFINITION", ref dve, ref dvf, ref dvg, ref exception);
                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("Classic RFC Invoke Function ", "RFC_GET_STRUCTURE_DEFINITION", elapsed);
                }

                h("CheckTableStructureIsLineType", "RFC_GET_STRUCTURE_DEFINITION", 1);
                if ((status != 0))
                {
                    message = new iAt();
                    message.O("Error retrieving table structure: ");
                    message.b(exception);
                    throw N(802, message.e());
                }

                if ((duz == false))
                {
                    line = GQ(dvg[0].V, 1);
                    if ((line == System.IntPtr.Zero))
                    {
                        result = false;
                        return result;
                    }

                    // The type char is read through iAr.c at 76, or at 136 with base.u true.
                    if ((base.u == false))
                    {
                        dataType = iAr.c(line, 76, false);
                    }
                    else
                    {
                        dataType = iAr.c(line, 136, false);
                    }

                    if ((dataType != 'L'))
                    {
                        result = false;
                        return result;
                    }

                    offset = X(30);
                    length = X(30);
                    data = new byte[length];
                    for (index = 0; (index < length); index++)
                    {
                        data[index] = System.Runtime.InteropServices.Marshal.ReadByte(line, (index + offset));
                    }

                    // lineType takes the name read from the line, q() is applied, and the method
                    // reports success.
                    lineType.O(iAr.O(data, 0, data.Length, base.u));
                    lineType.q();
                    result = true;
                }
                else
                {
                    // With duz true, the TABLENGTH output sets the table length and the FIELDS
                    // lines supply the columns directly.
                    tableLength = System.Runtime.InteropServices.Marshal.ReadInt32(dvf[0].n);
                    table.l(tableLength);
                    for (row = 1; true; )
                    {
                        line = GQ(dvg[0].V, row++);
                        if ((line == System.IntPtr.Zero))
                        {
                            break;
                        }

                        fieldName = new iAt();
                        fieldName.O(iAr.c(line, X(30), X(30), base.u));
                        fieldName.q();
                        // Offset, length and decimals are read at 64, 68 and 72 (124, 128 and 132
                        // with base.u true) using duy. q is given each column before table.S adds
                        // it.
                        fieldOffset = iAr.P(line, ((base.u == true) 
                                        ? 124
                                        : 64), duy, base.u);
                        fieldLength = iAr.P(line, ((base.u == true) 
                                        ? 128
                                        : 68), duy, base.u);
                        decimals = iAr.P(line, ((base.u == true) 
                                        ? 132
                                        : 72), duy, base.u);
                        dataType = iAr.c(line, ((base.u == true) 
                                        ? 136
                                        : 76), base.u);
                        if ((dataType == 'L'))
                        {
                            continue;
                        }

                        q(tableName, fieldName.e(), fieldOffset, fieldLength, decimals, dataType);
                        table.S(fieldName.e(), fieldOffset, fieldLength, decimals, dataType, "");
                    }

                }

            }
            finally
            {
                // Only the slots set above are freed and the FIELDS table passed to TY, so the
                // rest of dve, dvf and dvg stays as it was.
                if ((dve[0].n != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dve[0].n);
                }

                if ((dve[0].f != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dve[0].f);
                }

                if ((dve[1].n != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dve[1].n);
                }

                if ((dve[1].f != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dve[1].f);
                }

                if ((dvf[0].n != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dvf[0].n);
                }

                if ((dvf[0].f != System.IntPtr.Zero))
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dvf[0].f);
                }

                dvf[0].n = System.IntPtr.Zero;
                dvf[0].f = System.IntPtr.Zero;
                dve[0].n = System.IntPtr.Zero;
                dve[0].f = System.IntPtr.Zero;
                dve[1].n = System.IntPtr.Zero;
                dve[1].f = System.IntPtr.Zero;
                TY(dvg[0].V);
                dvg[0].V = System.IntPtr.Zero;
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dvg[0].D);
                dvg[0].D = System.IntPtr.Zero;
            }

            return result;
        }
        /// <summary>
        /// Applies the timeout with force and returns early if a handle already exists. dur.TV
        /// builds the connection text passed to Gj. With base.u true the server is checked through
        /// SLDAG_CHECK_FOR_UNICODE, and while duy is unset the integer type is fetched. Either
        /// failure closes the connection before throwing.
        /// </summary>
        private void ConnectClassic()
        {
            iAt connection = new iAt();
            base.b();
            base.X();
            this.d(timeout, true);
            iLm.eYu error;
            int mode;
            bool unicode;
            iAe parameter;
            System.Exception failure;
            if ((n != System.IntPtr.Zero))
            {
                return;
            }

            this.G("Start connecting to server using Classic RFC SDK.");
            dur.TV(connection);
            error = default(iLm.eYu);
            error.H = null;
            error.l = null;
            error.T = 0;
            // A zero handle from Gj raises 805 with the native error text through sT.
            n = Gj(connection.e(), ref error);
            if ((n == System.IntPtr.Zero))
            {
                throw sT(805, "Unable to connect to SAP system", ref error);
            }

            this.G("RfcOpenEx is done.");
            mode = U();
            if ((base.u == true))
            {
                this.G("Start checking if server is unicode.");
                unicode = false;
                try
                {
                    // The check loads the interface through l, calls s(1) on the first received
                    // parameter, and calls in mode 0 so no transaction id is needed. Any failure
                    // disconnects and rethrows.
                    l("SLDAG_CHECK_FOR_UNICODE", false, false);
                    if ((L.T() > 0))
                    {
                        parameter = ((iAe)(L.s(0)));
                        parameter.s(1);
                    }

                    G(0);
                    Ex("SLDAG_CHECK_FOR_UNICODE", false, false);
                    this.G("Invoking SLDAG_CHECK_FOR_UNICODE function done.");
                }
                catch (System.Exception exception)
                {
                    failure = exception;
                    Sw();
                    throw failure;
                }

                // The caller's mode is restored. A first received value other than "1" disconnects
                // and raises 813. The lists are cleared so the check leaves no parameters behind.
                G(mode);
                if ((L.T() > 0))
                {
                    parameter = ((iAe)(L.s(0)));
                    if ((parameter.Y.P().Equals("1") == true))
                    {
                        unicode = true;
                    }
                    else
                    {
                        unicode = false;
                    }

                    L.Clear();
                    duu.Clear();
                    dut.Clear();
                    if ((unicode == false) 
                                && (base.u == true))
                    {
                        Sw();
                        throw new iLt(813, "The target server does not support Unicode, please use a non-Unicode library instead.");
                    }

                    this.G("Checking if server is unicode done.");
                }

            }

            // duy is neither 0 nor 1 only while unset (-1). A failure disconnects and raises 816,
            // asking for IntType to be set manually.
            if ((duy != 0) 
                        && (duy != 1))
            {
                this.G("Start getting server endian type.");
                try
                {
                    RetrieveServerIntType();
                }
                catch (System.Exception)
                {
                    Sw();
                    throw new iLt(816, "Can\'t get the target server int type, please set the IntType config manually.");
                }

                G(mode);
                this.G("Get server endian type done.");
                L.Clear();
                duu.Clear();
                dut.Clear();
            }

        }
        /// <summary>
        /// Raises 806 when a connection is already open. Otherwise it opens a temporary connection,
        /// lets Gn fill a 2048-capacity buffer, and stores the result through dur.Tp. TD always
        /// closes the connection; on failure the error is built by N before TD and thrown after the
        /// handle is released.
        /// </summary>
        private void RetrieveSsoTicket()
        {
            iAt connection = new iAt();
            base.b();
            base.X();
            this.d(timeout, true);
            iLm.eYu error;
            iLt failure;
            System.Text.StringBuilder ticket;
            Ds status;
            if ((n != System.IntPtr.Zero))
            {
                throw new iLt(806, "Already connected.");
            }

            dur.at(connection, true);
            error = default(iLm.eYu);
            error.H = null;
            error.l = null;
            error.T = 0;
            n = Gj(connection.e(), ref error);
            if ((n == System.IntPtr.Zero))
            {
                throw sT(805, "Unable to connect to SAP system", ref error);
            }

            failure = null;
            ticket = new System.Text.StringBuilder(2048);
            status = Gn(n, ticket);
            if ((status == 0))
            {
                dur.Tp(ticket.ToString());
            }
            else
            {
                failure = N(802, "Error retrieving attributes");
            }

            TD(n);
            n = System.IntPtr.Zero;
            if ((failure != null))
            {
                throw failure;
            }

        }
        /// <summary>
        /// Copies classic attributes into dus and maps the single-char codes. f maps 'C' to 1 and
        /// 'S' to 2. L and t map '2', '3', 'E', 'R' and 'F' to 1 through 5. dxg maps 'O', 'M' and
        /// 'N' to 1 through 3. Anything else maps to 0. Gv's status is checked only after dus is
        /// filled, so a failure raises 802 with dus already populated.
        /// </summary>
        private int GetClassicAttributes()
        {
            iLm.eYL attributes;
            int status;
            char[] trim;
            int result;
            if ((n == System.IntPtr.Zero))
            {
                throw new iLt(807, "Not connected to SAP system.");
            }

            this.G("Start getting attributes using Classic RFC SDK.");
            dus.F();
            attributes = default(iLm.eYL);
            lG(ref attributes);
            status = Gv(n, ref attributes);
            // new char[1] holds a single NUL, so TrimEnd strips only the trailing NUL padding.
            char[] nullChars = new char[1];
            trim = nullChars;
            dus.h(new string(attributes.G).TrimEnd(trim));
            dus.k(new string(attributes.u).TrimEnd(trim));
            dus.j(new string(attributes.w).TrimEnd(trim));
            dus.s(new string(attributes.q).TrimEnd(trim));
            dus.d(new string(attributes.r).TrimEnd(trim));
            dus.N(uT(new string(attributes.J).TrimEnd(trim)));
            dus.q(new string(attributes.A).TrimEnd(trim));
            dus.y(((attributes.h == 'X') 
                            || (attributes.h == '1')));
            dus.ft(new string(attributes.T).TrimEnd(trim));
            dus.fw(new string(attributes.dxf).TrimEnd(trim));
            dus.fo(new string(attributes.b).TrimEnd(trim));
            dus.fk(new string(attributes.e).TrimEnd(trim));
            dus.fI(new string(attributes.l).TrimEnd(trim));
            dus.fE(new string(attributes.s).TrimEnd(trim));
            dus.fj(new string(attributes.P).TrimEnd(trim));
            dus.fx(new string(attributes.o).TrimEnd(trim));
            dus.fs(new string(attributes.F).TrimEnd(trim));
            dus.fh(uT(new string(attributes.m).TrimEnd(trim)));
            dus.fC(new string(attributes.i).TrimEnd(trim));
            dus.fB(new string(attributes.c).TrimEnd(trim));
            dus.fd(new string(attributes.V).TrimEnd(trim));
            switch (attributes.f)
            {
                case 'C':
                    dus.P(1);
                    break;
                case 'S':
                    dus.P(2);
                    break;
                default:
                    dus.P(0);
                    break;
            }

            switch (attributes.L)
            {
                case '2':
                    dus.ff(1);
                    break;
                case '3':
                    dus.ff(2);
                    break;
                case 'E':
                    dus.ff(3);
                    break;
                case 'R':
                    dus.ff(4);
                    break;
                case 'F':
                    dus.ff(5);
                    break;
                default:
                    dus.ff(0);
                    break;
            }

            switch (attributes.t)
            {
                case '2':
                    dus.fL(1);
                    break;
                case '3':
                    dus.fL(2);
                    break;
                case 'E':
                    dus.fL(3);
                    break;
                case 'R':
                    dus.fL(4);
                    break;
                case 'F':
                    dus.fL(5);
                    break;
                default:
                    dus.fL(0);
                    break;
            }

            switch (attributes.dxg)
            {
                case 'O':
                    dus.z(1);
                    break;
                case 'M':
                    dus.z(2);
                    break;
                case 'N':
                    dus.z(3);
                    break;
                default:
                    dus.z(0);
                    break;
            }

            if ((status != 0))
            {
                throw N(802, "Error retrieving attributes");
            }

            this.G("Getting attributes done using Classic RFC SDK.");
            result = 0;
            return result;
        }

        /// <summary>
        /// Writes L under "Export" (only Y.d() when clearExports is set), duu under "Import" and t
        /// under "Changing", then the first dvb tables through table.a.
        /// </summary>
        protected void sf(string functionName, System.IntPtr handle, bool clearExports)
        {
            for (int index = 0; (index < L.T()); index++)
            {
                iAe parameter = ((iAe)(L.s(index)));
                j(parameter, functionName, "Export", handle, clearExports);
            }

            for (int index = 0; (index < duu.T()); index++)
            {
                iAe parameter = ((iAe)(duu.s(index)));
                j(parameter, functionName, "Import", handle, false);
            }

            for (int index = 0; (index < t.T()); index++)
            {
                iAe parameter = ((iAe)(t.s(index)));
                j(parameter, functionName, "Changing", handle, false);
            }

            for (int index = 0; (index < dvb); index++)
            {
                iAP table = ((iAP)(dut.s(index)));
                table.a(functionName, "Table", this, handle, false, null, true);
            }

        }

        /// <summary>
        /// L and t values are fetched and passed to ua, while duu values are fetched without the
        /// hook. The first dvb tables are read through table.H, and any whose d() is non-zero then
        /// gets W(Zero). The selection finally moves to table 0 at row 0, or to -1 indexes.
        /// </summary>
        protected void c(string functionName, System.IntPtr handle)
        {
            for (int index = 0; (index < L.T()); index++)
            {
                iAe parameter = ((iAe)(L.s(index)));
                s(parameter, functionName, "Export", handle, true);
                ua(parameter.s(), parameter.c(), parameter.P(), parameter.e());
            }

            iAP table;
            for (int index = 0; (index < duu.T()); index++)
            {
                iAe parameter = ((iAe)(duu.s(index)));
                s(parameter, functionName, "Import", handle, false);
            }

            for (int index = 0; (index < t.T()); index++)
            {
                iAe parameter = ((iAe)(t.s(index)));
                s(parameter, functionName, "Changing", handle, false);
                ua(parameter.s(), parameter.c(), parameter.P(), parameter.e());
            }

            for (int index = 0; (index < dvb); index++)
            {
                table = ((iAP)(dut.s(index)));
                table.H(functionName, "Table", this, handle, false, true);
            }

            for (int index = 0; (index < dvb); index++)
            {
                table = ((iAP)(dut.s(index)));
                if ((table.d() != System.IntPtr.Zero))
                {
                    table.W(System.IntPtr.Zero);
                }

            }

            if ((X() > 0))
            {
                dun = 0;
                duo = ((TI() > 0) 
                            ? 0
                            : -1);
            }
            else
            {
                dun = -1;
                duo = -1;
            }

        }
        /// <summary>
        /// The array size must match the entries written. There are 12 fixed pairs, plus either 3
        /// for ticket, user and password or 1 for the certificate when dur.sf() is non-empty. SNC
        /// adds 5 more, and 1 for snc_qop when dur.sh() is not -1. For example, no certificate, SNC
        /// on and qop 2 give 15 + 5 + 1 = 21.
        /// </summary>
        private void ConnectNetWeaver()
        {
            base.b();
            base.X();
            this.G("Start connecting to server using NetWeaver SDK.");
            int count = 15;
            iLm.eYa[] parameters;
            if ((dur.sf().Length <= 0) == false)
            {
                count = 13;
            }

            if ((dur.sb() == true))
            {
                count = (count + 5);
                if ((dur.sh() != -1))
                {
                    count++;
                }

            }

            parameters = new iLm.eYa[count];
            parameters[0].H = "type";
            parameters[0].L = "3";
            parameters[1].H = "client";
            parameters[1].L = dur.T();
            parameters[2].H = "lang";
            parameters[2].L = dur.e();
            parameters[3].H = "dest";
            parameters[3].L = dur.s();
            parameters[4].H = "gwhost";
            parameters[4].L = dur.l();
            parameters[5].H = "gwserv";
            parameters[5].L = dur.b();
            parameters[6].H = "ashost";
            parameters[6].L = dur.h();
            parameters[7].H = "sysnr";
            parameters[7].L = dur.j();
            parameters[8].H = "mshost";
            parameters[8].L = dur.i().ToString();
            parameters[9].H = "msserv";
            parameters[9].L = dur.sG().ToString();
            parameters[10].H = "r3name";
            parameters[10].L = dur.N().ToString();
            parameters[11].H = "group";
            parameters[11].L = dur.X().ToString();
            int index = 12;
            if ((dur.sf().Length == 0))
            {
                parameters[index].H = "mysapsso2";
                parameters[index].L = dur.sj().ToString();
                index++;
                parameters[index].H = "user";
                parameters[index].L = dur.W();
                index++;
                parameters[index].H = "passwd";
                parameters[index].L = dur.G();
                index++;
            }
            else
            {
                parameters[index].H = "x509cert";
                parameters[index].L = dur.sk();
                index++;
            }

            if ((dur.sb() == true))
            {
                parameters[index].H = "snc_mode";
                parameters[index].L = "1";
                index++;
                parameters[index].H = "snc_myname";
                parameters[index].L = dur.sT().ToString();
                index++;
                parameters[index].H = "snc_partnername";
                parameters[index].L = (dur.ss() + "");
                index++;
                parameters[index].H = "snc_lib";
                parameters[index].L = dur.sC().ToString();
                index++;
                parameters[index].H = "snc_sso";
                parameters[index].L = dur.sW().ToString();
                index++;
                if ((dur.sh() != -1))
                {
                    parameters[index].H = "snc_qop";
                    parameters[index].L = (dur.sh() + "");
                }

            }

            // WY is called only while n is zero; otherwise the built array is discarded and the
            // existing handle is kept.
            if ((n == dum))
            {
                iLm.eYP error;
                error = default(iLm.eYP);
                n = WY(ref parameters, ((uint)(count)), ref error);
                if ((error.I != 0))
                {
                    throw ss(805, "Unable to connect to SAP system", ref error);
                }

                this.G("Connected to server using NetWeaver SDK.");
            }

        }

        /// <summary>
        /// Fetches the description into dvh through Wt, timed when base.e() is true. le then
        /// rebuilds the lists from it and e traces them. An error code raises 802 only after the
        /// done message has been logged.
        /// </summary>
        private void GetNetWeaverFunctionInfo(string functionName)
        {
            iLm.eYP error;
            long elapsed;
            if ((n == dum))
            {
                throw new iLt(807, "Not connected to SAP system.");
            }

            this.G("Start to get function info using NetWeaver SDK.");
            error = default(iLm.eYP);
            elapsed = 0;
            if ((base.e() == true))
            {
                elapsed = inn.T();
            }

            dvh = Wt(n, functionName, ref error);
            if ((base.e() == true))
            {
                elapsed = (inn.T() - elapsed);
                base.W("NetWeaver RFC Get Function Info ", functionName, elapsed);
            }

            this.G("Get function info done using NetWeaver SDK.");
            if ((error.I != 0))
            {
                throw ss(802, "Error retrieving function interface.", ref error);
            }

            le(dvh);
            this.e("GetFunctionInfo", functionName, 0);
        }

        /// <summary>
        /// Rebuilds duu, L, t and dut from a description. Kind 7 becomes a table parameter at once
        /// and raises dvb; kinds 1, 2 and 3 go to duu, L and t, and any other kind raises -1. Type
        /// 17 and type 5 entries are recorded by list index and description index. Their backing
        /// tables are appended only after all table parameters exist, so dvb counts only the
        /// latter.
        /// </summary>
        protected void le(System.IntPtr description)
        {
            duu.Clear();
            L.Clear();
            t.Clear();
            dut.Clear();
            dvb = 0;
            uint count = 0;
            Dc status = 0;
            iLm.eYP error;
            error = default(iLm.eYP);
            status = Wb(description, ref count, ref error);
            if (((status != 0) 
                        || (error.I != 0)))
            {
                throw ss(802, "Error retrieving function interface.", ref error);
            }

            System.Collections.Generic.Dictionary<int, uint> tableExports;
            tableExports = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> tableImports;
            tableImports = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> tableChanging;
            tableChanging = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> structureExports;
            structureExports = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> structureImports;
            structureImports = new System.Collections.Generic.Dictionary<int, uint>();
            System.Collections.Generic.Dictionary<int, uint> structureChanging;
            structureChanging = new System.Collections.Generic.Dictionary<int, uint>();
            uint index;
            index = 0;
            while ((index < count))
            {
                iLm.eYF info;
                info = default(iLm.eYF);
                // Each entry is fetched by position; name and text are fixed char arrays with
                // their NULs trimmed.
                status = VZ(description, index, ref info, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    throw ss(802, "Error retrieving function interface.", ref error);
                }

                string name = new string(info.Y).Trim('\u0000');
                string text = new string(info.R).Trim('\u0000');
                uint decimals = info.O;
                uint length = info.K;
                int type = ((int)(info.C));
                if ((info.n == (iLm.eYx)7))
                {
                    AddTableParameter(info, true);
                    dvb++;
                }
                else
                {
                    if ((info.n == (iLm.eYx)1))
                    {
                        f(name, "", "", type, ((int)(decimals)), ((int)(length)), text, tQ.ES((info.dxh + ""), true));
                    }
                    else if ((info.n == (iLm.eYx)2))
                    {
                        u(name, "", "", type, ((int)(decimals)), ((int)(length)), text, tQ.ES((info.dxh + ""), true));
                    }
                    else if ((info.n == (iLm.eYx)3))
                    {
                        T(name, "", "", type, ((int)(decimals)), ((int)(length)), text, tQ.ES((info.dxh + ""), true));
                    }
                    else
                    {
                        throw new iLt(-1, "Got a non-table type parameter in the table parameter.");
                    }

                    if ((info.C == (iLm.eYq)17))
                    {
                        if ((info.n == (iLm.eYx)1))
                        {
                            // Each key is the index of the entry just appended, so keys never
                            // repeat and Add cannot collide.
                            structureImports.Add((duu.T() - 1), index);
                        }
                        else if ((info.n == (iLm.eYx)2))
                        {
                            structureExports.Add((L.T() - 1), index);
                        }
                        else if ((info.n == (iLm.eYx)3))
                        {
                            structureChanging.Add((t.T() - 1), index);
                        }
                        else
                        {
                            throw new iLt(-1, "Got a structure type parameter in the table parameter.");
                        }

                    }

                    if ((info.C == (iLm.eYq)5))
                    {
                        if ((info.n == (iLm.eYx)1))
                        {
                            tableImports.Add((duu.T() - 1), index);
                        }
                        else if ((info.n == (iLm.eYx)2))
                        {
                            tableExports.Add((L.T() - 1), index);
                        }
                        else if ((info.n == (iLm.eYx)3))
                        {
                            tableChanging.Add((t.T() - 1), index);
                        }
                        else
                        {
                            throw new iLt(-1, "Table type parameter parsing error.");
                        }

                    }

                }

                index++;
            }

            // Structure backing tables are appended before table-type ones, each group in the
            // order exports, imports, changing.
            AttachTypeTables(description, structureExports, L, false);
            AttachTypeTables(description, structureImports, duu, false);
            AttachTypeTables(description, structureChanging, t, false);
            AttachTypeTables(description, tableExports, L, true);
            AttachTypeTables(description, tableImports, duu, true);
            AttachTypeTables(description, tableChanging, t, true);
        }

        /// <summary>
        /// For each recorded parameter, the description entry is fetched again by its saved index
        /// and a backing table is appended. The parameter is then linked to that table through
        /// c(tableIndex) and k(table.X()).
        /// </summary>
        private void AttachTypeTables(System.IntPtr description, System.Collections.Generic.Dictionary<int, uint> positions, iVB parameters, bool isTable)
        {
            iLm.eYP error;
            error = default(iLm.eYP);
            Dc status;
            foreach (System.Collections.Generic.KeyValuePair<int, uint> entry in positions)
            {
                int parameterIndex = entry.Key;
                uint descriptionIndex = entry.Value;
                iLm.eYF info = default(iLm.eYF);
                status = VZ(description, descriptionIndex, ref info, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    throw ss(802, "Error retrieving function interface.", ref error);
                }

                AddTableParameter(info, isTable);
                int tableIndex = (dut.T() - 1);
                iAe parameter = ((iAe)(parameters.s(parameterIndex)));
                iAP table = ((iAP)(dut.s(tableIndex)));
                parameter.c(tableIndex);
                parameter.k(table.X());
            }

        }
        /// <summary>
        /// Passes the entry's NUL-trimmed name and text, its length K and its type handle B on to
        /// H.
        /// </summary>
        private void AddTableParameter(iLm.eYF info, bool isTable)
        {
            H(new string(info.Y).Trim('\u0000'), ((int)(info.K)), info.B, isTable, tQ.ES((info.dxh + ""), true), new string(info.R).Trim('\u0000'));
        }
        /// <summary>
        /// Adds a table that is not optional and has no description.
        /// </summary>
        public void V(string name, int length, System.IntPtr typeHandle, bool isTable)
        {
            H(name, length, typeHandle, isTable, false, "");
        }
        /// <summary>
        /// Wa writes the type name into a 31-char buffer, which is then trimmed of NULs, and
        /// AddTypeFields adds the columns. When isTable is false the table gets sC(1). The table is
        /// appended last, so its index is dut.T() - 1 right afterwards.
        /// </summary>
        public void H(string name, int length, System.IntPtr typeHandle, bool isTable, bool optional, string description)
        {
            iAP table = new iAP();
            table.sb(true);
            table.s(false);
            table.b(name);
            table.h(description);
            table.l(length);
            table.j(optional);
            string typeName = new string(new char[31]);
            iLm.eYP error;
            error = default(iLm.eYP);
            // typeName is a fresh 31-char string that Wa uses as its output buffer; a nonzero
            // status or error code raises 802.
            Dc status = Wa(typeHandle, typeName, ref error);
            if (((status != 0) 
                        || (error.I != 0)))
            {
                throw ss(802, "Error retrieving table type name.", ref error);
            }

            table.G(typeName.Trim('\u0000'));
            AddTypeFields(table, typeHandle);
            if ((isTable == false))
            {
                table.sC(1);
            }

            dut.k(table);
        }
        /// <summary>
        /// Wl gives the field count and Vm each field, whose U, T, I, e and g values go to table.T.
        /// Any error raises 802.
        /// </summary>
        private void AddTypeFields(iAP table, System.IntPtr typeHandle)
        {
            uint count = 0;
            iLm.eYP error;
            error = default(iLm.eYP);
            Dc status = Wl(typeHandle, ref count, ref error);
            if (((status != 0) 
                        || (error.I != 0)))
            {
                throw ss(802, "Error retrieving table field count.", ref error);
            }

            uint index;
            for (index = 0; (index < count); index++)
            {
                iLm.eYR field;
                field = default(iLm.eYR);
                status = Vm(typeHandle, index, ref field, ref error);
                if (((status != 0) 
                            || (error.I != 0)))
                {
                    throw ss(802, "Error retrieving function interface.", ref error);
                }

                string name = new string(field.U).Trim('\u0000');
                int first = ((int)(field.g));
                int second = ((int)(field.I));
                int third = ((int)(field.e));
                int type = ((int)(field.T));
                table.T(name, type, second, third, first, "", "");
            }

        }
        /// <summary>
        /// Checks the status before copying anything into dus. Strings are trimmed of trailing
        /// NULs, and s[0], P[0] and o[0] use the same code maps as the classic path. The value set
        /// through dus.z is always 0 on this path.
        /// </summary>
        private int GetNetWeaverAttributes()
        {
            iLm.eYW attributes;
            iLm.eYP error;
            Dc status;
            char[] trim;
            int result;
            if ((n == System.IntPtr.Zero))
            {
                throw new iLt(807, "Not connected to SAP system.");
            }

            this.G("Start get attributes using NetWeaver SDK.");
            dus.F();
            attributes = default(iLm.eYW);
            error = default(iLm.eYP);
            status = 0;
            status = Wg(n, ref attributes, ref error);
            if (((status != 0) 
                        || (error.I != 0)))
            {
                throw ss(802, "Error retrieving attributes.", ref error);
            }

            char[] nullChars = new char[1];
            trim = nullChars;
            dus.h(new string(attributes.G).TrimEnd(trim));
            dus.k(new string(attributes.u).TrimEnd(trim));
            dus.j(new string(attributes.w).TrimEnd(trim));
            dus.s(new string(attributes.q).TrimEnd(trim));
            dus.d(new string(attributes.r).TrimEnd(trim));
            dus.N(uT(new string(attributes.J).TrimEnd(trim)));
            dus.q(new string(attributes.A).TrimEnd(trim));
            // h is an array here, so only its first char is tested: anything other than '0' sets
            // the flag.
            dus.y((attributes.h[0] != '0'));
            dus.ft(new string(attributes.T).TrimEnd(trim));
            dus.fw(new string(attributes.b).TrimEnd(trim));
            dus.fo(new string(attributes.e).TrimEnd(trim));
            dus.fk(new string(attributes.l).TrimEnd(trim));
            dus.fI(new string(attributes.F).TrimEnd(trim));
            dus.fE(new string(attributes.m).TrimEnd(trim));
            dus.fj(new string(attributes.i).TrimEnd(trim));
            dus.fx(new string(attributes.c).TrimEnd(trim));
            dus.fB(new string(attributes.V).TrimEnd(trim));
            dus.fd(new string(attributes.n).TrimEnd(trim));
            switch (attributes.s[0])
            {
                case 'C':
                    dus.P(1);
                    break;
                case 'S':
                    dus.P(2);
                    break;
                default:
                    dus.P(0);
                    break;
            }

            switch (attributes.P[0])
            {
                case '2':
                    dus.ff(1);
                    break;
                case '3':
                    dus.ff(2);
                    break;
                case 'E':
                    dus.ff(3);
                    break;
                case 'R':
                    dus.ff(4);
                    break;
                case 'F':
                    dus.ff(5);
                    break;
                default:
                    dus.ff(0);
                    break;
            }

            switch (attributes.o[0])
            {
                case '2':
                    dus.fL(1);
                    break;
                case '3':
                    dus.fL(2);
                    break;
                case 'E':
                    dus.fL(3);
                    break;
                case 'R':
                    dus.fL(4);
                    break;
                case 'F':
                    dus.fL(5);
                    break;
                default:
                    dus.fL(0);
                    break;
            }

            dus.z(0);
            this.G("Get attributes is done using NetWeaver SDK.");
            result = 0;
            return result;
        }
        /// <summary>
        /// Old f and n buffers are freed first (D is not), the name comes from dzc, and type 17 is
        /// sent with code 4. With output true, only a receive buffer is allocated. Otherwise the
        /// value is encoded by type into a fresh unmanaged buffer whose length goes into j.
        /// </summary>
        public void N(iAe parameter, ref iLm.eYs target, bool output, bool unicode)
        {
            int bufferSize;
            int length;
            iLm.eYn rawString;
            double[] number;
            byte[] packed;
            byte[] data;
            string value;
            int padding;
            iAP table;
            iAt builder;
            if ((target.f != System.IntPtr.Zero))
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(target.f);
            }

            if ((target.n != System.IntPtr.Zero))
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(target.n);
            }

            // Because the old buffers were freed above, N can be called again on a slot that is
            // already in use.
            target.f = iAr.b(parameter.dzc, unicode);
            target.I = ((uint)(parameter.dzc.Length));
            if ((parameter.l == 17))
            {
                target.T = 4;
            }
            else
            {
                target.T = ((uint)(parameter.l));
            }

            // Receive sizes: types 1 and 7 take 8 bytes, 3 six, 8 four, 9 two, 10 one and 2 its H.
            // Types 0, 6 and 17 take H, or 2H when unicode, so H 10 gives 20. Types 5, 28 and 29
            // get a pointer cell holding null, with 5 sent as 28. Type 30 gets an eYn struct.
            // Everything else gets 1024 bytes, or H when that is larger.
            if ((output == true))
            {
                parameter.Y.d();
                bufferSize = 1024;
                switch (parameter.l)
                {
                    case 1:
                        target.j = 8;
                        break;
                    case 3:
                        target.j = 6;
                        break;
                    case 8:
                        target.j = 4;
                        break;
                    case 9:
                        target.j = 2;
                        break;
                    case 10:
                        target.j = 1;
                        break;
                    case 7:
                        target.j = 8;
                        break;
                    case 2:
                        target.j = ((uint)(parameter.H));
                        break;
                    case 0:
                    case 6:
                    case 17:
                        length = ((unicode == false) 
                                    ? parameter.H
                                    : (parameter.H * 2));
                        target.j = ((uint)(length));
                        bufferSize = length;
                        break;
                    case 5:
                    case 28:
                    case 29:
                        if ((parameter.l == 5))
                        {
                            target.T = 28;
                        }

                        target.j = 0;
                        target.D = System.IntPtr.Zero;
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.IntPtr.Size);
                        System.Runtime.InteropServices.Marshal.WriteIntPtr(target.n, target.D);
                        break;
                    case 30:
                        rawString = default(iLm.eYn);
                        rawString.u = 0;
                        rawString.C = System.IntPtr.Zero;
                        GK(ref rawString, 0);
                        target.D = System.IntPtr.Zero;
                        target.j = ((uint)(System.Runtime.InteropServices.Marshal.SizeOf(typeof(iLm.eYn))));
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(((int)(target.j)));
                        System.Runtime.InteropServices.Marshal.StructureToPtr(rawString, target.n, true);
                        break;
                    default:
                        if ((parameter.H <= 1024))
                        {
                            target.j = 1024;
                        }
                        else
                        {
                            target.j = ((uint)(parameter.H));
                            bufferSize = parameter.H;
                        }

                        break;
                }

                // Every type except 5, 28, 29 and 30 gets bufferSize bytes, which stays 1024
                // unless the switch changed it, so j can be smaller than the buffer.
                if (((parameter.l == 29) 
                            || (parameter.l == 28) 
                            || (parameter.l == 30) 
                            || (parameter.l == 5)) == false)
                {
                    target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(bufferSize);
                }

            }
            else
            {
                // For types 1, 3 and 2, Y.y is called with 8, 6 or 16 when Y.U() exceeds that
                // limit. The first two limits match those types' receive sizes, and 16 matches the
                // packed buffer below.
                if ((parameter.l == 1 
                            && (parameter.Y.U() > 8)))
                {
                    parameter.Y.y(8);
                }

                if ((parameter.l == 3 
                            && (parameter.Y.U() > 6)))
                {
                    parameter.Y.y(6);
                }

                if ((parameter.l == 2 
                            && (parameter.Y.U() > 16)))
                {
                    parameter.Y.y(16);
                }

                switch (parameter.l)
                {
                    case 9:
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(2);
                        System.Runtime.InteropServices.Marshal.WriteInt16(target.n, ((short)(parameter.Y.i())));
                        target.j = 2;
                        return;
                    case 10:
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(1);
                        System.Runtime.InteropServices.Marshal.WriteByte(target.n, ((byte)(parameter.Y.i())));
                        target.j = 1;
                        return;
                    case 8:
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                        System.Runtime.InteropServices.Marshal.WriteInt32(target.n, parameter.Y.i());
                        target.j = 4;
                        return;
                    // Text that double.Parse rejects is sent as 0 instead of raising an error.
                    case 7:
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(8);
                        number = new double[1];
                        try
                        {
                            number[0] = double.Parse(parameter.Y.P());
                        }
                        catch (System.Exception)
                        {
                            number[0] = 0;
                        }
                        System.Runtime.InteropServices.Marshal.Copy(number, 0, target.n, 1);
                        target.j = 8;
                        return;
                    // An empty value is sent as "0". fI packs the text bytes into 16 bytes using
                    // parameter.n.
                    case 2:
                        if ((parameter.Y.U() == 0))
                        {
                            parameter.Y.O("0");
                        }

                        packed = new byte[16];
                        data = iAr.M(parameter.Y.P(), unicode);
                        fI(data, data.Length, ref parameter.n, packed, 16);
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(16);
                        target.j = 16;
                        System.Runtime.InteropServices.Marshal.Copy(packed, 0, target.n, 16);
                        return;
                    case 0:
                    case 28:
                    case 29:
                        value = iLF.h(parameter.Y.q());
                        data = iAr.M(value, unicode);
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                        System.Runtime.InteropServices.Marshal.Copy(data, 0, target.n, data.Length);
                        target.j = ((uint)(data.Length));
                        // For types 28 and 29 the data moves to D, and n becomes a pointer-size
                        // cell holding D.
                        if ((parameter.l == 29 
                                    || (parameter.l == 28)))
                        {
                            target.D = target.n;
                            target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.IntPtr.Size);
                            System.Runtime.InteropServices.Marshal.WriteIntPtr(target.n, target.D);
                        }

                        return;
                    // Left-pads with '0' to H chars, or keeps only the last H. With H 5, "42"
                    // becomes "00042" and "1234567" becomes "34567".
                    case 6:
                        value = iLF.h(parameter.Y.q());
                        padding = (parameter.H - value.Length);
                        if ((padding < 0))
                        {
                            value = value.Substring(value.Length - parameter.H);
                        }
                        else
                        {
                            while ((padding-- > 0))
                            {
                                value = ("0" + value);
                            }

                        }

                        data = iAr.M(value, unicode);
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                        System.Runtime.InteropServices.Marshal.Copy(data, 0, target.n, data.Length);
                        target.j = ((uint)(data.Length));
                        return;
                    // Without a linked table (dze -1) the raw bytes are sent; otherwise row 0 of
                    // the linked table is serialized through table.d.
                    case 17:
                        if ((parameter.dze == -1))
                        {
                            data = parameter.Y.q();
                            target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                            System.Runtime.InteropServices.Marshal.Copy(data, 0, target.n, data.Length);
                            target.j = ((uint)(data.Length));
                            return;
                        }

                        table = y(parameter.dze);
                        builder = new iAt();
                        table.d(0, builder, this);
                        data = builder.V();
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                        System.Runtime.InteropServices.Marshal.Copy(data, 0, target.n, data.Length);
                        target.j = ((uint)(data.Length));
                        return;
                    // The whole table y(parameter.F()) is serialized into D, with n pointing to D
                    // and the code set to 28.
                    case 5:
                        target.T = 28;
                        table = y(parameter.F());
                        builder = new iAt();
                        table.X(builder, this);
                        data = iAr.A(builder);
                        target.D = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                        System.Runtime.InteropServices.Marshal.Copy(data, 0, target.D, data.Length);
                        target.j = ((uint)(data.Length));
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.IntPtr.Size);
                        System.Runtime.InteropServices.Marshal.WriteIntPtr(target.n, target.D);
                        return;
                    // The encoded text goes to D, which stays zero when the text is empty. An eYn
                    // struct holding pointer C and length u is passed through GK and then
                    // marshaled into n.
                    case 30:
                        value = iLF.h(parameter.Y.q());
                        data = iAr.M(value, unicode);
                        if ((data.Length == 0))
                        {
                            target.D = System.IntPtr.Zero;
                        }
                        else
                        {
                            target.D = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                            System.Runtime.InteropServices.Marshal.Copy(data, 0, target.D, data.Length);
                        }

                        rawString = default(iLm.eYn);
                        rawString.C = target.D;
                        rawString.u = data.Length;
                        GK(ref rawString, data.Length);
                        target.j = ((uint)(System.Runtime.InteropServices.Marshal.SizeOf(typeof(iLm.eYn))));
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(((int)(target.j)));
                        System.Runtime.InteropServices.Marshal.StructureToPtr(rawString, target.n, true);
                        return;
                    case 1:
                    case 3:
                        value = iLF.h(parameter.Y.q());
                        data = iAr.M(value, unicode);
                        target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                        System.Runtime.InteropServices.Marshal.Copy(data, 0, target.n, data.Length);
                        target.j = ((uint)(data.Length));
                        return;
                    // These codes, like any code not listed above, fall through to sending the raw
                    // bytes of Y.q().
                    case 4:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                        break;
                }

                data = parameter.Y.q();
                target.n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);
                System.Runtime.InteropServices.Marshal.Copy(data, 0, target.n, data.Length);
                target.j = ((uint)(data.Length));
            }

        }
        /// <summary>
        /// Skips slots whose name pointer is zero and raises -1 on a zero value pointer. Afterwards
        /// it frees the slot's name and value but leaves D for z. Scalars are read by width. Text
        /// types pass through iAr.O and TrimEnd with no chars, which trims trailing white space.
        /// Structure and table results are loaded into linked tables, with np called per column.
        /// </summary>
        public void sl(iAe parameter, ref iLm.eYs source, bool unicode)
        {
            byte[] data;
            int intValue;
            short shortValue;
            int byteValue;
            double[] number;
            string text;
            byte[] unpacked;
            string digits;
            iAP table;
            iAV row;
            int column;
            System.IntPtr pointer;
            iAt builder;
            int rowIndex;
            iLm.eYn rawString;
            if (((source.f == System.IntPtr.Zero) 
                        == false))
            {
                if ((source.n == System.IntPtr.Zero))
                {
                    throw new iLt(-1, "Parameter update error. Null value returned from DLL call.");
                }

                parameter.Y.d();
                switch (parameter.l)
                {
                    case 8:
                        intValue = System.Runtime.InteropServices.Marshal.ReadInt32(source.n);
                        parameter.Y.c(intValue);
                        break;
                    case 9:
                        shortValue = System.Runtime.InteropServices.Marshal.ReadInt16(source.n);
                        parameter.Y.c(((int)(shortValue)));
                        break;
                    case 10:
                        byteValue = System.Runtime.InteropServices.Marshal.ReadByte(source.n);
                        parameter.Y.c(byteValue);
                        break;
                    case 7:
                        number = new double[1];
                        System.Runtime.InteropServices.Marshal.Copy(source.n, number, 0, 1);
                        parameter.Y.O((number[0] + ""));
                        break;
                    case 0:
                    case 1:
                    case 3:
                        data = new byte[((long)(source.j))];
                        System.Runtime.InteropServices.Marshal.Copy(source.n, data, 0, ((int)(source.j)));
                        text = iAr.O(data, 0, ((int)(source.j)), unicode);
                        parameter.Y.T(iLF.l(text.TrimEnd(new char[] {})));
                        break;
                    case 2:
                        data = new byte[((long)(source.j))];
                        System.Runtime.InteropServices.Marshal.Copy(source.n, data, 0, ((int)(source.j)));
                        unpacked = new byte[128];
                        // fk unpacks into a 128-byte buffer, the whole buffer is decoded, and then
                        // Y.k is applied.
                        fk(data, data.Length, parameter.n, unpacked, 128);
                        parameter.Y.T(iLF.l(iAr.O(unpacked, 0, 128, unicode)));
                        parameter.Y.k();
                        break;
                    // Leading zeros are removed but one digit always remains: "00420" gives "420"
                    // and "000" gives "0". A j of 0 gives "0".
                    case 6:
                        if ((source.j == 0))
                        {
                            parameter.Y.O("0");
                        }
                        else
                        {
                            data = new byte[((long)(source.j))];
                            System.Runtime.InteropServices.Marshal.Copy(source.n, data, 0, ((int)(source.j)));
                            digits = iAr.O(data, 0, ((int)(source.j)), unicode);
                            while (((digits.StartsWith("0") == true) 
                                        && (digits.Length > 1)))
                            {
                                digits = digits.Substring(1);
                            }

                            parameter.Y.T(iLF.l(digits));
                        }

                        break;
                    // The linked table gets sC(0), then the received bytes are appended as one row
                    // and each column of that last row goes to np.
                    case 17:
                        if ((parameter.dze != -1))
                        {
                            table = y(parameter.dze);
                            data = new byte[((long)(source.j))];
                            System.Runtime.InteropServices.Marshal.Copy(source.n, data, 0, ((int)(source.j)));
                            table.sC(0);
                            table.T(data, this);
                            row = table.sW((table.j() - 1));
                            for (column = 0; (column < row.W()); column++)
                            {
                                np(table.e(), row.ZR(column), row.Zp(column), row.ZJ(column), row.nff(column));
                            }

                        }
                        else
                        {
                            data = new byte[((long)(source.j))];
                            System.Runtime.InteropServices.Marshal.Copy(source.n, data, 0, ((int)(source.j)));
                            parameter.Y.T(data);
                        }

                        break;
                    // n holds a pointer to the data, so it is dereferenced before j bytes are
                    // copied. With unicode false the bytes go through iAr.b; otherwise through
                    // iAr.r and a trailing-space trim.
                    case 28:
                    case 29:
                        data = new byte[((long)(source.j))];
                        pointer = System.Runtime.InteropServices.Marshal.ReadIntPtr(source.n);
                        System.Runtime.InteropServices.Marshal.Copy(pointer, data, 0, ((int)(source.j)));
                        if ((unicode == false))
                        {
                            parameter.Y.T(iAr.b(data));
                        }
                        else
                        {
                            text = iAr.r(data, 0, ((int)(source.j)), unicode);
                            parameter.Y.T(iLF.l(text.TrimEnd(new char[] {})));
                        }

                        break;
                    // The data behind the pointer cell goes through iAr.h into table.G, together
                    // with dva. Every column of every row then goes to np.
                    case 5:
                        data = new byte[((long)(source.j))];
                        pointer = System.Runtime.InteropServices.Marshal.ReadIntPtr(source.n);
                        System.Runtime.InteropServices.Marshal.Copy(pointer, data, 0, ((int)(source.j)));
                        builder = new iAt();
                        builder.O(iAr.h(data));
                        table = y(parameter.F());
                        table.G(builder, dva);
                        for (rowIndex = 0; (rowIndex < table.j()); rowIndex++)
                        {
                            row = table.sW(rowIndex);
                            for (column = 0; (column < row.W()); column++)
                            {
                                np(table.e(), row.ZR(column), row.Zp(column), row.ZJ(column), row.nff(column));
                            }

                        }

                        break;
                    // The eYn struct in n supplies the data pointer C and the byte count u.
                    case 30:
                        rawString = default(iLm.eYn);
                        rawString = ((iLm.eYn)(System.Runtime.InteropServices.Marshal.PtrToStructure(source.n, typeof(iLm.eYn))));
                        data = new byte[rawString.u];
                        System.Runtime.InteropServices.Marshal.Copy(rawString.C, data, 0, rawString.u);
                        if ((unicode == false))
                        {
                            parameter.Y.T(iAr.b(data));
                        }
                        else
                        {
                            text = iAr.r(data, 0, rawString.u, unicode);
                            parameter.Y.T(iLF.l(text.TrimEnd(new char[] {})));
                        }

                        break;
                    default:
                        data = new byte[((long)(source.j))];
                        System.Runtime.InteropServices.Marshal.Copy(source.n, data, 0, ((int)(source.j)));
                        parameter.Y.T(data);
                        break;
                }

                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(source.f);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(source.n);
                source.f = System.IntPtr.Zero;
                source.n = System.IntPtr.Zero;
            }

        }
        /// <summary>
        /// With clearOnly, only Y.d() runs. Otherwise a setter is chosen by type, and any nonzero
        /// status or error code raises 802 naming the parameter.
        /// </summary>
        public void j(iAe parameter, string functionName, string section, System.IntPtr handle, bool clearOnly)
        {
            iLm.eYP error;
            Dc status;
            double number;
            iAP table;
            char[] chars;
            char[] text;
            if (clearOnly == true)
            {
                parameter.Y.d();
            }
            else
            {
                error = default(iLm.eYP);
                status = 0;
                switch (parameter.l)
                {
                    case 9:
                        status = i(functionName, section, handle, parameter.dzc, ((short)(parameter.Y.i())), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill type ptInt2 parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    case 10:
                        status = m(functionName, section, handle, parameter.dzc, ((byte)(parameter.Y.i())), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill type ptInt1 parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    case 8:
                        status = F(functionName, section, handle, parameter.dzc, parameter.Y.i(), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill type ptInt parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    // Types 2 and 7 are sent as a double, and unparsable text is sent as 0.
                    case 2:
                    case 7:
                        number = 0;
                        try
                        {
                            number = double.Parse(parameter.Y.P());
                        }
                        catch (System.Exception)
                        {
                            number = 0;
                        }
                        status = c(functionName, section, handle, parameter.dzc, number, ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    case 23:
                        status = V(functionName, section, handle, parameter.dzc, parameter.Y.q(), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill type ptDecF16 parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    case 24:
                        status = y(functionName, section, handle, parameter.dzc, parameter.Y.q(), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill type ptDecF34 parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    // Types 5 and 17 are written only when linked to a table (dze not -1), through
                    // that table's a, with a different last argument for each. Type 14 writes
                    // nothing.
                    case 5:
                        if ((parameter.dze != -1))
                        {
                            table = y(parameter.dze);
                            table.a(functionName, section, this, handle, false, null, true);
                        }

                        break;
                    case 17:
                        if ((parameter.dze != -1))
                        {
                            table = y(parameter.dze);
                            table.a(functionName, section, this, handle, false, null, false);
                        }

                        break;
                    case 14:
                        break;
                    case 0:
                    case 6:
                    case 29:
                    case 30:
                        chars = parameter.V();
                        status = N(functionName, section, handle, parameter.dzc, chars, ((uint)(chars.Length)), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    // An empty value is replaced by eight '0' chars before sending.
                    case 1:
                    case 3:
                        text = parameter.V();
                        if ((text.Length == 0))
                        {
                            text = "00000000".ToCharArray();
                        }

                        status = N(functionName, section, handle, parameter.dzc, text, ((uint)(text.Length)), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                    // Any other type is sent as the raw bytes of Y.q(), with Y.U() as the length.
                    default:
                        status = p(functionName, section, handle, parameter.dzc, parameter.Y.q(), ((uint)(parameter.Y.U())), ref error);
                        if (((status != 0) 
                                    || (error.I != 0)))
                        {
                            throw ss(802, (("Fill parameter value error, parameter name: " + parameter.dzc) 
                                            + "."), ref error);
                        }

                        break;
                }

            }

        }
        /// <summary>
        /// Clears parameter.Y first, then picks a getter by type. A nonzero status or error code
        /// raises 802 naming the parameter.
        /// </summary>
        public void s(iAe parameter, string functionName, string section, System.IntPtr handle, bool export)
        {
            iLm.eYP error;
            error = default(iLm.eYP);
            Dc status = 0;
            parameter.Y.d();
            int intValue;
            short shortValue;
            byte byteValue;
            double number;
            byte[] decimal16;
            byte[] decimal34;
            iAP table;
            uint length;
            char[] chars;
            byte[] bytes;
            uint textLength;
            char[] text;
            byte[] textBytes;
            byte[] raw;
            uint rawLength;
            switch (parameter.l)
            {
                case 8:
                    intValue = 0;
                    status = b(functionName, section, handle, parameter.dzc, ref intValue, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get type ptInt parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.c(intValue);
                    break;
                case 9:
                    shortValue = 0;
                    status = l(functionName, section, handle, parameter.dzc, ref shortValue, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get type ptInt2 parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.c(((int)(shortValue)));
                    break;
                case 10:
                    byteValue = 0;
                    status = this.e(functionName, section, handle, parameter.dzc, ref byteValue, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get type ptInt1 parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.c(((int)(byteValue)));
                    break;
                // Types 2 and 7 come back as a double and are stored as its default string form.
                case 2:
                case 7:
                    number = 0;
                    status = s(functionName, section, handle, parameter.dzc, ref number, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.O((number + ""));
                    break;
                // Types 23 and 24 are stored as raw byte arrays of 8 and 16 bytes.
                case 23:
                    decimal16 = new byte[8];
                    status = P(functionName, section, handle, parameter.dzc, decimal16, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.T(decimal16);
                    break;
                case 24:
                    decimal34 = new byte[16];
                    status = this.o(functionName, section, handle, parameter.dzc, decimal34, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.T(decimal34);
                    break;
                case 5:
                    if ((parameter.dze != -1))
                    {
                        table = y(parameter.dze);
                        table.H(functionName, section, this, handle, false, true);
                    }

                    break;
                case 17:
                    if ((parameter.dze != -1))
                    {
                        table = y(parameter.dze);
                        table.H(functionName, section, this, handle, false, false);
                    }

                    break;
                case 14:
                    break;
                // Vj is asked for the length first, and the buffer gets one extra char, so a
                // length of 5 reads into 6 chars. The chars are encoded with Encoding.Default when
                // tQ.nd(charset) is true, and through tQ.QW with charset otherwise.
                case 29:
                    length = 0;
                    status = Vj(handle, parameter.dzc, ref length, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter length error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    chars = new char[((uint)((length + 1)))];
                    status = B(functionName, section, handle, parameter.dzc, chars, ((uint)(chars.Length)), ref length, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    if ((tQ.nd(charset) == true))
                    {
                        bytes = System.Text.Encoding.Default.GetBytes(chars, 0, ((int)(length)));
                    }
                    else
                    {
                        bytes = tQ.QW(new string(chars, 0, ((int)(length))), charset);
                    }

                    parameter.e(bytes, bytes.Length, charset);
                    break;
                case 0:
                case 1:
                case 3:
                case 6:
                case 30:
                    textLength = 0;
                    // These types read into a buffer of H + 1 chars. Type 6 keeps the text and
                    // strips leading '0' chars down to one; the other types are encoded like type
                    // 29.
                    text = new char[(parameter.H + 1)];
                    status = B(functionName, section, handle, parameter.dzc, text, ((uint)(text.Length)), ref textLength, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    if ((parameter.l == 6))
                    {
                        parameter.Y.X(new string(text, 0, ((int)(textLength))), ((int)(textLength)));
                        while ((parameter.Y.j(0) == '0' 
                                    && (parameter.Y.U() > 1)))
                        {
                            parameter.Y.P(1);
                        }

                    }
                    else
                    {
                        if ((tQ.nd(charset) == true))
                        {
                            textBytes = System.Text.Encoding.Default.GetBytes(text, 0, ((int)(textLength)));
                        }
                        else
                        {
                            textBytes = tQ.QW(new string(text, 0, ((int)(textLength))), charset);
                        }

                        parameter.e(textBytes, textBytes.Length, charset);
                    }

                    break;
                default:
                    // Any other type is read as up to H raw bytes and stored with the length
                    // actually returned.
                    raw = new byte[parameter.H];
                    rawLength = 0;
                    status = this.Q(functionName, section, handle, parameter.dzc, raw, ((uint)(parameter.H)), ref rawLength, ref error);
                    if (((status != 0) 
                                || (error.I != 0)))
                    {
                        throw ss(802, (("Get parameter value error, parameter name: " + parameter.dzc) 
                                        + "."), ref error);
                    }

                    parameter.Y.F(raw, ((int)(rawLength)));
                    break;
            }

        }
        /// <summary>
        /// Calls RFC_GET_UNICODE_STRUCTURE for tableName through dve, dvf and dvg, then adds one
        /// column per FIELDS line. The finally frees all of dve and dvf and clears every table
        /// slot, so this must not run while a call's slots are in use.
        /// </summary>
        private void RetrieveUnicodeStructure(string tableName, iAP table)
        {
            try
            {
                dve[0].f = iAr.b("TABNAME", base.u);
                dve[0].I = ((uint)("TABNAME".Length));
                dve[0].T = 0;
                dve[0].n = iAr.b(tableName, base.u);
                dve[0].j = ((uint)(iAr.A(tableName, base.u)));
                dve[1].f = iAr.b("SKIP_UCS_4_INFO", base.u);
                dve[1].I = ((uint)("SKIP_UCS_4_INFO".Length));
                dve[1].T = 0;
                dve[1].n = iAr.b("X", base.u);
                dve[1].j = ((uint)(iAr.A("X", base.u)));
                dve[2].f = System.IntPtr.Zero;
                dvf[0].f = iAr.b("B1_TABLENGTH", base.u);
                dvf[0].I = ((uint)("B1_TABLENGTH".Length));
                dvf[0].T = 8;
                dvf[0].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                dvf[0].j = 4;
                dvf[1].f = iAr.b("B2_TABLENGTH", base.u);
                dvf[1].I = ((uint)("B2_TABLENGTH".Length));
                dvf[1].T = 8;
                dvf[1].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(4);
                dvf[1].j = 4;
                dvf[2].f = System.IntPtr.Zero;
                System.IntPtr handle = Wc("FIELDS", ((uint)(X(96))), 0);
                if ((handle == System.IntPtr.Zero))
                {
                    throw N(809, "Unable to create internal table");
                }

                dvg[0].D = iAr.b("FIELDS", base.u);
                dvg[0].h = ((uint)("FIELDS".Length));
                dvg[0].f = 0;
                dvg[0].L = ((uint)(X(96)));
                dvg[0].V = handle;
                dvg[0].b = 0;
                dvg[0].B = 0;
                dvg[1].D = System.IntPtr.Zero;
                string exception;
                exception = null;
                h("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 0);
                long elapsed;
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                Ds status = h(n, "RFC_GET_UNICODE_STRUCTURE", ref dve, ref dvf, ref dvg, ref exception);
                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("Classic RFC Invoke Function ", "RFC_GET_UNICODE_STRUCTURE", elapsed);
                }

                h("RetrieveTableStructure", "RFC_GET_UNICODE_STRUCTURE", 1);
                if ((status != 0))
                {
                    iAt message = new iAt();
                    message.O("Error retrieving table structure: ");
                    message.b(exception);
                    throw N(802, message.e());
                }

                // The B1 length is read first and replaced by the B2 length when base.u is true.
                int tableLength = System.Runtime.InteropServices.Marshal.ReadInt32(dvf[0].n);
                if ((base.u == true))
                {
                    tableLength = System.Runtime.InteropServices.Marshal.ReadInt32(dvf[1].n);
                }

                table.l(tableLength);
                for (uint row = 1; true; )
                {
                    System.IntPtr line;
                    line = GQ(dvg[0].V, row++);
                    if ((line == System.IntPtr.Zero))
                    {
                        break;
                    }

                    iAt fieldName = new iAt();
                    fieldName.O(iAr.c(line, X(30), X(30), base.u));
                    fieldName.q();
                    int fieldOffset;
                    int fieldLength;
                    int decimals;
                    char dataType;
                    // The positions differ from CheckLineType: offset 72, length 76, decimals 68
                    // and type 64, or 140, 144, 128 and 124 with base.u true.
                    if ((base.u == false))
                    {
                        fieldOffset = iAr.P(line, 72, duy, false);
                        fieldLength = iAr.P(line, 76, duy, false);
                        decimals = iAr.P(line, 68, duy, false);
                        dataType = iAr.c(line, 64, false);
                    }
                    else
                    {
                        fieldOffset = iAr.P(line, 140, duy, true);
                        fieldLength = iAr.P(line, 144, duy, true);
                        decimals = iAr.P(line, 128, duy, true);
                        dataType = iAr.c(line, 124, true);
                    }

                    q(tableName, fieldName.e(), fieldOffset, fieldLength, decimals, dataType);
                    table.S(fieldName.e(), fieldOffset, fieldLength, decimals, dataType, "");
                }

            }
            finally
            {
                z(ref dvf);
                z(ref dve);
                TA();
            }

        }
        /// <summary>
        /// Calls DDIF_FIELDINFO_GET for tableName with TABNAME, ALL_TYPES and a one-byte UCLEN
        /// chosen by base.u. It sets up three fixed output buffers, a pointer cell, and the tables
        /// DFIES_TAB and FIXED_VALUES. The table length is read at 91 of X030L_WA, or at 164 with
        /// base.u true.
        /// </summary>
        private void RetrieveFieldInfo(string tableName, iAP table)
        {
            try
            {
                dve[0].f = iAr.b("TABNAME", base.u);
                dve[0].I = ((uint)("TABNAME".Length));
                dve[0].T = 0;
                dve[0].n = iAr.b(tableName, base.u);
                dve[0].j = ((uint)(iAr.A(tableName, base.u)));
                dve[1].f = iAr.b("ALL_TYPES", base.u);
                dve[1].I = ((uint)("ALL_TYPES".Length));
                dve[1].T = 0;
                dve[1].n = iAr.b("X", base.u);
                dve[1].j = ((uint)(iAr.A("X", base.u)));
                dve[2].f = iAr.b("UCLEN", base.u);
                dve[2].I = ((uint)("UCLEN".Length));
                dve[2].T = 4;
                dve[2].n = iAr.b((base.u == false) 
                                ? "\u0001"
                                : "\u0002", false);
                dve[2].j = 1;
                dve[3].f = System.IntPtr.Zero;
                dvf[0].f = iAr.b("X030L_WA", base.u);
                dvf[0].I = ((uint)("X030L_WA".Length));
                dvf[0].T = 4;
                dvf[0].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(X(147));
                dvf[0].j = ((uint)(X(147)));
                dvf[1].f = iAr.b("DDOBJTYPE", base.u);
                dvf[1].I = ((uint)("DDOBJTYPE".Length));
                dvf[1].T = 4;
                dvf[1].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(X(31));
                dvf[1].j = ((uint)(X(31)));
                dvf[2].f = iAr.b("DFIES_WA", base.u);
                dvf[2].I = ((uint)("DFIES_WA".Length));
                dvf[2].T = 4;
                dvf[2].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(X(675));
                dvf[2].j = ((uint)(X(675)));
                dvf[3].f = iAr.b("LINES_DESCR", base.u);
                dvf[3].I = ((uint)("LINES_DESCR".Length));
                dvf[3].T = 28;
                System.IntPtr emptyPointer;
                emptyPointer = System.IntPtr.Zero;
                dvf[3].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.IntPtr.Size);
                System.Runtime.InteropServices.Marshal.WriteIntPtr(dvf[3].n, emptyPointer);
                dvf[3].j = 0;
                dvf[4].f = System.IntPtr.Zero;
                System.IntPtr fieldsHandle = Wc("DFIES_TAB", ((uint)(X(675))), 0);
                if ((fieldsHandle == System.IntPtr.Zero))
                {
                    throw N(809, "Unable to create internal table");
                }

                dvg[0].D = iAr.b("DFIES_TAB", base.u);
                dvg[0].h = ((uint)("DFIES_TAB".Length));
                dvg[0].f = 0;
                dvg[0].L = ((uint)(X(675)));
                dvg[0].V = fieldsHandle;
                dvg[0].b = 0;
                dvg[0].B = 0;
                System.IntPtr valuesHandle = Wc("FIXED_VALUES", ((uint)(X(83))), 0);
                if ((valuesHandle == System.IntPtr.Zero))
                {
                    throw N(809, "Unable to create internal table");
                }

                dvg[1].D = iAr.b("FIXED_VALUES", base.u);
                dvg[1].h = ((uint)("FIXED_VALUES".Length));
                dvg[1].f = 0;
                dvg[1].L = ((uint)(X(83)));
                dvg[1].V = valuesHandle;
                dvg[1].b = 0;
                dvg[1].B = 0;
                dvg[2].D = System.IntPtr.Zero;
                string exception;
                exception = null;
                h("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 0);
                long elapsed;
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                Ds status = h(n, "DDIF_FIELDINFO_GET", ref dve, ref dvf, ref dvg, ref exception);
                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("Classic RFC Invoke Function ", "DDIF_FIELDINFO_GET", elapsed);
                }

                h("RetrieveTableStructureEx", "DDIF_FIELDINFO_GET", 1);
                if ((status != 0))
                {
                    iAt message = new iAt();
                    message.O("Error retrieving table structure: ");
                    message.b(exception);
                    throw N(802, message.e());
                }

                System.Collections.Generic.List<System.IntPtr> lines;
                lines = new System.Collections.Generic.List<System.IntPtr>();
                System.Collections.Generic.List<System.IntPtr> otherLines;
                otherLines = new System.Collections.Generic.List<System.IntPtr>();
                int lineIndex = 0;
                int otherIndex = 0;
                int tableLength = iAr.P(dvf[0].n, (base.u == false) 
                                ? 91
                                : 164, 1, false);
                table.l(tableLength);
                for (uint row = 1; true; )
                {
                    System.IntPtr line;
                    line = GQ(dvg[0].V, row++);
                    if ((line == System.IntPtr.Zero))
                    {
                        break;
                    }

                    lines.Add(line);
                }

                // When DFIES_TAB has no lines, the DFIES_WA output buffer is parsed as the only
                // line.
                if ((lines.Count <= 0))
                {
                    lines.Add(dvf[2].n);
                }

                // Parsing runs inside the try because the line pointers lead into native tables
                // and buffers that the finally frees.
                this.ParseFieldInfo(lines, lineIndex, otherLines, otherIndex, table, null, 0, 1);
            }
            finally
            {
                z(ref dvf);
                z(ref dve);
                TA();
            }

        }
        /// <summary>
        /// Adds one column per line from index on, and returns at once for an empty list or an
        /// index past the end. A type 17 line with component 'S' opens a structure, whose name
        /// prefixes later columns until a field's offset reaches offset + intLength. For example, a
        /// structure at 10 with intLength 20 prefixes fields at 10..29, and a field at 30 clears
        /// the prefix.
        /// </summary>
        private void ParseFieldInfo(System.Collections.Generic.List<System.IntPtr> lines, int index, System.Collections.Generic.List<System.IntPtr> otherLines, int otherIndex, iAP table, string prefix, int level, int depth)
        {
            if ((((lines.Count > 0) 
                        && (index < lines.Count)) 
                        == false))
            {
                return;
            }

            iAt structureName;
            structureName = new iAt();
            int structureEnd;
            structureEnd = 0;
            do
            {
                System.IntPtr line = lines[index];
                iAt fieldName = new iAt();
                fieldName.O(iAr.c(line, (base.u == true) 
                                ? 60
                                : 30, X(30), base.u));
                fieldName.q();
                // Component type and data type are single chars read at 1072 and 378 with base.u
                // true, or at 536 and 189 otherwise.
                char componentType = iAr.c(line, (base.u == true) 
                                ? 1072
                                : 536, false);
                char dataType = iAr.c(line, (base.u == true) 
                                ? 378
                                : 189, false);
                int type = b(dataType);
                // An unrecognized type char is resolved from the 4-char kind: "STRU" gives 'u'
                // with type 17, "TTYP" gives 'h' with type 5, and anything else keeps -1.
                if ((type == -1))
                {
                    iAt typeKind = new iAt();
                    typeKind.O(iAr.c(line, (base.u == true) ? 370 : 185, X(4), base.u));
                    typeKind.q();
                    if (typeKind.r("STRU"))
                    {
                        dataType = 'u';
                        type = 17;
                    }
                    else if (typeKind.r("TTYP"))
                    {
                        dataType = 'h';
                        type = 5;
                    }
                }

                iAt number = new iAt();
                number.O(iAr.c(line, (base.u == true) 
                                ? 130
                                : 65, X(6), base.u));
                number.q();
                // Offset, length, intLength and decimals are read as text at 65, 161, 167 and 179
                // (doubled with base.u true) and converted through iLF.r.
                int offset = ((int)(iLF.r(number.e())));
                number.O(iAr.c(line, (base.u == true) 
                                ? 322
                                : 161, X(6), base.u));
                number.q();
                int length = ((int)(iLF.r(number.e())));
                number.O(iAr.c(line, (base.u == true) 
                                ? 334
                                : 167, X(6), base.u));
                number.q();
                int intLength = ((int)(iLF.r(number.e())));
                number.O(iAr.c(line, (base.u == true) 
                                ? 358
                                : 179, X(6), base.u));
                number.q();
                int decimals = ((int)(iLF.r(number.e())));
                if (((type == 17) 
                            && (componentType == 'S')))
                {
                    structureName.s(fieldName);
                    structureEnd = (offset + intLength);
                }
                else
                {
                    // With base.u true, fields that are neither type 17 nor type 5 use intLength
                    // as their length.
                    if (((type != 17) 
                                && (type != 5) 
                                && (base.u == true)))
                    {
                        length = intLength;
                    }

                    // Once a field lies at or past the open structure's end, the prefix is
                    // cleared. With no structure open, structureEnd is 0, so the prefix stays
                    // empty.
                    if (((offset < structureEnd) == false))
                    {
                        structureName.s();
                    }

                    table.S(fieldName.e(), offset, length, decimals, dataType, structureName.e());
                }

                index++;
            } while ((index < lines.Count));
        }
        /// <summary>
        /// Calls RFC_GET_SYSTEM_INFO with an empty DESTINATION and no tables. It compares the text
        /// iAr.c returns from RFCSI_EXPORT for 7 and 3 (14 and 6 with base.u true) with "LIT": a
        /// match sets duy to 0, and anything else sets it to 1. The finally frees dve and dvf and
        /// runs TA.
        /// </summary>
        private void RetrieveServerIntType()
        {
            try
            {
                dve[0].f = iAr.b("DESTINATION", base.u);
                dve[0].I = ((uint)("DESTINATION".Length));
                dve[0].T = 0;
                dve[0].n = System.IntPtr.Zero;
                dve[0].j = 0;
                dve[1].f = System.IntPtr.Zero;
                dvf[0].f = iAr.b("RFCSI_EXPORT", base.u);
                dvf[0].I = ((uint)("RFCSI_EXPORT".Length));
                dvf[0].T = 4;
                dvf[0].n = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(X(245));
                dvf[0].j = ((uint)(X(245)));
                dvf[1].f = System.IntPtr.Zero;
                dvg[0].D = System.IntPtr.Zero;
                string exception;
                exception = null;
                h("RetrieveServerIntType", "RFC_GET_SYSTEM_INFO", 0);
                long elapsed;
                elapsed = 0;
                if ((base.e() == true))
                {
                    elapsed = inn.T();
                }

                Ds status = h(n, "RFC_GET_SYSTEM_INFO", ref dve, ref dvf, ref dvg, ref exception);
                if ((base.e() == true))
                {
                    elapsed = (inn.T() - elapsed);
                    base.W("Classic RFC Invoke Function ", "RFC_GET_SYSTEM_INFO", elapsed);
                }

                h("RetrieveServerIntType", "RFC_GET_SYSTEM_INFO", 1);
                if ((status != 0))
                {
                    iAt message = new iAt();
                    message.O("Error retrieving server int type: ");
                    message.b(exception);
                    throw N(802, message.e());
                }

                string byteOrder = iAr.c(dvf[0].n, (base.u == true) 
                                ? 14
                                : 7, (base.u == true) 
                                ? 6
                                : 3, base.u);
                if ((byteOrder.Equals("LIT")))
                {
                    duy = 0;
                }
                else
                {
                    duy = 1;
                }

            }
            finally
            {
                z(ref dvf);
                z(ref dve);
                TA();
            }

        }
    }
}
