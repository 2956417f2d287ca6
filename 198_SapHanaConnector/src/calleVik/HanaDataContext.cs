/*
 * Runs a database data context and the wire-protocol pieces under it. cjO opens and authenticates
 * one connection in ur. It answers metadata requests by building a new cnb over that connection
 * each time, rewrites and executes queries in jD, and hands batched updates to a cjM it creates on
 * first use. Below it, cjF collects the bytes of one reply and lets a parser block until enough
 * have arrived. cjE parses that reply's 32-byte header, cjA sends a request and hands back the
 * registered reply, cjV walks rows and fetches the rest of partly sent values, and each cjx
 * subclass writes (cr) or reads (ch) one kind of message part. ur must run before any method that
 * calls EnsureOpen, and uh closes the connection.
 */
using System;

namespace calleVik
{
    /// <summary>
    /// One instance holds at most one live connection in the connection field. ur replaces it and
    /// uh closes it. The updater, once created, keeps the connection that was current when it was
    /// built.
    /// </summary>
    internal class cjO : ww, wQ, EQ
    {
        private hg owner;

        private cng connection;

        /// <summary>
        /// When true, jD sends the statement's own SQL text instead of regenerating it from the
        /// parsed tree, unless the query kind is QY.cDC. ApplyNativeQuery also does nothing in this
        /// mode.
        /// </summary>
        private bool queryPassthrough;

        private zK commandOptions;

        private nw schemaProvider;

        /// <summary>
        /// Stays null until the first jX or jB call. Until then the batch-result methods return
        /// empty defaults instead of delegating.
        /// </summary>
        private wQ updater;

        /// <summary>
        /// Settings come from the owner only when it is an Ew. Any other owner gets passthrough
        /// off, the zK.cce options and an nK built with null.
        /// </summary>
        public cjO(hg owner)
        {
            this.owner = owner;

            if (!(this.owner is Ew))
            {
                this.queryPassthrough = false;
                this.commandOptions = zK.cce;
                this.schemaProvider = new nK(null);
            }
            else
            {
                this.queryPassthrough = ((Ew)this.owner).iu();
                this.commandOptions = ((Ew)this.owner).rz();
                this.schemaProvider = ((Ew)this.owner).qh();
            }
        }

        /// <summary>
        /// Reports false unconditionally. uc, uf, uw and uT below have empty bodies and change no
        /// state.
        /// </summary>
        public bool uj()
        {
            bool result = false;

            return result;
        }

        public void uc(bool value)
        {
        }

        public void uf()
        {
        }

        public void uw()
        {
        }

        public void uT()
        {
        }

        /// <summary>
        /// Always returns 0; ue ignores its argument.
        /// </summary>
        public int uM()
        {
            int result = 0;

            return result;
        }

        public void ue(int value)
        {
        }

        /// <summary>
        /// Throws when the connection is null or its cq check is false. Most metadata and execution
        /// methods call this first, so a context that has not run ur fails with this message.
        /// </summary>
        private void EnsureOpen(cny target)
        {
            if ((target == null) || !target.cq())
            {
                throw new Exception("The connection is not open.");
            }
        }

        /// <summary>
        /// Builds a fresh cnb over the current connection. Unlike uV it does not pass the cjc
        /// configuration through m before reading.
        /// </summary>
        public tzw[] uu()
        {
            this.EnsureOpen(this.connection);

            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);

            tzw[] result = metadata.I();

            return result;
        }

        public MUK[] uV(string catalog)
        {
            this.EnsureOpen(this.connection);

            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);
            // Hands the configuration derived from the owner to cnb before the listing. The table,
            // column and procedure lookups do the same.
            metadata.m(cjc.d(this.owner));

            MUK[] result = metadata.O(catalog);

