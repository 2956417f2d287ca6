/*
 * Serves read-only metadata tables through SQL. DSP takes a parsed statement, requires it to be a
 * SELECT, finds the referenced table by name and returns a DiG reader over the rows that table
 * builds. Table objects come from one shared DSL, which maps each known name to a DSW subclass,
 * hands it the provider's DSG settings and then calls Hr to build its column descriptors. DSP
 * caches each table per provider instance under a lock, so later queries reuse the same object and
 * its columns. DSW supplies descriptor helpers, configured custom columns and helpers that pull
 * filter values from the SELECT's conditions or from parameters, and DSf and DSJ are two concrete
 * tables that fill rows from the connection.
 */
using System;
using System.Threading;
namespace dxo220r
{
    internal sealed class DSY
    {
        public static long o = 0L;

        public static long C = 4294967295L;

        public static long f = 1L;
    }

    /// <summary>
    /// Adds nothing to BL beyond its type: the constructor forwards state and message unchanged.
    /// </summary>
    internal sealed class DSu : BL
    {
        public DSu(string state, string message) : base(state, message)
        {
        }
    }

    /// <summary>
    /// Plain holder of eight public flags, each false until its user sets it.
    /// </summary>
    internal class DSk
    {
        public bool h;

        public bool o;

        public bool E;

        public bool y;

        public bool U;

        public bool K;

        public bool M;

        public bool N;
    }

    internal class DSM
    {
    }

    /// <summary>
    /// Metadata provider bound to one connection: fP is the query path, GetTable keeps the
    /// per-instance table cache, and settings mirror two properties read from the connection.
    /// </summary>
    internal class DSP : LO, DhY
    {
        /// <summary>
        /// Lazily creates the one DSL shared by every DSP. The unlocked check skips locking once
        /// the factory exists, the second check under factoryLock stops two racing threads from
        /// each creating one, and finally releases the lock only if Monitor.Enter actually took it.
        /// </summary>
        private static DSL GetFactory()
        {
            bool lockTaken;
            DSL result;
            if (DSP.factory != null)
            {
                result = DSP.factory;
            }
            else
            {
                lockTaken = false;
                try
                {
                    Monitor.Enter(DSP.factoryLock, ref lockTaken);
                    if (DSP.factory == null)
                    {
                        DSP.factory = new DSL();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(DSP.factoryLock);
                    }
                }
                result = DSP.factory;
            }
            return result;
        }

        /// <summary>
        /// When source is an un it is stored through an "as LX" cast, which leaves connection null
        /// if source is an un but not an LX, and its properties are read into settings; any other
        /// source leaves connection null and both flags at their default false.
        /// </summary>
        public DSP(uB source) : base(source, null)
        {
            bool flag = !(source is un);
            if (!flag)
            {
                this.connection = (source as LX);
                this.ApplySettings(source as un);
            }
        }

        /// <summary>
        /// A source that is not an LX keeps the previous connection, yet ApplySettings still runs
        /// and re-reads the flags from whatever connection is stored; with none stored both flags
        /// reset to false. Cached tables keep the column descriptors they built when created.
        /// </summary>
        public void Vf(uB source)
        {
            bool flag = !(source is LX);
            if (!flag)
            {
                this.connection = (source as LX);
            }
            this.ApplySettings(this.connection);
        }

        /// <summary>
        /// Returns a new DOP built from the statement on every call.
        /// </summary>
        public DhM SD(DqT statement)
        {
            DhM result = new DOP(statement);
            return result;
        }

        /// <summary>
        /// Ignores the statement and returns a new DhP built from DqO.Y.
        /// </summary>
        public DhM Sl(DqT statement)
        {
            DhM result = new DhP(DqO.Y);
            return result;
        }

        public uB SS()
        {
            uB result = this.connection;
            return result;
        }

        /// <summary>
        /// Returns the named table's column descriptors as given by its c, creating and caching the
        /// table on first use; custom columns follow the fixed ones.
        /// </summary>
        public override DAO[] I(string catalog, string schema, string tableName)
        {
            DSW table = this.GetTable(catalog, schema, tableName, this.settings);
            DAO[] result = table.c();
            return result;
        }

