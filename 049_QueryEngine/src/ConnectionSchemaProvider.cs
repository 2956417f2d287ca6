/*
 * Answers schema queries against a connection by choosing between two cached data-access objects.
 * One is an ExecModel wrapped in a ForwardingQueryProvider; the other is a plain
 * MetadataQueryProvider. The useExecModel flag decides which one GetDataAccess returns, and ml
 * clears that flag when IsPlainSelect accepts the query, so later calls use the metadata provider.
 * Both providers share one lazily built WrappedConnection, which forwards most calls to the
 * underlying DataConnection but answers MetadataCache and a few other lookups itself. mj runs mP,
 * mr and ml in that order while l is true.
 */
using System;

namespace QueryEngine
{
    internal sealed class ConnectionSchemaProvider : SchemaQueryBase
    {
        /// <summary>
        /// Each provider is built on first request by GetDataAccess and then reused for the life of
        /// this object.
        /// </summary>
        private BaseProvider metadataAccess;
        private BaseProvider execModelAccess;
        /// <summary>
        /// Selects which provider GetDataAccess hands out. Only the constructor sets it, and ml can
        /// clear it once a query passes IsPlainSelect; nothing in this class sets it back to true.
        /// </summary>
        private bool useExecModel;

        /// <summary>
        /// Built on first use by GetWrappedConnection and shared by both providers and by every
        /// QueryInfo this class creates.
        /// </summary>
        private WrappedConnection wrappedConnection;

        /// <summary>
        /// Passing false starts directly on the metadata provider; the parameterless constructor
        /// passes true.
        /// </summary>
        public ConnectionSchemaProvider(bool execModel)
        {
            useExecModel = execModel;
        }

        public ConnectionSchemaProvider()
            : this(true)
        {
        }

        /// <summary>
        /// The finally block resets l even if one of the three calls throws. This override always
        /// returns null; its lasting effect is the QueryInfo it leaves in Q, built over the shared
        /// wrapper with a SessionContext of F and 1.
        /// </summary>
        public override ConnectionHandle mj()
        {
            l = true;

            try
            {
                mP();
                mr();
                ml();
                Q = new QueryInfo(this.GetWrappedConnection(), new SessionContext(this.F, 1));

                return null;
            }
            finally
            {
                l = false;
            }
        }

        public override bool mG()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// In the exec-model branch the query is resolved here and base.ml is never called. That
        /// branch skips ow only when IsPlainSelect holds, and then switches later calls to the
        /// metadata provider. In the other branch, catalog or schema restrictions may be stripped
        /// from F before base.ml runs.
        /// </summary>
        protected internal override void ml()
        {
            if (useExecModel)
            {
                this.ProviderContext = this.a();
                if (IsPlainSelect(this.F.Z()))
                {
                    // R runs before the flag is cleared, so this resolution is still made while
                    // the exec-model provider is selected.
                    R(ExpressionResolver.i(this.F, this));
                    useExecModel = false;
                }
                else
                {
                    R(ExpressionResolver.i(this.F, this));
                    ow(this.F);
                }
            }
            else
            {
                // Each setting is read with false as the default passed to Gy.
                if (this.j.Gy(SettingKey.FilterUnsupportedRestrictions, false))
                {
                    bool b1 = this.j.Gy(SettingKey.SupportsCatalogs, false);
                    bool b2 = this.j.Gy(SettingKey.SupportsSchemas, false);

                    string[] patternLevelsArr = null;

                    // Only a mixed answer builds a filter. Catalogs without schemas drops
                    // SchemaName conditions, and schemas without catalogs drops CatalogName
                    // conditions. When both or neither are supported the array stays null and F is
                    // left alone.
                    if (b1 && !b2)
                    {
                        patternLevelsArr = new string[] { "SchemaName" };
                    }
                    else if (!b1 && b2)
                    {
                        patternLevelsArr = new string[] { "CatalogName" };
                    }

                    if (patternLevelsArr != null && patternLevelsArr.Length > 0)
                    {
                        RestrictionFilter filter = new RestrictionFilter(patternLevelsArr);

                        // Runs before base.ml, so base.ml processes F after the filter has run
                        // over it.
                        filter.ProcessQuery(this.F);
                    }
                }

                base.ml();
            }
        }

