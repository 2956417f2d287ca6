/*
 * Defines a metadata query statement and a helper that removes column references from a query
 * tree. OsF.Xl runs XS, XV and XY in that order. XS can reject a query that touches the
 * connection-properties tables. XY picks either a wrapped provider or a plain one, and in plain
 * mode it can strip SchemaName or CatalogName references through Osh. XG then asks the chosen
 * provider for a plan. Every provider and Re built here shares one lazily created MetadataContext,
 * which forwards most calls to E, overrides a few options and registers two extra scalar
 * functions.
 */
namespace fi240Q
{
    /// <summary>
    /// A statement whose providers and context are created lazily and cached, so XS, XY, XG and Jd
    /// all see the same instances for the life of the statement.
    /// </summary>
    internal sealed class OsF : OsO
    {
        /// <summary>
        /// Cached provider for plain mode. CreateProvider(false) creates it on the first
        /// GetProvider call made while useWrappedProvider is false.
        /// </summary>
        private jL plainProvider;
        /// <summary>
        /// Cached provider for wrapped mode. CreateProvider(true) creates it on the first
        /// GetProvider call made while useWrappedProvider is true.
        /// </summary>
        private jL wrappedProvider;
        /// <summary>
        /// Set by the constructor, but XY may clear it. GetProvider reads it on every call, so
        /// clearing it switches every later call to the plain provider.
        /// </summary>
        private bool useWrappedProvider;

        /// <summary>
        /// Created once by GetContext, then handed to both providers and to every Re this class
        /// builds.
        /// </summary>
        private MetadataContext context;

        public OsF(bool useWrapped)
        {
            this.useWrappedProvider = useWrapped;
        }

        /// <summary>
        /// The parameterless form starts in wrapped mode.
        /// </summary>
        public OsF() : this(true)
        {
        }

        public override RA Xl()
        {
            // t stays true only while the three preparation steps run; the finally block resets it
            // even when one of them throws.
            this.t = true;
            try
            {
                this.XS();
                this.XV();
                this.XY();
                // Gives bxs an initial Re over the shared context. XG replaces it later with a
                // source built from bxv.
                this.bxs = new Re(GetContext(), new Fhs(this.P, 1));
                // Xl always returns null; its work is done through side effects on fields.
                return null;
            }
            finally 
            {
                this.t = false;
            }
        }

        public override bool Xb()
        {
            bool result = false;
            return result;
        }

        protected internal override void XY()
        {
            bool ignoreSchema, ignoreCatalog;

            // In wrapped mode, this branch stores W and either finishes with Nh.s or adds kk and
            // fO. In that case base.XY is not called.
            bool skip = !this.useWrappedProvider;
            if (!skip)
            {
                // W is kept because XG later passes it to the provider's MU.
                this.W = this.kn();
                // Only a query that passes every test in IsSimpleQuery takes the short path below.
                skip = !OsF.IsSimpleQuery(this.P.I());
                if (!skip)
                {
                    this.D(Nh.s(this.P, this));
                    // Switching off wrapped mode here means GetProvider lazily builds and returns
                    // the plain provider from now on, for XG and Jd as well.
                    this.useWrappedProvider = false;
                }
                else
                {
                    this.D(Nh.s(this.P, this));
                    this.kk();
                    this.fO(this.P);
                }
            }
            else
            {
                // Column stripping happens only when option 161 reads true. A missing or non-bool
                // value counts as false because qW falls back to its default.
                skip = !this.E.qW((FFe)161, false);
                if (!skip)
                {
                    string[] columnsToStrip;
                    Osh stripper;
                    ignoreSchema = this.E.qW((FFe)158, false);
                    ignoreCatalog = this.E.qW((FFe)159, false);
                    columnsToStrip = null;
                    // skip is false only when ignoreSchema is true and ignoreCatalog is false,
                    // which selects SchemaName. For example, ignoreSchema=true and
                    // ignoreCatalog=true gives skip=true and falls through to the CatalogName
                    // test.
                    skip = !ignoreSchema ? true : ignoreCatalog;
                    {
                        string[] names;
                        if (!skip)
                        {
                            names = new string[1];
                            names[0] = "SchemaName";
                            columnsToStrip = names;
                        }
                        else
                        {
                            // Here skip is false only when ignoreSchema is false and ignoreCatalog
                            // is true. So when both flags have the same value, columnsToStrip
                            // stays null and nothing is stripped.
                            skip = ignoreSchema || !ignoreCatalog;
                            if (!skip)
                            {
                                names = new string[1];
                                names[0] = "CatalogName";
                                columnsToStrip = names;
                            }
                        }
                    }
                    // Osh runs only with a non-empty name list, and it rewrites P in place through
                    // Wl before base.XY sees it.
                    skip = columnsToStrip == null || !(columnsToStrip.Length > 0);
                    if (!skip)
                    {
                        stripper = new Osh(columnsToStrip);
                        stripper.Wl(this.P);
                    }
                }
                // In plain mode, base.XY runs whether or not stripping happened.
                base.XY();
            }
        }