        /// <summary>
        /// Uses the command from awc when that field is set and returns one; no awc, or a null from
        /// it, falls back to a new uq over this provider's connection and the statement.
        /// </summary>
        public override uA fZ(DqT statement)
        {
            uA result = null;
            bool flag = this.awc != null;
            if (flag)
            {
                result = this.awc.fZ(statement);
            }
            flag = (result == null);
            if (flag)
            {
                result = new uq(this.connection, statement);
            }
            return result;
        }

        /// <summary>
        /// Copies two boolean properties into settings, each defaulting to false when absent. Every
        /// table this provider creates holds this same DSG instance, so later field changes reach
        /// cached tables, but names already built into their descriptors by Hr are not rebuilt.
        /// </summary>
        private void ApplySettings(un properties)
        {
            bool flag = properties != null;
            if (flag)
            {
                this.settings.i = properties.uf("ReportMetadataExceptions", false);
                this.settings.X = properties.uf("UpperCaseIdentifiers", false);
            }
            else
            {
                // A null property source resets both flags instead of keeping earlier values.
                this.settings.i = false;
                this.settings.X = false;
            }
        }

        /// <summary>
        /// Parses the command text, rejects anything whose parsed.Q() is null, builds an alias map
        /// from the table alias to the table's columns, then returns a DiG reader with either no
        /// rows or the rows the table's uq computes from the select and parameters.
        /// </summary>
        public override TG fP(uA command, DqS parameters, int behavior)
        {
            DqT statement = command.lV();
            DPr parsed = statement.p();
            // A null parsed.Q() ends the call with error code 400 before any table is created or
            // read.
            bool flag = parsed.Q() == null;
            if (flag)
            {
                throw Lu.R(400, Aq.d("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            DPY select = parsed.Q();
            DPf table = select.CB();
            // The alias map stays empty unless the select has a table reference whose name passes
            // the nG.FR check and an alias passing the same check; the key is lower-cased, so
            // alias T is stored as "t".
            XTO<string, JA> columnsByAlias = new XTO<string, JA>();
            flag = table != null && !nG.FR(table.i());
            if (flag)
            {
                DAO[] columns = this.I(table.h(), table.X(), table.i());
                flag = !nG.FR(select.tl());
                if (flag)
                {
                    columnsByAlias.T(select.tl().ToLower(), new JA(columns));
                }
            }
            TG result;
            // With no table reference, or when fM.L accepts the behavior value, the reader gets an
            // empty row list but still receives the alias map.
            flag = fM.L(behavior) || table == null;
            if (flag)
            {
                DiG emptyReader = new DiG(this.connection, select, new DCO<XAX>());
                emptyReader.GG(columnsByAlias);
                result = emptyReader;
            }
            else
            {
                // The table's uq receives the parsed select and parameters, so any filter values
                // it applies are read from them by the table itself.
                DSW systemTable = this.GetTable(table.h(), table.X(), table.i(), this.settings);
                DCO<XAX> rows = systemTable.uq(this, select, parameters);
                DiG reader = new DiG(this.connection, select, rows);
                reader.GG(columnsByAlias);
                result = reader;
            }
            return result;
        }

        /// <summary>
        /// Returns the cached table whose name matches, or creates one through the shared factory
        /// and appends it. The first scan runs without the lock; the second repeats the search
        /// under the lock so that when two threads miss at once, the later one finds the table the
        /// earlier one added instead of creating a duplicate. catalog, schema and settings only
        /// matter when a table is created.
        /// </summary>
        private DSW GetTable(string catalog, string schema, string tableName, DSG settings)
        {
            DSW table = null;
            for (int index = 0; index < this.tableCache.Ck(); index++)
            {
                DSW candidate = this.tableCache.Ge(index);
                // Matching is on table name only; catalog and schema are ignored, so one instance
                // serves every catalog and schema of this provider, with this provider's settings.
                if (candidate != null && nG.FI(candidate.a, tableName))
                {
                    table = candidate;
                    break;
                }
            }
            // The list itself is the lock object, and cache keeps that reference so Exit releases
            // the same object Enter locked.
            DCO<DSW> cache = null;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(cache = this.tableCache, ref lockTaken);
                for (int index = 0; index < this.tableCache.Ck(); index++)
                {
                    DSW candidate = this.tableCache.Ge(index);
                    if (candidate != null && nG.FI(candidate.a, tableName))
                    {
                        table = candidate;
                        break;
                    }
                }
                // Creation and Add both happen inside the lock; if the factory throws, finally
                // still releases the lock and nothing is added.
                if (table == null)
                {
                    table = DSP.GetFactory().W(catalog, schema, tableName, settings);
                    this.tableCache.Add(table);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(cache);
                }
            }
            return table;
        }

        /// <summary>
        /// Static, so one DSL serves every provider; it is only assigned inside GetFactory.
        /// </summary>
        private static DSL factory;

        /// <summary>
        /// Set by the constructor or Vf; fZ and fP pass it on, and concrete tables reach it through
        /// SS.
        /// </summary>
        private LX connection;

        /// <summary>
        /// Owned by this provider and passed by reference to every table it creates.
        /// </summary>
        private DSG settings = new DSG();

        /// <summary>
        /// Guards creation of factory only; table lookups lock on tableCache instead.
        /// </summary>
        private static object factoryLock = new object();

        /// <summary>
        /// Private, and only GetTable adds to it; it is also the lock object for that method.
        /// </summary>
        private DCO<DSW> tableCache = new DCO<DSW>();
    }

    /// <summary>
    /// Stateless factory whose W picks the DSW subclass for a table name and prepares it.
    /// </summary>
    internal sealed class DSL
    {
        /// <summary>
        /// Tests tableName against each known name in turn through nG.FI and constructs the
        /// matching subclass; both sys_connection_properties and sys_connection_props yield a DOO.
        /// An unmatched name throws BL with an empty state and a message naming the table.
        /// </summary>
        public DSW W(string catalog, string schema, string tableName, DSG settings)
        {
            bool flag = nG.FI("sys_catalogs", tableName);
            DSW systemTable;
            if (flag)
            {
                systemTable = new DSf();
            }
            else
            {
                flag = nG.FI("sys_schemas", tableName);
                if (flag)
                {
                    systemTable = new DSJ();
                }
                else
                {
                    flag = nG.FI("sys_tables", tableName);
                    if (flag)
                    {
                        systemTable = new DSq();
                    }
                    else
                    {
                        flag = nG.FI("sys_procedures", tableName);
                        if (flag)
                        {
                            systemTable = new DSv();
                        }
                        else
                        {
                            flag = nG.FI("sys_tablecolumns", tableName);
                            if (flag)
                            {
                                systemTable = new DSE();
                            }
                            else
                            {
                                flag = nG.FI("sys_keycolumns", tableName);
                                if (flag)
                                {
                                    systemTable = new DSz();
                                }
                                else
                                {
                                    flag = nG.FI("sys_primarykeys", tableName);
                                    if (flag)
                                    {
                                        systemTable = new DOh();
                                    }
                                    else
                                    {
                                        flag = nG.FI("sys_foreignkeys", tableName);
                                        if (flag)
                                        {
                                            systemTable = new DOD();
                                        }
                                        else
                                        {
                                            flag = nG.FI("sys_procedureparameters", tableName);
                                            if (flag)
                                            {
                                                systemTable = new DOX();
                                            }
                                            else
                                            {
                                                flag = nG.FI("sys_indexes", tableName);
                                                if (flag)
                                                {
                                                    systemTable = new DOS();
                                                }
                                                else
                                                {
                                                    flag = (nG.FI("sys_connection_properties", tableName) || nG.FI("sys_connection_props", tableName));
                                                    if (flag)
                                                    {
                                                        systemTable = new DOO();
                                                    }
                                                    else
                                                    {
                                                        flag = nG.FI("sys_tableTypes", tableName);
                                                        if (flag)
                                                        {
                                                            systemTable = new DOB();
                                                        }
                                                        else
                                                        {
                                                            flag = nG.FI("sys_sqlinfo", tableName);
                                                            if (flag)
                                                            {
                                                                systemTable = new DOr();
                                                            }
                                                            else
                                                            {
                                                                flag = nG.FI("sys_querystats", tableName);
                                                                if (flag)
                                                                {
                                                                    systemTable = new DOn();
                                                                }
                                                                else
                                                                {
                                                                    flag = nG.FI("sys_syncstatus", tableName);
                                                                    if (flag)
                                                                    {
                                                                        systemTable = new DOi();
                                                                    }
                                                                    else
                                                                    {
                                                                        flag = nG.FI("sys_identity", tableName);
                                                                        if (flag)
                                                                        {
                                                                            systemTable = new DOT();
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = nG.FI("sys_options", tableName);
                                                                            if (flag)
                                                                            {
                                                                                systemTable = new DOC();
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = nG.FI("sys_information", tableName);
                                                                                if (flag)
                                                                                {
                                                                                    systemTable = new DOY();
                                                                                }
                                                                                else
                                                                                {
                                                                                    flag = nG.FI("sys_schema_files", tableName);
                                                                                    if (flag)
                                                                                    {
                                                                                        systemTable = new DOu();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        flag = nG.FI("sys_connection_hierarchy", tableName);
                                                                                        if (flag)
                                                                                        {
                                                                                            systemTable = new DOk();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            string msgState = "";
                                                                                            string format = "The table [{0}] does not exist.";
                                                                                            object[] array = new object[1];
                                                                                            array[0] = tableName;
                                                                                            throw new BL(msgState, Aq.d(format, array));
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Settings must be set before Hr, because Hr builds descriptors that read bhw.X and
            // custom columns that receive bhw; in the other order the table would build everything
            // from its own default DSG.
            systemTable.Sq(settings);
            systemTable.Hr();
            return systemTable;
        }
    }

    /// <summary>
    /// Per-provider flags: i is set from ReportMetadataExceptions and X from UpperCaseIdentifiers;
    /// when X is true the DSW descriptor helpers pass every catalog, schema, table and column name
    /// through nG.FW.
    /// </summary>
    internal sealed class DSG
    {
        public bool i = false;

        public bool X = false;
    }

    /// <summary>
    /// A subclass sets bht, bhu and x in its Hr override and then calls base.Hr; its uq builds rows
    /// of x.Length values where the first bht slots are its fixed columns and the rest are custom
    /// columns filled by PZ.
    /// </summary>
    internal abstract class DSW
    {
        /// <summary>
        /// Table name fixed at construction; GetTable matches cached tables on it and the
        /// descriptor helpers use it as the table name.
        /// </summary>
        public readonly string a;
        /// <summary>
        /// All column descriptors: fixed ones at 0 to bht-1, custom ones from bht on.
        /// </summary>
        protected internal DAO[] x;
        /// <summary>
        /// Count of fixed columns, which is also the ordinal of the first custom column.
        /// </summary>
        protected internal int bht;
        /// <summary>
        /// Custom column definitions in ordinal order; must be non-null before base Hr runs, since
        /// it reads their Length.
        /// </summary>
        protected internal DOM[] bhu;
        /// <summary>
        /// Lower-cased column name to ordinal, built by SZ at the end of Hr and attached to every
        /// row record.
        /// </summary>
        protected internal Xvu bhv;

        /// <summary>
        /// Starts as a private default DSG and is replaced by the provider's instance through Sq.
        /// </summary>
        protected internal DSG bhw;

        /// <summary>
        /// Builds this table's rows for one query from the select's conditions and the parameters.
        /// </summary>
        public abstract DCO<XAX> uq(iO connection, DPY select, DqS parameters);

        protected internal DSW(string name)
        {
            this.a = name;
            this.bhw = new DSG();
        }

        /// <summary>
        /// Returns the x array itself, not a copy.
        /// </summary>
        public virtual DAO[] c()
        {
            DAO[] result = this.x;
            return result;
        }

        public void Sq(DSG settings)
        {
            this.bhw = settings;
        }

        /// <summary>
        /// Fills the custom column slots and then builds the name index. Example: with bht 1 and
        /// two custom definitions x has length 3, and the loop sets x[1] and x[2] from bhu[0] and
        /// bhu[1], each given its ordinal and this table's name. Fixed columns must already be
        /// placed, because SZ calls tI on every entry of x.
        /// </summary>
        public virtual void Hr()
        {
            int offset = this.bht;
            for (int i = 0; i < this.bhu.Length; i++)
            {
                this.x[offset + i] = this.bhu[i].d(offset + i, this.a);
            }
            this.bhv = this.SZ(this.x);
        }

        /// <summary>
        /// Reads custom column definitions for the key property through STS.S.b; a null result
        /// gives an empty array. Each entry must contain '=', split at its first one: for "Region =
        /// EU" the separator is index 7, so XvA.U gets the entry with 0 and 7 and XvA.a gets it
        /// with 8, and both results are trimmed. One entry without '=' fails the whole call with a
        /// BL whose state is ParseReference.
        /// </summary>
        protected internal DOM[] SI(DAu property)
        {
            string[] definitions = STS.S.b(property);
            bool flag = definitions == null;
            DOM[] result;
            if (flag)
            {
                result = new DOM[0];
            }
            else
            {
                DOM[] customColumns = new DOM[definitions.Length];
                for (int i = 0; i < definitions.Length; i++)
                {
                    string definition = definitions[i];
                    int separator = definition.IndexOf('=');
                    flag = (separator > -1);
                    if (flag)
                    {
                        string columnName = XvA.U(definition, 0, separator).Trim();
                        string columnValue = XvA.a(definition, separator + 1).Trim();
                        customColumns[i] = new DOM(columnName, columnValue);
                        // Each custom column receives the table's settings, one reason Sq has to
                        // precede Hr.
                        customColumns[i].d(this.bhw);
                    }
                    else
                    {
                        throw new BL("ParseReference", Aq.d("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                    }
                }
                result = customColumns;
            }
            return result;
        }

        /// <summary>
        /// Writes custom column values into row starting at ordinal bht: with a source each value
        /// is source.Hn(column.J), with a null source the column's J itself is written. A null bhu
        /// leaves the row untouched.
        /// </summary>
        protected internal void PZ(XvO row, DAX source)
        {
            bool flag = this.bhu != null;
            if (flag)
            {
                int offset = this.bht;
                for (int i = 0; i < this.bhu.Length; i++)
                {
                    DOM column = this.bhu[i];
                    flag = (source != null);
                    if (flag)
                    {
                        row.Gm(offset + i, source.Hn(column.J));
                    }
                    else
                    {
                        row.Gm(offset + i, column.J);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a descriptor with type code 16, length given for both size arguments, and the
        /// IsPseudoColumn=true attribute pair. This and every helper below pass the same fixed
        /// catalog and schema strings plus this table's name, all routed through nG.FW when bhw.X
        /// is set, so they depend on Sq having run first.
        /// </summary>
        protected internal DAO E(int ordinal, string columnName, int length)
        {
            DCO<string> attributes = new DCO<string>(2);
            attributes.Add("IsPseudoColumn");
            attributes.Add("true");
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 16, 0, length, length, 0, false, false, false, true, true, false, false, null, null, attributes);
            return result;
        }

        /// <summary>
        /// Same descriptor as E but without attributes; every fixed text column of the tables in
        /// this code is built with it.
        /// </summary>
        protected internal DAO U(int ordinal, string columnName, int length)
        {
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 16, 0, length, length, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        /// <summary>
        /// Descriptor with type code 11 and size arguments 4 and 10.
        /// </summary>
        protected internal DAO Dx(int ordinal, string columnName)
        {
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        /// <summary>
        /// Descriptor with type code 10 and size arguments 2 and 5.
        /// </summary>
        protected internal DAO Df(int ordinal, string columnName)
        {
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        /// <summary>
        /// Descriptor with type code 12 and size arguments 8 and 19.
        /// </summary>
        protected internal DAO Du(int ordinal, string columnName)
        {
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        /// <summary>
        /// Shortcut for d without the pseudo-column attribute.
        /// </summary>
        protected internal DAO DP(int ordinal, string columnName)
        {
            DAO result = this.d(ordinal, columnName, false);
            return result;
        }

        /// <summary>
        /// Descriptor with type code 3 and size arguments 1 and 1; pseudoColumn adds the
        /// IsPseudoColumn=true pair, otherwise attributes stay null.
        /// </summary>
        protected internal DAO d(int ordinal, string columnName, bool pseudoColumn)
        {
            DCO<string> attributes = null;
            bool flag = pseudoColumn;
            if (flag)
            {
                attributes = new DCO<string>();
                attributes.Add("IsPseudoColumn");
                attributes.Add("true");
            }
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, attributes);
            return result;
        }

        /// <summary>
        /// Descriptor with type code 6, size arguments 8 and 0, and 7 in the following argument.
        /// </summary>
        protected internal DAO DD(int ordinal, string columnName)
        {
            DAO result = new DAq(ordinal, this.bhw.X ? nG.FW("EvdeFen") : "EvdeFen", this.bhw.X ? nG.FW("Xero") : "Xero", this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(this.a) : this.a, this.bhw.X ? nG.FW(columnName) : columnName, this.bhw.X ? nG.FW(columnName) : columnName, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        /// <summary>
        /// Maps each column's tI() lower-cased to its index in columns, so "CatalogName" at 0
        /// becomes "catalogname" to 0.
        /// </summary>
        protected internal Xvu SZ(DAO[] columns)
        {
            Xvu index = new Xvu();
            for (int i = 0; i < columns.Length; i++)
            {
                index.F(columns[i].tI().ToLower(), i);
            }
            return index;
        }

        /// <summary>
        /// Builds a filter pair for columnName: q is the pattern-mode value from fn, and when there
        /// is none F is the exact-match value from o. When q exists, nG.yd processes it with
        /// wildcardChars and '\\', and nG.BE judges the result together with the unescaped buffer:
        /// true leaves F null, false sets F to the buffer's text.
        /// </summary>
        protected internal DSW.fE s(DPY select, string columnName, DqS parameters)
        {
            DSW.fE filter = new DSW.fE();
            filter.q = this.fn(select, columnName, parameters, true);
            Xvz unescaped = new Xvz();
            bool flag = filter.q == null;
            if (flag)
            {
                filter.F = this.o(select, columnName, parameters);
            }
            else
            {
                bool isPattern = nG.BE(nG.yd(filter.q, DSW.wildcardChars, '\\'), unescaped);
                if (isPattern)
                {
                    filter.F = null;
                }
                else
                {
                    filter.F = unescaped.ToString();
                }
            }
            return filter;
        }

        /// <summary>
        /// Exact-mode lookup: fn with pattern false.
        /// </summary>
        protected internal string o(DPY select, string columnName, DqS parameters)
        {
            string result = this.fn(select, columnName, parameters, false);
            return result;
        }

        /// <summary>
        /// If columnName matches, per XvA.T, either o() or d() of a selected column, that column's
        /// d() is searched first and its o() second; otherwise columnName is used for both.
        /// Example: a select column with d() "CatalogName" and o() "cat" makes fn("cat") look for
        /// "CatalogName" and, if that gives null, for "cat".
        /// </summary>
        protected internal string fn(DPY select, string columnName, DqS parameters, bool pattern)
        {
            string name = columnName;
            string alias = columnName;
            DkO<Dkn> enumerator = select.Cj().b();
            try
            {
                while (enumerator.MoveNext())
                {
                    Dkn column = enumerator.Current;
                    bool flag = XvA.T(columnName, column.o()) || XvA.T(columnName, column.d());
                    if (flag)
                    {
                        name = column.d();
                        alias = column.o();
                        break;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even when a comparison or accessor throws during the
                // scan.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            string value = this.fk(select, name, parameters, pattern);
            // The second lookup runs only when the first gave null and XvA.T reports name and
            // alias as different.
            bool found = (value != null || XvA.T(name, alias));
            string result;
            if (found)
            {
                result = value;
            }
            else
            {
                result = this.fk(select, alias, parameters, pattern);
            }
            return result;
        }

        /// <summary>
        /// Multi-value form of fk over every expression Gn.T finds for columnName; none found gives
        /// null, not an empty array. Expressions DWO.M accepts are resolved by parameter name, a
        /// missing one failing with error 400; the rest are read as literals, and a literal whose
        /// tY() is DLi.Ci becomes a null entry.
        /// </summary>
        protected internal string[] i(DPY select, string columnName, DqS parameters)
        {
            Dkr[] expressions = Gn.T(select.Cq(), columnName);
            bool flag = expressions == null || expressions.Length == 0;
            string[] result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string[] values = new string[expressions.Length];
                for (int i = 0; i < expressions.Length; i++)
                {
                    bool isParameter = DWO.M(expressions[i]);
                    if (isParameter)
                    {
                        DqX parameter = Gn.L(parameters, ((DLn)expressions[i]).E());
                        if (parameter == null)
                        {
                            int dbmsErrorCode = 400;
                            string format = "Parameter {0} was not found in the parameter collection.";
                            object[] formatArgs = new object[1];
                            formatArgs[0] = ((DLn)expressions[i]).E();
                            throw Lu.R(dbmsErrorCode, Aq.d(format, formatArgs));
                        }
                        values[i] = parameter.U();
                    }
                    else
                    {
                        DLr literal = expressions[i].tP();
                        bool isNull = literal.tY() == DLi.Ci;
                        if (isNull)
                        {
                            values[i] = null;
                        }
                        else
                        {
                            values[i] = literal.L(null);
                        }
                    }
                }
                result = values;
            }
            return result;
        }

        /// <summary>
        /// Translates one set of integer type codes into another; unlisted codes, 13 and 16 all
        /// give 12. Example: Gx(5) returns 91, while Gx(4) falls to the default 12.
        /// </summary>
        protected internal int Gx(int dataType)
        {
            int result;
            switch (dataType)
            {
                case 1:
                    result = -3;
                    break;
                case 2:
                    result = -6;
                    break;
                case 3:
                    result = -7;
                    break;
                case 5:
                    result = 91;
                    break;
                case 6:
                    result = 93;
                    break;
                case 7:
                    result = 3;
                    break;
                case 8:
                    result = 8;
                    break;
                case 9:
                    result = -11;
                    break;
                case 10:
                    result = 5;
                    break;
                case 11:
                    result = 4;
                    break;
                case 12:
                    result = -5;
                    break;
                case 13:
                    result = 12;
                    break;
                case 15:
                    result = 7;
                    break;
                case 16:
                    result = 12;
                    break;
                case 17:
                    result = 92;
                    break;
                case 21:
                    result = 2;
                    break;
                default:
                    result = 12;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Finds one expression for columnName through Gn.p, passing the pattern flag on; none
        /// gives null. A parameter reference returns its U() value and fails with error 400 if the
        /// name is missing; a literal returns L(null), or null when its tY() is DLi.Ci.
        /// </summary>
        private string fk(DPY select, string columnName, DqS parameters, bool pattern)
        {
            Dkr expression = Gn.p(select.Cq(), columnName, pattern);
            bool flag = expression == null;
            string result;
            if (flag)
            {
                result = null;
            }
            else
            {
                bool isParameter = DWO.M(expression);
                if (isParameter)
                {
                    DqX parameter = Gn.L(parameters, ((DLn)expression).E());
                    if (parameter == null)
                    {
                        int dbmsErrorCode = 400;
                        string format = "Parameter {0} was not found in the parameter collection.";
                        object[] formatArgs = new object[1];
                        formatArgs[0] = ((DLn)expression).E();
                        throw Lu.R(dbmsErrorCode, Aq.d(format, formatArgs));
                    }
                    result = parameter.U();
                }
                else
                {
                    DLr literal = expression.tP();
                    bool isNull = (literal.tY() == DLi.Ci);
                    if (isNull)
                    {
                        result = null;
                    }
                    else
                    {
                        result = literal.L(null);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Characters handed to nG.yd together with '\\' as the escape in s.
        /// </summary>
        private static char[] wildcardChars = new char[]
        {
            '%',
            '_',
            '^',
            '[',
            ']',
            '\\'
        };

        /// <summary>
        /// Result of s: q holds the pattern-mode value or null, and F the exact-match value, null
        /// whenever q was found and judged a pattern.
        /// </summary>
        internal sealed class fE
        {
            public fE()
            {
            }

            public string q;

            public string F;
        }
    }

    /// <summary>
    /// sys_catalogs: one fixed CatalogName column at ordinal o, followed by custom columns
    /// configured under (DAu)29.
    /// </summary>
    internal sealed class DSf : DSW
    {
        public DSf() : base("sys_catalogs")
        {
        }

        /// <summary>
        /// bht and bhu are set before x is allocated, since its length is their sum; two custom
        /// columns give length 3.
        /// </summary>
        public override void Hr()
        {
            this.bht = 1;
            this.bhu = this.SI((DAu)29);
            this.x = new DAO[this.bht + this.bhu.Length];
            this.x[DSf.o] = this.U(DSf.o, "CatalogName", 255);
            base.Hr();
        }

        /// <summary>
        /// Lists every catalog the connection reports, without reading select or parameters.
        /// connection must be a DSP whose SS returns an LX; a failed cast or catalog call is
        /// rethrown as BL with the table name as state and the original as inner exception. A null
        /// catalog array gives no rows.
        /// </summary>
        public override DCO<XAX> uq(iO connection, DPY select, DqS parameters)
        {
            DAS[] catalogs;
            try
            {
                catalogs = ((LX)((DSP)connection).SS()).DD();
            }
            catch (Exception ex)
            {
                throw new BL(this.a, nG.BE(ex), ex);
            }
            DCO<XAX> rows = new DCO<XAX>();
            bool flag = catalogs != null;
            if (flag)
            {
                for (int i = 0; i < catalogs.Length; i++)
                {
                    DAS catalog = catalogs[i];
                    // Each row is created for the full column count, fixed plus custom, before any
                    // slot is set.
                    XvO row = new XvO(this.x.Length);
                    row.nZ(this.x.Length);
                    row.Gm(DSf.o, catalog.K());
                    this.PZ(row, catalog);
                    // Every row carries the shared name index bhv, so all rows of this table
                    // resolve column names the same way.
                    XAX record = new XAS(new XfM("", new XAh(false, this.bhv, row, null)), true);
                    rows.Add(record);
                }
            }
            return rows;
        }

        public static readonly int o = 0;
    }

    /// <summary>
    /// sys_schemas: fixed CatalogName at 0 and SchemaName at 1 with no custom columns, so base Hr
    /// only builds the name index.
    /// </summary>
    internal sealed class DSJ : DSW
    {
        public DSJ() : base("sys_schemas")
        {
        }

        public override void Hr()
        {
            this.bht = 2;
            this.bhu = new DOM[0];
            base.x = new DAO[this.bht + this.bhu.Length];
            base.x[DSJ.x] = this.U(DSJ.x, "CatalogName", 255);
            base.x[DSJ.f] = this.U(DSJ.f, "SchemaName", 255);
            base.Hr();
        }

        /// <summary>
        /// Passes the CatalogName exact-match value, or null when the select gives none, to Pw.
        /// Errors while reading that value or listing schemas are rethrown as BL carrying the table
        /// name.
        /// </summary>
        public override DCO<XAX> uq(iO connection, DPY select, DqS parameters)
        {
            DqB[] schemas;
            string catalog;
            try
            {
                catalog = this.o(select, "CatalogName", parameters);
                schemas = ((LX)((DSP)connection).SS()).Pw(catalog);
            }
            catch (Exception ex)
            {
                throw new BL(this.a, nG.BE(ex), ex);
            }
            DCO<XAX> rows = new DCO<XAX>();
            bool flag = schemas != null;
            if (flag)
            {
                for (int i = 0; i < schemas.Length; i++)
                {
                    DqB schema = schemas[i];
                    XvO row = new XvO(base.x.Length);
                    row.nZ(base.x.Length);
                    row.Gm(DSJ.x, schema.tB());
                    row.Gm(DSJ.f, schema.tj());
                    // bhu is empty for this table, so PZ writes nothing.
                    this.PZ(row, schema);
                    XAX record = new XAS(new XfM("", new XAh(false, this.bhv, row, null)), true);
                    rows.Add(record);
                }
            }
            return rows;
        }

        public static readonly int x = 0;

        public static readonly int f = 1;
    }
}
