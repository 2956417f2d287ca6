/*
 * Exposes a database file as a data provider connection, serving table, view, key, index and
 * column metadata. The constructor builds type settings and a logger from the connection
 * properties, then copies the data source into a local property map and fails if it is absent.
 * Each metadata method first calls h(false) to get the shared database handle, which is opened
 * lazily from that data source and reused until P() closes it. Foreign keys, primary keys and
 * indexes are flattened into one row per column, and column lists are cached per upper-cased table
 * name.
 */
using System;
using System.Data.Common;
using System.Globalization;

namespace dcp220h
{
    internal class WLh : Wvf
    {
        // -- Fields -------------------------------------------------------------

        private XoL connectionProperties;
        private WLP provider;
        private string lastError;
        private XIU logger;
        private XIP typeSettings;

        /// <summary>
        /// Upper-cased keys copied from the connection; LoadProperties only ever stores DATASOURCE
        /// here.
        /// </summary>
        private bPf<string, string> properties = new bPf<string, string>();
        /// <summary>
        /// The open database handle, created on demand by OpenDatabase, shared by every metadata
        /// method and reset to null by P().
        /// </summary>
        private Whf database = null;
        /// <summary>
        /// Column arrays keyed by upper-cased table name, filled by v and never cleared in this
        /// class.
        /// </summary>
        private bPf<string, tgK[]> columnCache = new bPf<string, tgK[]>();

        // -- Constructors -------------------------------------------------------

        public WLh(XoL connection, WLP queryProvider)
        {
            // InitializeLogging and LoadProperties below read connectionProperties, so it must be
            // assigned before they run.
            connectionProperties = connection;
            provider = queryProvider;
            this.InitializeSettings(connection);
            InitializeLogging();
            // Runs last and throws when no DATASOURCE property exists, so a connection without a
            // data source cannot be constructed.
            this.LoadProperties();
        }

        // -- helpers------------------------------------------------------------

        internal Whf h(bool force)
        {
            // Returns the shared database handle, opening it if needed. When force is set and the
            // open handle reports cEJ(), the handle is closed and an exception is raised with the
            // last recorded error. A WPs raised while opening is recorded in lastError and the
            // open is retried once with force set.
            Whf result;
            try
            {
                if (force && database != null && database.cEJ())
                {
                    this.P();
                    throw new System.Exception(lastError);
                }
                result = this.OpenDatabase(false);
            }
            catch (WPs ex)
            {
                lastError = ex.Message;
                result = this.OpenDatabase(true);
            }
            return result;
        }

        /// <summary>
        /// Closes the current handle if there is one; database becomes null either way, so the next
        /// OpenDatabase call opens a new one.
        /// </summary>
        internal void P()
        {
            if (database != null)
            {
                database.cEn();
            }
            database = null;
        }

        private void InitializeSettings(XoL connection)
        {
            System.Globalization.CultureInfo culture;
            // Settings are built once; a second call leaves the existing object untouched.
            if (typeSettings != null)
            {
                return;
            }
            // An XyL connection supplies its own settings object; every other connection gets a
            // new one set to the current culture plus two flags read from its properties.
            if (connection is XyL)
            {
                typeSettings = ((XyL)connection).Xf();
                return;
            }
            typeSettings = XIP.O.u();
            typeSettings.x(false);
            culture = System.Globalization.CultureInfo.CurrentCulture;
            typeSettings.nP(culture);
            typeSettings.e(GetBooleanProperty(connection, "replaceinvaliddateswithnull"));
            typeSettings.P(GetBooleanProperty(connection, "convertdatetimetogmt"));
        }