        protected internal override void XS()
        {
            base.XS();
            // Collects the tables referenced by the statement's B() so they can be checked against
            // the two connection-properties names.
            OLd<FBO> tables = FBG.iN(this.P.B());
            bool isConnectionProps = false;
            OLj<FBO> enumerator = tables.n();
            bool flag;

            try
            {
                // The loop assigns isConnectionProps on every pass, once per table. The finally
                // block disposes the enumerator even if reading a table throws.
                while (enumerator.MoveNext())
                {
                    FBO table = enumerator.Current;
                    isConnectionProps = jF.on("sys_connection_properties", table.u()) || jF.on("sys_connection_props", table.u());
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            // The query is rejected only when all three hold: byd is true, E.du(LL.O) is false,
            // and isConnectionProps is true. The error carries the operation text as its single
            // format argument.
            flag = !this.byd || this.E.du(LL.O) || !isConnectionProps;
            if (!flag)
            {
                string code = "MetadataQueryStatement";
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1];
                args[0] = "SELECT SYS_CONNECTIONPROPS";

                throw xG.C(code, message, args);
            }
        }

        public override int XX()
        {
            int kind, result;

            // The table-based classification below applies only when B() is an OZY; every other
            // statement kind uses the base result.
            bool flag = !(this.P.B() is OZY);
            if (!flag)
            {
                kind = 0;
                // The first group of names yields 0. Reading on: the connection-properties names
                // yield 1, sys_options yields 4, and any other name yields 6.
                flag = !jF.on("sys_sqlinfo", ((OYN)this.P.I()).Q()) && !jF.on("sys_information", ((OYN)this.P.I()).Q()) && !jF.on("sys_connection_hierarchy", ((OYN)this.P.I()).Q());
                if (flag)
                {
                    flag = !jF.on("sys_connection_properties", ((OYN)this.P.I()).Q()) && !jF.on("sys_connection_props", ((OYN)this.P.I()).Q());
                    if (!flag)
                    {
                        kind = 1;
                    }
                    else
                    {
                        flag = !jF.on("sys_options", ((OYN)this.P.I()).Q());
                        if (!flag)
                        {
                            kind = 4;
                        }
                        else
                        {
                            kind = 6;
                        }
                    }
                }
                result = kind;
            }
            else
            {
                // Non-OZY statements keep whatever the base class decides.
                result = base.XX();
            }
            return result;
        }

        protected internal override FMP<string, LK> Jd(string catalog, string schema, string table, OGI<OxR> filter)
        {
            // Columns are fetched from the current provider before table is tested, so the
            // provider call runs even when no entry is added.
            FFt[] columns = this.GetProvider().b(catalog, schema, table, null);
            FMP<string, LK> map = new FMP<string, LK>();
            bool noTable;

            FMP<string, LK> result = map;
            // When jF.oI(table) holds, the map is returned empty. Otherwise it holds one entry.
            noTable = jF.oI(table);
            if (!noTable)
            {
                // The key is table lower-cased, so "Orders" is stored under "orders", wrapping
                // every fetched column.
                map.T(table.ToLower(), new LK(columns));
            }
            return result;
        }

        protected internal override PY XG()
        {
            // The source is built from P and bxv with both string arguments null. It is wrapped in
            // a fresh Re over the shared context, replacing the one set in Xl.
            Fhs source = new Fhs(this.P, this.bxv, (string)null, (string)null);
            this.bxs = new Re(this.GetContext(), source);

            // W is the value stored by XY in wrapped mode, and bxr is passed through unchanged.
            // GetProvider decides which provider builds the plan.
            PY plan = this.GetProvider().MU(this.bxs, this.bxr, this.W);
            return plan;
        }

        private jL GetProvider()
        {
            jL provider;
            // The mode is read at call time, so calls before and after XY can return different
            // providers.
            bool flag = !this.useWrappedProvider;
            if (!flag)
            {
                flag = !(this.wrappedProvider == null);
                if (!flag)
                {
                    // Built only on first use in wrapped mode and reused afterwards.
                    this.wrappedProvider = this.CreateProvider(true);
                }
                provider = this.wrappedProvider;
            }
            else
            {
                flag = !(this.plainProvider == null);
                if (!flag)
                {
                    this.plainProvider = this.CreateProvider(false);
                }
                provider = this.plainProvider;
            }
            return provider;
        }

        private jL CreateProvider(bool wrap)
        {
            MetadataContext ctx = this.GetContext();
            jL provider, result;

            bool flag = !wrap;
            if (!flag)
            {
                // The wrapped chain is an OCR over E, inside FeY, inside OOs. FeY and OOs both
                // take the shared context.
                provider = new FeY(ctx, new OCR(this.E));
                provider = new OOs(ctx, provider);
                try
                {
                    // Any exception from JY is discarded, and the provider is still registered and
                    // returned.
                    provider.JY();
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                provider = new OCR(this.E);
            }
            // The context keeps only the most recently created provider. If the plain provider is
            // created after the wrapped one, the context's dd returns the plain one from then on.
            ctx.SetProvider(provider);
            result = provider;
            return result;
        }

        private MetadataContext GetContext()
        {
            MetadataContext result;
            bool flag = !(this.context == null);
            if (!flag)
            {
                // Only the first call builds the context, over E. Later calls return the same
                // object.
                this.context = new MetadataContext(this.E);
            }
            result = this.context;

            return result;
        }

        private static bool IsSimpleQuery(OZA query)
        {
            bool complex;
            // The first test requires bb() to be null and bt() to be false. Any other value marks
            // the query as complex right away.
            if (query.bb() == null && !query.bt())
            {
                if (query.tM() == null || query.tM().B() == 0)
                {
                    if (query.tW() == null || query.tW().B() == 0)
                    {
                        // Beyond empty tM() and tW() lists, bf() must be non-null and its C() must
                        // be the very same object, with h() null.
                        if (query.bf() != null && query.bf().C() == query.bf() && query.h() == null)
                        {
                            // The query is simple only when bX() holds exactly one entry and that
                            // entry is an FBR. For example, two entries give B()=2, so complex is
                            // true.
                            complex = (query.bX().B() != 1) || !(query.bX().Q(0) is FBR);
                        }
                        else
                        {
                            complex = true;
                        }
                    }
                    else
                    {
                        complex = true;
                    }
                }
                else
                {
                    complex = true;
                }
            }
            else
            {
                complex = true;
            }
            bool result;
            bool flag = complex;
            if (!flag)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// A context that forwards most members to the wrapped sV. It overrides dd when a provider
        /// was set, reports option 139 as "Disable", keeps its own query-id header and settings,
        /// and adds two functions to its own function set.
        /// </summary>
        private sealed class MetadataContext : RK, RI
        {
            private sV inner;
            private OVQ functions;

            private jL provider;
            private xh settings;
            /// <summary>
            /// Held only here and never forwarded to inner, so dX changes affect this context
            /// alone.
            /// </summary>
            private string queryIdHeader = "Q-Id";

            public MetadataContext(sV innerContext)
            {
                this.inner = innerContext;
                // The function set is built over this context rather than inner, and n() runs on
                // it before the two additions.
                this.functions = new OVQ(this, this.inner.RE());
                this.functions.n();
                try
                {
                    // A failure while adding either function is discarded. If the first add
                    // throws, the second is not attempted.
                    this.functions.fd(new EfDataTypeFunction());
                    this.functions.fd(new EfGetScaleFunction());
                }
                catch (System.Exception)
                {
                }
            }

            /// <summary>
            /// SetProvider takes precedence here. Until a provider is set, the inner context's
            /// provider is returned.
            /// </summary>
            public jL dd()
            {
                jL result;
                bool missing = this.provider == null;
                if (!missing)
                {
                    result = this.provider;
                }
                else
                {
                    result = this.inner.dd();
                }
                return result;
            }

            public jL dE()
            {
                jL result = this.inner.dE();
                return result;
            }

            public NA dl()
            {
                NA result = this.inner.dl();
                return result;
            }

            public jZ dl(bool value)
            {
                jZ result = this.inner.dl(value);
                return result;
            }

            public Oht dP()
            {
                Oht result = this.inner.dP();
                return result;
            }

            public string dc()
            {
                string result = this.inner.dc();
                return result;
            }

            public string dM()
            {
                string result = this.inner.dM();
                return result;
            }

            public OGI<string> dJ()
            {
                OGI<string> result = this.inner.dJ();
                return result;
            }

            public string dJ(string key)
            {
                string result;
                bool flag = !jF.on("", key);
                if (!flag)
                {
                    result = "false";
                }
                else
                {
                    result = this.inner.dJ(key);
                }
                return result;
            }

            public bool qc(string key, bool defaultValue)
            {
                try
                {
                    // Reads the key through dJ so the local override applies, then converts it
                    // with jF.oc. A tW thrown during conversion yields defaultValue.
                    return jF.oc(this.dJ(key), defaultValue);
                }
                catch (tW)
                {
                    return defaultValue;
                }
            }

            public int qM(string key, int defaultValue)
            {
                int result = this.inner.qM(key, defaultValue);
                return result;
            }

            public object dP(FFe option)
            {
                object result = this.dW(option);
                return result;
            }

            public string qJ(FFe option, string defaultValue)
            {
                // Every typed reader below goes through dW, so option 139 always arrives as the
                // string "Disable".
                object value = this.dW(option);
                string result;
                bool flag = !(value is string);
                if (!flag)
                {
                    result = (string)value;
                }
                else
                {
                    flag = !(value is string[]);
                    if (!flag)
                    {
                        // An array value is combined through jF.bN with a comma separator. Any
                        // other type, including null, returns defaultValue.
                        result = jF.bN(",", (string[])value, true);
                    }
                    else
                    {
                        result = defaultValue;
                    }
                }
                return result;
            }

            public string[] qq(FFe option, string[] defaultValue)
            {
                object value = this.dW(option);
                string[] result;
                bool flag = !(value is string[]);
                if (!flag)
                {
                    // Only a real string[] is returned. A plain string such as the "Disable"
                    // override yields defaultValue.
                    result = (string[])value;
                }
                else
                {
                    result = defaultValue;
                }
                return result;
            }

            public bool qW(FFe option, bool defaultValue)
            {
                object value = this.dW(option);
                bool result;
                bool flag = !(value is bool);
                if (!flag)
                {
                    // Since option 139 reads as a string, qW for 139 returns defaultValue.
                    result = (bool)value;
                }
                else
                {
                    result = defaultValue;
                }
                return result;
            }

            public int qd(FFe option, int defaultValue)
            {
                object value = this.dW(option);
                int result;
                bool flag = !(value is int);
                if (!flag)
                {
                    // Only a boxed int is unboxed; any other type falls back to defaultValue.
                    result = (int)value;
                }
                else
                {
                    result = defaultValue;
                }
                return result;
            }

            public string dG()
            {
                // Starts as "Q-Id" until dX replaces it.
                string result = this.queryIdHeader;
                return result;
            }

            public void dX(string value)
            {
                this.queryIdHeader = value;
            }

            public bool dU(string value)
            {
                bool result = this.inner.dU(value);
                return result;
            }

            public string dU()
            {
                string result = this.inner.dU();
                return result;
            }

            public FhM df()
            {
                // This member never consults inner and always returns null.
                FhM result = null;
                return result;
            }

            public xV dX()
            {
                xV result = this.inner.dX();
                return result;
            }

            public xV db()
            {
                xV result = this.inner.db();
                return result;
            }

            public xV dt()
            {
                xV result = this.inner.dt();
                return result;
            }

            public void JZ(string first, string second)
            {
                this.inner.JZ(first, second);
            }

            public FFK[] dq()
            {
                FFK[] result = this.inner.dq();
                return result;
            }

            public FhR[] dq(string name)
            {
                FhR[] result = this.inner.dq(name);
                return result;
            }

            public FhY[] JE(string catalog, string schema, string table)
            {
                FhY[] result = this.inner.JE(catalog, schema, table);
                return result;
            }

            public FhY[] Jl(string catalog, string schema, string table)
            {
                FhY[] result = this.inner.Jl(catalog, schema, table);
                return result;
            }

            public FFt[] JP(string catalog, string schema, string table)
            {
                FFt[] result = this.inner.JP(catalog, schema, table);
                return result;
            }

            public FhA[] JU(string catalog, string schema, string table)
            {
                FhA[] result = this.inner.JU(catalog, schema, table);
                return result;
            }

            public Fhe[] Jf(string catalog, string schema, string table)
            {
                Fhe[] result = this.inner.Jf(catalog, schema, table);
                return result;
            }

            public object dW(FFe option)
            {
                object result;
                // Option 139 is answered locally with "Disable". Every other option is read from
                // inner.
                bool flag = !(option == (FFe)139);
                if (!flag)
                {
                    result = "Disable";
                }
                else
                {
                    result = this.inner.dW(option);
                }
                return result;
            }

            public xh dS()
            {
                xC created;
                xh result;

                // The settings object is created on first call and cached. It records option 139
                // as "Disable", matching the override in dW.
                bool missing = this.settings == null;
                if (!missing)
                {
                    result = this.settings;
                }
                else
                {
                    created = new xC(this, null, null);
                    created.B((FFe)139, "Disable");
                    this.settings = created;
                    result = this.settings;
                }
                return result;
            }

            public OYd dR()
            {
                OYd result = OYd.Q(OYd.cbx);
                return result;
            }

            public ed dO()
            {
                ed result = this.inner.dO();
                return result;
            }

            public void dd(OjN value)
            {
                this.inner.dd(value);
            }

            public OVU dE(OYN table)
            {
                OVU result;
                // A null table returns the whole local function set. Otherwise the set's k narrows
                // it for that table.
                bool flag = !(table == null);
                if (!flag)
                {
                    result = this.functions;
                }
                else
                {
                    result = this.functions.k(table);
                }
                return result;
            }

            public OFh dY()
            {
                OFh result = this.inner.dY();
                return result;
            }

            public OhY dV()
            {
                OhY result = this.inner.dV();
                return result;
            }

            public tj dW()
            {
                tj result = this.inner.dW();
                return result;
            }

            public object df(System.Type type)
            {
                object result = this.inner.df(type);
                return result;
            }

            public void Md(int level, dP category, string format, params object[] args)
            {
                this.inner.Md(level, category, format, args);
            }

            public void dH()
            {
                this.inner.dH();
            }

            public void JX(string first, string second, string third)
            {
                this.inner.JX(first, second, third);
            }

            public FMP<string, LK> db(OYN table)
            {
                FMP<string, LK> result = this.inner.db(table);
                return result;
            }

            public LM dK()
            {
                LM result = this.inner.dK();
                return result;
            }

            public uint da()
            {
                uint result = this.inner.da();
                return result;
            }

            public sV di()
            {
                sV result = this.inner.di();
                return result;
            }

            public void dN()
            {
                this.inner.dN();
            }

            public NM dZ()
            {
                NM result = this.inner.dZ();
                return result;
            }

            public OGI<string> dt(string name)
            {
                OGI<string> result = this.inner.dt(name);
                return result;
            }

            /// <summary>
            /// Called by CreateProvider right after each provider is built.
            /// </summary>
            internal void SetProvider(jL value)
            {
                this.provider = value;
            }
        }

        /// <summary>
        /// Registered under "_EF_DATA_TYPE_", with the constructor passing 16, 1 and 1 to OjZ. It
        /// maps a numeric code to a type name string.
        /// </summary>
        public sealed class EfDataTypeFunction : OjZ
        {
            public EfDataTypeFunction() : base("_EF_DATA_TYPE_", 16, 1, 1)
            {
            }

            public override object dU(OOM context, object[] args)
            {
                // fW checks the arguments first, before args[0] is read.
                this.fW(args);
                int typeCode;
                object result;
                // When base.fd(args[0]) holds, the result is "varchar" without any conversion.
                bool flag = !base.fd(args[0]);
                if (!flag)
                {
                    result = "varchar";
                }
                else
                {
                    // The argument is converted with a fallback of 16, which the switch maps to
                    // "varchar". For example, 11 gives "int", 12 gives "bigint", and an unlisted
                    // code such as 2 also gives "varchar".
                    typeCode = OjZ.S.da(args[0], 16);
                    switch (typeCode)
                    {
                        case 12:
                            result = "bigint";
                            break;
                        case 1:
                            result = "binary";
                            break;
                        case 3:
                            result = "bool";
                            break;
                        case 14:
                            result = "tinyint";
                            break;
                        case 5:
                            result = "date";
                            break;
                        case 7:
                            result = "decimal";
                            break;
                        case 8:
                            result = "real";
                            break;
                        case 11:
                            result = "int";
                            break;
                        case 15:
                            result = "float";
                            break;
                        case 10:
                            result = "smallint";
                            break;
                        case 17:
                            result = "time";
                            break;
                        case 6:
                            result = "datetime";
                            break;
                        case 16:
                            result = "varchar";
                            break;
                        case 9:
                            result = "uuid";
                            break;
                        default:
                            result = "varchar";
                            break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Registered under "_EF_GET_SCALE_", with 11, 1 and 1 passed to OjZ. It returns a scale
        /// for a numeric type code.
        /// </summary>
        public sealed class EfGetScaleFunction : OjZ
        {
            public EfGetScaleFunction() : base("_EF_GET_SCALE_", 11, 1, 1)
            {
            }

            public override object dU(OOM context, object[] args)
            {
                this.fW(args);
                int typeCode;
                object result;
                bool flag = !base.fd(args[0]);
                if (!flag)
                {
                    // When base.fd(args[0]) holds, the scale is 0.
                    result = 0;
                }
                else
                {
                    // Conversion falls back to 0, and the code goes to OIA.e for the scale.
                    typeCode = OjZ.S.da(args[0], 0);
                    result = OIA.e(typeCode);
                }

                return result;
            }
        }
    }

    /// <summary>
    /// A PO rewriter that removes references to the listed column names. It also simplifies the
    /// conditions left holding a removed operand.
    /// </summary>
    internal sealed class Osh : PO
    {
        private string[] columnNames;

        public Osh(string[] names)
        {
            this.columnNames = names;
        }

        protected override OYx WE(OYx expression)
        {
            string name, candidate;

            OYx result;
            // Removal applies only while ayc equals (ONL)3 and the expression is an OxG.
            // Everything else goes to the base rewrite.
            bool skip = this.ayc != (ONL)3 || !(expression is OxG);
            if (!skip)
            {
                name = ((OxG)(object)expression).C();
                string[] names = this.columnNames;
                int i = 0;
                while (i < names.Length)
                {
                    candidate = names[i];
                    // The first name that jF.on matches against the expression's C() makes the
                    // expression vanish, with null returned. A name list with duplicates still
                    // removes it just once.
                    skip = !jF.on(candidate, name);
                    if (!skip)
                    {
                        result = null;
                        return result;
                    }
                    i++;
                }
            }

            // Reached when nothing matched or removal did not apply.
            result = base.WE(expression);
            return result;
        }

        /// <summary>
        /// Rebuilds conditions whose operands were removed by the expression overload. OLA and OLs
        /// handle a single missing operand differently.
        /// </summary>
        protected override OLM WE(OLM condition)
        {
            OLA binary;
            OYx left, right;
            OLs comparison;
            bool hasValue;

            OLM result;
            bool flag = !(condition is OLA);
            if (!flag)
            {
                binary = (OLA)(object)condition;
                left = WE(binary.C());
                right = WE(binary.L());
                // If both rewritten sides are the same objects as before, the original OLA is
                // returned and no new node is allocated.
                flag = left == binary.C() && right == binary.L();
                if (!flag)
                {
                    flag = left == null || right == null;
                    if (!flag)
                    {
                        // Both sides survived but at least one changed, so a new OLA is built that
                        // keeps the original A().
                        result = new OLA(left, binary.A(), right);
                        return result;
                    }
                    // With one side removed, the surviving side is returned on its own as the
                    // condition. With both removed, the whole OLA disappears.
                    hasValue = left != null;
                    if (!hasValue)
                    {
                        hasValue = right != null;
                        if (!hasValue)
                        {
                            result = null;
                            return result;
                        }

                        result = (OLM)(object)right;
                        return result;
                    }

                    result = (OLM)(object)left;
                    return result;
                }

                result = binary;
                return result;
            }

            flag = !(condition is OLs);
            if (!flag)
            {
                comparison = (OLs)(object)condition;
                left = WE(comparison.n());
                right = WE(comparison.B());
                // OLs follows the same rule: the original is returned when neither side changed.
                flag = left == comparison.n() && right == comparison.B();
                if (!flag)
                {
                    flag = left == null || right == null;
                    if (!flag)
                    {
                        result = new OLs(left, comparison.I(), right);
                        return result;
                    }

                    // Unlike OLA, losing either side removes the whole comparison. Losing the
                    // right side also returns null.
                    result = null;
                    return result;
                }

                result = comparison;
                return result;
            }

            // Any other condition type is left to the base rewriter.
            result = base.WE(condition);
            return result;
        }
    }
}
