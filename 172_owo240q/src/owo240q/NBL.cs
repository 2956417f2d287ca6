/*
 * Wraps an inner connection and answers catalog requests for databases, schemas, tables, columns,
 * primary and foreign keys, procedures and functions. Each request builds SHOW, DESC or
 * INFORMATION_SCHEMA query text, passes it with the shared settings to NBJ.P, then filters and
 * converts the returned rows into arrays. Statement creation and execution, batching, transactions
 * and auto-commit are also handled here, and a few calls go straight to the inner connection. The
 * shared state is the settings object, a cached auto-commit flag and a batch executor that is
 * created on first use. Ag must run after the inner connection's Ag because it issues the USE
 * statements, and rO reruns Ag after clearing the session token so that failed batch calls can be
 * tried again.
 */
using System;
using System.Collections.Generic;
using evdefen.util;
using evdefen.sqllayer;
using jmmo;
using jmn5;
using uRc;
using uR0;
using uRh;
using oRs;
using oRz;
using oM2;
using oJb;
using oJf;
using oJv;
using oJq;
using oJY;
using oJS;
using oKS;
using tr;
using tC;
using qok;
using SE2;
using lTH;

namespace owo240q
{
    /// <summary>
    /// Implements kp, ka and eRQ on top of a second kp. Metadata comes from the server's own
    /// commands. Calls that are not handled here are forwarded to innerConnection.
    /// </summary>
    class NBL : kp, ka, eRQ
    {
        /// <summary>
        /// The wrapped connection. At, Ak, Ag and AC delegate to it, and so do Qg and QH for the
        /// four OAuth/SSO procedure names. Ak and Ag call it before they do their own work.
        /// </summary>
        private kp       innerConnection;
        /// <summary>
        /// Null until AH first reads the autocommit setting. After that it holds the last value
        /// read or set, so II can skip sending a statement when nothing changes.
        /// </summary>
        private bool?    autoCommit;
        /// <summary>
        /// Created on demand by QZ and QV, and dropped by Ap. While it is null, AZ returns an empty
        /// array and It, IH and IM() return 0 or null.
        /// </summary>
        private NBD      batchExecutor;
        /// <summary>
        /// Holds the connection properties, such as database, schema, warehouse, ignorecase and the
        /// _persist_ keys. Every query built here is passed to NBJ.P together with this object.
        /// </summary>
        private vc       settings;

        /// <summary>
        /// The connection argument is cast to vc. A connection of any other type throws
        /// InvalidCastException here, before any query can run.
        /// </summary>
        public NBL (ii connection, kp inner)
        {
            innerConnection = inner;
            settings = (vc) connection;
        }

        /// <summary>
        /// Returns the wrapped connection unchanged. Callers can use it to reach it directly.
        /// </summary>
        public kp Ar ()
        {
            kp result = innerConnection;
            return result;
        }

        /// <summary>
        /// Passes the request to the wrapped connection and adds nothing.
        /// </summary>
        public int At()
        {
            int result = innerConnection.At();
            return result;
        }

        /// <summary>
        /// Reads the flag on the first call only and then returns the cached value. Later changes
        /// made through II are reflected, but changes made to the setting in some other way are
        /// not.
        /// </summary>
        public bool AH ()
        {
            bool    result;
            if (! autoCommit.HasValue)
            {
                // The autocommit setting is parsed by JQ.AO with true as its second argument. The
                // result is boxed into the nullable field, so HasValue stays true from then on.
                autoCommit = new bool? (JQ.AO(NBJ.c("autocommit", settings), true));
            }
            result = autoCommit.Value;
            return result;
        }