            return result;
        }

        /// <summary>
        /// Null or empty tableTypes means both TABLE and VIEW. Results are collected into a trU and
        /// returned as one array. For example, {"VIEW"} runs only GetViews. {"TABLE","TABLE"} runs
        /// GetTables twice and adds both results.
        /// </summary>
        public MUF[] N(string catalog, string schema, string tableName, string[] tableTypes)
        {
            this.EnsureOpen(this.connection);

            if ((tableTypes == null) || (tableTypes.Length == 0))
            {
                tableTypes = new string[] { "TABLE","VIEW"};
            }

            trU tables = new trU();

            foreach (string tableType in tableTypes)
            {
                // Each entry is tested against both names. An entry matching neither adds nothing
                // and raises no error.
                if (Sh.Ki(tableType, "TABLE"))
                {
                    tables.O(this.GetTables(catalog, schema, tableName));
                }
                if (Sh.Ki(tableType, "VIEW"))
                {
                    tables.O(this.GetViews(catalog, schema, tableName));
                }
            }

            MUF[] result = tables.U();

            return result;
        }

        /// <summary>
        /// Does not call EnsureOpen; N has already done so. A null catalog becomes config.M, while
        /// an empty string is passed on unchanged.
        /// </summary>
        private MUF[] GetTables(string catalog, string schema, string tableName)
        {
            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);
            cjc config = cjc.d(this.owner);
            metadata.m(config);

            MUF[] result = metadata.d(((catalog == null) ? config.M : catalog), schema);

            return result;
        }

        /// <summary>
        /// Same shape as GetTables, but asks cnb.W for views instead of cnb.d.
        /// </summary>
        private MUF[] GetViews(string catalog, string schema, string tableName)
        {
            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);
            cjc config = cjc.d(this.owner);
            metadata.m(config);

            MUF[] result = metadata.W(((catalog == null) ? config.M : catalog), schema);

            return result;
        }

        /// <summary>
        /// Lists columns. A null catalog falls back to config.M, as in GetTables.
        /// </summary>
        public tzK[] D(string catalog, string schema, string tableName, string columnName)
        {
            this.EnsureOpen(this.connection);

            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);
            cjc config = cjc.d(this.owner);
            metadata.m(config);

            tzK[] result = metadata.I(((catalog == null) ? config.M : catalog), schema, tableName);

            return result;
        }

        /// <summary>
        /// Passes catalog through unchanged and does not apply the cjc configuration to cnb.
        /// </summary>
        public tzx[] jT(string catalog, string schema, string tableName)
        {
            this.EnsureOpen(this.connection);

            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);

            tzx[] result = metadata.d(catalog, schema, tableName);

            return result;
        }

        /// <summary>
        /// Does not check the connection first. Only catalog and schema reach cnb.Q.
        /// </summary>
        public MUQ[] jK(string catalog, string schema, string tableName)
        {
            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);

            MUQ[] result = metadata.Q(catalog, schema);

            return result;
        }

        /// <summary>
        /// Does not check the connection first. All three arguments are passed straight to cnb.W.
        /// </summary>
        public MUr[] jN(string catalog, string schema, string tableName)
        {
            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);

            MUr[] result = metadata.W(catalog, schema, tableName);

            return result;
        }

        /// <summary>
        /// Wraps the query in a new ck bound to the owner. The connection is not touched, so this
        /// works before ur.
        /// </summary>
        public hl uy(MUh query)
        {
            hl result = new ck(this.owner, query);

            return result;
        }

        /// <summary>
        /// Always returns null whatever statement is given.
        /// </summary>
        public MUy uG(hl statement)
        {
            MUy result = null;

            return result;
        }

        /// <summary>
        /// Requires an open connection. The SQL to send is picked in stages: the query's own text;
        /// or text regenerated from its tree when not in passthrough; or, in passthrough with
        /// parameters, regenerated with different builder settings. behavior 2 then adds a clause.
        /// Parameters choose a prepared cnw over a plain cnS. The returned reader is the caller's
        /// to close.
        /// </summary>
        public dt jD(hl statement, MUS parameters, int behavior)
        {
            this.EnsureOpen(this.connection);

            MUh query = statement.hG();

            // Runs first because it may swap the query's content, and every step below reads
            // query.a() again.
            this.ApplyNativeQuery(query);

            string sql = query.a().d();

            // Example: passthrough enabled but query.x() is QY.cDC gives false here, so the tree
            // path below still rebuilds the SQL.
            bool passthrough = this.queryPassthrough && (query.x() != QY.cDC);

            tjd tree = query.a().R();

            cni command = null;

            if (!passthrough && (tree != null))
            {
                cjc config = cjc.d(this.owner);

                // The chp.g conversion applies only when config.eui is set and the tree is a tnF.
                // Other tree types pass through unchanged.
                if ((config.eui) && (tree is tnF))
                {
                    tree = chp.g((tnF)tree);
                }
                if (config.euj)
                {
                    // The tree is wrapped in a tEM so that visitor.rM can work on it. The possibly
                    // replaced tree is then read back from the wrapper.
                    tzU visitor = new tzU();
                    visitor.a(3);
                    tEM wrapper = new tEM(tree);
                    visitor.rM(wrapper);
                    tree = wrapper.R();
                }

                tjh builder = tjh.t((jb)cjg.euw);
                builder.p(cjg.eux);

                // Replaces the raw text read earlier with SQL generated using the cjg.eux setting.
                sql = builder.ti(tree);
            }
            else if (parameters != null)
            {
                // Reached in passthrough mode, or when there is no tree. With at least one
                // parameter, the SQL is regenerated from the query's tree using cjg.euy instead of
                // eux.
                if (parameters.Count > 0)
                {
                    tjh builder = tjh.t((jb)cjg.euw);
                    builder.p(cjg.euy);
                    sql = builder.ti(query.a().R());
                }
            }

            // Runs after either branch above. It reparses the current sql text rather than the
            // original tree, so it builds on any rewriting already done. builder.U then adds a tAc
            // of kind tAO.cGZ with value "0" before the text is regenerated.
            if ((behavior == 2) && (query.a().R() != null))
            {
                tjh builder = tjh.t((jb)cjg.euw);
                tEM parsed = tEM.k(sql);
                builder.b(parsed.R());
                builder.U(new tAc(tAO.cGZ, "0"), null);

                sql = builder.O();
            }

            // A prepared cnw is used only when parameters.O() is positive. H is called before
            // binding. Each parameter is converted by l against the column description
            // prepared.U(index) gives for the same position, then bound with its value and type.
            if ((parameters != null) && (parameters.O() > 0))
            {
                cnw prepared = new cnw(this.connection, sql, this.commandOptions);
                prepared.H();

                for (int index = 0; index < parameters.O(); index++)
                {
                    cjb binding = l(parameters.m(index), prepared.U(index));
                    prepared.U(index, binding.euq, binding.U);
                }

                command = prepared;
            }
            else
            {
                // With no parameters the final sql runs directly as a cnS.
                command = new cnS(sql, this.connection, this.commandOptions);
            }

            dt reader = command.cf();

            return reader;
        }

        /// <summary>
        /// Only acts when passthrough is off and the select's NV() item passes MG() and its F()
        /// name matches "NativeQuery". It then replaces the whole query with the text of that
        /// call's single argument, built with a null tree and tAg.Native. A query shaped any other
        /// way around that call is rejected.
        /// </summary>
        private void ApplyNativeQuery(MUh query)
        {
            if (!this.queryPassthrough && (query.a() != null)
                 && (query.a().b() != null)
                 && (query.a().b().NV() != null)
                 && query.a().b().NV().MG()
                 && Sh.Ki(query.a().b().NV().F(), "NativeQuery"))
            {
                tEg select = query.a().b();

                // Requires a tEw select with exactly one Ny() item and J() true. Every other
                // clause must be null or empty, and NV().p().t() must hold exactly one argument.
                // Failing any check throws below, so extra clauses are never silently dropped.
                if ((select is tEw)
                       && (select.NG() == null)
                       && (!select.Nc())
                       && (select.Ny().O() == 1)
                       && select.J()
                       && ((select.DN() == null) || (select.DN().O() == 0))
                       && (((tEw)select).F() == null)
                       && ((select.Dw() == null) || (select.Dw().O() == 0))
                       && ((((tjd)select).n() == null) || (((tjd)select).n().O() == 0))
                       && ((select.n() == null) && (select.a() == null))
                       && (select.NV().p().t().O() == 1))
                {
                    string nativeSql = select.NV().p().t().m(0).Nz().g("");

                    query.a(new tEM(nativeSql, (tjd)null, tAg.Native));
                }
                else
                {
                    throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
                }
            }
        }

        /// <summary>
        /// If the context's own connection is open, the version query runs on it and nothing else
        /// happens. Otherwise a separate connection is built from the configuration, opened,
        /// authenticated with cnj, queried and closed in finally. Any failure is rethrown as a new
        /// Exception whose message is prefixed "Test connection failed, error: ".
        /// </summary>
        public void uS()
        {
            cng testConnection = null;

            try
            {
                if ((this.connection != null) && this.connection.cq())
                {
                    // Returning inside try still runs finally, but testConnection is null there,
                    // so the context's own connection is left open.
                    this.GetServerVersion();
                    return;
                }

                cjc config = cjc.d(this.owner);
                testConnection = new cng(config.t, config.ets, config);
                testConnection.H(this.owner);
                testConnection.C();

                cnj authenticator = new cnj(testConnection, config);
                authenticator.cw();

                this.GetServerVersion(testConnection);
            }
            catch (Exception error)
            {
                throw new Exception("Test connection failed, error: " + Sh.Yc(error));
            }
            finally
            {
                if (testConnection != null)
                {
                    // Closes the test connection whether the test passed or threw.
                    testConnection.I();
                    testConnection = null;
                }
            }
        }

        private string GetServerVersion()
        {
            return this.GetServerVersion(this.connection);
        }

        /// <summary>
        /// Reads column 0 of the first row as a string and returns null when there is no row. The
        /// reader is closed in finally, including after the early return.
        /// </summary>
        private string GetServerVersion(cng target)
        {
            string version = null;

            dt reader = null;

            try
            {
                cni command = new cnS("SELECT VERSION FROM SYS.M_DATABASE;", target, this.commandOptions);
                reader = command.cf();

                if (reader.rT())
                {
                    version = (string)reader.ru(0);
                    return version;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.rK();
                }
            }
            return null;
        }

        /// <summary>
        /// Order matters. The connection is built from config.t, config.ets and config, given the
        /// owner's logger through I, then H(owner) and C(), and only then authenticated. config.U
        /// picks the authenticator: "Password" uses cnj; the other accepted value uses cnE and
        /// needs an Ew owner. Any other value throws gQ. Afterwards, a non-empty config.c is
        /// applied as the session schema.
        /// </summary>
        public void ur()
        {
            cjc config = cjc.d(this.owner);

            this.connection = new cng(config.t, config.ets, config);
            this.connection.I(this.owner.ry());
            this.connection.H(this.owner);
            this.connection.C();

            cnh authenticator = null;

            if (Sh.Ki("Password", config.U))
            {
                authenticator = new cnj(this.connection, config);
            }
            else if (Sh.Ki("OKTA", config.U))
            {
                if (this.owner is Ew)
                {
                    authenticator = new cnE(config, (Ew)owner);
                }
                else
                {
                    throw new gQ("HanaDataContext", "Invalid connection.");
                }
            }
            else
            {
                throw new gQ("HanaDataContext", "This authScheme is not supported.");
            }

            authenticator.cw();
            cng opened = this.connection;
            // cT may return a different connection than the one opened above. Example: if it
            // returns a new cng, the first one is closed so only one stays open. If it returns the
            // same object, nothing is closed.
            this.connection = authenticator.cT();
            if (opened != null && !object.ReferenceEquals(opened, this.connection))
            {
                opened.I();
            }

            if (!Sh.EW(config.c))
            {
                // Embedded double quotes are doubled inside the quoted name, so a schema named a"b
                // is sent as SET SCHEMA "a""b". The reader exists only to run the statement and is
                // closed in finally.
                cnS command = new cnS("SET SCHEMA \"" + config.c.Replace("\"", "\"\"") + "\"", this.connection, this.commandOptions);

                dt reader = null;
                try
                {
                    reader = command.cf();
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.rK();
                        reader = null;
                    }
                }
            }
        }

        /// <summary>
        /// Closes without clearing the field. Later calls go through EnsureOpen, which then depends
        /// on cq reporting the closed state.
        /// </summary>
        public void uh()
        {
            if (this.connection != null)
            {
                this.connection.I();
            }
        }

        public void uq()
        {
        }

        public ww jz()
        {
            ww result = null;

            return result;
        }

        public void uo(hl statement)
        {
        }

        /// <summary>
        /// Creates the cjM on first use with the current connection and options, then forwards. jB
        /// below follows the same pattern and adds the parameters.
        /// </summary>
        public void jX(hl statement, tEM query)
        {
            this.EnsureOpen(this.connection);

            if (this.updater == null)
            {
                this.updater = new cjM(this.connection, this.commandOptions);
            }

            this.updater.jX(statement, query);
        }

        public void jB(hl statement, tEM query, MUS parameters)
        {
            this.EnsureOpen(this.connection);

            if (this.updater == null)
            {
                this.updater = new cjM(this.connection, this.commandOptions);
            }

            this.updater.jB(statement, query, parameters);
        }

        /// <summary>
        /// Forwards only when an updater exists; otherwise it does nothing.
        /// </summary>
        public void ui()
        {
            if (this.updater != null)
            {
                this.updater.ui();
            }
        }

        /// <summary>
        /// Requires an open connection even when nothing was batched. With no updater it returns an
        /// empty array rather than null.
        /// </summary>
        public int[] uP()
        {
            this.EnsureOpen(this.connection);

            int[] result;

            if (this.updater != null)
            {
                result = this.updater.uP();
            }
            else
            {
                result = new int[0];
            }

            return result;
        }

        /// <summary>
        /// SM, Sj and uV below do not check the connection. With no updater they return 0, null and
        /// 0.
        /// </summary>
        public int SM(int index)
        {
            int result;

            if (this.updater != null)
            {
                result = this.updater.SM(index);
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public Exception Sj(int index)
        {
            Exception result;

            if (this.updater != null)
            {
                result = this.updater.Sj(index);
            }
            else
            {
                result = null;
            }

            return result;
        }

        public int uV()
        {
            int result;

            if (this.updater != null)
            {
                result = this.updater.uV();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public void jz(string name, string value)
        {
        }

        public dt hL(string name)
        {
            dt result = null;

            return result;
        }

        public dt hX(string name)
        {
            dt result = null;

            return result;
        }

        /// <summary>
        /// The catalog is never changed. The request is only logged at level 3 when the owner has a
        /// logger, and no exception is raised.
        /// </summary>
        public void hz(string catalog)
        {
            gK logger = this.owner.ry();

            if (logger != null)
            {
                logger.jh(3, "DataContext", "Catalog cannot be changed");
            }
        }

        /// <summary>
        /// Lists procedures. A null catalog falls back to config.M, and the configuration is
        /// applied through m first.
        /// </summary>
        public MUg[] jw(string catalog, string schema, string procedureName)
        {
            this.EnsureOpen(this.connection);

            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);
            cjc config = cjc.d(this.owner);
            metadata.m(config);

            MUg[] result = metadata.b(((catalog == null) ? config.M : catalog), schema, procedureName);

            return result;
        }

        /// <summary>
        /// kind 1 selects metadata.x and every other value, 0 included, selects metadata.U. No cjc
        /// configuration is applied here.
        /// </summary>
        public tzE[] A(string catalog, string schema, string name, int kind)
        {
            this.EnsureOpen(this.connection);

            cnb metadata = new cnb(this.connection, this.commandOptions, this.schemaProvider);

            tzE[] result;

            if (kind == 1)
            {
                result = metadata.x(catalog, schema, name);
            }
            else
            {
                result = metadata.U(catalog, schema, name);
            }

            return result;
        }

        /// <summary>
        /// The starting type comes from cnb.C on the parameter's k(), then the column type m
        /// refines it. For an n-type column, a bool becomes short 1 or 0 and the type is kept;
        /// example: true gives (short)1. For b, H or R types, the column's own type wins and
        /// strings pass through gh.x. Otherwise only Mxw values change, through cFp.Q. jD reads the
        /// result's euq as value and U as type.
        /// </summary>
        internal static cjb l(MUi parameter, cFF column)
        {
            int dataType = cnb.C(parameter.k());
            object value = parameter.n();

            if (cnb.n(column.m))
            {
                if (value is bool)
                {
                    value = ((bool)value) ? (short)1 : (short)0;
                }
            }
            else if (cnb.b(column.m) || cnb.H(column.m) || cnb.R(column.m))
            {
                dataType = column.m;

                if (value is string)
                {
                    value = gh.x((string)value);
                }
            }
            else if (value is Mxw)
            {
                value = cFp.Q(parameter);
            }

            cjb binding = new cjb();
            binding.U = dataType;
            binding.euq = value;
            return binding;
        }
    }

    /// <summary>
    /// Holds six constructor values. The argument order differs from the field names: text to U,
    /// number to eva, otherText to t, otherNumber to evb, firstFlag to n, secondFlag to m.
    /// </summary>
    internal sealed class cjS
    {
        public string U;

        public string t;

        public int eva;

        public int evb;

        public bool n;

        public bool m;

        public cjS(string text, int number, string otherText, int otherNumber, bool firstFlag, bool secondFlag)
        {
            this.U = text;
            this.eva = number;
            this.t = otherText;
            this.evb = otherNumber;
            this.n = firstFlag;
            this.m = secondFlag;
        }
    }

    /// <summary>
    /// Base with no members. cjV stores both cjd and cjQ instances through it as per-column values.
    /// </summary>
    internal abstract class cjK
    {
        protected cjK()
        {
        }
    }

    /// <summary>
    /// Fixed list of cjd pieces. cjV.R sums their lengths to copy one contiguous byte span; R
    /// throws for indexes outside the array.
    /// </summary>
    internal class cjQ : cjK
    {
        private readonly cjd[] items;

        public cjQ(cjd[] items)
        {
            this.items = items;
        }

        public int C()
        {
            int count = this.items.Length;

            return count;
        }

        public cjd R(int index)
        {
            cjd item = this.items[index];

            return item;
        }
    }

    /// <summary>
    /// Accumulates one reply's bytes. l appends each chunk under syncRoot and signals through
    /// Sh.Yh. rL and U wait on syncRoot through Sh.fc, rechecking after each pass until the needed
    /// bytes are present, error is set or the eve limit passes. Saving, restoring and querying the
    /// remaining count are not supported.
    /// </summary>
    internal sealed class cjF : cdx, cjj
    {
        private cjE header;

        private cQc bufferPool;

        private cQy buffer;

        private int requestId;

        private readonly Object syncRoot = new Object();

        private Exception error = null;

        /// <summary>
        /// Index of the last byte consumed; the next read starts at position + 1. Example: after
        /// reading 4 bytes from the start, position is 3.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Total bytes appended so far, header bytes included, since every chunk goes into the
        /// buffer.
        /// </summary>
        private int received = 0;

        public cjF(int requestId, cQc bufferPool)
        {
            this.requestId = requestId;
            this.bufferPool = bufferPool;
        }

        /// <summary>
        /// The first chunk must contain the header. cjE.U throws if it is shorter than 32 bytes,
        /// and the pooled buffer is requested at header.d + 32. Example: d = 100 asks for 132
        /// bytes.
        /// </summary>
        public void l(byte[] data, int offset, int count)
        {
            if (this.header == null)
            {
                this.header = cjE.U(data, offset, count);
                this.buffer = this.bufferPool.a(this.header.d + 32);
            }

            lock (this.syncRoot)
            {
                this.received += count;
                this.buffer.d(data, offset, count);
                Sh.Yh(this.syncRoot);
            }
        }

        /// <summary>
        /// True when index position + count already exists. Example: position -1 and count 4 need
        /// received of at least 4, since end 3 must be below received.
        /// </summary>
        private bool IsAvailable(int count)
        {
            lock (this.syncRoot)
            {
                int end = this.position + count;

                if (end < this.received)
                {
                    return true;
                }

                return (end < this.received);
            }
        }

        /// <summary>
        /// Same test from an explicit start index instead of the current position. U uses it so
        /// data can be checked without moving position.
        /// </summary>
        private bool IsAvailable(int start, int count)
        {
            lock (this.syncRoot)
            {
                int end = start + count;

                if (end < this.received)
                {
                    return true;
                }

                return (end < this.received);
            }
        }

        public override void Ge()
        {
            throw new System.IO.IOException(cjw.H("It doesn't support {0}", "save"));
        }

        public override  void Go()
        {
            throw new System.IO.IOException(cjw.H("It doesn't support {0}", "restore"));
        }

        /// <summary>
        /// Accepts -1, meaning before the first byte, or anything higher. No upper bound is checked
        /// here; a later read waits for the bytes instead.
        /// </summary>
        public override void yq(int newPosition)
        {
            if (newPosition < -1)
            {
                throw new System.IO.IOException("Invalid seek position:" + newPosition);
            }
            this.position = newPosition;
        }

        public override int GL()
        {
            throw new System.IO.IOException(cjw.H("It doesn't support {0}", "remains"));
        }

        /// <summary>
        /// True before any header arrives, and afterwards while position + 1 is below d + 32.
        /// Example: d = 100 and position 131 gives 132 &lt; 132, so false.
        /// </summary>
        public override bool Gf()
        {
            return ((this.header == null) || ((this.position + 1) < (this.header.d + 32)));
        }

        /// <summary>
        /// Waits until count bytes after position exist, then skips them without copying.
        /// </summary>
        public override void yf(int count)
        {
            this.U(this.position, count);
            this.position += count;
        }

        /// <summary>
        /// Waits for count bytes after position, then copies from position + 1 and advances. It
        /// returns count, never fewer. A stored error is rethrown as an IOException wrapping it.
        /// With eve at 0 or below, deadline stays -1 and the loop has no time limit.
        /// </summary>
        public override int rL(byte[] target, int offset, int count)
        {
            long now = cMh.a();
            long deadline = -1;

            if (cjF.eve > 0)
            {
                deadline = now + cjF.eve;
            }

            while ((this.error == null) && !this.IsAvailable(count) && ((deadline < 0) || (now < deadline)))
            {
                lock (this.syncRoot)
                {
                    Sh.fc(this.syncRoot, 100);
                    now = cMh.a();
                }
            }

            if (this.error != null)
            {
                throw new System.IO.IOException(Sh.Yc(this.error), this.error);
            }

            if (!this.IsAvailable(count))
            {
                // Timeout is reported only when a deadline was set and has passed; otherwise the
                // shortfall is reported.
                if ((deadline > 0) && (now > deadline))
                {
                    throw new System.IO.IOException(cjw.H("Failed to parse the reply packet, {0}", "Timeout"));
                }

                throw new System.IO.IOException(cjw.H("Failed to parse the reply packet, {0}", "Not enough bytes."));
            }

            cMh.p(this.buffer.a(), this.position + 1, target, offset, count);

            this.position += count;

            return count;
        }

        /// <summary>
        /// Hands the buffer back through I(). The buffer is null, and nothing happens, if no chunk
        /// ever arrived.
        /// </summary>
        public void cS()
        {
            if (this.buffer != null)
            {
                this.buffer.I();
            }
        }

        /// <summary>
        /// The same wait as rL, using start instead of position, but nothing is copied and position
        /// does not move. Callers then read the array from R().
        /// </summary>
        public void U(int start, int count)
        {
            long now = cMh.a();
            long deadline = -1;

            if (cjF.eve > 0)
            {
                deadline = now + cjF.eve;
            }

            while ((this.error == null) && !this.IsAvailable(start, count) && ((deadline < 0) || (now <= deadline)))
            {
                lock (this.syncRoot)
                {
                    Sh.fc(this.syncRoot, 100);
                    now = cMh.a();
                }
            }

            if (this.error != null)
            {
                throw new System.IO.IOException(Sh.Yc(this.error), this.error);
            }

            if (!this.IsAvailable(start, count))
            {
                if ((deadline > 0) && (now > deadline))
                {
                    throw new System.IO.IOException(cjw.H("Failed to parse the reply packet, {0}", "Timeout"));
                }

                throw new System.IO.IOException(cjw.H("Failed to parse the reply packet, {0}", "Not enough bytes."));
            }
        }

        public int Q()
        {
            return this.position;
        }

        /// <summary>
        /// Exposes the backing array itself. cjV calls U first so that the bytes it indexes are
        /// present.
        /// </summary>
        public byte[] R()
        {
            byte[] data = this.buffer.a();

            return data;
        }

        /// <summary>
        /// Wait limit shared by all instances, added to cMh.a() to form each call's deadline. 0 or
        /// below disables the limit.
        /// </summary>
        public static int eve = 60000;
    }

    /// <summary>
    /// Values read from the fixed 32-byte start of a reply. evk sits at offset 8, where cjA also
    /// reads the request id. d sizes the cjF buffer and bounds Gf.
    /// </summary>
    internal sealed class cjE
    {
        public long h;

        public int evk;

        public int d;

        public int j;

        public int V;

        public int w;

        /// <summary>
        /// Rejects buffers shorter than 32 bytes. Fields are read at offsets 0, 8, 12, 16, 20 and
        /// 22 from offset.
        /// </summary>
        public static cjE U(byte[] buffer, int offset, int length)
        {
            if (length < 32)
            {
                throw cjw.H("", "Invalid HANA Response Message Head Buffer Size.", new object[0]);
            }

            cjE header = new cjE();
            header.h = cFx.F(buffer, offset);
            header.evk = cFx.l(buffer, offset + 8);
            header.d = cFx.x(buffer, offset + 12);
            header.j = cFx.x(buffer, offset + 16);
            header.V = cFx.Q(buffer, offset + 20);
            header.w = cFx.d(buffer, offset + 22);

            return header;
        }

        private cjE()
        {
        }
    }

    /// <summary>
    /// Sends requests over one channel and returns the reply object the connection keeps for each
    /// request id.
    /// </summary>
    internal class cjA
    {
        private readonly cnA channel;

        private readonly cng connection;

        public cjA(cnA channel, cng connection)
        {
            this.channel = channel;
            this.connection = connection;
        }

        /// <summary>
        /// Reads the request id at offset 8 of the outgoing bytes. The matching cjF is looked up
        /// before the bytes are sent, and that cjF is what is returned.
        /// </summary>
        public cdV U(byte[] buffer, int offset, int length)
        {
            int requestId = cFx.l(buffer, offset + 8);

            cjF reply = this.connection.l(requestId);

            this.channel.O(buffer, offset, length);

            cdV result = reply;

            return result;
        }

        /// <summary>
        /// Sends raw bytes without looking up any reply.
        /// </summary>
        public void n(byte[] data)
        {
            this.channel.im(data);
        }
    }

    /// <summary>
    /// Cursor over rows of one reply. F decodes the next row's per-column values from the cjF. R
    /// turns one column into an object, pulling the unsent rest of a partial value through
    /// FetchRemainder and caching it until the next row.
    /// </summary>
    internal class cjV
    {
        private readonly cFj[] columns;

        private cjF reader;

        private readonly cjK[] values;

        private readonly bool[] partial;

        private byte[][] fetched;

        private cng connection;

        private int rowCount;

        private int rowIndex;

        /// <summary>
        /// Taken from connection.l().etz, or true without a connection. It is passed to every cFp.a
        /// decode.
        /// </summary>
        private bool decodeOption = true;

        public cjV(cng connection, cFj[] columns)
        {
            this.connection = connection;
            this.columns = columns;
            this.values = new cjK[this.columns.Length];
            this.partial = new bool[this.columns.Length];
            this.fetched = new byte[this.columns.Length][];

            if (connection != null)
            {
                this.decodeOption = connection.l().etz;
            }
        }

        public void a(cjF reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Starts a new batch: F will read at most count rows from the current reader.
        /// </summary>
        public void x(int count)
        {
            this.rowIndex = 0;
            this.rowCount = count;
        }

        public cjF d()
        {
            cjF result = this.reader;

            return result;
        }

        /// <summary>
        /// Returns false with no reader, when the reader reports no more bytes, or when count rows
        /// have been read. Columns with y equal to 64 get a fresh value from cFp.a, which R later
        /// casts to cjQ. Other columns refill a cjd, and cFp.b reports whether that value was only
        /// partly sent.
        /// </summary>
        public bool F()
        {
            if ((this.reader == null) || !this.reader.Gf() || (this.rowIndex >= this.rowCount))
            {
                return false;
            }

            for (int index = 0; index < this.columns.Length; index++)
            {
                if (this.columns[index].y == 64)
                {
                    this.values[index] = cFp.a(this.columns[index].Q, this.reader);
                    continue;
                }

                cjK value = this.values[index];

                // The cjd for a column is created on the first row and refilled by cFp.b on later
                // rows.
                if (value == null)
                {
                    value = new cjd();
                }

                this.partial[index] = cFp.b(this.columns[index].Q, this.reader, (cjd)value);
                this.values[index] = value;
            }

            // Cached remainders belong to the row just left, so a new empty array discards them.
            this.fetched = new byte[this.columns.Length][];

            this.rowIndex += 1;

            return true;
        }

        /// <summary>
        /// y 64 columns are copied as one raw span. Other columns decode either from buffered bytes
        /// or, when partial, from buffered bytes joined with a fetched remainder.
        /// </summary>
        public object R(int index)
        {
            object result;

            if (this.columns[index].y == 64)
            {
                int typeCode = this.columns[index].Q;
                cjQ group = (cjQ)this.values[index];

                int count = group.C();

                if (count > 0)
                {
                    // Span math: start = first piece's Q() - 4, size = 4 + sum of (R() + 1).
                    // Example: two pieces, first Q() 10, lengths 5 and 7, give start 6 and size 4
                    // + 6 + 8 = 18. Zero pieces return null.
                    int size = 4;
                    int start = -4;
                    int item = 0;

                    while (item < count)
                    {
                        cjd part = group.R(item);

                        if (item == 0)
                        {
                            start += part.Q();
                        }
                        size += part.R() + 1;
                        item++;
                    }

                    byte[] raw = new byte[size];
                    this.reader.U(start, size);
                    cMh.p(this.reader.R(), start, raw, 0, size);

                    result = raw;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                cjd entry = (cjd)this.values[index];
                object value;

                if (this.partial[index])
                {
                    // A remainder fetched earlier for this row is decoded again from the cache
                    // instead of being requested twice.
                    if (this.fetched[index] != null)
                    {
                        value = cFp.a(this.columns[index].Q, this.fetched[index], -1, this.fetched[index].Length, this.decodeOption);
                        result = value;
                        return result;
                    }

                    // The remainder starts after the R() bytes already held. Example: R() 1000 and
                    // g() 2500 request 1500 bytes from offset 1001.
                    int offset = entry.R() + 1;
                    byte[] remainder = this.FetchRemainder(entry.d(), (long)offset, entry.g() - entry.R());

                    if (remainder != null)
                    {
                        // Buffered bytes start at Q() + 1. The remainder is clipped to g() - R(),
                        // so a longer reply never overruns the combined array.
                        byte[] combined = new byte[entry.R() + remainder.Length];
                        this.reader.U(entry.Q(), entry.R());
                        cMh.p(this.reader.R(), entry.Q() + 1, combined, 0, entry.R());
                        int copyLength = entry.g() - entry.R();

                        if (remainder.Length < copyLength)
                        {
                            copyLength = remainder.Length;
                        }

                        cMh.p(remainder, 0, combined, entry.R(), copyLength);
                        this.fetched[index] = combined;

                        value = cFp.a(this.columns[index].Q, combined, -1, combined.Length, this.decodeOption);
                        result = value;
                        return result;
                    }
                }

                // Non-partial values, and partial ones whose fetch returned null, are decoded from
                // the buffered bytes alone after waiting for them.
                this.reader.U(entry.Q(), entry.R());
                result = cFp.a(this.columns[index].Q, this.reader.R(), entry.Q(), entry.R(), this.decodeOption);
            }
            return result;
        }

        /// <summary>
        /// Builds a request with a segment of kind 16 carrying locator, offset and length, then
        /// sends it through the connection's cjA. The request is handed back with connection.g once
        /// the reply object exists. Parts are scanned for kind 18, and its data is returned after
        /// parts.m(); null if none is found.
        /// </summary>
        private byte[] FetchRemainder(byte[] locator, long offset, int length)
        {
            cjl request = this.connection.s();
            cnc message = cnc.a(this.connection, request);
            cnO segment = message.J(16);
            segment.d(locator, offset, length);
            segment.s();

            message.x();

            cjA dispatcher = this.connection.n();

            // Returns the reply buffer at once. Reading parts below is what waits for its bytes.
            cdV response = dispatcher.U(request.Gz(), 0, request.GX());

            this.connection.g(request);

            cnU parts = new cnU((cdx)response);

            while (parts.n())
            {
                cjx part = parts.O();

                if (part.W() == 18)
                {
                    parts.m();

                    byte[] data = ((cFS)part).J();

                    return data;
                }
            }

            parts.m();

            return null;
        }

        /// <summary>
        /// Releases the reader's buffer and drops the reference, so a second call does nothing.
        /// </summary>
        public void I()
        {
            if (this.reader != null)
            {
                this.reader.cS();
                this.reader = null;
            }
        }
    }

    /// <summary>
    /// Part kind 33. The writer form sends the user name, the authenticator's cK() name and the
    /// proof yD builds from the password. The reader form keeps the first field as text and the
    /// second as bytes.
    /// </summary>
    internal sealed class cFU : cjx
    {
        private string userName;

        private string password;

        private readonly cnF authenticator;

        private string methodName;

        private byte[] serverData;

        public cFU(cdz writer, string userName, string password, cnF authenticator) : base(33, writer)
        {
            this.userName = userName;
            this.password = password;
            this.authenticator = authenticator;
        }

        public cFU(cdx reader, cnF authenticator) : base(33, reader)
        {
            this.authenticator = authenticator;
        }

        /// <summary>
        /// Sets one argument and writes 3 through cFV.J, counting 2 bytes for it in K. Each of user
        /// name, cK() text and proof is preceded by Q with its length. K grows by the bytes
        /// actually written.
        /// </summary>
        public override void cr()
        {
            this.evn = 1;

            cFV.J(this.evm, 3);

            this.K += 2;

            int length = cFp.U(this.userName);

            this.Q(length);

            length = cFp.s(this.evm, this.userName);

            this.K += length;

            length = cFp.U(this.authenticator.cK());
            this.Q(length);

            length = cFp.s(this.evm, this.authenticator.cK());

            this.K += length;

            byte[] proof = this.authenticator.yD(this.password);

            this.Q(proof.Length);

            this.evm.yr(proof);

            this.K += proof.Length;
        }

        /// <summary>
        /// The field count comes from cFx.n, and each field is prefixed by a Gw length. Fields past
        /// the second are read and discarded so the stream stays aligned.
        /// </summary>
        public override void ch()
        {
            int count = cFx.n(this.H);

            for (int index = 0; index < count; index++)
            {
                int length = this.H.Gw();
                byte[] field = this.H.yh(length);

                if (index == 0)
                {
                    this.methodName = cFp.g(field, 0, length);
                }

                if (index == 1)
                {
                    this.serverData = field;
                }
            }

            this.C();
        }
    }

    /// <summary>
    /// Part kind 42. cr writes the fields of the first row in evp and sets evn to their count; ch
    /// reads evn fields into a new row.
    /// </summary>
    internal sealed class cFt : cjx
    {
        public cFt(cdx reader) : base(42, reader)
        {
        }

        public cFt(cdz writer) : base(42, writer)
        {
        }

        public override void cr()
        {
            cjx.VV row = this.evp.Tw(0);

            this.evn = row.T.ND();

            for (int index = 0; index < this.evn; index++)
            {
                cjx.Vs field = row.T.Tw(index);

                this.W(field);
            }
        }

        public override void ch()
        {
            cjx.VV row = new cjx.VV();

            this.evp.Add(row);

            for (int index = 0; index < this.evn; index++)
            {
                cjx.Vs field = this.x();

                row.T.Add(field);
            }

            this.C();
        }
    }

    /// <summary>
    /// Part kind 15, read only. Each of evn rows carries its own field count from cFx.n.
    /// </summary>
    internal sealed class cFM : cjx
    {
        public cFM(cdx reader) : base(15, reader)
        {
        }

        public override void cr()
        {
        }

        public override void ch()
        {
            for (int rowIndex = 0; rowIndex < this.evn; rowIndex++)
            {
                cjx.VV row = new cjx.VV();

                this.evp.Add(row);

                int fieldCount = cFx.n(this.H);

                for (int fieldIndex = 0; fieldIndex < fieldCount; fieldIndex++)
                {
                    cjx.Vs field = this.x();

                    row.T.Add(field);
                }
            }

            this.C();
        }
    }

    /// <summary>
    /// Part kind 6, read only. Keeps code, position, level, a 5-byte state and the message text. g
    /// and W return the level and the text.
    /// </summary>
    internal sealed class cFc : cjx
    {
        private int errorCode;

        private int errorPosition;

        private int errorLevel;

        private byte[] sqlState;

        private string errorText;

        public cFc(cdx reader) : base(6, reader)
        {
        }

        public override void cr()
        {
        }

        public override void ch()
        {
            this.errorCode = cFx.Y(this.H);
            this.errorPosition = cFx.Y(this.H);

            int textLength = cFx.Y(this.H);

            this.errorLevel = cFx.H(this.H);

            this.sqlState = this.H.yh(5);

            byte[] text = this.H.yh(textLength);

            this.errorText = cFp.g(text, 0, textLength);

            // Example: text length 10 gives total 44. If 44 is not M, padding up to the next
            // multiple of 8, here 48, skips 4 bytes; if it equals M, C() is called instead.
            int total = 34 + textLength;

            if (total == this.M)
            {
                this.C();
            }
            else
            {
                int padding = ((total + 7) / 8 * 8) - total;
                this.H.yf(padding);
            }
        }

        public int g()
        {
            int result = this.errorLevel;

            return result;
        }

        public string W()
        {
            string result = this.errorText;

            return result;
        }
    }

    /// <summary>
    /// Part kind 3, write only, one argument. K is set to the bytes written for the text, not added
    /// to.
    /// </summary>
    internal sealed class cFO : cjx
    {
        private readonly string text;

        public cFO(cdz writer, string text) : base(3, writer)
        {
            this.text = text;
        }

        public override void cr()
        {
            this.evn = 1;

            int length = cFp.s(this.evm, this.text);

            this.K = length;
        }

        public override void ch()
        {
        }
    }

    /// <summary>
    /// Part kind 47, read only. evn fixed entries come first, each with a name offset where a
    /// negative value means no name, and then a names area.
    /// </summary>
    internal sealed class cFb : cjx
    {
        private cFF[] parameters;

        public cFb(cdx reader) : base(47, reader)
        {
        }

        public override void cr()
        {
        }

        public override void ch()
        {
            this.parameters = new cFF[this.evn];

            int[] nameOffsets = new int[this.evn];

            int pending = 0;

            for (int index = 0; index < this.evn; index++)
            {
                cFF parameter = new cFF();
                parameter.x = cFx.H(this.H);
                parameter.m = cFx.H(this.H);
                parameter.V = cFx.H(this.H);

                cFx.H(this.H);

                int nameOffset = cFx.v(this.H);

                nameOffsets[index] = nameOffset;

                if (nameOffset >= 0)
                {
                    pending++;
                }

                parameter.E = cFx.n(this.H);
                parameter.r = cFx.n(this.H);

                cFx.Y(this.H);

                this.parameters[index] = parameter;
            }

            // offset tracks the position in the names area, each name taking 1 + its length.
            // Example: offsets 0, 6 and -1 with a first name of length 5 name entry 0, move offset
            // to 6, then name entry 1 and stop. Entries sharing an offset all receive the name.
            int offset = 0;

            while (pending > 0)
            {
                int length = cFx.H(this.H);

                byte[] raw = this.H.yh(length);

                string name = cFp.g(raw, 0, length);

                for (int index = 0; index < nameOffsets.Length; index++)
                {
                    if (nameOffsets[index] == offset)
                    {
                        pending--;

                        this.parameters[index].D = name;
                    }
                }

                offset += 1 + length;
            }

            this.C();
        }

        public cFF[] W()
        {
            cFF[] result = this.parameters;
            return result;
        }
    }

    /// <summary>
    /// Part kind 48, read only. The M bytes are read at once. Each column entry takes 24 bytes: 1 +
    /// 1 + 2 + 2 + 2 plus four 4-byte name offsets. Name offsets are relative to the area after the
    /// entry table.
    /// </summary>
    internal sealed class cFy : cjx
    {
        private cFj[] columns;

        public cFy(cdx reader) : base(48, reader)
        {
        }

        public override void cr()
        {
        }

        public override void ch()
        {
            this.columns = new cFj[this.evn];

            byte[] data = this.H.yh(this.M);

            int position = 0;
            int index = 0;

            while (index < this.evn)
            {
                cFj column = new cFj();
                this.columns[index] = column;

                int options = cFx.d(data, position);
                column.y = options;
                position++;

                // When bit 1 of options is set, W is set to false; otherwise W keeps whatever cFj
                // starts with.
                if ((options & 1) > 0)
                {
                    column.W = false;
                }

                column.Q = cFx.d(data, position);
                position++;

                column.K = cFx.Q(data, position);

                // A K value of 32767 is stored as 0.
                if (column.K == 32767)
                {
                    column.K = 0;
                }

                position += 2;
                column.R = cFx.Q(data, position);
                position += 2;
                position += 2;

                int tableNameOffset = cFx.l(data, position);
                position += 4;

                if (tableNameOffset != -1)
                {
                    // Example: evn 2 and offset 0 read the length at data[48] and the text from
                    // 49. -1 means the name is absent.
                    tableNameOffset += 24 * this.evn;

                    int tableNameLength = cFx.d(data, tableNameOffset);
                    column.J = cFp.g(data, tableNameOffset + 1, tableNameLength);
                }

                int schemaNameOffset = cFx.l(data, position);
                position += 4;

                if (schemaNameOffset != -1)
                {
                    schemaNameOffset += 24 * this.evn;

                    int schemaNameLength = cFx.d(data, schemaNameOffset);
                    column.G = cFp.g(data, schemaNameOffset + 1, schemaNameLength);
                }

                int columnNameOffset = cFx.l(data, position);
                position += 4;

                if (columnNameOffset != -1)
                {
                    columnNameOffset += 24 * this.evn;

                    int columnNameLength = cFx.d(data, columnNameOffset);
                    column.B = cFp.g(data, columnNameOffset + 1, columnNameLength);
                }

                int displayNameOffset = cFx.l(data, position);
                position += 4;

                if (displayNameOffset != -1)
                {
                    displayNameOffset += 24 * this.evn;

                    int displayNameLength = cFx.d(data, displayNameOffset);
                    column.n = cFp.g(data, displayNameOffset + 1, displayNameLength);
                }

                index++;
            }

            this.C();
        }

        public cFj[] W()
        {
            cFj[] result = this.columns;

            return result;
        }
    }

    /// <summary>
    /// Part kind 13. The writer sends the given bytes as one argument; the reader keeps exactly 8
    /// bytes.
    /// </summary>
    internal sealed class cFg : cjx
    {
        private byte[] data;

        public cFg(cdx reader) : base(13, reader)
        {
        }

        public cFg(cdz writer, byte[] data) : base(13,writer)
        {
            this.data = data;
        }

        public override void cr()
        {
            this.evn = 1;
            this.evm.yr(this.data);

            this.K += this.data.Length;
        }

        public override void ch()
        {
            this.data = this.H.yh(8);
        }

        public byte[] a()
        {
            byte[] result = this.data;

            return result;
        }
    }

    /// <summary>
    /// Part kind 17. The writer puts the locator, then the offset through Ve, the length and 0
    /// through Vc. The 16 added to K covers everything after the locator.
    /// </summary>
    internal sealed class cFi : cjx
    {
        private byte[] locator;

        private long offset;

        private int length;

        public cFi(cdz writer, byte[] locator, long offset, int length) : base(17, writer)
        {
            this.locator = locator;
            this.offset = offset;
            this.length = length;
        }

        public override void cr()
        {
            this.evn = 1;

            this.evm.yr(this.locator);
            this.evm.Ve(this.offset);

            this.evm.Vc(this.length);
            this.evm.Vc(0);

            this.K += this.locator.Length + 16;
        }

        public override void ch()
        {
            this.locator = this.H.yh(8);
        }
    }

    /// <summary>
    /// Part kind 18, read by FetchRemainder. Layout: 8-byte locator, options through Gw, length
    /// through GN, 3 skipped bytes, then length data bytes returned by J.
    /// </summary>
    internal sealed class cFS : cjx
    {
        private byte[] locator;

        private byte[] data;

        public cFS(cdx reader) : base(18, reader)
        {
        }

        public override void cr()
        {
        }

        public override void ch()
        {
            this.locator = this.H.yh(8);

            int options = this.H.Gw();
            int length = this.H.GN();

            byte[] filler = this.H.yh(3);

            this.data = new byte[length];
            this.data = this.H.yh(length);
        }

        public byte[] J()
        {
            byte[] result = this.data;

            return result;
        }
    }

    /// <summary>
    /// Part kind 45, write only: one int through Vc, counted as 4 bytes in K.
    /// </summary>
    internal sealed class cFw : cjx
    {
        private int value;

        public cFw(cdz writer, int value) : base(45, writer)
        {
            this.value = value;
        }

        public override void cr()
        {
            this.evn = 1;
            this.evm.Vc(this.value);

            this.K += 4;
        }

        public override void ch()
        {
        }
    }
}