        /// <summary>
        /// Reads a property as a boolean with false as the default; any exception while reading or
        /// converting also yields false.
        /// </summary>
        private static bool GetBooleanProperty(XoL connection, string name)
        {
            try
            {
                return XJn.oW(connection.UO(name), false);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private static bool KeyEquals(string first, string second)
        {
            // Two nulls count as equal, one null never matches, and two non-null strings are
            // compared by bzJ.C.
            bool result = first == null && second == null || first != null && second != null &&
                bzJ.C(first, second);
            return result;
        }

        /// <summary>
        /// Copies only the DATASOURCE entry from the connection into properties, then calls
        /// GetDataSource so a missing data source fails here, during construction. A null
        /// connectionProperties skips both the copy and that check.
        /// </summary>
        private void LoadProperties()
        {
            tvy<string> names;
            string name;
            string value;
            if (connectionProperties != null)
            {
                names = connectionProperties.Xs();
                bzs<string> nameEnumerator = names.I();
                try
                {
                    while (nameEnumerator.MoveNext())
                    {
                        name = nameEnumerator.Current;
                        value = connectionProperties.UO(name);
                        if (KeyEquals(name, "DATASOURCE"))
                        {
                            this.properties.e("DATASOURCE", value);
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed even if reading a property throws part way
                    // through.
                    if (nameEnumerator != null)
                    {
                        ((IDisposable)nameEnumerator).Dispose();
                    }
                }
                GetDataSource();
            }
        }

        private string GetDataSource()
        {
            // Looks only at the local map, not the connection, so it depends on LoadProperties
            // having copied the value.
            string dataSource = this.properties.ContainsKey("DATASOURCE") ?
                this.properties.r("DATASOURCE") : null;
            string result;
            if (dataSource == null)
            {
                throw new System.Exception("Data source is unknown");
            }
            result = dataSource;
            return result;
        }

        private void InitializeLogging()
        {
            string logFile;
            int verbosity;
            string maxLogFileSize;
            // Runs before LoadProperties, so GetProperty falls through to the connection
            // properties for every key read here.
            if (logger != null)
            {
                return;
            }
            logFile = GetProperty("Logfile");
            // Verbosity defaults to 1 when the property is absent or cannot be read as a number.
            verbosity = XJn.oo(GetProperty("Verbosity"), 1);
            maxLogFileSize = GetProperty("maxlogfilesize");
            logger = connectionProperties.XB();
        }

        /// <summary>
        /// Writes a message at the given level, prefixed with the _userconnection property. For
        /// example, with _userconnection "main" and message "File format: X" the text is
        /// "Connection [main]: File format: X". Nothing is written when no logger exists.
        /// </summary>
        public void Jn(int level, string message)
        {
            string text;
            if (logger != null)
            {
                text = "Connection [{0}]: {1}";
                text = string.Format(text, GetProperty("_userconnection"), message);
                logger.HU(level, "", text);
            }
        }

        /// <summary>
        /// With force set, an existing handle is closed first when cEJ() is false. The handle is
        /// then created if null, passing force on to Why.L, and the file format is logged at level
        /// 2.
        /// </summary>
        private Whf OpenDatabase(bool force)
        {
            string format;
            Whf result;
            if (database != null && force && !database.cEJ())
            {
                this.P();
            }
            if (database == null)
            {
                database = Why.L(this, new bEc(GetDataSource()), force);
                if (logger != null)
                {
                    format = database.ccs().ToString();
                    this.Jn(2, "File format: " + format);
                }
            }
            // Guards against Why.L returning null so callers never receive a null handle.
            if (database == null)
            {
                throw new System.Exception(
                    "Could not open database file: " + GetDataSource());
            }
            result = database;
            return result;
        }

        /// <summary>
        /// Null or empty names yield null. Otherwise the upper-cased name is looked up in the local
        /// map first. For example, "Logfile" becomes "LOGFILE", which is not stored there, so the
        /// connection is asked for "Logfile" as written.
        /// </summary>
        private string GetProperty(string name)
        {
            string key, result;
            if (name == null || name.Length == 0)
            {
                result = null;
            }
            else
            {
                key = name.ToUpper();
                result = this.properties.ContainsKey(key) ? this.properties.r(key) :
                    connectionProperties == null ? null : connectionProperties.UO(name);
            }
            return result;
        }

        // -- Metadata -----------------------------------------------------------

        public tvy<tIE> b()
        {
            Whf db = this.h(false);
            // The IncludeMSysTables property is passed to kR and also controls whether rows are
            // flagged as system tables.
            bool includeSystemTables = XJn.oW(connectionProperties.UO("IncludeMSysTables"), false);
            tvy<tIE> tables = new tvy<tIE>();
            bzs<string[]> rowEnumerator = db.kR(includeSystemTables).I();
            try
            {
                while (rowEnumerator.MoveNext())
                {
                    string[] row = rowEnumerator.Current;
                    string name = row[0], description = row[1];
                    // Each row holds the name, description and a system marker. A row is flagged
                    // as system only when its marker matches "true" and IncludeMSysTables is off;
                    // with the property on, the flag is always false.
                    bool isSystem = XJn.ol(row[2], "true") && !includeSystemTables;
                    tables.Add(new tIE("EvdeFen", "Access", name, "TABLE", null, description, isSystem, null));
                }
            }
            finally
            {
                if (rowEnumerator != null)
                {
                    ((IDisposable)rowEnumerator).Dispose();
                }
            }
            tvy<tIE> result = tables;
            return result;
        }

        /// <summary>
        /// Reads views through a WLv reader with a wildcard filter, taking the name from field 1
        /// and the definition from field 2; the reader is released in the finally block even if
        /// reading fails.
        /// </summary>
        public tvy<tIE> M()
        {
            Whf db = this.h(false);
            XPg reader = null;
            tvy<string[]> filter;
            tvy<tIE> views;
            string name, definition;
            tvy<tIE> result;
            try
            {
                filter = new tvy<string[]>();
                string[] criteria = new string[2];
                criteria[0] = "*";
                criteria[1] = "*";
                filter.Add(criteria);
                views = new tvy<tIE>();
                reader = new WLv(db, filter);
                while (reader.Up())
                {
                    name = (string)reader.UB(1);
                    definition = (string)reader.UB(2);
                    views.Add(new tIE("EvdeFen", "Access", name, "VIEW", "Query",
                        definition, false, null));
                }
                result = views;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Um();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one row per column of each relation. When XJn.RP accepts tableName, all relations
        /// in the database are used; otherwise only those from kf for the named table, which
        /// returns an empty array if the table is missing.
        /// </summary>
        public tIs[] Y(string tableName, bool exported)
        {
            Whf db = this.h(false);
            bool filterByTable = false;
            tvy<WPX> relations;
            bool includeSystemTables;
            WPq table;
            tvy<tIs> keys;
            if (XJn.RP(tableName))
            {
                relations = db.cEO();
            }
            else
            {
                includeSystemTables = XJn.oW(connectionProperties.UO("IncludeMSysTables"), false);
                table = db.XR(tableName, includeSystemTables);
                if (table == null)
                {
                    return new tIs[0];
                }
                relations = db.kf(table);
                filterByTable = true;
            }
            if (relations == null)
            {
                return new tIs[0];
            }
            keys = new tvy<tIs>();
            bzs<WPX> relationEnumerator = relations.I();
            try
            {
                while (relationEnumerator.MoveNext())
                {
                    WPX relation = relationEnumerator.Current;
                    // Relations for which cVU() or cVX() holds produce no rows.
                    if (relation.cVU() || relation.cVX())
                    {
                        continue;
                    }
                    WPq referencingTable = relation.cVc();
                    WPq referencedTable = relation.cVH();
                    string referencedName = referencedTable.cVR();
                    string referencingName = referencingTable.cVR();
                    // With exported set, a relation is kept only if the named table is the
                    // referenced side; otherwise only if it is the referencing side.
                    if (filterByTable)
                    {
                        if (exported && !XJn.ol(referencedName, tableName))
                        {
                            continue;
                        }
                        if (!exported && !XJn.ol(referencingName, tableName))
                        {
                            continue;
                        }
                    }
                    tvy<Whq> referencingColumns = relation.cVV();
                    tvy<Whq> referencedColumns = relation.cVs();
                    // Names are derived from the table names. For example, referenced "Orders" and
                    // referencing "Lines" give "Orders_PK" and "Orders_Lines_FK".
                    string primaryKeyName = referencedName + "_PK";
                    string foreignKeyName = referencedName + "_" + referencingName + "_FK";
                    int index = 0;
                    bzs<Whq> columnEnumerator = referencingColumns.I();
                    try
                    {
                        while (columnEnumerator.MoveNext())
                        {
                            Whq referencingColumn = columnEnumerator.Current;
                            // Columns are paired by position: the n-th referencing column maps to
                            // the n-th referenced column, and the key sequence is n+1.
                            Whq referencedColumn = referencedColumns.Od(index);
                            string referencedColumnName = referencedColumn.qG();
                            string referencingColumnName = referencingColumn.qG();
                            tIs key = new tIs((short)(index + 1), "EvdeFen", "Access",
                                referencedName, referencedColumnName, "EvdeFen", "Access",
                                referencingName, referencingColumnName, primaryKeyName, foreignKeyName, 7, null);
                            index++;
                            keys.Add(key);
                        }
                    }
                    finally
                    {
                        if (columnEnumerator != null)
                        {
                            ((IDisposable)columnEnumerator).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (relationEnumerator != null)
                {
                    ((IDisposable)relationEnumerator).Dispose();
                }
            }
            return keys.I(typeof(tIs));
        }

        /// <summary>
        /// Lists primary-key columns, either for every table from b() or for the one given. Each
        /// table's columns come from v, and columns for which hh() holds get sequence numbers
        /// starting at 1. For example, two such columns in "Orders" give rows 1 and 2, both named
        /// "Orders_PK".
        /// </summary>
        public tID[] x(string tableName)
        {
            tvy<string> tableNames = new tvy<string>();
            tvy<tIE> tables = this.b();
            tvy<tID> keys;
            tgK[] columns;
            short sequence;
            string keyName;
            tID[] result;
            if (XJn.RP(tableName))
            {
                bzs<tIE> tableEnumerator = this.b().I();
                try
                {
                    while (tableEnumerator.MoveNext())
                    {
                        tableNames.Add(tableEnumerator.Current.h());
                    }
                }
                finally
                {
                    if (tableEnumerator != null)
                    {
                        ((IDisposable)tableEnumerator).Dispose();
                    }
                }
            }
            else
            {
                tableNames.Add(tableName);
            }
            keys = new tvy<tID>();
            bzs<string> nameEnumerator = tableNames.I();
            try
            {
                while (nameEnumerator.MoveNext())
                {
                    string name = nameEnumerator.Current;
                    columns = this.v(name);
                    sequence = 1;
                    keyName = name + "_PK";
                    foreach (tgK column in columns)
                    {
                        if (column.hh())
                        {
                            keys.Add(new tID(sequence, keyName, "EvdeFen", "Access", name, column.v(), null));
                            sequence++;
                        }
                    }
                }
            }
            finally
            {
                if (nameEnumerator != null)
                {
                    ((IDisposable)nameEnumerator).Dispose();
                }
            }
            result = keys.I(typeof(tID));
            return result;
        }

        /// <summary>
        /// A null tableName fails at ToUpper. Names differing only in case share one cache entry,
        /// so "orders" and "Orders" return the same array after the first call.
        /// </summary>
        public tgK[] v(string tableName)
        {
            string key = tableName.ToUpper();
            tvy<string[]> filter;
            XPg reader;
            tgK[] columns;
            if (this.columnCache.ContainsKey(key))
            {
                return this.columnCache.r(key);
            }
            filter = new tvy<string[]>();
            string[] criteria = new string[2];
            criteria[0] = "*";
            criteria[1] = "*";
            filter.Add(criteria);
            // Columns come from the query provider with a wildcard filter; the result is cached
            // without a null check, so it is stored as returned.
            reader = provider.K(tableName, filter);
            columns = reader.UA();
            this.columnCache.e(key, columns);
            return columns;
        }

        /// <summary>
        /// Returns the shared settings object itself, so a caller that changes it affects this
        /// connection too.
        /// </summary>
        public XIP e()
        {
            XIP settings = typeSettings;
            return settings;
        }

        /// <summary>
        /// Appends one row per column of each index on the table. The position restarts at 0 for
        /// each index and increases by one per column. A table that cannot be found adds nothing.
        /// </summary>
        private void AddIndexes(string tableName, Whf db, tvy<tIW> indexes)
        {
            bool includeSystemTables = XJn.oW(connectionProperties.UO("IncludeMSysTables"), false);
            WPq table = db.XR(tableName, includeSystemTables);
            tvy<Wvh> tableIndexes;
            string indexName;
            tvy<Whn> indexColumns;
            bool isPrimaryKey, isUnique;
            int position;
            string columnName;
            if (table == null)
            {
                return;
            }
            tableIndexes = table.cVA();
            if (tableIndexes != null)
            {
                bzs<Wvh> indexEnumerator = tableIndexes.I();
                try
                {
                    while (indexEnumerator.MoveNext())
                    {
                        Wvh index = indexEnumerator.Current;
                        indexName = index.ccB();
                        indexColumns = index.ccU();
                        isPrimaryKey = index.ccn();
                        isUnique = index.ccR();
                        position = 0;
                        bzs<Whn> columnEnumerator = indexColumns.I();
                        try
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                columnName = columnEnumerator.Current.ccy();
                                indexes.Add(new tIW("EvdeFen", "Access", tableName, indexName, columnName, isUnique,
                                    isPrimaryKey, 3, "A", position++, null));
                            }
                        }
                        finally
                        {
                            if (columnEnumerator != null)
                            {
                                ((IDisposable)columnEnumerator).Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (indexEnumerator != null)
                    {
                        ((IDisposable)indexEnumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Collects index rows for every table from b() when XJn.RP accepts tableName, otherwise
        /// for that table only, using one database handle for all lookups.
        /// </summary>
        public tIW[] C(string tableName)
        {
            Whf db = this.h(false);
            tvy<tIW> indexes = new tvy<tIW>();
            tIW[] result;
            if (XJn.RP(tableName))
            {
                bzs<tIE> tableEnumerator = this.b().I();
                try
                {
                    while (tableEnumerator.MoveNext())
                    {
                        this.AddIndexes(tableEnumerator.Current.h(), db, indexes);
                    }
                }
                finally
                {
                    if (tableEnumerator != null)
                    {
                        ((IDisposable)tableEnumerator).Dispose();
                    }
                }
            }
            else
            {
                this.AddIndexes(tableName, db, indexes);
            }
            result = indexes.I(typeof(tIW));
            return result;
        }
    }
}