        /// <summary>
        /// Lists databases by running SHOW DATABASES IN ACCOUNT and turning column 1 of each row
        /// into an mmJ. Rows with a null name are dropped. Unlike the other catalog methods, this
        /// one has no 2043 catch, so every RpW from the query reaches the caller.
        /// </summary>
        public mmJ[] An ()
        {
            Xf reader = null;
            epX<mmJ> list;
            string   name;
            mmJ[] result;
            try
            {
                list = new epX<mmJ>();
                reader = NBJ.P (BuildShowDatabasesQuery(), settings);
                while (reader.WO())
                {
                    // Column 1 of the SHOW DATABASES result holds the name. Column 0 is not used.
                    name = (string) reader.Ay(1, 16);
                    if (name == null)
                    {
                        continue;
                    }
                    list.Add(new mmJ(name));
                }
                result = list.X();
            }
            finally
            {
                if (reader != null)
                {
                    // This is in finally, so the reader gets Wy() on success and when an exception
                    // is thrown.
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists schemas for one catalog. When the catalog is null, it falls back to the database
        /// setting. It runs SHOW SCHEMAS IN &lt;catalog&gt; and keeps only the rows whose column 4
        /// matches that catalog.
        /// </summary>
        public mRv[] IM (string catalog)
        {
            bool    ignoreCase;
            Xf    reader;
            epX<mRv> list;
            string   databaseName, schemaName;
            mRv[] result;
            // A null catalog is replaced by the database setting (through JQ.AU). So a caller that
            // passes null gets the current database, not every database. The builder only widens
            // the scope when this still comes out null.
            if (catalog == null)
            {
                catalog = JQ.AU (settings.dd("database"));
            }
            // When ignorecase is set, name matching uses Rui.R. Otherwise it uses string.Equals,
            // which is ordinal and case-sensitive.
            ignoreCase = settings.IM("ignorecase", false);
            reader = null;
            list = new epX<mRv>();
            try
            {
                reader = NBJ.P(BuildShowSchemasQuery(catalog), settings);
                while (reader.WO())
                {
                    // Column 4 is the owning database and column 1 is the schema name. Rows
                    // without a schema name are skipped before the catalog check runs.
                    databaseName = (string) reader.Ay(4, 16);
                    schemaName = (string) reader.Ay(1, 16);
                    if (schemaName == null)
                    {
                        continue;
                    }
                    // Rows are filtered again on the client side, even though the query already
                    // names the catalog. A row is kept only if its database column matches the
                    // requested catalog.
                    if (catalog != null && ! (ignoreCase ? Rui.R(databaseName, catalog) : databaseName.Equals(catalog)))
                    {
                        continue;
                    }
                    list.Add(new mRv(databaseName, schemaName));
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                // Error code 2043 is not treated as a failure. The rows gathered before the error
                // are returned. Every other RpW is rethrown unchanged.
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Wy();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists tables in one of two ways. With includetabletypes set, it selects from
        /// INFORMATION_SCHEMA.TABLES, where the columns come in a fixed order. Otherwise it runs
        /// SHOW OBJECTS, TABLES or VIEWS, and the column positions depend on which of those was
        /// sent. A null catalog or schema falls back to the database or schema setting.
        /// </summary>
        public mNB[] n (string catalog, string schema, string table, string[] tableTypes)
        {
            Xf    reader;
            epX<mNB> list;
            bool    includeTableTypes, ignoreCase;
            string   query;
            bool[] typeFlags;
            int    catalogIndex, schemaIndex, nameIndex, typeIndex, remarksIndex;
            string   tableCatalog, tableSchema, tableName, tableType, remarks;
            mNB[] result;
            if (catalog == null)
            {
                catalog = JQ.AU (settings.dd("database"));
            }
            if (schema == null)
            {
                schema = JQ.AU (settings.dd("schema"));
            }
            reader = null;
            list = new epX<mNB>();
            includeTableTypes = settings.IM("includetabletypes", false);
            ignoreCase = settings.IM("ignorecase", false);
            try
            {
                query = null;
                // This two-slot array is filled by BuildShowObjectsQuery. Slot 0 is set when only
                // views were asked for and slot 1 when only tables were asked for. Both the column
                // positions and the reported type depend on it.
                typeFlags = new bool[2];
                if (includeTableTypes)
                {
                    // The INFORMATION_SCHEMA query selects TABLE_CATALOG, TABLE_SCHEMA,
                    // TABLE_NAME, TABLE_TYPE and COMMENT in that order. So the positions are
                    // simply 0 to 4.
                    catalogIndex = 0;
                    schemaIndex = 1;
                    nameIndex = 2;
                    typeIndex = 3;
                    remarksIndex = 4;
                    query = BuildTablesQuery(includeTableTypes, catalog, schema, table, tableTypes);
                }
                else
                {
                    query = BuildShowObjectsQuery(includeTableTypes, catalog, schema, table, tableTypes, typeFlags);
                    // SHOW VIEWS returns its columns at different positions from SHOW TABLES or
                    // OBJECTS. For tableTypes {"VIEW"}, the catalog is read from 3, the schema
                    // from 4 and the remarks from 6. Otherwise they come from 2, 3 and 5. The name
                    // is always at column 1.
                    catalogIndex = typeFlags[0] ? 3 : 2;
                    schemaIndex = typeFlags[0] ? 4 : 3;
                    nameIndex = 1;
                    typeIndex = 4;
                    remarksIndex = typeFlags[0] ? 6 : 5;
                }
                reader = NBJ.P(query, settings);
                while (reader.WO())
                {
                    tableCatalog = (string) reader.Ay(catalogIndex, 16);
                    tableSchema = (string) reader.Ay(schemaIndex, 16);
                    tableName = (string) reader.Ay(nameIndex, 16);
                    if (tableName == null)
                    {
                        continue;
                    }
                    // The catalog, schema and table are each checked separately. A null filter
                    // accepts every row. The comparison method follows the ignorecase setting, as
                    // in the other catalog methods.
                    if (catalog != null && ! (ignoreCase ? Rui.R(tableCatalog, catalog) : tableCatalog.Equals(catalog)))
                    {
                        continue;
                    }
                    if (schema != null && ! (ignoreCase ? Rui.R(tableSchema, schema) : tableSchema.Equals(schema)))
                    {
                        continue;
                    }
                    if (table != null && ! (ignoreCase ? Rui.R(tableName, table) : tableName.Equals(table)))
                    {
                        continue;
                    }
                    // The type comes from the row when INFORMATION_SCHEMA was used, or when SHOW
                    // OBJECTS was sent with no single type. It is fixed to VIEW or TABLE when the
                    // query asked for only one kind, because then the row's type column is not
                    // used.
                    tableType = null;
                    if (includeTableTypes)
                    {
                        tableType = (string) reader.Ay(typeIndex, 16);
                    }
                    else if (typeFlags[0])
                    {
                        tableType = "VIEW";
                    }
                    else if (typeFlags[1])
                    {
                        tableType = "TABLE";
                    }
                    else
                    {
                        tableType = (string) reader.Ay (typeIndex, 16);
                    }
                    remarks = (string) reader.Ay (remarksIndex, 16);
                    if (! includeTableTypes)
                    {
                        // On the SHOW path, the type text is passed through RYJ.T before it is
                        // stored. INFORMATION_SCHEMA types are stored as read.
                        tableType = RYJ.T(tableType);
                    }
                    // The fifth argument is always null and the last one always false for every
                    // table built here.
                    list.Add(new mNB (tableCatalog, tableSchema, tableName, tableType, null, remarks, false));
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                // Same handling as in the other catalog methods: error code 2043 returns whatever
                // rows were gathered, and any other code is rethrown.
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists columns in two passes. First it runs SHOW PRIMARY KEYS and indexes the key columns
        /// by BuildColumnKey. Then it runs SHOW COLUMNS and builds an mmk for each matching row.
        /// Type data, the primary-key flag and an extra name/value list are attached to each mmk.
        /// The ordinal counts only the rows that are kept.
        /// </summary>
        public mmk[] k (string catalog, string schema, string table, string column)
        {
            bool    ignoreCase;
            Xf    reader;
            epX<mmk> columns;
            msi<string, PrimaryKeyColumn>    primaryKeys;
            PrimaryKeyColumn    key;
            int    ordinal;
            string   columnCatalog, columnSchema, columnTable, columnName, typeName, autoIncrementValue, defaultValue, comment;
            bool    nullable, isPrimaryKey;
            string   primaryKeyName, columnKey;
            int    dataType;
            bool    treatDecimalAsInt, downcastNumbers;
            NeB typeDescriptor;
            eYB    typeInfo;
            epX<string>    extraInfo;
            bool    autoIncrement;
            mmk columnInfo;
            mmk[] result;
            if (catalog == null)
            {
                catalog = JQ.AU (settings.dd("database"));
            }
            if (schema == null)
            {
                schema = JQ.AU (settings.dd("schema"));
            }
            ignoreCase = settings.IM("ignorecase", false);
            reader = null;
            columns = new epX<mmk>();
            try
            {
                // Primary-key rows are collected before any column is read. This lets each column
                // row be marked as a key member with one map lookup.
                primaryKeys = new msi<string, PrimaryKeyColumn>();
                reader = NBJ.P(BuildShowKeysQuery(catalog, schema, table, "PRIMARY", ignoreCase), settings);
                while (reader.WO())
                {
                    // Columns 1 to 7 of each key row go, in order, to the PrimaryKeyColumn
                    // constructor. The map key is built from four of its fields, and it uses the
                    // same separator layout as the lookup done for each column.
                    key = new PrimaryKeyColumn ((string) reader.Ay(1, 16), (string) reader.Ay (2, 16), (string) reader.Ay (3, 16), (string) reader.Ay (4, 16), (string) reader.Ay (5, 16), (string) reader.Ay (6, 16), (string) reader.Ay (7, 16));
                    primaryKeys.P(BuildColumnKey(key.i, key.M, key.j, key.u), key);
                }
                // The ordinal starts at 0 and goes up only after a column has passed every filter.
                // So the ordinals of the returned columns are 0, 1, 2 and so on, with no gaps.
                ordinal = 0;
                // The reader is reused for the second query. The finally block below calls Wy()
                // only on whichever reader it holds last.
                reader = NBJ.P(BuildShowColumnsQuery(catalog, schema, table, ignoreCase), settings);
                while (reader.WO())
                {
                    // SHOW COLUMNS positions: 0 is the table, 1 the schema, 2 the column, 3 the
                    // type text, 4 the nullable flag, 5 the default, 8 the comment, 9 the database
                    // and 10 the autoincrement text.
                    columnCatalog = (string) reader.Ay(9, 16);
                    columnSchema = (string) reader.Ay(1, 16);
                    columnTable = (string) reader.Ay(0, 16);
                    columnName = (string) reader.Ay(2, 16);
                    typeName = (string) reader.Ay(3, 16);
                    autoIncrementValue = (string) reader.Ay(10, 16);
                    defaultValue = (string) reader.Ay(5, 16);
                    comment = (string) reader.Ay(8, 16);
                    // The nullable column arrives as text. It is compared with "True" through
                    // JQ.IM rather than parsed as a boolean.
                    nullable = JQ.IM((string) reader.Ay(4, 16), "True");
                    if (columnName == null)
                    {
                        continue;
                    }
                    if (catalog != null && ! (ignoreCase ? Rui.R(columnCatalog, catalog) : columnCatalog.Equals(catalog)))
                    {
                        continue;
                    }
                    if (schema != null && ! (ignoreCase ? Rui.R(columnSchema, schema) : columnSchema.Equals(schema)))
                    {
                        continue;
                    }
                    if (table != null && ! (ignoreCase ? Rui.R(columnTable, table) : columnTable.Equals(table)))
                    {
                        continue;
                    }
                    isPrimaryKey = false;
                    primaryKeyName = "";
                    // This key must use the same catalog, schema, table and column order as the
                    // one built in the primary-key pass. Otherwise no column would ever be marked
                    // as a key. The key's name is taken from the matching PrimaryKeyColumn.
                    columnKey = BuildColumnKey(columnCatalog, columnSchema, columnTable, columnName);
                    if (primaryKeys.ContainsKey((object) columnKey))
                    {
                        isPrimaryKey = true;
                        primaryKeyName = primaryKeys.i(columnKey).d;
                    }
                    dataType = 0;
                    // Both conversion settings are read again for each row and passed to NBJ.o
                    // with the precision and scale parsed from the type text by NeB.w.
                    treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                    downcastNumbers = settings.IM("DowncastNumbers", true);
                    typeDescriptor = NeB.w(typeName);
                    dataType = NBJ.o(typeDescriptor.B, typeDescriptor.ens, typeDescriptor.y, treatDecimalAsInt, downcastNumbers);
                    // The size is passed to h only for data types 16 and 1, and precision and
                    // scale only for types 7 and 12. For every other type, -1 goes in their place.
                    typeInfo = settings.lB().h(dataType, ((dataType == 16 || dataType == 1 || dataType == 1) ? typeDescriptor.C : -1), ((dataType == 7 || dataType == 12) ? typeDescriptor.ens : -1), ((dataType == 7 || dataType == 12) ? typeDescriptor.y : -1));
                    // The list holds alternating names and values: sf_internaltype with the raw
                    // type name, then sf_autoincrement with the autoincrement text as formatted by
                    // JQ.Fz.
                    extraInfo = new epX<string>();
                    extraInfo.Add("sf_internaltype");
                    extraInfo.Add(typeDescriptor.B);
                    extraInfo.Add("sf_autoincrement");
                    extraInfo.Add(JQ.Fz(autoIncrementValue));
                    // Precision and scale are added only when NeB.w set them to a value other than
                    // -1. So a plain VARCHAR column carries only the first two pairs, plus the key
                    // name when there is one.
                    if (typeDescriptor.ens != -1)
                    {
                        extraInfo.Add("sf_numeric_precision");
                        extraInfo.Add(JQ.Fh(typeDescriptor.ens));
                    }
                    if (typeDescriptor.y != -1)
                    {
                        extraInfo.Add("sf_numeric_scale");
                        extraInfo.Add(JQ.Fh(typeDescriptor.y));
                    }
                    // The key name is attached only when the column is a key member and the stored
                    // name passes the JQ.Wx check.
                    if (isPrimaryKey && ! JQ.Wx(primaryKeyName))
                    {
                        extraInfo.Add("PrimaryKeyName");
                        extraInfo.Add(primaryKeyName);
                    }
                    // A column counts as auto-increment if it has autoincrement text, or if JQ.YM
                    // matches its default against "nextval". For example, a default of nextval on
                    // a sequence sets the flag even when column 10 is empty.
                    autoIncrement = ! JQ.Wx(autoIncrementValue) || JQ.YM(defaultValue, "nextval", true);
                    // The same autoIncrement value fills four of the constructor's flag slots. The
                    // key flag and the nullable flag are passed separately.
                    columnInfo = new mmk (ordinal, columnCatalog, columnSchema, columnTable, columnName, dataType, 0, typeInfo.M, typeInfo.J, typeInfo.Q, autoIncrement, autoIncrement, false, nullable, autoIncrement, isPrimaryKey, autoIncrement, comment, "", extraInfo);
                    columns.Add(columnInfo);
                    ordinal++;
                }
                result = columns.X();
            }
            catch (RpW ex)
            {
                // A 2043 error during either pass returns the columns collected so far. If the
                // error came in the key pass, that is an empty array.
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = columns.X();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists primary-key columns through SHOW PRIMARY KEYS. Each row that passes the filters
        /// becomes an mRi built from the catalog, schema, table, column, sequence and key name.
        /// </summary>
        public mRi[] QF (string catalog, string schema, string table)
        {
            epX<mRi> list;
            bool   ignoreCase;
            Xf    reader;
            string   keyCatalog, keySchema, keyTable, keyColumn;
            short keySequence;
            string   keyName, keyComment;
            mRi keyInfo;
            mRi[] result;
            // Unlike the null checks in the other methods, this test uses JQ.Wx. So any value
            // JQ.Wx flags also falls back to the database or schema setting.
            if (JQ.Wx (catalog))
            {
                catalog = JQ.AU(settings.dd("database"));
            }
            if (JQ.Wx(schema))
            {
                schema = JQ.AU(settings.dd("schema"));
            }
            list = new epX<mRi>();
            ignoreCase = settings.IM("ignorecase", false);
            reader = null;
            try
            {
                reader = NBJ.P (BuildShowKeysQuery(catalog, schema, table, "PRIMARY", ignoreCase), settings);
                while (reader.WO())
                {
                    keyCatalog = (string) reader.Ay(1, 16);
                    keySchema = (string) reader.Ay(2, 16);
                    keyTable = (string) reader.Ay(3, 16);
                    keyColumn = (string) reader.Ay(4, 16);
                    // The sequence in column 5 is text. It is converted by JQ.AV with (short)1 as
                    // the second argument.
                    keySequence = JQ.AV((string) reader.Ay(5, 16), (short) 1);
                    keyName = (string) reader.Ay(6, 16);
                    // The comment in column 7 is read but not passed to mRi.
                    keyComment = (string) reader.Ay(7, 16);
                    if (catalog != null && ! (ignoreCase ? Rui.R(keyCatalog, catalog) : keyCatalog.Equals(catalog)))
                    {
                        continue;
                    }
                    if (schema != null && ! (ignoreCase ? Rui.R(keySchema, schema) : keySchema.Equals(schema)))
                    {
                        continue;
                    }
                    if (table != null && ! (ignoreCase ? Rui.R(keyTable, table) : keyTable.Equals(table)))
                    {
                        continue;
                    }
                    keyInfo = new mRi(keySequence, keyName, keyCatalog, keySchema, keyTable, keyColumn);
                    list.Add(keyInfo);
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists foreign-key links. keyKind 1 runs SHOW IMPORTED KEYS and filters on the
        /// foreign-key side. Any other value runs SHOW EXPORTED KEYS and filters on the primary-key
        /// side.
        /// </summary>
        public mRm[] g (string catalog, string schema, string table, int keyKind)
        {
            bool    ignoreCase;
            Xf    reader;
            epX<mRm> list;
            string   pkCatalog, pkSchema, pkTable, pkColumn, fkCatalog, fkSchema, fkTable, fkColumn;
            short keySequence;
            string   fkName, pkName, deferrability, rely;
            mRm keyInfo;
            mRm[] result;
            if (catalog == null)
            {
                catalog = JQ.AU(settings.dd("database"));
            }
            if (schema == null)
            {
                schema = JQ.AU(settings.dd("schema"));
            }
            ignoreCase = settings.IM("ignorecase", false);
            reader = null;
            list = new epX<mRm>();
            try
            {
                // The key kind changes both the command word and which row columns the filters
                // below compare against.
                reader = NBJ.P(BuildShowKeysQuery(catalog, schema, table, keyKind == 1 ? "IMPORTED" : "EXPORTED", ignoreCase), settings);
                while (reader.WO())
                {
                    pkCatalog = (string) reader.Ay(1, 16);
                    pkSchema = (string) reader.Ay(2, 16);
                    pkTable = (string) reader.Ay(3, 16);
                    pkColumn = (string) reader.Ay(4, 16);
                    fkCatalog = (string) reader.Ay(5, 16);
                    fkSchema = (string) reader.Ay(6, 16);
                    fkTable = (string) reader.Ay(7, 16);
                    fkColumn = (string) reader.Ay(8, 16);
                    // Column 9 is read with 10 as its second argument and unboxed straight to
                    // short. This differs from the text parsing used for the sequence in QF.
                    keySequence = (short) reader.Ay(9, 10);
                    fkName = (string) reader.Ay(12, 16);
                    pkName = (string) reader.Ay(13, 16);
                    deferrability = (string) reader.Ay(14, 16);
                    rely = (string) reader.Ay(15, 16);
                    // The requested name comes first in these comparisons. With keyKind 1, a row
                    // is kept when its foreign-key catalog (column 5) matches. Otherwise its
                    // primary-key catalog (column 1) must match.
                    if (catalog != null && ! (ignoreCase ? Rui.R(catalog, (keyKind == 1 ? fkCatalog : pkCatalog)) : catalog.Equals((keyKind == 1 ? fkCatalog : pkCatalog))))
                    {
                        continue;
                    }
                    if (schema != null && ! (ignoreCase ? Rui.R(schema, (keyKind == 1 ? fkSchema : pkSchema)) : schema.Equals((keyKind == 1 ? fkSchema : pkSchema))))
                    {
                        continue;
                    }
                    if (table != null && ! (ignoreCase ? Rui.R(table, (keyKind == 1 ? fkTable : pkTable)) : table.Equals((keyKind == 1 ? fkTable : pkTable))))
                    {
                        continue;
                    }
                    // The deferrability text from column 14 is turned into a number by
                    // GetDeferrability. The rely value in column 15 is read but not stored.
                    keyInfo = new mRm(keySequence, pkCatalog, pkSchema, pkTable, pkColumn, fkCatalog, fkSchema, fkTable, fkColumn, pkName, fkName, GetDeferrability(deferrability));
                    list.Add(keyInfo);
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Index information is produced entirely by hk.m from the settings and the three names. No
        /// query is built in this class.
        /// </summary>
        public mRO[] Qr (string catalog,string schema,string table)
        {
            mRO[] result = hk.m(settings, catalog, schema, table);
            return result;
        }

        /// <summary>
        /// Lists procedures through SHOW PROCEDURES, or SHOW USER PROCEDURES when
        /// EnableBuiltInProcedure is off. Each matching row becomes an mRc.
        /// </summary>
        public mRc[] Qt (string catalog, string schema, string procedure)
        {
            Xf    reader;
            epX<mRc> list;
            bool    enableBuiltIn, ignoreCase;
            string   procCatalog, procSchema, procName, description, arguments;
            mRc procInfo;
            mRc[] result;
            // Only the catalog falls back to a setting here. A null schema stays null, so the
            // query is scoped IN DATABASE and the schema filter accepts every row.
            if (catalog == null)
            {
                catalog = JQ.AU(settings.dd("database"));
            }
            reader = null;
            list = new epX<mRc>();
            try
            {
                enableBuiltIn = settings.IM("EnableBuiltInProcedure", true);
                ignoreCase = settings.IM("ignorecase", false);
                reader = NBJ.P(BuildShowProceduresQuery(catalog, schema, procedure, enableBuiltIn), settings);
                while (reader.WO())
                {
                    // The procedure rows use these positions: 1 is the name, 2 the schema, 8 the
                    // argument text, 9 the description and 10 the catalog. QH, Qn and Qk read the
                    // same positions.
                    procCatalog = (string) reader.Ay(10, 16);
                    procSchema = (string) reader.Ay(2, 16);
                    procName = (string) reader.Ay(1, 16);
                    description = (string) reader.Ay(9, 16);
                    arguments = (string) reader.Ay(8, 16);
                    if (catalog != null && ! (ignoreCase ? Rui.R(procCatalog, catalog) : procCatalog.Equals(catalog)))
                    {
                        continue;
                    }
                    if (schema != null && ! (ignoreCase ? Rui.R(procSchema, schema) : procSchema.Equals(schema)))
                    {
                        continue;
                    }
                    if (procedure != null && ! (ignoreCase ? Rui.R(procName, procedure) : procName.Equals(procedure)))
                    {
                        continue;
                    }
                    // The fifth argument is null here. Qn passes "function" in that slot, which is
                    // what separates the two kinds of mRc.
                    procInfo = new mRc(procCatalog, procSchema, procName, arguments, null, false, description);
                    list.Add(procInfo);
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Describes procedure parameters. For each matching procedure, the signature is cut out of
        /// the argument text, DESC PROCEDURE is run, and rows are added for the return value (or
        /// each returned table column) and for each input parameter. The four OAuth/SSO procedure
        /// names are answered by the inner connection instead.
        /// </summary>
        public mRY[] QH (string catalog,string schema,string procedure)
        {
            Xf    reader;
            epX<mRY> list;
            bool    enableBuiltIn;
            string   procCatalog, procSchema, procName, arguments, description;
            bool    isBuiltIn;
            int    open, close;
            string   signature;
            Xf    describeReader;
            int    found;
            string   returnType, property, value;
            TY typeMapper;
            int    scale, precision;
            string[] parts, words;
            bool    treatDecimalAsInt, downcastNumbers;
            int    dataType;
            eYB    typeInfo;
            string   qualifiedName;
            string[] returnColumns;
            int    i;
            string[] pair;
            string   paramName, paramType;
            string[] parameters;
            mRY[] result;
            // These four names are answered by the inner connection. Nothing is queried here.
            if (JQ.IM(procedure, "GetSSOAuthorizationURL") || JQ.IM(procedure, "GetOAuthAccessToken") || JQ.IM(procedure, "GetOAuthAuthorizationURL") || JQ.IM(procedure, "RefreshOAuthAccessToken"))
            {
                result = innerConnection.QH(catalog, schema, procedure);
            }
            else
            {
                // Catalog and schema fall back to their settings when JQ.Wx flags them, as in QF.
                if (JQ.Wx (catalog))
                {
                    catalog = JQ.AU(settings.dd("database"));
                }
                if (JQ.Wx(schema))
                {
                    schema = JQ.AU(settings.dd("schema"));
                }
                reader = null;
                list = new epX<mRY>();
                try
                {
                    enableBuiltIn = settings.IM("EnableBuiltInProcedure", true);
                    reader = NBJ.P(BuildShowProceduresQuery(catalog, schema, procedure, enableBuiltIn), settings);
                    while (reader.WO())
                    {
                        procCatalog = (string) reader.Ay(10, 16);
                        procSchema = (string) reader.Ay(2, 16);
                        procName = (string) reader.Ay(1, 16);
                        arguments = (string) reader.Ay(8, 16);
                        description = (string) reader.Ay(9, 16);
                        // Column 3 is parsed by JQ.AO with false as its second argument. It is
                        // used only to stop early for built-in procedures.
                        isBuiltIn = JQ.AO((string) reader.Ay(3, 16), false);
                        // Matching here always goes through Rui.R. The ignorecase setting is not
                        // read in this method.
                        if (catalog != null && ! Rui.R(procCatalog, catalog))
                        {
                            continue;
                        }
                        if (schema != null && ! Rui.R(procSchema, schema))
                        {
                            continue;
                        }
                        if (procedure != null && ! Rui.R(procName, procedure))
                        {
                            continue;
                        }
                        if (isBuiltIn)
                        {
                            // Finding a matching built-in procedure ends the whole call with an
                            // empty array. Rows already added for earlier procedures are dropped
                            // too.
                            return new mRY[0];
                        }
                        // The positions come from the first '(' and the first ')' in the argument
                        // text. For "P(A NUMBER) RETURN NUMBER", open is 1 and close is 10, so
                        // Rui.J gets 2 and 10.
                        open = arguments.IndexOf('(');
                        close = arguments.IndexOf(")");
                        signature = Rui.J(arguments, open + 1, close);
                        // The describe command sends the extracted signature back inside
                        // parentheses, which picks out one overload by its argument types.
                        describeReader = NBJ.P (BuildDescribeProcedureQuery(procCatalog, procSchema, procName, signature), settings);
                        found = 0;
                        returnType = null;
                        // Only the property in column 0 and the value in column 1 are read. A
                        // "signature" row replaces the signature, and a "returns" row sets the
                        // return type. found counts these with different weights.
                        while (describeReader.WO())
                        {
                            property = (string) describeReader.Ay(0, 16);
                            value = (string) describeReader.Ay(1, 16);
                            if (JQ.IM (property, "signature"))
                            {
                                found++;
                                signature = value;
                            }
                            else if (JQ.IM(property, "returns"))
                            {
                                found += 2;
                                returnType = value;
                            }
                            if (found == 2)
                            {
                                break;
                            }
                        }
                        // A procedure without a return type produces no rows, not even parameter
                        // rows. The loop moves on to the next procedure.
                        if (JQ.Wx(returnType))
                        {
                            continue;
                        }
                        typeMapper = settings.lB();
                        // A return type that JQ.YY does not match against "TABLE" is treated as
                        // one scalar. Its precision and scale come from any parentheses, and the
                        // type name from the first word.
                        if (! JQ.YY (returnType, "TABLE", true))
                        {
                            open = close = -1;
                            if (returnType.IndexOf("(") > 0)
                            {
                                open = returnType.IndexOf("(");
                            }
                            if (returnType.IndexOf(")") > 0)
                            {
                                close = returnType.IndexOf(")");
                            }
                            scale = -1;
                            precision = -1;
                            // For "NUMBER(38,0)", open is 6 and close is 11. The part at 7 to 11
                            // is split on commas, the first piece goes to precision and the second
                            // to scale when there are exactly two. The name part ends at 6.
                            if (open > 0 && close > 0)
                            {
                                parts = JQ.Yg(Rui.J(returnType, open + 1, close), true, ",");
                                precision = JQ.AB(parts[0], -1);
                                if (parts.Length == 2)
                                {
                                    scale = JQ.AB(parts[1], -1);
                                }
                                returnType = Rui.J(returnType, 0, open);
                            }
                            // After the parentheses are removed, a type made of several words,
                            // such as a type followed by a qualifier, keeps only its first word.
                            words = JQ.Yg(returnType, true, " ");
                            if (words.Length > 1)
                            {
                                returnType = words[0];
                            }
                            treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                            downcastNumbers = settings.IM("DowncastNumbers", true);
                            dataType = NBJ.o(returnType, precision, scale, treatDecimalAsInt, downcastNumbers);
                            // Type 16 gets the parsed precision as its size. All other types get
                            // -1. Precision and scale are passed as they are, including -1 when no
                            // parentheses were found.
                            typeInfo = typeMapper.h(dataType, ((dataType == 16) ? precision : -1), precision, scale);
                            // Names follow the pattern [catalog].[schema].[procedure].[@name]. For
                            // a scalar return, the procedure name is used as the parameter name.
                            // For example, DB, PUB and P give [DB].[PUB].[P].[@P].
                            qualifiedName = JQ.Wg("[{0}].[{1}].[{2}].[@{3}]", new string[] { procCatalog, procSchema, procName, procName });
                            // Return rows are built with kind 6 and input parameters with kind 1.
                            // The ordinal argument is 0 for every row.
                            list.Add(new mRY (0, qualifiedName, procCatalog, procSchema, procName, arguments, procName, 6, dataType, typeInfo.M, typeInfo.J, typeInfo.Q, true, true, returnType, description));
                        }
                        else
                        {
                            // For a TABLE return, the column list is cut from the signature text,
                            // not from returnType. The checks for whether parentheses exist still
                            // look at returnType.
                            open = close = -1;
                            if (returnType.IndexOf("(") > -1)
                            {
                                open = signature.IndexOf("(");
                            }
                            if (returnType.IndexOf(")") > 0)
                            {
                                close = signature.IndexOf(")");
                            }
                            if (open > -1 && close > 0)
                            {
                                returnType = Rui.J(signature, open + 1, close);
                            }
                            returnColumns = JQ.Yg(returnType, true, ",");
                            for (i = 0; i < returnColumns.Length; i++)
                            {
                                pair = JQ.Yg(returnColumns[i], true, " ");
                                // Each piece must split on spaces into exactly a name and a type.
                                // A piece like "ID NUMBER" is kept, while "ID NUMBER NOT NULL" or
                                // an empty piece is skipped.
                                if (pair.Length != 2)
                                {
                                    continue;
                                }
                                paramName = pair[0];
                                paramType = pair[1];
                                treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                                downcastNumbers = settings.IM("DowncastNumbers", true);
                                dataType = NBJ.o(paramType, 0, 0, treatDecimalAsInt, downcastNumbers);
                                // Table columns and parameters are converted with 0 for precision
                                // and scale. Type 16 gets a fixed size of 16777216 passed to h.
                                typeInfo = typeMapper.h(dataType, ((dataType == 16) ? 16777216 : -1), -1, -1);
                                qualifiedName = JQ.Wg("[{0}].[{1}].[{2}].[@{3}]", new string[] { procCatalog, procSchema, procName, paramName });
                                list.Add(new mRY (0, qualifiedName, procCatalog, procSchema, procName, arguments, paramName, 6, dataType, typeInfo.M, typeInfo.J, typeInfo.Q, true, true, paramType, description));
                            }
                        }
                        // Input parameters are parsed from the signature, which by now may have
                        // been replaced by the describe row. The same parenthesis cut and
                        // name/type split are used as for the returned columns.
                        open = close = -1;
                        if (signature.IndexOf("(") > -1)
                        {
                            open = signature.IndexOf("(");
                        }
                        if (signature.IndexOf(")") > 0)
                        {
                            close = signature.IndexOf(")");
                        }
                        if (open > -1 && close > 0)
                        {
                            signature = Rui.J(signature, open + 1, close);
                        }
                        parameters = JQ.Yg(signature, true, ",");
                        for (i = 0; i < parameters.Length; i++)
                        {
                            pair = JQ.Yg(parameters[i], true, " ");
                            if (pair.Length != 2)
                            {
                                continue;
                            }
                            paramName = pair[0];
                            paramType = pair[1];
                            treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                            downcastNumbers = settings.IM("DowncastNumbers", true);
                            dataType = NBJ.o(paramType, 0, 0, treatDecimalAsInt, downcastNumbers);
                            typeInfo = typeMapper.h(dataType, ((dataType == 16) ? 16777216 : -1), -1, -1);
                            qualifiedName = JQ.Wg("[{0}].[{1}].[{2}].[@{3}]", new string[] { procCatalog, procSchema, procName, paramName });
                            // Input parameters use kind 1. Their display name comes from the
                            // signature and the qualified name uses the same pattern.
                            list.Add(new mRY (0, qualifiedName, procCatalog, procSchema, procName, arguments, paramName, 1, dataType, typeInfo.M, typeInfo.J, typeInfo.Q, true, true, paramType, description));
                        }
                    }
                    result = list.X();
                }
                catch (RpW ex)
                {
                    // A 2043 error returns the rows built so far. If it happens in the describe
                    // query, the rows of the current procedure may be incomplete.
                    if (ex.q() != 2043)
                    {
                        throw;
                    }
                    result = list.X();
                }
                finally {
                    if (reader != null)
                    {
                        reader.Wy ();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists functions through SHOW FUNCTIONS or SHOW USER FUNCTIONS. The name filter is also
        /// sent to the server as a LIKE pattern, and the rows that come back are then matched again
        /// here.
        /// </summary>
        public mRc[] Qn (string catalog,string schema,string function)
        {
            Xf    reader;
            epX<mRc> list;
            bool    enableBuiltIn, ignoreCase;
            string   funcCatalog, funcSchema, funcName, description, arguments;
            mRc funcInfo;
            mRc[] result;
            if (catalog == null)
            {
                catalog = JQ.AU(settings.dd("database"));
            }
            // The catalog falls back only when it is null, but the schema also falls back whenever
            // JQ.Wx flags it.
            if (JQ.Wx (schema))
            {
                schema = JQ.AU(settings.dd("schema"));
            }
            reader = null;
            list = new epX<mRc>();
            try
            {
                enableBuiltIn = settings.IM("EnableBuiltInProcedure", true);
                ignoreCase = settings.IM("ignorecase", false);
                // Unlike BuildShowProceduresQuery, this builder takes the name and the ignorecase
                // flag, so the server can narrow the rows first.
                reader = NBJ.P(BuildShowFunctionsQuery(catalog, schema, function, enableBuiltIn, ignoreCase), settings);
                while (reader.WO())
                {
                    funcCatalog = (string) reader.Ay(10, 16);
                    funcSchema = (string) reader.Ay(2, 16);
                    funcName = (string) reader.Ay(1, 16);
                    description = (string) reader.Ay(9, 16);
                    arguments = (string) reader.Ay(8, 16);
                    if (catalog != null && ! (ignoreCase ? Rui.R(funcCatalog, catalog) : funcCatalog.Equals(catalog)))
                    {
                        continue;
                    }
                    if (schema != null && ! (ignoreCase ? Rui.R(funcSchema, schema) : funcSchema.Equals(schema)))
                    {
                        continue;
                    }
                    if (function != null && ! (ignoreCase ? Rui.R(funcName, function) : funcName.Equals(function)))
                    {
                        continue;
                    }
                    // The "function" marker in the fifth slot separates these entries from the
                    // procedure entries that Qt builds.
                    funcInfo = new mRc(funcCatalog, funcSchema, funcName, arguments, "function", false, description);
                    list.Add(funcInfo);
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Describes function parameters. It follows the same steps as QH, with three differences:
        /// functions whose argument text lacks parentheses are skipped, scalar returns are named
        /// RETURN, and table return columns get a RETURN_ prefix. Parameter rows are added even
        /// when no return type was found.
        /// </summary>
        public mRY[] Qk (string catalog,string schema,string function)
        {
            Xf    reader;
            epX<mRY> list;
            bool    ignoreCase, enableBuiltIn;
            string   funcCatalog, funcSchema, funcName, arguments, description;
            int    open, close;
            string   signature;
            Xf    describeReader;
            int    found;
            string   returnType, property, value;
            TY typeMapper;
            int    scale, precision;
            string[] parts, words;
            bool    treatDecimalAsInt, downcastNumbers;
            int    dataType;
            eYB    typeInfo;
            string   qualifiedName;
            string[] returnColumns;
            int    i;
            string[] pair;
            string   paramName, paramType;
            string[] parameters;
            mRY[] result;
            if (JQ.Wx(catalog))
            {
                catalog = JQ.AU(settings.dd("database"));
            }
            if (JQ.Wx (schema))
            {
                schema = JQ.AU(settings.dd("schema"));
            }
            reader = null;
            list = new epX<mRY>();
            try
            {
                ignoreCase = settings.IM("ignorecase", false);
                enableBuiltIn = settings.IM("EnableBuiltInProcedure", true);
                reader = NBJ.P(BuildShowFunctionsQuery(catalog, schema, function, enableBuiltIn, ignoreCase), settings);
                while (reader.WO())
                {
                    funcCatalog = (string) reader.Ay(10, 16);
                    funcSchema = (string) reader.Ay(2, 16);
                    funcName = (string) reader.Ay(1, 16);
                    arguments = (string) reader.Ay(8, 16);
                    description = (string) reader.Ay(9, 16);
                    // Row matching always uses Rui.R. ignoreCase only affects the query text built
                    // by BuildShowFunctionsQuery.
                    if (catalog != null && ! Rui.R(funcCatalog, catalog))
                    {
                        continue;
                    }
                    if (schema != null && ! Rui.R(funcSchema, schema))
                    {
                        continue;
                    }
                    if (function != null && ! Rui.R(funcName, function))
                    {
                        continue;
                    }
                    // Rows are skipped when the argument text has no '(' or no ')', so the cut
                    // below always has both positions to work with.
                    if (JQ.Wx(arguments) || ! arguments.Contains("(") || ! arguments.Contains(")"))
                    {
                        continue;
                    }
                    open = arguments.IndexOf('(');
                    close = arguments.IndexOf(")");
                    signature = Rui.J(arguments, open + 1, close);
                    // The DESC FUNCTION text has the same form as the procedure describe: the path
                    // parts, the name, and the signature in parentheses.
                    describeReader = NBJ.P (BuildDescribeFunctionQuery(funcCatalog, funcSchema, funcName, signature), settings);
                    found = 0;
                    returnType = null;
                    while (describeReader.WO())
                    {
                        property = (string) describeReader.Ay(0, 16);
                        value = (string) describeReader.Ay(1, 16);
                        if (JQ.IM (property, "signature"))
                        {
                            found++;
                            signature = value;
                        }
                        else if (JQ.IM(property, "returns"))
                        {
                            found += 2;
                            returnType = value;
                        }
                        if (found == 2)
                        {
                            break;
                        }
                    }
                    // The type mapper is fetched once per function and shared by the return rows
                    // and the parameter rows.
                    typeMapper = settings.lB();
                    // A missing return type skips only the return rows. Parameters are still
                    // listed below, which differs from QH.
                    if (! JQ.Wx(returnType))
                    {
                        if (! JQ.YY (returnType, "TABLE", true))
                        {
                            open = close = -1;
                            if (returnType.Contains("("))
                            {
                                open = returnType.IndexOf("(");
                            }
                            if (returnType.Contains(")"))
                            {
                                close = returnType.IndexOf(")");
                            }
                            scale = -1;
                            precision = -1;
                            if (open > -1 && close > 0)
                            {
                                parts = JQ.Yg(Rui.J(returnType, open + 1, close), true, ",");
                                precision = JQ.AB(parts[0], -1);
                                if (parts.Length == 2)
                                {
                                    scale = JQ.AB(parts[1], -1);
                                }
                                returnType = Rui.J(returnType, 0, open);
                            }
                            words = JQ.Yg(returnType, true, " ");
                            if (words.Length > 1)
                            {
                                returnType = words[0];
                            }
                            treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                            downcastNumbers = settings.IM("DowncastNumbers", true);
                            dataType = NBJ.o(returnType, precision, scale, treatDecimalAsInt, downcastNumbers);
                            typeInfo = typeMapper.h(dataType, ((dataType == 16) ? precision : -1), precision, scale);
                            // A scalar return is always named RETURN, for example
                            // [DB].[PUB].[F].[@RETURN], so it cannot clash with a parameter name.
                            qualifiedName = JQ.Wg("[{0}].[{1}].[{2}].[@{3}]", new string[] { funcCatalog, funcSchema, funcName, "RETURN" });
                            list.Add(new mRY (0, qualifiedName, funcCatalog, funcSchema, funcName, arguments, "RETURN", 6, dataType, typeInfo.M, typeInfo.J, typeInfo.Q, true, true, returnType, description));
                        }
                        else
                        {
                            // As in QH, a TABLE return takes its column list from the signature
                            // text, while the tests for parentheses look at returnType.
                            open = close = -1;
                            if (returnType.Contains("("))
                            {
                                open = signature.IndexOf("(");
                            }
                            if (returnType.Contains(")"))
                            {
                                close = signature.IndexOf(")");
                            }
                            if (open > -1 && close > 0)
                            {
                                returnType = Rui.J(signature, open + 1, close);
                            }
                            returnColumns = JQ.Yg(returnType, true, ",");
                            for (i = 0; i < returnColumns.Length; i++)
                            {
                                pair = JQ.Yg(returnColumns[i], true, " ");
                                if (pair.Length != 2)
                                {
                                    continue;
                                }
                                // A returned column "ID NUMBER" becomes the parameter RETURN_ID,
                                // which keeps it apart from an input parameter that is also called
                                // ID.
                                paramName = "RETURN_" + pair[0];
                                paramType = pair[1];
                                treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                                downcastNumbers = settings.IM("DowncastNumbers", true);
                                dataType = NBJ.o(paramType, 0, 0, treatDecimalAsInt, downcastNumbers);
                                typeInfo = typeMapper.h(dataType, ((dataType == 16) ? 16777216 : -1), -1, -1);
                                qualifiedName = JQ.Wg("[{0}].[{1}].[{2}].[@{3}]", new string[] { funcCatalog, funcSchema, funcName, paramName });
                                list.Add(new mRY (0, qualifiedName, funcCatalog, funcSchema, funcName, arguments, paramName, 6, dataType, typeInfo.M, typeInfo.J, typeInfo.Q, true, true, paramType, description));
                            }
                        }
                    }
                    // Parameters are parsed only when the signature passes the JQ.Wx check. A
                    // function with an empty signature adds just its return rows.
                    if (! JQ.Wx(signature))
                    {
                        open = close = -1;
                        if (signature.Contains("("))
                        {
                            open = signature.IndexOf("(");
                        }
                        if (signature.Contains(")"))
                        {
                            close = signature.IndexOf(")");
                        }
                        if (open > -1 && close > 0)
                        {
                            signature = Rui.J(signature, open + 1, close);
                        }
                        parameters = JQ.Yg(signature, true, ",");
                        for (i = 0; i < parameters.Length; i++)
                        {
                            pair = JQ.Yg(parameters[i], true, " ");
                            if (pair.Length != 2)
                            {
                                continue;
                            }
                            paramName = pair[0];
                            paramType = pair[1];
                            treatDecimalAsInt = settings.IM("_persist_jdbc_treat_decimal_as_int", false);
                            downcastNumbers = settings.IM("DowncastNumbers", true);
                            dataType = NBJ.o(paramType, 0, 0, treatDecimalAsInt, downcastNumbers);
                            typeInfo = typeMapper.h(dataType, ((dataType == 16) ? 16777216 : -1), -1, -1);
                            qualifiedName = JQ.Wg("[{0}].[{1}].[{2}].[@{3}]", new string[] { funcCatalog, funcSchema, funcName, paramName });
                            list.Add(new mRY (0, qualifiedName, funcCatalog, funcSchema, funcName, arguments, paramName, 1, dataType, typeInfo.M, typeInfo.J, typeInfo.Q, true, true, paramType, description));
                        }
                    }
                }
                result = list.X();
            }
            catch (RpW ex)
            {
                if (ex.q() != 2043)
                {
                    throw;
                }
                result = list.X();
            }
            finally {
                if (reader != null)
                {
                    reader.Wy ();
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the statement object for a command. A NativeQuery wrapper takes priority. After
        /// that, a query of type RYQ becomes a Neh and anything else becomes a Nev, and all of them
        /// share the settings.
        /// </summary>
        public sR IQ(mRL command)
        {
            sR nativeStatement = CreateNativeQueryStatement(command);
            eYR query;
            sR result;
            if (nativeStatement != null)
            {
                result = nativeStatement;
            }
            else
            {
                query = command.m().S();
                // This type check only runs when CreateNativeQueryStatement returned null. A
                // NativeQuery select therefore never reaches Neh or Nev here.
                if (query is RYQ)
                {
                    result = new Neh (settings, command);
                }
                else
                {
                    result = new Nev(settings, command);
                }
            }
            return result;
        }

        /// <summary>
        /// Only Nev statements can supply this object, through u(). Every other statement type gets
        /// null.
        /// </summary>
        public mRW IA(sR statement)
        {
            mRW result;
            if (statement is Nev)
            {
                result = ((Nev) statement).u();
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Gets a procedure name from the parsed statement for three statement kinds and sends the
        /// four OAuth/SSO names to the inner connection. Everything else is executed by a Nev. A
        /// statement of another type is first wrapped in a new Nev built from its ll() value.
        /// </summary>
        public Xf Qg(sR statement, mRD parameters, int behavior)
        {
            string   procedureName = null;
            ezh    parsed = statement.ll().m();
            meB kind = parsed.h();
            Nev executor;
            Xf    result;
            // Each statement kind stores the name in a different place. Kinds bX and bW are read
            // only when their part is present, and kind ci builds it through meY.c. For any other
            // kind the name stays null, so those statements run here.
            if (kind == meB.bX && parsed.SD() != null)
            {
                procedureName = parsed.SD().E();
            }
            else if (kind == meB.bW && parsed.SW() != null)
            {
                procedureName = parsed.SW().f();
            }
            else if (kind == meB.ci)
            {
                procedureName = meY.c(new mBa(parsed.u())).v();
            }
            if (JQ.IM(procedureName, "GetSSOAuthorizationURL") || JQ.IM(procedureName, "GetOAuthAccessToken") || JQ.IM(procedureName, "GetOAuthAuthorizationURL") || JQ.IM(procedureName, "RefreshOAuthAccessToken"))
            {
                result = innerConnection.Qg(statement, parameters, behavior);
            }
            else
            {
                // An existing Nev is executed as it is. Other statement types get a new Nev for
                // every call, which is not kept afterwards.
                if (statement is Nev)
                {
                    result = ((Nev) statement).nQ(parameters, behavior);
                }
                else
                {
                    executor = new Nev(settings, statement.ll());
                    result = executor.nQ(parameters, behavior);
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the connection through the inner connection, then checks it by running select
        /// CURRENT_VERSION(). Any failure, including a result with no rows, is rethrown as one
        /// exception whose message starts with "Test connection failed".
        /// </summary>
        public void Ak ()
        {
            innerConnection.Ak();
            Nev statement = null;
            Xf    reader = null;
            ezh    parsed;
            mRL command;
            try
            {
                parsed = ezh.q("select CURRENT_VERSION();");
                command = new mRL(parsed, 1);
                statement = new Nev(settings, command);
                reader = statement.nQ(null, 0);
                if (! reader.WO())
                {
                    // This exception is caught by the handler just below. It reaches the caller
                    // inside the wrapper message, not on its own.
                    throw new System.Exception ("Check version failed.");
                }
            }
            catch (System.Exception ex)
            {
                // The original exception is only included in the message through JQ.Pl. It is not
                // attached as InnerException.
                throw new System.Exception ("Test connection failed, error: " + JQ.Pl(ex));
            }
            finally	{
                if (reader != null)
                {
                    reader.Wy ();
                }
                // The reader gets Wy() before the statement gets lr(), and both are skipped if
                // they were never assigned.
                if (statement != null)
                {
                    statement.lr ();
                }
            }
        }

        /// <summary>
        /// Runs the inner connection's Ag and then sends USE WAREHOUSE, USE DATABASE and USE SCHEMA
        /// from the settings. rO calls this again after clearing the session token, so it must stay
        /// safe to run more than once.
        /// </summary>
        public void Ag ()
        {
            innerConnection.Ag();
            string authScheme = settings.dd("");
            string initiateOAuth;
            Ruv builder;
            string   warehouse, database, schema;
            // With an auth scheme of OAuth or PKCE and initiateoauth set to OFF, the method
            // returns before any USE statement is sent.
            if (JQ.IM(authScheme, "OAuth") || JQ.IM(authScheme, "PKCE"))
            {
                initiateOAuth = settings.dd("initiateoauth");
                if (JQ.IM(initiateOAuth, "OFF"))
                {
                    return;
                }
            }
            builder = new Ruv();
            // Each step is nested in the one before it. Without a warehouse setting, neither the
            // database nor the schema is selected. For example, if only database and schema are
            // set, nothing is sent.
            if (! JQ.Wx (settings.dd("warehouse")))
            {
                warehouse = settings.dd("warehouse");
                // Each name is passed through NBJ.X before it is added to the USE text, the same
                // way the query builders add object names.
                builder.xe ("USE WAREHOUSE ").xe (NBJ.X(warehouse));
                NBJ.P(builder.ToString(), settings);
                // D(0) is called on the builder before it is reused for the next statement.
                builder.D(0);
                if (! JQ.Wx (settings.dd("database")))
                {
                    database = settings.dd("database");
                    builder.xe ("USE DATABASE ").xe (NBJ.X(database));
                    NBJ.P(builder.ToString(), settings);
                    builder.D(0);
                    if (! JQ.Wx (settings.dd("schema")))
                    {
                        schema = settings.dd("schema");
                        builder.xe ("USE SCHEMA ").xe (NBJ.X(schema));
                        NBJ.P(builder.ToString(), settings);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the call to the inner connection and does nothing else here.
        /// </summary>
        public void AC ()
        {
            innerConnection.AC();
        }

        public void AV ()
        {
        }

        /// <summary>
        /// Sends the autocommit statement only when the requested value differs from the cached
        /// one, then updates the cache. The first call may also read the setting through AH.
        /// </summary>
        public void II(bool enabled)
        {
            bool    current = AH();
            if (enabled != current)
            {
                NBJ.P(NBJ.T("autocommit", (enabled ? "True" : "False")), settings);
                autoCommit = new bool? (enabled);
            }
        }

        /// <summary>
        /// Sends begin transaction as plain text through NBJ.P. The auto-commit cache is not
        /// changed.
        /// </summary>
        public void AB ()
        {
            NBJ.P("begin transaction", settings);
        }

        public void Aj ()
        {
            NBJ.P("commit", settings);
        }

        public void Ax ()
        {
            NBJ.P("rollback", settings);
        }

        public void IW (int level)
        {
        }

        /// <summary>
        /// Only Nev statements get yB(). Other statement types are left as they are.
        /// </summary>
        public void Id (sR statement)
        {
            if (statement is Nev)
            {
                ((Nev) statement).yB();
            }
        }

        /// <summary>
        /// Adds a statement to the batch. The call is tried again after a refresh when an fL error
        /// that JQ.dl matches against uR was handled by rO. Any other fL is rethrown.
        /// </summary>
        public void QZ (sR statement, ezh parsed)
        {
            int    attempts = 1;
            do
            {
                try
                {
                    // The executor is created inside the try, so a failure while building it goes
                    // through the same fL handling as the batch call.
                    if (batchExecutor == null)
                    {
                        batchExecutor = new NBD (settings);
                    }
                    batchExecutor.QZ(statement, parsed);
                    break;
                }
                catch (fL ex)
                {
                    if (! JQ.dl(ex, typeof(uR)))
                    {
                        throw;
                    }
                    // A successful refresh raises attempts to 2. The finally block then takes it
                    // to 1, so the loop runs once more. Without a refresh it falls to 0 and the
                    // loop ends.
                    if (rO(ex))
                    {
                        attempts ++;
                    }
                }
                finally {
                    // This also runs after break, but break has already left the loop, so the
                    // decrement does not matter on success.
                    attempts--;
                }
            } while (attempts > 0);
        }

        /// <summary>
        /// Same retry pattern as QZ, with the parameter set passed along to the batch executor.
        /// </summary>
        public void QV (sR statement, ezh parsed, mRD parameters)
        {
            int    attempts = 1;
            do
            {
                try
                {
                    if (batchExecutor == null)
                    {
                        batchExecutor = new NBD (settings);
                    }
                    batchExecutor.QV(statement, parsed, parameters);
                    break;
                }
                catch (fL ex)
                {
                    if (! JQ.dl(ex, typeof(uR)))
                    {
                        throw;
                    }
                    if (rO(ex))
                    {
                        attempts ++;
                    }
                }
                finally {
                    attempts--;
                }
            } while (attempts > 0);
        }

        /// <summary>
        /// Hands the cleanup to the executor and drops it, so the next QZ or QV builds a new NBD
        /// from the current settings.
        /// </summary>
        public void Ap ()
        {
            if (batchExecutor != null)
            {
                batchExecutor.Ap();
                batchExecutor = null;
            }
        }

        /// <summary>
        /// Runs the pending batch, using the same refresh-and-retry loop as QZ and QV. With no
        /// executor it returns an empty array without any query.
        /// </summary>
        public int[] AZ ()
        {
            int    attempts = 1;
            int[]    result = new int[0];
            do
            {
                try
                {
                    if (batchExecutor == null)
                    {
                        // This return inside the try still runs the finally block, but it leaves
                        // the method straight away with the empty starting array.
                        return result;
                    }
                    result = batchExecutor.AZ();
                    break;
                }
                catch (fL ex)
                {
                    if (! JQ.dl(ex, typeof(uR)))
                    {
                        throw;
                    }
                    if (rO(ex))
                    {
                        attempts ++;
                    }
                }
                finally {
                    attempts--;
                }
            } while (attempts > 0);
            return result;
        }

        /// <summary>
        /// Gives 0 for any index when there is no executor. Otherwise the index goes to the
        /// executor unchanged.
        /// </summary>
        public int It (int index)
        {
            int    result;
            if (batchExecutor == null)
            {
                result = 0;
            }
            else
            {
                result = batchExecutor.It(index);
            }
            return result;
        }

        /// <summary>
        /// Gives null when there is no executor, so callers see no error for any index.
        /// </summary>
        public System.Exception IH (int index)
        {
            System.Exception    result;
            if (batchExecutor == null)
            {
                result = null;
            }
            else
            {
                result = batchExecutor.IH(index);
            }
            return result;
        }

        /// <summary>
        /// Gives 0 when there is no executor, the same as for an empty batch.
        /// </summary>
        public int IM ()
        {
            int    result;
            if (batchExecutor == null)
            {
                result = 0;
            }
            else
            {
                result = batchExecutor.IM();
            }
            return result;
        }

        public void AM (string name, string value)
        {
        }

        /// <summary>
        /// Reacts only to errors that JQ.dl matches against uR. It moves the current
        /// _persist_sessiontoken to _persist_previous_sessiontoken, clears the current one and
        /// reruns Ag. It returns true only if Ag finished without throwing, and any exception from
        /// these steps is swallowed here.
        /// </summary>
        public bool rO(System.Exception error) {
            bool refreshed = false;
            string   sessionToken;
            if (JQ.dl(error, typeof(uR)))
            {
                try
                {
                    // The old token is saved before it is cleared, so later code can still reach
                    // the value through the previous-token key.
                    sessionToken = settings.dd("_persist_sessiontoken");
                    settings.AZ("_persist_previous_sessiontoken", sessionToken);
                    settings.AZ("_persist_sessiontoken", "");
                    // Ag runs the inner connection's Ag first and then repeats the USE statements
                    // from the settings on the refreshed session.
                    Ag();
                    refreshed = true;
                }
                catch	(System.Exception)
                {
                }
            }
            return refreshed;
        }

        public void ry (System.Exception error)
        {
        }

        /// <summary>
        /// The text is fixed and takes no arguments, because databases are always listed for the
        /// whole account.
        /// </summary>
        private string BuildShowDatabasesQuery ()
        {
            string    query = "SHOW DATABASES IN ACCOUNT";
            return query;
        }

        /// <summary>
        /// With a catalog the text is SHOW SCHEMAS IN followed by the name from NBJ.X. With null it
        /// is just SHOW SCHEMAS with a trailing space.
        /// </summary>
        private string BuildShowSchemasQuery (string catalog)
        {
            Ruv    builder = new Ruv();
            builder.xe("SHOW SCHEMAS ");
            string    query;
            if (catalog != null)
            {
                builder.xe("IN ").xe(NBJ.X(catalog));
            }
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Picks TABLES or VIEWS when exactly one table type is requested and shows which one
        /// through typeFlags. In every other case it uses OBJECTS. The scope is the account, the
        /// database or one schema, depending on which of catalog and schema are present. The table
        /// name does not appear in the text.
        /// </summary>
        private string BuildShowObjectsQuery (bool includeTableTypes, string catalog, string schema, string table, string[] tableTypes, bool[] typeFlags)
        {
            Ruv    builder = new Ruv();
            builder.xe("SHOW ");
            bool    viewsOnly = false;
            bool    tablesOnly = false;
            string    query;
            // Only a one-element type list can narrow the command. For {"TABLE"} the result is
            // SHOW TABLES, for {"VIEW"} SHOW VIEWS, and for {"TABLE","VIEW"} or null SHOW OBJECTS.
            if (! includeTableTypes && tableTypes != null && tableTypes.Length == 1)
            {
                if (JQ.IM(tableTypes[0], "TABLE"))
                {
                    tablesOnly = true;
                }
                else if (JQ.IM (tableTypes[0], "VIEW"))
                {
                    viewsOnly = true;
                }
                // The flags are written on both branches, so the caller never reads values left
                // over from an earlier query.
                typeFlags[0] = viewsOnly;
                typeFlags[1] = tablesOnly;
                if (tablesOnly)
                {
                    builder.xe ("TABLES ");
                }
                if (viewsOnly)
                {
                    builder.xe ("VIEWS ");
                }
            }
            else
            {
                typeFlags[0] = false;
                typeFlags[1] = false;
                builder.xe ("OBJECTS ");
            }
            // The scope is chosen from catalog and schema only. A schema with a null catalog still
            // gives IN ACCOUNT. For example, DB and PUB give IN SCHEMA followed by the two
            // NBJ.X-wrapped names joined by a dot.
            if (catalog == null)
            {
                builder.xe("IN ACCOUNT");
            }
            else if (schema == null)
            {
                builder.xe("IN DATABASE ").xe(NBJ.X(catalog));
            }
            else
            {
                builder.xe("IN SCHEMA ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema));
            }
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Builds a SELECT on catalog.INFORMATION_SCHEMA.TABLES with an equality filter for each
        /// name given and an optional group of TABLE_TYPE filters. The RYk writer turns it into
        /// query text.
        /// </summary>
        private string BuildTablesQuery(bool includeTableTypes, string catalog, string schema, string table, string[] tableTypes)
        {
            mBN    select = new mBN ((aT) new RYX());
            // The catalog goes into the table path through mBp.q. So the view is read from the
            // requested database's own INFORMATION_SCHEMA.
            select.nI(mBp.q (catalog, "INFORMATION_SCHEMA", "TABLES").v());
            eYi<eYf>    columns = new eYi<eYf>();
            // This column order sets the positions 0 to 4 that n reads when includetabletypes is
            // on. Keep the two in step.
            columns.Add(new eLs("TABLE_CATALOG"));
            columns.Add(new eLs("TABLE_SCHEMA"));
            columns.Add(new eLs("TABLE_NAME"));
            columns.Add(new eLs("TABLE_TYPE"));
            columns.Add(new eLs("COMMENT"));
            select.HZ(columns);
            epX<eYz> filters = new epX<eYz>();
            epX<eYz>  typeFilters;
            epX<string>  expandedTypes;
            int    i, k;
            eYz condition;
            eYJ    writer;
            string    query;
            // A null name adds no filter for that column, so null means any value.
            if (catalog != null)
            {
                filters.Add(mBs.w ("TABLE_CATALOG", (ecO) 1, catalog));
            }
            if (schema != null)
            {
                filters.Add(mBs.w ("TABLE_SCHEMA", (ecO) 1, schema));
            }
            if (table != null)
            {
                filters.Add(mBs.w ("TABLE_NAME", (ecO) 1, table));
            }
            typeFilters = new epX<eYz>();
            if (tableTypes != null)
            {
                // Here "TABLE" or "BASE TABLE" is expanded to every entry of RYJ.r and "VIEW" to
                // every entry of RYJ.L. Other types are dropped, so a list with only other types
                // ends up with no type filter at all.
                if (! includeTableTypes)
                {
                    expandedTypes = new epX<string>();
                    for (i = 0; i < tableTypes.Length; i++)
                    {
                        if (JQ.IM(tableTypes[i], "TABLE") || JQ.IM(tableTypes[i], "BASE TABLE"))
                        {
                            for (k = 0; k < RYJ.r.Length; k++)
                            {
                                expandedTypes.Add(RYJ.r[k]);
                            }
                        }
                        else if (JQ.IM(tableTypes[i], "VIEW"))
                        {
                            for (k = 0; k < RYJ.L.Length; k++)
                            {
                                expandedTypes.Add(RYJ.L[k]);
                            }
                        }
                    }
                    tableTypes = expandedTypes.X();
                }
                for (i = 0; i < tableTypes.Length; i++)
                {
                    typeFilters.Add(mBs.w ("TABLE_TYPE", (ecO) 1, tableTypes[i]));
                }
            }
            // The type filters are first combined with each other using mode 2 and then added as
            // one entry. This keeps them apart from the name filters.
            if (typeFilters.HF() > 0)
            {
                filters.Add(mBs.c ((System.Collections.Generic.IList<eYz>) typeFilters, (ezR) 2));
            }
            // All filters are combined using mode 1. This includes the single type group when
            // there is one.
            condition = mBs.c ((System.Collections.Generic.IList<eYz>) filters, (ezR) 1);
            select.nM(condition);
            writer = new RYk();
            query = writer.Af(select);
            return query;
        }

        /// <summary>
        /// Builds SHOW &lt;kind&gt; KEYS IN ... for PRIMARY, IMPORTED or EXPORTED. It uses the
        /// narrowest scope the names allow: a table needs catalog and schema, and a schema needs a
        /// catalog.
        /// </summary>
        private string BuildShowKeysQuery (string catalog, string schema, string table, string keyKind, bool ignoreCase)
        {
            Ruv    builder;
            string    query;
            if (ignoreCase)
            {
                // With ignorecase on, each name that passes the JQ.Wx check is uppercased before
                // quoting, so "db" is sent as DB. Client-side matching afterwards uses Rui.R.
                catalog = (! JQ.Wx (catalog) ? catalog.ToUpper() : catalog);
                schema = (! JQ.Wx (schema) ? schema.ToUpper() : schema);
                table = (! JQ.Wx (table) ? table.ToUpper() : table);
            }
            builder = new Ruv();
            // For ("DB", "PUB", "T", "PRIMARY"), the text is SHOW PRIMARY KEYS IN TABLE followed
            // by the three NBJ.X-wrapped names joined by dots.
            builder.xe("SHOW ").xe(keyKind).xe(" KEYS ").xe("IN ");
            if (catalog != null)
            {
                if (schema != null)
                {
                    if (table != null)
                    {
                        builder.xe("TABLE ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema)).xe(".").xe(NBJ.X(table));
                    }
                    else
                    {
                        builder.xe("SCHEMA ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema));
                    }
                }
                else
                {
                    builder.xe("DATABASE ").xe(NBJ.X(catalog));
                }
            }
            else
            {
                builder.xe("ACCOUNT");
            }
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Builds SHOW COLUMNS with the same uppercasing rule as BuildShowKeysQuery when ignorecase
        /// is on.
        /// </summary>
        private string BuildShowColumnsQuery (string catalog, string schema, string table, bool ignoreCase)
        {
            Ruv    builder;
            string    query;
            if (ignoreCase)
            {
                catalog = (! JQ.Wx (catalog) ? catalog.ToUpper() : catalog);
                schema = (! JQ.Wx (schema) ? schema.ToUpper() : schema);
                table = (! JQ.Wx (table) ? table.ToUpper() : table);
            }
            builder = new Ruv();
            builder.xe("SHOW COLUMNS ");
            // Scope goes from wide to narrow: with no catalog, IN ACCOUNT; with no schema, IN
            // DATABASE; with no table, IN SCHEMA; otherwise IN TABLE with all three names. A table
            // without a schema is therefore not part of the query and is only matched on the
            // client side.
            if (catalog == null)
            {
                builder.xe("IN ACCOUNT");
            }
            else if (schema == null)
            {
                builder.xe("IN DATABASE ").xe(NBJ.X(catalog));
            }
            else if (table == null)
            {
                builder.xe("IN SCHEMA ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema));
            }
            else
            {
                builder.xe("IN TABLE ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema)).xe(".").xe(NBJ.X(table));
            }
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// The procedure name is not included. Qt and QH filter the names after the rows come back,
        /// so this text lists everything in the scope.
        /// </summary>
        private string BuildShowProceduresQuery (string catalog, string schema, string procedure, bool enableBuiltIn)
        {
            Ruv    builder = new Ruv();
            builder.xe("SHOW ");
            string    query;
            if (enableBuiltIn)
            {
                builder.xe("PROCEDURES ");
            }
            else
            {
                builder.xe("USER PROCEDURES ");
            }
            if (catalog == null)
            {
                builder.xe("IN ACCOUNT");
            }
            else if (schema == null)
            {
                builder.xe("IN DATABASE ").xe(NBJ.X(catalog));
            }
            else
            {
                builder.xe("IN SCHEMA ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema));
            }
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Builds DESC PROCEDURE with an optional path, the quoted name and the raw signature. A
        /// schema alone gives schema.name. A catalog and schema give the full path. A catalog
        /// without a schema gives only the name.
        /// </summary>
        private string BuildDescribeProcedureQuery (string catalog, string schema, string procedure, string signature)
        {
            Ruv    builder = new Ruv();
            builder.xe ("DESC PROCEDURE ");
            string    query;
            if (catalog == null)
            {
                if (schema != null)
                {
                    builder.xe(NBJ.X(schema)).xe(".");
                }
            }
            else
            {
                if (schema != null)
                {
                    builder.xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema)).xe(".");
                }
            }
            // The signature is added without NBJ.X, so it is sent exactly as cut from the argument
            // text or the describe row.
            builder.xe(NBJ.X(procedure)).xe("(").xe(signature).xe(")");
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Builds SHOW FUNCTIONS or SHOW USER FUNCTIONS, adds a LIKE clause when a name is given,
        /// and uses the same account, database or schema scope as the procedure query.
        /// </summary>
        private string BuildShowFunctionsQuery (string catalog, string schema, string function, bool enableBuiltIn, bool ignoreCase)
        {
            Ruv    builder = new Ruv();
            builder.xe("SHOW ");
            string    query;
            if (enableBuiltIn)
            {
                builder.xe("FUNCTIONS ");
            }
            else
            {
                builder.xe("USER FUNCTIONS ");
            }
            if (! JQ.Wx (function))
            {
                if (ignoreCase)
                {
                    // With ignorecase on, the name goes through JQ.FR before it is escaped, so the
                    // pattern sent is the result of that call.
                    function = JQ.FR (function);
                }
                // Backslashes are doubled and single quotes are doubled so the name stays inside
                // the quoted pattern. For example, O'Brien becomes O''Brien, and a\b becomes a\\b.
                function = function.Replace("\\", "\\\\").Replace("'", "''");
                builder.xe("LIKE '").xe(function).xe("' ");
            }
            if (catalog == null)
            {
                builder.xe("IN ACCOUNT");
            }
            else if (schema == null)
            {
                builder.xe("IN DATABASE ").xe(NBJ.X(catalog));
            }
            else
            {
                builder.xe("IN SCHEMA ").xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema));
            }
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Has the same layout as BuildDescribeProcedureQuery, but with DESC FUNCTION. A catalog
        /// without a schema again gives only the name.
        /// </summary>
        private string BuildDescribeFunctionQuery (string catalog, string schema, string function, string signature)
        {
            Ruv    builder = new Ruv();
            builder.xe ("DESC FUNCTION ");
            string    query;
            if (catalog == null)
            {
                if (schema != null)
                {
                    builder.xe(NBJ.X(schema)).xe(".");
                }
            }
            else
            {
                if (schema != null)
                {
                    builder.xe(NBJ.X(catalog)).xe(".").xe(NBJ.X(schema)).xe(".");
                }
            }
            builder.xe(NBJ.X(function)).xe("(").xe(signature).xe(")");
            query = builder.ToString();
            return query;
        }

        /// <summary>
        /// Turns the deferrability text into a number. A null value, NOT DEFERRABLE, or any text
        /// not listed below gives 7. INITIALLY DEFERRED gives 5 and INITIALLY IMMEDIATE gives 6.
        /// </summary>
        private int GetDeferrability (string deferrability)
        {
            int result;
            if (deferrability == null || JQ.IM(deferrability, "NOT DEFERRABLE"))
            {
                result = 7;
            }
            else if (JQ.IM(deferrability, "INITIALLY DEFERRED"))
            {
                result = 5;
            }
            else if (JQ.IM(deferrability, "INITIALLY IMMEDIATE"))
            {
                result = 6;
            }
            else
            {
                result = 7;
            }
            return result;
        }

        /// <summary>
        /// Joins catalog, schema, table and column, each followed by a "\0" separator. A part that
        /// JQ.Wx flags is left out, but its separator is kept. For example, DB, PUB, T and C give
        /// "DB\0PUB\0T\0C\0", and a missing schema gives "DB\0\0T\0C\0".
        /// </summary>
        private string BuildColumnKey (string catalog, string schema, string table, string column)
        {
            Ruv    builder = new Ruv();
            string    key;
            if (! JQ.Wx (catalog))
            {
                builder.xe(catalog);
            }
            // The separators keep the parts apart, so "A"+"BC" and "AB"+"C" give different keys
            // even though the joined text would otherwise be the same.
            builder.xe("\0");
            if (! JQ.Wx (schema))
            {
                builder.xe(schema);
            }
            builder.xe("\0");
            if (! JQ.Wx (table))
            {
                builder.xe(table);
            }
            builder.xe("\0");
            if (! JQ.Wx (column))
            {
                builder.xe(column);
            }
            builder.xe("\0");
            key = builder.ToString();
            return key;
        }

        /// <summary>
        /// Checks whether the command is a select on NativeQuery(...). If it is, the text inside is
        /// parsed as its own statement and runs as an sN. For any other command it returns null, so
        /// IQ falls back to Neh or Nev.
        /// </summary>
        private sR CreateNativeQueryStatement (mRL command)
        {
            eYR    query = command.m().S();
            meB   kind = command.m().h();
            eYi<eYf>    columns;
            eYf    column;
            mBp    source;
            mBB    select;
            mBc    argument;
            string    nativeSql;
            ezh    parsed;
            mRL    nativeCommand;
            sN    nativeStatement;
            sR    result;
            bool    isPlainSelect;
            // Only kind bj with a query part qualifies. Everything else returns null at once.
            if (query == null || kind != meB.bj)
            {
                result = null;
            }
            else
            {
                columns = query.kn();
                // The select must have exactly one column and that column must be an mBL. Two
                // columns, or a single named column, fall through to null.
                if (columns.R() != 1)
                {
                    result = null;
                }
                else
                {
                    column = columns.J(0);
                    if (! (column is mBL))
                    {
                        result = null;
                    }
                    else
                    {
                        source = query.kH();
                        // The source must pass FP() and have the name NativeQuery, compared
                        // through JQ.IM. Any other source, such as a normal table, returns null.
                        if (! source.FP())
                        {
                            result = null;
                        }
                        else
                        {
                            if (! JQ.IM(source.v(), "NativeQuery"))
                            {
                                result = null;
                            }
                            else
                            {
                                if (query is mBB)
                                {
                                    select = (mBB) query;
                                    // For an mBB select, kk must be null and gW, gQ and gI must
                                    // each be null or empty. Any extra clause throws instead of
                                    // being ignored, with the message naming the one allowed form.
                                    isPlainSelect = select.kk() == null
                                        && (select.gW() == null || select.gW().R() == 0)
                                        && (select.gQ() == null || select.gQ().R() == 0)
                                        && (select.gI() == null || select.gI().R() == 0);
                                    if (! isPlainSelect) {
                                        throw Lv.o("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
                                    }
                                }
                                // The first argument of the source is cast to mBc, and its R()
                                // text is parsed as the real statement. An argument of another
                                // type throws InvalidCastException.
                                argument = (mBc) source.T().P().J(0);
                                nativeSql = argument.R();
                                parsed = ezh.q(nativeSql);
                                // The new command keeps three values from the original command,
                                // taken through h(), P() and G(), and replaces only the parsed
                                // statement.
                                nativeCommand = new mRL (parsed, command.h(), command.P(), command.G());
                                nativeStatement = new sN(settings, nativeCommand);
                                // de(true) is set on the sN before it is returned, and nothing
                                // else changes it here.
                                nativeStatement.de(true);
                                result = nativeStatement;
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
