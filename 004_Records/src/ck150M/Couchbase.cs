/*
 * Runs SQL-style operations against a document database queried with N1QL, and also fetches and
 * parses JSON. The static constructor of nUf maps operation names to handler classes and registers
 * aggregate functions, and nUq reads each aggregate's value back from result rows. The select,
 * insert, update and delete handlers each take the connection and parsed query from the context's
 * language.service entry, fill request values and pass them to another operation; insert, update
 * and delete receive the returned rows through AO. Insert and update first run the nUy column
 * listing to get each column's SystemDataType, while select uses that listing to replace SELECT *
 * with an explicit column list and pages through results using rows@next. The connection test goes
 * through nUw, which gets JSON from a file, a URI or literal text via nUH.e and parses it, and nUI
 * copies connection fields into a state object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Design;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Net;

using System.Management;

using System.Data;
using ck150M;
using System.Linq;

namespace ck150M {
    /// <summary>
    /// An instance is passed to sH.V in nUf's static constructor; Ol builds a new nUk on every call
    /// rather than handing back a shared one.
    /// </summary>
    internal sealed class nUO : sU {
        public override UZ Ol() {
            UZ provider = new nUk();
            return provider;
        }
    }

    /// <summary>
    /// Delete handler, mapped to the DELETE operation name in nUf. It passes the document id and
    /// table name to an nsf operation and supplies itself as the PU callback, so rows coming back
    /// from that operation arrive in AO.
    /// </summary>
    internal class nUl : nUD, qA, PU {
        private nJq connection;

        /// <summary>
        /// Returns an empty description; unlike nUw, these handlers publish no input definitions.
        /// </summary>
        public string OQ() {
            string info = "";
            return info;
        }

        /// <summary>
        /// The context is stored in p before base.W runs, and the later steps use both. The
        /// document id comes from the query field named by nUG.v, and together with TableName it is
        /// the only value set before the call.
        /// </summary>
        public void AY(nVX context) {
            this.p = context;
            base.W(this.p);

            // Read the connection and the parsed query
            nTr languageService = (nTr)context.Mg("language.service");
            this.connection = languageService.MM("_connection");
            nJq query = (nJq)languageService.MM("_query");
            String tableName = query.HO("table");
            this.m.rZ("id", query.HO(nUG.v));
            this.m.rZ("TableName", tableName);

            // Clearing c first means CompleteDelete only sees rows that AO appends during the nsf
            // call below.
            this.c.Clear();

            // Delete the document from Couchbase
            p.Ql(new nsf(), m, (PU)this);
            // CompleteDelete runs as soon as Ql returns, so it counts on AO having been called
            // during Ql.
            CompleteDelete();
        }

        /// <summary>
        /// p.MH is called only when at least one row arrived through AO; an empty result skips it
        /// without raising an error.
        /// </summary>
        private void CompleteDelete() {
            // Report the result back to the engine
            if (c.G() > 0) {
                nVZ result = (nVZ)c.J(0);
                p.MH();
            }
        }

        /// <summary>
        /// Row callback from the PU interface: each returned row goes through V and is queued in c
        /// for the completion step.
        /// </summary>
        public void AO(nJq row) {
            nVZ item = row.V();
            this.c.Add(item);
        }
    }

    /// <summary>
    /// Insert handler, mapped to INSERT. It first gets column metadata by running nUy through rB,
    /// then turns the parsed name and value lists into repeated columnname#, columnvalue# and
    /// columntype# entries, sending the id column to the document id instead.
    /// </summary>
    class nUX : nUD, qA, PU {
        private nJq connection;

        public string OQ() {
            string info = "";
            return info;
        }

        public void AY(nVX context) {
            base.p = context;
            base.W(base.p);

            // Read the connection and the parsed query
            nTr languageService = (nTr)context.Mg("language.service");
            this.connection = (nJq)languageService.MM("_connection");
            nJq query = (nJq)languageService.MM("_query");

            // Table/column info
            String tableName = query.HO("table");

            // Column
            nJq column;

            // Set up columns and values
            nJq columnQuery = base.p.MM();
            // columnQuery is given this handler's m through HB. It then gets the lowercase
            // tablename key that nUy reads, plus the connectionobject value from the connection.
            columnQuery.HB(base.m);
            columnQuery.rZ("tablename", tableName);
            columnQuery.rZ("connectionobject", this.connection.HO("connectionobject"));
            // The array returned here is the lookup table for the loop below; each non-id column
            // name is turned into a position in it by nUD.X.
            nJq[] columns = base.p.rB(new nUy(), columnQuery);

            // Names and values are split on '|' and paired by position, so values[i] belongs to
            // names[i]. The value list needs at least as many entries as the name list, or the
            // indexing in the loop throws IndexOutOfRangeException.
            String[] columnNames = nOw.D(query.HO(nUG.cce), false, '|');
            String[] columnValues = nOw.D(query.HO(nUG.I), false, '|');

            // Go through each column
            for (int i = 0; i < columnNames.Length; i++) {
                String columnName = columnNames[i];
                String columnValue = columnValues[i];
                String dataType;

                // Couchbase requires that the document ID is set in every JSON document
                if (columnName.ToLower().Equals("id")) {
                    // Example: names 'id|name|abv' with values 'k1|Ale|5' set id to k1 here and
                    // move to the next column, so the id never becomes a columnname# entry. The
                    // test lowercases first, so 'ID' and 'Id' match too.
                    this.m.rZ("id", columnValue);
                    continue;
                }

                // Hp(true) is called on the metadata row of each column being written, and that
                // row's SystemDataType supplies the columntype# value.
                column = columns[nUD.X(columns, columnName)];
                // Mark the column as visible
                column.Hp(true);
                dataType = column.HO("SystemDataType");

                // The three '#' keys are written once per non-id column, in list order. In the
                // example above, name and abv each add one name, one value and one type entry,
                // which keeps the three sequences aligned.
                this.m.rZ("columnname#", columnName);
                this.m.rZ("columnvalue#", columnValue);
                this.m.rZ("columntype#", dataType);
            }

            // Target table
            this.m.rZ("TableName", tableName);
            // c is cleared only now, after the column lookup, so ReturnInsertedId sees just the
            // rows that come back from the nsP call.
            this.c.Clear();

            // Insert the document into Couchbase
            base.p.Ql(new nsP(), this.m, (PU)this);
            ReturnInsertedId();
        }

        /// <summary>
        /// Only the first returned row is used: its id and its cb:success value go to rA under 'id'
        /// and 'successs', then MH is called. When no row came back, nothing is reported.
        /// </summary>
        private void ReturnInsertedId() {
            nVZ result;

            // Pull out the new ID that's returned from the Push and send it back to the engine
            if (c.G() > 0) {
                result = (nVZ)c.J(0);
                base.p.rA("id", result.N("id"));

                // Return the success flag
                base.p.rA("successs", result.N("cb:success"));
                base.p.MH();
            }
        }

        /// <summary>
        /// Same row callback as in the delete handler: rows are queued in c for ReturnInsertedId.
        /// </summary>
        public void AO(nJq row) {
            nVZ item = row.V();
            this.c.Add(item);
        }
    }

    /// <summary>
    /// Column listing, mapped to LISTCOLUMNS and also created directly by the insert, update and
    /// select handlers. It builds a ListColumns statement for one table and sends it to nsU with
    /// PushSchema on.
    /// </summary>
    class nUy : nUD, qA {
        private String tableName;

        public string OQ() {
            string info = "";
            return info;
        }

        public void AY(nVX context) {
            this.p = context;
            base.W(this.p);

            // Extract input values
            nTr languageService = (nTr)context.Mg("language.service");
            nJq query = languageService.MM("_query");
            // The table name comes from the lowercase tablename key in m, the same key that nUX
            // and nUs set on the query they pass along with a new nUy.
            this.tableName = this.m.HO("tablename");

            // https://developer.couchbase.com/documentation/server/current/indexes/list-columns.html

            // Build N1QL query
            string columnSql = G(this.tableName, "ListColumns");

            // Prepare a GET
            this.m.rZ("TableName", this.tableName);
            this.m.rZ("N1QLQuery", columnSql);

            // Schema discovery only pushes the schema of the data
            this.m.rZ("PushSchema", "true");

            this.c.Clear();

            // Hit the Couchbase server
            this.p.rH(new nsU(), this.m);
        }
    }

    /// <summary>
    /// Table listing, mapped to LISTTABLES: it empties c and hands m to an nss operation through rH
    /// without adding anything.
    /// </summary>
    class nUB : nUD, qA {
        public string OQ() {
            string info = "";
            return info;
        }

        public void AY(nVX context) {
            this.p = context;
            base.W(this.p);

            // Clear results
            this.c.Clear();

            // Get database list
            this.p.rH(new nss(), this.m);
        }
    }

    /// <summary>
    /// Static registration data. The static constructor runs once, before nUf is first used, and
    /// fills the option list, passes the nUO factory to sH.V, maps operation names to handler types
    /// and registers the aggregate functions.
    /// </summary>
    class nUf {
        public static bool Y = false;
        public static bool K = false;
        public static String[] J = new String[] { };
        public static String[] o = null;
        /// <summary>
        /// The static constructor maps seven operation names, each to one handler type. nUw is not
        /// mapped here and is reached only through the connection test in nUU.
        /// </summary>
        public static nrZ<String, System.Type> N = new nrZ<String, System.Type>();
        public static nrZ<String, System.Type> u = null;
        /// <summary>
        /// Receives four fixed name=value option strings in the static constructor.
        /// </summary>
        public static UD ccn = new UD();

        static nUf() {
            ccn.e("ResultsIncludeSchema=FullSchema");
            ccn.e("RequiresStatementProcessing=false");
            ccn.e("SupportsMultipleSchemas=true");
            ccn.e("PreserveNameHierarchy=true");

            // Because this runs inside the static constructor, sH.V receives a new nUO only once,
            // on first use of nUf.
            sH.V(new nUO());

            // Query: ConnectionOps
            N.V("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(nUU));

            // Query: TableOps
            N.V("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(nUB));
            N.V("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(nUy));

            // Query: SelectOps
            N.V("MELMETRO.COUCHBASEADOOPS.SELECT", typeof(nUP));

            // Query: InsertOps
            N.V("MELMETRO.COUCHBASEADOOPS.INSERT", typeof(nUX));

            // Query: UpdateOps
            N.V("MELMETRO.COUCHBASEADOOPS.UPDATE", typeof(nUs));

            // Query: DeleteOps
            N.V("MELMETRO.COUCHBASEADOOPS.DELETE", typeof(nUl));

            // Aggregates
            UP.o(new nUq("SUM", "double", 1, 1, true));
            // Every aggregate takes exactly one argument (minimum and maximum are both 1) and is
            // built with alias set to true, so nUq.l reads its result from the row entry named by
            // the expression's alias.
            UP.o(new nUq("AVG", "double", 1, 1, true));
            UP.o(new nUq("MIN", "double", 1, 1, true));
            UP.o(new nUq("MINDATE", "datetime", 1, 1, true));
            UP.o(new nUq("MAX", "double", 1, 1, true));
            UP.o(new nUq("COUNT", "int", 1, 1, true));
            UP.o(new nUq("COUNT_DISTINCT", "int", 1, 1, true));
            UP.o(new nUq("ARRAY_AGG", "string", 1, 1, true));
            UP.o(new nUq("ARRAY_AGG_DISTINCT", "string", 1, 1, true));
        }
    }

    /// <summary>
    /// Aggregate definition whose value is not computed here but read back from the result row;
    /// useAlias decides which key l looks up.
    /// </summary>
    sealed class nUq : UU {
        bool useAlias = false;
        String functionName = null;

        public nUq(String name, String type, int minArgs, int maxArgs, bool alias)
        : base(name, type, minArgs, maxArgs) {
            this.useAlias = alias;
            this.functionName = name;
        }

        /// <summary>
        /// Example: with useAlias true and Pe.D returning, say, 'Total' for the expression, l
        /// returns the row's 'total' entry; with useAlias false it uses expression.u lowercased.
        /// Both paths lowercase the key, so the row must hold its names in lowercase.
        /// </summary>
        public override String l(nJq row, wA expression, String[] names, String[] values) {
            String alias;
            String value;

            if (this.useAlias) {
                alias = Pe.D(expression).ToLower();
                value = row.HO(alias);
            }
            else {
                value = row.HO(expression.u.ToLower());
            }

            return value;
        }

        /// <summary>
        /// Oj reports true for every aggregate, and Of mirrors useAlias, which every registration
        /// in nUf sets to true.
        /// </summary>
        public override bool Oj() {
            bool result = true;
            return result;
        }

        public override bool Of() {
            bool result = this.useAlias;
            return result;
        }
    }

    /// <summary>
    /// Select handler, mapped to SELECT. It pages through a table and carries state between pages
    /// in rows@next, a '|' pair of rows already pushed and the row limit. For SELECT * without a
    /// schema push it first lists the columns and replaces the star with an explicit column list.
    /// </summary>
    class nUP : nUD, qA, PU {
        nJq connection = null;

        // Columns discovered for the table
        private nDT<nJq> columns;

        public string OQ() {
            String info = "";
            return info;
        }

        public void AY(nVX context) {
            this.p = context;
            base.W(this.p);

            // Read the connection and the parsed query
            nTr languageService = (nTr)context.Mg("language.service");
            this.connection = (nJq)languageService.MM("_connection");
            nJq query = (nJq)languageService.MM("_query");

            // Table/column info
            String tableName = query.HO("table");
            String selectColumns = query.HO("SelectColumns");
            String selectAliases = query.HO(nUG.H);
            // pushSchema is true whenever specific columns are requested. For '*' it depends on
            // nOw.m applied to a connection value, with false as the fallback argument, and the
            // discovery branch below runs only when that gives false.
            bool pushSchema = !selectColumns.Equals("*") || nOw.m(this.connection.HO(""), false);

            // This uses the same rows@next test as the paging block further down, so column
            // discovery runs only on the call that also starts paging with pushedRows at 0, never
            // on later pages.
            if (!pushSchema && nOw.na(this.p.Mn("rows@next"))) {
                // https://developer.couchbase.com/documentation/server/current/indexes/list-columns.html

                // Reset any previous schema
                columns = new nDT<nJq>();

                // Colums to select
                selectColumns = "";

                // Build N1QL query
                nJq columnQuery = this.p.MM();
                // The discovery request mirrors nUy's own setup. Passing this handler as PU makes
                // each listed column arrive in AO, which appends it to columns.
                String columnSql = G(tableName, "ListColumns");

                // Prepare a GET
                columnQuery.rZ("TableName", tableName);
                columnQuery.rZ("N1QLQuery", columnSql);

                // Schema discovery only pushes the schema of the data
                columnQuery.rZ("PushSchema", "true");

                // Retrieve the list of columns (avoids "SELECT *")
                this.p.Ql(new nUy(), columnQuery, this);

                // Loop through each column and construct select query
                nDM<nJq> enumerator = columns.a();
                // The enumerator is disposed in finally even when building the list throws.
                try {
                    while (enumerator.MoveNext()) {
                        nJq column = enumerator.get_Current();

                        // The comma goes before every column except the first, because
                        // selectColumns starts empty. Example for table beer with columns id and
                        // name, where name's LeafName has no '_': the list becomes
                        // 'META(`beer`).id AS id,' followed by whatever nUD.t returns for name.
                        if (!selectColumns.Equals(""))
                            selectColumns += ",";
                        // The id column is matched case-insensitively and is read from the
                        // document metadata rather than the JSON body, keeping its original column
                        // name as the alias. Leaf names containing '_' go through nUD.q with both
                        // names.
                        if (column.HO("ColumnName").ToLower().Equals("id"))
                            // ID contains the document identifier and is not a part of the JSON
                            selectColumns += "META(`" + tableName + "`).id AS " + column.HO("ColumnName");
                        else if (column.HO("other:LeafName").IndexOf("_") < 0)
                            // This is not a map or repeat
                            selectColumns += nUD.t(column.HO("ColumnName"));
                        else
                            selectColumns += nUD.q(column.HO("ColumnName"), column.HO("other:LeafName"));
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            else
                // Force the required columns to appear
                selectColumns = nUD.k(selectColumns);

            // Create paging
            int pageSize = nOw.c(this.m.HO("pagesize"), 100000);
            // Example: with pageSize 100000 and rows@next '40000|-1', the 40000 pushed rows fill
            // less than a page, so the previous page was the last one and nothing more is
            // requested.
            if (!nOw.na(this.p.Mn("rows@next"))) {
                // We've pushed data previously, attempt to append to this data
                this.pushedRows = nOw.nX(nOw.D(this.p.Mn("rows@next"), true, '|')[0]);
                this.limit = nOw.nX(nOw.D(this.p.Mn("rows@next"), true, '|')[1]);

                // Stop once fewer rows than a page have been pushed
                if (this.pushedRows < pageSize)
                    return;
            }
            else {
                // First page: pushedRows and columns are reset, and the limit comes from the
                // query's LIMIT with -1 as the fallback argument. The checks below treat any
                // negative limit as no limit.
                this.pushedRows = 0;
                this.columns = null;
                this.limit = nOw.c(query.HO("LIMIT"), -1);
            }

            // && binds tighter than ||, so this stops when a positive limit has already been
            // reached, or when there is no limit and a short page has been pushed. After it,
            // pageSize is cut to the rows still owed: with limit 250, pushedRows 200 and pageSize
            // 100, the next page asks for 50.
            if (this.limit > 0 && this.pushedRows >= this.limit || this.limit < 0 && this.pushedRows > 0 && this.pushedRows < pageSize)
                return;

            // Honor the SQL LIMIT - we don't need to push more than is requested
            if (this.limit > 0 && pageSize > this.limit - this.pushedRows)
                pageSize = this.limit - this.pushedRows;

            // Prepare SQL for data push
            String selectSql = E(tableName, "Select", pageSize, this.pushedRows);

            // N1QL does not support "SELECT *" with document databases => push as "SELECT leaf_value, leaf_value, ..."
            if (selectSql.IndexOf("SELECT *") > -1)
                selectSql = selectSql.Replace("SELECT *", "SELECT " + selectColumns);

            // Prepare a GET
            m.rZ("TableName", tableName);
            // If the statement from E contains the literal 'SELECT *', that text is swapped for
            // selectColumns before sending, and the same list is also passed on under
            // SelectColumns.
            m.rZ("SelectColumns", selectColumns);
            m.rZ("SelectAliases", selectAliases);

            // Whether the schema of the data is pushed
            m.rZ("PushSchema", "" + pushSchema);

            // PushData is always true for select, whereas the column listing sets only PushSchema.
            m.rZ("PushData", "true");

            // The paging counters are sent as decimal strings alongside the statement.
            m.rZ("PushedRows", "" + this.pushedRows);
            m.rZ("Limit", "" + this.limit);
            m.rZ("N1QLQuery", selectSql);

            this.c.Clear();

            // Hit the Couchbase server
            p.rH(new nsU(), m);
        }

        /// <summary>
        /// Receives the column rows from the discovery call in AY and appends each one to columns
        /// after calling p.MH.
        /// </summary>
        public void AO(nJq row) {
            p.MH();
            columns.Add(row);
        }

        /// <summary>
        /// limit and pushedRows persist on the instance between AY calls, but AY overwrites both
        /// from rows@next, or resets them, before it uses them.
        /// </summary>
        private int limit = -1;

        // Number of rows we have pushed
        private int pushedRows;
    }

    /// <summary>
    /// Connection test, mapped to TESTCONNECTION. It lists tables through the JSON fetch in nUw
    /// with repeat element '/'. Because its AO ignores every row, the outcome depends only on
    /// whether that call throws.
    /// </summary>
    class nUU : nUD, qA, PU {
        private nVX context;

        public string OQ() {
            string info = "";
            return info;
        }

        public void AY(nVX requestContext) {
            this.context = requestContext;

            base.W(this.context);

            // List the tables to verify the connection
            string uri = this.W((string)null, "ListTables");
            m.rZ("uri", uri);
            // A repeat element of '/' matches the default listed in nUw's input description.
            this.m.rZ("repeatelement", "/");

            this.c.Clear();

            // Get database list
            context.Ql(new nUw(), m, (PU)this);
        }

        public void AO(nJq row) {
        }
    }

    /// <summary>
    /// Update handler, mapped to UPDATE. It follows the insert flow, but takes the document id from
    /// its own query field, refuses any attempt to set the id column, and sends the column entries
    /// to an nsH operation.
    /// </summary>
    class nUs : nUD, qA, PU {
        nJq connection = null;

        public string OQ() {
            string info = "";
            return info;
        }

        public void AY(nVX context) {
            this.p = context;
            base.W(this.p);

            // Read the connection and the parsed query
            nTr languageService = (nTr)context.Mg("language.service");
            this.connection = (nJq)languageService.MM("_connection");
            nJq query = (nJq)languageService.MM("_query");

            // Table/column info
            String tableName = query.HO("table");
            nJq columnQuery = this.p.MM();
            columnQuery.HB(this.m);
            columnQuery.rZ("tablename", tableName);
            columnQuery.rZ("connectionobject", this.connection.HO("connectionobject"));
            nJq[] columns = this.p.rB(new nUy(), columnQuery);

            // Names and values are again paired by position after splitting on '|', this time from
            // the nUG.k and nUG.ccf fields.
            String[] columnNames = nOw.D(query.HO(nUG.k), false, '|');
            String[] columnValues = nOw.D(query.HO(nUG.ccf), false, '|');

            // Document ID to update
            this.m.rZ("id", query.HO(nUG.ccg));

            for (int i = 0; i < columnNames.Length; i++) {
                String columnName = columnNames[i];
                String columnValue = columnValues[i];
                nJq column;
                String dataType;

                // The document ID cannot be changed
                if (columnName.ToLower().Equals("id")) {
                    // The check runs inside the loop, so for names 'name|ID' the name entries are
                    // already written to m when this throws, but the nsH call is never reached.
                    throw new nVq("CouchbaseException", "ID column (primary key) is read-only.");
                }

                column = columns[nUD.X(columns, columnName)];
                column.Hp(true);
                dataType = column.HO("SystemDataType");

                this.m.rZ("columnname#", columnName);
                this.m.rZ("columnvalue#", columnValue);
                this.m.rZ("columntype#", dataType);
            }

            // Target table
            m.rZ("TableName", tableName);

            this.c.Clear();

            // Update the document in Couchbase
            p.Ql(new nsH(), m, (PU)this);
            ReturnUpdatedId();
        }

        /// <summary>
        /// Reports the same way as the insert path: the first row's id and cb:success go to rA,
        /// then MH is called; nothing is reported when no row came back.
        /// </summary>
        private void ReturnUpdatedId() {
            nVZ result;

            // Pull out the ID that's returned from the Push and send it back to the engine
            if (c.G() > 0) {
                result = (nVZ)c.J(0);

                // Document ID
                p.rA("id", result.N("id"));

                // Update must return "success"
                p.rA("successs", result.N("cb:success"));
                p.MH();
            }
        }

        public void AO(nJq row) {
            nVZ item = row.V();
            this.c.Add(item);
        }
    }

    /// <summary>
    /// Shared JSON fetch logic. The static strings o and r are input definitions spliced into nUw's
    /// description, and e turns the request's uri or text into a JSON string.
    /// </summary>
    class nUH {
        public static String E = "/";
        /// <summary>
        /// Proxy, firewall, header, logging and Kerberos inputs that nUw.OQ appends to its
        /// description.
        /// </summary>
        public static String o =
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
            "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
            "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
            "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
            "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
            "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
            "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
            "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
            "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
            "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
            "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
            "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
            "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
            "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
            "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
            "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +
            "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
            "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
            "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" +
            "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";

        /// <summary>
        /// OAuth inputs. A version of 1.0 or 2.0 switches e to nse encoding and adds an
        /// Authorization header.
        /// </summary>
        public static String r = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/>" +
        "<input name='token' desc='The access token for OAuth.'/>" +
        "<input name='token_secret' desc='The access token secret. OAuth 1.0 only.'/>" +
        "<input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />" +
        "<input name='client_id' desc='The client Id. OAuth 1.0 only.'/>" +
        "<input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>" +
        "<input name='other_options' desc='Other options to control the behavior of OAuth.'/>";

        /// <summary>
        /// Returns text unchanged when no uri is given. Otherwise it reads a local file or sends an
        /// HTTP request and returns the response text, and it throws when neither uri nor text is
        /// set.
        /// </summary>
        protected internal String e(nVX context) {
            String uri = context.Mn("uri");
            String text = context.Mn("text");
            String method = context.Mn("method");
            String version;
            bool isFile;
            String data;
            Uri parsedUri;
            String host;
            String lowerUri;
            byte[] bom;
            byte[] bytes;
            nHn request;
            String contentType;
            nDs parameters;
            int nameCount;
            int valueCount;
            int index;
            String paramName;
            String paramValue;
            nsk oauth;
            String result;

            // Upper-casing lets GET, get and Get all pick the same branch below.
            if (!nOw.na(method))
                method = method.ToUpper();

            version = context.Mn("version");
            if (nOw.na(uri) && nOw.na(text))
                throw new nOP("The uri or text attribute must be specified.");

            isFile = false;
            if (!nOw.na(uri)) {
                //...attempt to use URI like a file
                try {
                    //Is it really a URI
                    parsedUri = new Uri(uri);
                    host = parsedUri.Host;
                    if (host == null || "".Equals(host))
                        isFile = true;
                    else
                        isFile = false;
                }
                catch (Exception ex) {
                    lowerUri = uri.ToLower();
                    if (lowerUri.StartsWith("http://") || lowerUri.StartsWith("https://"))
                        throw new nVq("getJSONData", nOw.Iu(ex));
                    isFile = true;
                }

                if (isFile) {
                    //...parse the file as UTF-8, skipping the 3 byte BOM if present
                    bom = new byte[] { 239, 187, 191 }; // BOM
                    bytes = nOw.N(context, uri);
                    try {
                        // The length check guards the three-byte comparison. When the BOM is
                        // present, decoding starts at offset 3 and covers Length - 3 bytes.
                        if (bytes.Length >= 3 && bytes[0] == bom[0] && bytes[1] == bom[1] && bytes[2] == bom[2])
                            data = System.Text.Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
                        else
                            data = System.Text.Encoding.UTF8.GetString(bytes);
                    }
                    catch (Exception) {
                        throw new nOP("UTF-8 encoding is not supported by the current system.");
                    }
                }
                else {
                    //...it is a URI, attempt to get it
                    request = new nHn(context.Mr());
                    request.D(uri);
                    contentType = context.Mn("contenttype");
                    data = context.Mn("data");
                    parameters = new nDs();

                    //add any query string parameters
                    if (nOw.na(data) && context.MK("paramname") > 0) {
                        // Parameters are built only when no data is given; with data present the
                        // POST branch sends the data instead, so data and paramname are never
                        // combined.
                        nameCount = context.MK("paramname");
                        valueCount = context.MK("paramvalue");
                        if (nameCount != valueCount)
                            throw new nOP("Mismatch between paramname and paramvalue parameters.");

                        // Example: names a and b with values 1 and 2 produce 'a=1&b=2'. Each value
                        // goes through nse.J for OAuth versions and through nOw.nO otherwise,
                        // while names are added unchanged.
                        for (index = 0; index < nameCount; index++) {
                            paramName = context.rO("paramname", index);
                            paramValue = context.rO("paramvalue", index);
                            //append seperator of &'s
                            if (index > 0)
                                parameters.Hl("&");

                            parameters.Hl(paramName);
                            parameters.Hl("=");
                            if (!nOw.na(version) && (version.Equals("1.0") || version.Equals("2.0")))
                                parameters.Hl(nse.J(paramValue));
                            else
                                parameters.Hl(nOw.nO(paramValue));
                        }
                    }

                    //add any query string to the original query
                    if (method.Equals("GET") || method.Equals("DELETE")) {
                        if (parameters.N() > 0) {
                            //Find if there is already a query string in the uri
                            if (uri.IndexOf('?') > 0)
                                uri = uri + "&" + parameters.ToString();
                            else
                                uri = uri + "?" + parameters.ToString();
                        }
                        request.D(uri);
                    }
                    else if (method.Equals("POST") || method.Equals("PUT")) {
                        //Add contentType for post
                        if (nOw.na(contentType))
                            contentType = "application/x-www-form-urlencoded";

                        //if we are posting data then we should add params as post data (not as query string)
                        if (!nOw.na(data)) {
                            // Only form content is encoded, and any other content type sends data
                            // verbatim. When data is empty nothing is added here, so the body is
                            // the parameter string built above.
                            if (contentType.Equals("application/x-www-form-urlencoded")) {
                                if (!nOw.na(version) && (version.Equals("1.0") || version.Equals("2.0")))
                                    parameters.Hl(nse.J(data));
                                else
                                    parameters.Hl(nOw.nO(data));
                            }
                            else
                                parameters.Hl(data);
                        }


                        request.h(parameters.ToString());
                    }


                    //Set the content type
                    request.W(contentType);

                    //Attempt the request
                    try {
                        //If oauth is enabled, add headers here
                        if (!nOw.na(version) && (version.Equals("1.0") || version.Equals("2.0"))) {
                            // With OAuth, the content type goes to the signer, and request.i()
                            // does too when parameters exist. The result of nse.e is set as the
                            // Authorization header before the method runs.
                            oauth = nsk.Pb(context);
                            oauth.Yh(contentType);
                            if (parameters.N() > 0)
                                oauth.Yo(request.i());


                            request.i("Authorization", nse.e(oauth, method, request.J()));
                        }


                        request.R(method);
                    }
                    catch (Exception ex) {
                        // After a failure, a non-empty request.o() becomes the error message;
                        // otherwise the original exception is wrapped.
                        if (request.o() != null && !request.o().Equals(""))
                            throw new nOP(request.o());
                        else
                            throw new nOP(ex);
                    }

                    //Check for error on do
                    if (request.o() == null)
                        throw new nOP("Unable to do a " + method + " on " + context.Mn("uri"));

                    // A null request.o() after a call that did not throw counts as failure, and
                    // that message names the original uri input rather than the one with
                    // parameters appended.
                    data = request.o();
                }
            }
            else
                data = text;

            result = data;
            return result;
        }
    }

    /// <summary>
    /// JSON fetch-and-parse operation: it gets the text through nUH.e, configures an nHM parser
    /// from the context inputs, parses, and then checks the optional result code or error message.
    /// </summary>
    class nUw : nUH, qA {
        /// <summary>
        /// The description joins the nUH.o and nUH.r input lists with this operation's own inputs.
        /// </summary>
        public string OQ() {
            string info = "" +
"<rsb:info desc='Get, put, or post a JSON file using the specified URI.'>" +
" <ns name=http://www.melmetro.com/ns?JsonOps/v2/>" +
nUH.o + nUH.r +
"<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/>" +
"<input name=text    desc='JSON text.'/>" +
"<input name=user                       desc='The username used for authentication.' />" +
"<input name=password                   desc='The password used for authentication.' />" +
"<input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' />" +
"<input name=kerberostoken              desc='The kerberos token used for authentication.' />" +
"<input name=paramname#                 desc='The name for each parameter to pass with the request.'/>" +
"<input name=paramvalue#                desc='The value for each parameter to pass with the request.'/>" +
"<input name=cookie:*                   desc='Any cookies that should be added to the request.' />" +
"<input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/>" +
"<input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' />" +
"<input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' />" +
"<input name=repeatelement#             desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' />" +
"<input name=subrepeatelement           desc='The XPath of the sub-repeat element.'/>" +
"<input name=indexparentnodes           desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/>" +
"<input name=getallrepeatelementtags    desc='Whether to get all elements under repeatelement regardless of whether or not they are specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/>" +
"<input name=elementmappath#            desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' />" +
"<input name=elementmapname#            desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' />" +
"<input name=elementarraymappath#       desc='The XPath to the element that you want to specify as an array.'/>" +
"<input name=elementarraymapname#       desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/>" +
"<input name=aggregateformat            desc='The format to use with aggregate values.' values='json, xml' default='json'/>" +
"<input name=aggregatepath#             desc='The XPath to the element that you want to return as an aggregate.'/>" +
"<input name=aggregatename#             desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/>" +
"<input name=delimitedpath#             desc='The XPath to the element that you want to return as a delimited list.'/>" +
"<input name=delimitedname#             desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/>" +
"<input name=fielddelimiter             desc='The field delimiter to use when creating a delimited list. default=','/>" +
"<input name=primitivecollectionmode    desc='The collection mode for primitive types.' values='pusheachentry, pushasdelimited' default='pusheachentry'/>" +
"<input name=pushprefix                 desc='The prefix to be prepended to each item attr that is pushed.'  default=''/>" +
"<input name=resultcodexpath            desc='The XPath of the result code element in the response.'/>" +
"<input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/>" +
"<input name=errormsgxpath              desc='The XPath of the error message returned in the response.'/>" +
"<input name=usevectoritems             desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/>" +
"<input name=trimstartingparentindexes  desc='Specifies whether to trim starting parent indexes.  Only valid when indexparentnodes is TRUE.  Specifically value when working with multi-dimensional arrays that are the repeat element.'  default='FALSE' values='TRUE, FALSE'/>" +
"<input name=pushemptyarrayobjects      desc='Specifies whether to push empty objects within multi-dimensional arrays.'  default='FALSE' values='TRUE, FALSE'/>" +
"<input name=pushmissingarrayelements   desc='Specifies whether to push a null value for elements that don&apos;t exist in one object of an array but exist in others.'  default='FALSE' values='TRUE, FALSE'/>" +
"<output name='*'                     desc='Objects found.' />" +
"</rsb:info>";

            return info;
        }

        public void AY(nVX context) {
            String json = this.e(context);

            //for any column mapping support add them here
            nHM parser = new nHM(context);
            parser.y(nOw.m(context.Mn("usevectoritems"), false));
            parser.u(nOw.G(context.Mn("pushprefix"), ""));

            //add element maps
            nrI elementMaps = new nrI();

            // Each path list must match its name list in count, and a mismatch throws before any
            // parsing; paths and names are then paired by index.
            if (context.MK("elementmappath") != context.MK("elementmapname"))
                throw new nVq("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");

            for (int i = 0; i < context.Mr().HA("elementmappath"); i++)
                elementMaps.N(context.rO("elementmappath", i), context.rO("elementmapname", i));

            //add element array maps
            nrI arrayMaps = new nrI();

            if (context.MK("elementarraymappath") != context.MK("elementarraymapname"))
                throw new nVq("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");

            for (int i = 0; i < context.MK("elementarraymappath"); i++)
                arrayMaps.N(context.rO("elementarraymappath", i), context.rO("elementarraymapname", i));

            parser.L(arrayMaps);

            //add aggregate maps
            nrI aggregateMaps = new nrI();

            if (context.MK("aggregatepath") != context.MK("aggregatename"))
                throw new nVq("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");

            for (int i = 0; i < context.MK("aggregatepath"); i++)
                aggregateMaps.N(context.rO("aggregatepath", i), context.rO("aggregatename", i));

            parser.e(aggregateMaps);

            //set aggregate format
            parser.Sy(nOw.G(context.Mn("aggregateformat"), nHM.Y));

            //add delimited lists
            nrI delimitedMaps = new nrI();

            if (context.MK("delimitedpath") != context.MK("delimitedname"))
                throw new nVq("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");

            for (int i = 0; i < context.MK("delimitedpath"); i++)
                delimitedMaps.N(context.rO("delimitedpath", i), context.rO("delimitedname", i));

            parser.F(delimitedMaps);

            //set delimiter
            parser.SS(nOw.G(context.Mn("fielddelimiter"), ","));

            //add error code and error message
            if (!nOw.na(context.Mn("resultcodexpath")))
                elementMaps.N(context.Mn("resultcodexpath"), "resultcodexpath");

            // These fixed-name entries join elementMaps before parser.g at the end, which is where
            // elementMaps is handed over, unlike the other maps that get their own calls.
            if (!nOw.na(context.Mn("resultsuccesscode")))
                elementMaps.N(context.Mn("resultsuccesscode"), "resultsuccesscode");

            if (!nOw.na(context.Mn("errormsgxpath")))
                elementMaps.N(context.Mn("errormsgxpath"), "errormsgxpath");

            // All repeatelement values are collected in order; nUU supplies '/' for its connection
            // test.
            nDT<String> repeatElements = new nDT<String>();
            for (int i = 0; i < context.Mr().HA("repeatelement"); i++)
                repeatElements.Add(context.rO("repeatelement", i));

            parser.m(nOw.m(context.Mn("indexparentnodes"), true));
            parser.SI(nOw.m(context.Mn("trimstartingparentindexes"), false));
            parser.SB(nOw.m(context.Mn("pushemptyarrayobjects"), false));
            parser.Sm(nOw.m(context.Mn("pushmissingarrayelements"), false));

            if (!nOw.na(context.Mn("subrepeatelement")))
                parser.J(context.Mn("subrepeatelement"));

            if (!nOw.na(context.Mn("primitivecollectionmode")))
                parser.X(context.Mn("primitivecollectionmode"));

            // Parsing happens here with the collected element maps and repeat elements, and
            // getallrepeatelementtags is read with true as the fallback argument.
            parser.g(json, elementMaps, repeatElements, nOw.m(context.Mn("getallrepeatelementtags"), true));
            // results is keyed by map name. The result-code test takes priority, and an
            // errormsgxpath entry found without a result code is treated as a failure.
            nrZ<String, nrq<String>> results = parser.y();

            if (results.ContainsKey("resultcodexpath")) {
                // Example: if the value found at resultcodexpath is 'OK' and resultsuccesscode is
                // 'ok', lowercasing makes them equal and nothing is thrown. Any other value
                // throws, using the first entry under the empty key of the results as the message.
                if (!results.k("resultcodexpath").G(0).ToLower().Equals(context.Mn("resultsuccesscode").ToLower()))
                    throw new nVq("JSONGetOps", results.k("").G(0));
            }
            else if (results.ContainsKey("errormsgxpath"))
                throw new nVq("JSONGetOps", results.k("").G(0));
        }
    }

    /// <summary>
    /// Copies connection details from the language service's _connection entry into a given state
    /// object.
    /// </summary>
    class nUI {
        public static void q(nVX context, nJq state) {
            nTr languageService = (nTr)context.Mg("language.service");
            nJq connection = languageService.MM("_connection");
            // Nothing in state changes when there is no _connection entry.
            if (connection != null) {
                // Keep the other connection info up-to-date in the state object.
                state.rZ("connectionobject", connection.HO("connectionobject"));
                // connectionobject is always refreshed, but each OAuth field and CallbackUrl is
                // copied only when nOw.na holds for the state's value and fails for the
                // connection's value. A state value that fails that test is kept.
                if (nOw.na(state.HO("OAuthAccessToken")) && !nOw.na(connection.HO("OAuthAccessToken")))
                    state.rZ("OAuthAccessToken", connection.HO("OAuthAccessToken"));
                if (nOw.na(state.HO("OAuthRefreshToken")) && !nOw.na(connection.HO("OAuthRefreshToken")))
                    state.rZ("OAuthRefreshToken", connection.HO("OAuthRefreshToken"));
                if (nOw.na(state.HO("OAuthAccessTokenSecret")) && !nOw.na(connection.HO("OAuthAccessTokenSecret")))
                    state.rZ("OAuthAccessTokenSecret", connection.HO("OAuthAccessTokenSecret"));
                if (nOw.na(state.HO("OAuthClientId")) && !nOw.na(connection.HO("OAuthClientId")))
                    state.rZ("OAuthClientId", connection.HO("OAuthClientId"));
                if (nOw.na(state.HO("OAuthClientSecret")) && !nOw.na(connection.HO("OAuthClientSecret")))
                    state.rZ("OAuthClientSecret", connection.HO("OAuthClientSecret"));
                if (nOw.na(state.HO("CallbackUrl")) && !nOw.na(connection.HO("CallbackUrl")))
                    state.rZ("CallbackUrl", connection.HO("CallbackUrl"));
                // nOw.TG runs last with state and connection, after the individual fields have
                // been handled.
                nOw.TG(state, connection);
            }
        }
    }
}