        /// <summary>
        /// After base.mP, compares every table name in the query with the two connection-properties
        /// table names. It then throws when any name matched, D is true, and j.xb returns false for
        /// SysConnectionPropsFlag.
        /// </summary>
        protected internal override void mP()
        {
            base.mP();

            ColumnList<QueryField> tables = DataTypeMapper.X(this.F.B());

            bool supportsConnProps = false;

            using (ItemSequence<QueryField> tableEnumerator = tables.n())
            {
                while (tableEnumerator.MoveNext())
                {
                    QueryField table = tableEnumerator.Current;
                    // Once the flag is true it stays true, and the short-circuit skips the
                    // comparisons for the remaining tables.
                    supportsConnProps = supportsConnProps || StringUtil.Qn("sys_connection_properties", table.GetColumnName()) || StringUtil.Qn("sys_connection_props", table.GetColumnName());
                }
            }

            if (supportsConnProps && this.D && !this.j.xb(CacheOperationFlags.SysConnectionPropsFlag))
                throw ErrorFactory.q("MetadataQueryStatement", "The provider does not allow the \"{0}\" operation.", "SELECT SYS_CONNECTIONPROPS");
        }

        /// <summary>
        /// For a QueryBlock, classifies by the name from F.Z().M(). Example: sys_sqlinfo,
        /// sys_information or sys_connection_hierarchy keep the initial 0 through the empty branch;
        /// either connection-properties name gives 1; sys_options gives 4; any other name gives 6.
        /// Non-QueryBlock statements defer to base.mV.
        /// </summary>
        public override int mV()
        {
            int result;

            if (this.F.B() is QueryBlock)
            {
                result = 0;

                if (StringUtil.Qn("sys_sqlinfo", this.F.Z().M()) || StringUtil.Qn("sys_information", this.F.Z().M())
                    || StringUtil.Qn("sys_connection_hierarchy", this.F.Z().M()))
                {
                }
                else if (StringUtil.Qn("sys_connection_properties", this.F.Z().M()) || StringUtil.Qn("sys_connection_props", this.F.Z().M()))
                {
                    result = 1;
                }
                else if (StringUtil.Qn("sys_options", this.F.Z().M()))
                {
                    result = 4;
                }
                else
                {
                    result = 6;
                }
            }
            else
            {
                result = base.mV();
            }

            return result;
        }

        /// <summary>
        /// Fetches column metadata for alpha, beta and omega through whichever provider is
        /// currently selected. An entry is added only when StringUtil.yv(omega) is false, keyed by
        /// omega lower-cased; for example "Tables" is stored under "tables". Otherwise the returned
        /// map is empty.
        /// </summary>
        protected internal override SynchronizedTable<string, ColumnCollection2> BuildSchemaMap(string alpha,
            string beta, string omega, TypedList<Binding> d)
        {
            ColumnMetadata[] gam = this.GetDataAccess().TQ(alpha, beta, omega);

            SynchronizedTable<string, ColumnCollection2> result = new SynchronizedTable<string, ColumnCollection2>();

            if (!StringUtil.yv(omega))
                result.Swap(omega.ToLower(), new ColumnCollection2(gam));

            return result;
        }

        /// <summary>
        /// Replaces the QueryInfo left by mj with one built on a fresh SessionContext for each
        /// call. It then asks the currently selected provider for the result through yj with epo
        /// and G.
        /// </summary>
        protected internal override DbConnection2 mK()
        {
            SessionContext context = new SessionContext(this.F, this.epr, null, null);
            Q = new QueryInfo(this.GetWrappedConnection(), context);

            DbConnection2 result = this.GetDataAccess().yj(Q, this.epo, this.G);

            return result;
        }

        /// <summary>
        /// Reads useExecModel on every call. After ml clears the flag, the metadata provider is
        /// built and returned even if the exec-model provider already exists.
        /// </summary>
        private BaseProvider GetDataAccess()
        {
            BaseProvider result;

            if (useExecModel)
            {
                if (execModelAccess == null)
                    execModelAccess = CreateDataAccess(true);

                result = execModelAccess;
            }
            else
            {
                if (metadataAccess == null)
                    metadataAccess = CreateDataAccess(false);

                result = metadataAccess;
            }

            return result;
        }

        /// <summary>
        /// The exec-model path gives ExecModel its own MetadataQueryProvider, wraps it in a
        /// ForwardingQueryProvider, and calls rr on the wrapper. Any exception from rr is discarded
        /// and the wrapper is still returned.
        /// </summary>
        private BaseProvider CreateDataAccess(bool withExecModel)
        {
            WrappedConnection connection = this.GetWrappedConnection();
            BaseProvider result;

            if (withExecModel)
            {
                result = new ExecModel(connection, new MetadataQueryProvider(this.j));
                result = new ForwardingQueryProvider(connection, result);

                try
                {
                    result.rr();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                result = new MetadataQueryProvider(this.j);
            }

            // Points the shared wrapper at this provider, so WrappedConnection.He returns the most
            // recently created provider rather than the DataConnection's own.
            connection.SetDataAccess(result);

            return result;
        }

        /// <summary>
        /// Built from j on the first call; every later call returns the same instance.
        /// </summary>
        private WrappedConnection GetWrappedConnection()
        {
            WrappedConnection result;

            if (wrappedConnection == null)
            {
                wrappedConnection = new WrappedConnection(this.j);
            }

            result = wrappedConnection;
            return result;
        }

        /// <summary>
        /// Returns true only when every nested check passes: bx() is null and bb() is false; wG()
        /// and wr() are null or have C() of 0; bs() is non-null, is its own root field, and v() is
        /// null; and bF() holds exactly one entry, which is a ColumnProjection. Any failed check
        /// sets complex, and the result is its negation.
        /// </summary>
        private static bool IsPlainSelect(ColumnSource source)
        {
            bool complex;

            if (source.bx() == null && !source.bb())
                if (source.wG() == null || source.wG().C() == 0)
                    if (source.wr() == null || source.wr().C() == 0)
                        if (source.bs() != null && source.bs().GetRootField() == source.bs() && source.v() == null)
                            if (source.bF().C() != 1 || !(source.bF().t(0) is ColumnProjection))
                                complex = true;
                            else
                                complex = false;
                        else
                            complex = true;
                    else
                        complex = true;
                else
                    complex = true;
            else
                complex = true;

            bool result;

            if (!complex)
                result = true;
            else
                result = false;

            return result;
        }

        /// <summary>
        /// Adapter over a DataConnection that forwards most calls unchanged. The exceptions are He,
        /// which prefers the provider given to SetDataAccess; HD, which fixes MetadataCache; KA,
        /// which always returns null; Kl, which builds a Configuration itself; and HQ(IQueryNode),
        /// which is served from its own function table.
        /// </summary>
        private sealed class WrappedConnection : IConnectionSettings, AdapterOptions, IConnectionEvents
        {
            /// <summary>
            /// Builds the function table from this wrapper and connection.v() and calls d on it. It
            /// then passes a DataTypeNameFunction and a ScaleFunction to oc; an exception during
            /// those two calls is discarded, so construction still completes.
            /// </summary>
            public WrappedConnection(DataConnection connection)
            {
                this.connection = connection;
                this.functions = new Fcw(this, this.connection.v());

                this.functions.d();

                try
                {
                    this.functions.oc(new DataTypeNameFunction());
                    this.functions.oc(new ScaleFunction());
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Until SetDataAccess has been called, this falls back to the connection's own
            /// provider.
            /// </summary>
            public BaseProvider He()
            {
                BaseProvider result;

                if (dataAccess != null)
                    result = dataAccess;
                else
                    result = this.connection.He();

                return result;
            }

            public BaseProvider HN()
            {
                BaseProvider result = this.connection.HN();
                return result;
            }

            public TransactionPool HU()
            {
                TransactionPool result = this.connection.HU();
                return result;
            }

            public ConnectionOptions2 He(bool r)
            {
                ConnectionOptions2 result = this.connection.He(r);
                return result;
            }

            public SchemaInfo Hz()
            {
                SchemaInfo result = this.connection.Hz();
                return result;
            }

            public string Hb()
            {
                string result = this.connection.Hb();
                return result;
            }

            public string Hw()
            {
                string result = this.connection.Hw();
                return result;
            }

            public TypedList<string> HD()
            {
                TypedList<string> result = this.connection.HD();
                return result;
            }

            public string Hb(string s)
            {
                string result;

                if (StringUtil.Qn("", s))
                    result = "false";
                else
                    result = this.connection.Hb(s);

                return result;
            }

            /// <summary>
            /// Passes the Hb answer and omega to StringUtil.QX. A SinkException thrown by the
            /// lookup or the conversion yields omega.
            /// </summary>
            public bool Vz(string s, bool omega)
            {
                try
                {
                    return StringUtil.QX(this.Hb(s), omega);
                }
                catch (SinkException)
                {
                    return omega;
                }
            }

            public int Gj(string s, int omega)
            {
                int result = connection.Gj(s, omega);
                return result;
            }

            /// <summary>
            /// Each typed getter below reads through this wrapper's HD, so it also sees the
            /// MetadataCache override. A value of the wrong type yields the caller's default; for
            /// example, a setting held as the string "true" is not a bool, so Gy returns omega.
            /// </summary>
            public object HN(SettingKey c)
            {
                object result = this.HD(c);

                return result;
            }

            public string GA(SettingKey c, string s)
            {
                object result0 = this.HD(c);
                string result;

                // A string is returned as is. A string[] goes through StringUtil.Fr with ",", and
                // any other value gives s.
                if (result0 is string)
                    result = (string)result0;
                else if (result0 is string[])
                    result = StringUtil.Fr(",", (string[])result0, true);
                else
                    result = s;

                return result;
            }

            public string[] GT(SettingKey c, string[] omega)
            {
                object result0 = this.HD(c);
                string[] result;

                if (result0 is string[])
                {
                    result = (string[])result0;
                }
                else
                {
                    result = omega;
                }

                return result;
            }

            public bool Gy(SettingKey c, bool omega)
            {
                object result0 = this.HD(c);
                bool result;

                if (result0 is bool)
                    result = (bool)result0;
                else
                    result = omega;

                return result;
            }

            public int GV(SettingKey c, int s)
            {
                object result0 = this.HD(c);
                int result;

                if (result0 is int)
                    result = (int)result0;
                else
                    result = s;

                return result;
            }

            public bool HU(string s)
            {
                bool result = this.connection.HU(s);
                return result;
            }

            public string Kj()
            {
                string result = this.connection.Kj();
                return result;
            }

            public ConnectionInfo KA()
            {
                ConnectionInfo result = null;
                return result;
            }

            public DataValueConverter KT()
            {
                DataValueConverter result = this.connection.KT();
                return result;
            }

            public DataValueConverter Ky()
            {
                DataValueConverter result = this.connection.Ky();
                return result;
            }

            public void Ve(string s, string omega)
            {
                this.connection.Ve(s, omega);
            }

            public TypeNameKey[] Hc()
            {
                TypeNameKey[] result = this.connection.Hc();
                return result;
            }

            public NamedDescriptor[] Hw(string s)
            {
                NamedDescriptor[] result = this.connection.Hw(s);
                return result;
            }

            public CacheKey[] yQ(string s, string omega, string beta)
            {
                CacheKey[] result = this.connection.yQ(s, omega, beta);
                return result;
            }

            public CacheKey[] ye(string s, string omega, string beta)
            {
                CacheKey[] result = this.connection.ye(s, omega, beta);
                return result;
            }

            public ColumnMetadata[] yN(string s, string omega, string beta)
            {
                ColumnMetadata[] result = this.connection.yN(s, omega, beta);
                return result;
            }

            public ModuleDescriptor[] yU(string s, string omega, string beta)
            {
                ModuleDescriptor[] result = this.connection.yU(s, omega, beta);
                return result;
            }

            public ScanSettings[] yz(string s, string omega, string beta)
            {
                ScanSettings[] result = this.connection.yz(s, omega, beta);
                return result;
            }

            /// <summary>
            /// MetadataCache always answers "Disable" without asking the connection; every other
            /// key is passed through.
            /// </summary>
            public object HD(SettingKey c)
            {
                object result;

                if (c != SettingKey.MetadataCache)
                    result = connection.HD(c);
                else
                    result = "Disable";

                return result;
            }

            public EvaluationContext KI()
            {
                EvaluationContext result = connection.KI();
                return result;
            }

            /// <summary>
            /// Ignores the connection and returns Configuration.u(Configuration.i) on every call.
            /// </summary>
            public Configuration Kl()
            {
                Configuration result = Configuration.u(Configuration.i);
                return result;
            }

            public Session Kr()
            {
                Session result = this.connection.Kr();
                return result;
            }

            public void Hc(FunctionDefinition definition)
            {
                this.connection.Hc(definition);
            }

            /// <summary>
            /// A null node gets the whole function table; any other node gets functions.q(node).
            /// </summary>
            public Lookup HQ(IQueryNode node)
            {
                Lookup result;

                if (node == null)
                    result = functions;
                else
                    result = functions.q(node);

                return result;
            }

            public IScopeProvider KV()
            {
                IScopeProvider result = this.connection.KV();
                return result;
            }

            public ExtraProperties KG()
            {
                ExtraProperties result = this.connection.KG();
                return result;
            }

            public ILogSink HQ()
            {
                ILogSink result = connection.HQ();
                return result;
            }

            public object Hz(System.Type t)
            {
                object result = connection.Hz(t);
                return result;
            }

            public void Tl(string s, int i, string s2, string s3)
            {
                this.connection.Tl(s, i, s2, s3);
            }

            public void KP()
            {
                this.connection.KP();
            }

            public void Vj(string s, string omega, string beta)
            {
                this.connection.Vj(s, omega, beta);
            }

            public SynchronizedTable<string, ColumnCollection2> Kj(IQueryNode node)
            {
                SynchronizedTable<string, ColumnCollection2> result = this.connection.Kj(node);
                return result;
            }

            public ConnectionEvents KH()
            {
                ConnectionEvents result = this.connection.KH();
                return result;
            }

            public uint KK()
            {
                uint result = this.connection.KK();
                return result;
            }

            public DataConnection Ko()
            {
                DataConnection result = this.connection.Ko();
                return result;
            }

            public void Km()
            {
                this.connection.Km();
            }

            public Diagnostics2 Ks()
            {
                Diagnostics2 result = this.connection.Ks();
                return result;
            }

            public TypedList<string> KA(string alpha)
            {
                TypedList<string> result = connection.KA(alpha);
                return result;
            }

            /// <summary>
            /// Called from CreateDataAccess each time a provider is built; a later call overwrites
            /// the earlier provider.
            /// </summary>
            internal void SetDataAccess(BaseProvider access)
            {
                this.dataAccess = access;
            }

            public void VN(string s, int i)
            {
                this.connection.VN(s, i);
            }

            public void VU(Exception e, int i)
            {
                this.connection.VU(e, i);
            }

            private DataConnection connection;
            private Fcw functions;
            private BaseProvider dataAccess;
        }

        /// <summary>
        /// Function _EF_DATA_TYPE_ maps an integer type code to a type name. When g rejects the
        /// argument the result is "varchar". Otherwise the code from n.lP, called with 16 as its
        /// second argument, picks the name. Example: 11 gives "int" and 12 gives "bigint"; codes
        /// not listed also give "varchar".
        /// </summary>
        public sealed class DataTypeNameFunction : FunctionBase
        {
            public DataTypeNameFunction()
                : base("_EF_DATA_TYPE_", 16, 1, 1)
            {
            }

            public override object Go(EvaluationContextBase context, object[] args)
            {
                L(args);

                int typeCode;
                object result;

                if (!this.g(args[0]))
                {
                    result = "varchar";
                }
                else
                {
                    typeCode = FunctionBase.n.lP(args[0], 16);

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
                        case 2:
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
        /// Function _EF_GET_SCALE_ returns 0 when g rejects the argument. Otherwise it returns
        /// SchemaHelper.GetTimeScale of the code from n.lP, called with 0 as its second argument.
        /// </summary>
        public sealed class ScaleFunction : FunctionBase
        {
            public ScaleFunction()
                : base("_EF_GET_SCALE_", 11, 1, 1)
            {
            }

            public override object Go(EvaluationContextBase context, object[] args)
            {
                L(args);

                int typeCode;
                object result;

                if (!this.g(args[0]))
                {
                    result = 0;
                }
                else
                {
                    typeCode = FunctionBase.n.lP(args[0], 0);
                    result = SchemaHelper.GetTimeScale(typeCode);
                }

                return result;
            }
        }
    }
}
