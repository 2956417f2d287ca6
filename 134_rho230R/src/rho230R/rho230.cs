/*
 * Runs table, schema and row operations against a REST data service and turns the responses into
 * output records. WiC maps operation names to the types that carry them out, and builds the xF
 * chain for a context. WiL is the shared base: its P must run first in each subclass's Ek, because
 * it stores the operation, the connection and the optional log that o, A, y and K rely on. Wit,
 * WiW and WiD request protobuf cell sets and decode them with WOt, WiS sends a JSON body built
 * from path/value pairs, and WME lists table names. Column names that differ only in letter case
 * get numeric suffixes so that each output name stays unique.
 */
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Emits one output record per table name, taking the names from the first of three sources
    /// that has any: a single TableName input, the Tables array, or the records returned by R.Yh.
    /// </summary>
    internal class WME : rho230R.WAy, jH
    {

        public string Om()
        {
            string result;
            result = "";
            return result;
        }

        /// <summary>
        /// Calls M on the input before anything else, so the N values read below are only valid
        /// after that call. When UB.SS rejects the input, the method writes nothing and returns
        /// early.
        /// </summary>
        public void Ek(tEV input)
        {
            this.M(input);
            if (!UB.SS(input))
            {
                return;
            }
            LAQ<string> tableNames = new LAQ<string>();
            // A single TableName takes priority: when it is present, the Tables array and the R.Yh
            // lookup are never consulted, even if they would add more names.
            if (this.N.ld("TableName") > 0)
            {
                tableNames.Add(this.N.lR("TableName"));
            }
            else
            {
                if (this.N.ld("Tables") > 0)
                {
                    for (int i = 0; i < this.N.ld("Tables"); i++)
                    {
                        tableNames.Add(this.N.UE("Tables", i));
                    }
                }
                else
                {
                    // Used only when neither TableName nor Tables has a value; each returned
                    // record contributes its "name" field, so N records give N table names.
                    WCB[] tables = R.Yh(new rho230R.WiV(), this.N);
                    WCB[] rows = tables;
                    for (int i = 0; i < rows.Length; i++)
                    {
                        WCB table = rows[i];
                        tableNames.Add(table.lR("name"));
                    }
                }
            }
            this.WriteTables(tableNames);
        }

        /// <summary>
        /// Writes one record per name, in list order, with fixed catalog and schema values from dct
        /// and a TableType of TABLE. Duplicate names are not removed, so they produce duplicate
        /// records.
        /// </summary>
        private void WriteTables(LAQ<string> tableNames)
        {
            WWW<string> enumerator = tableNames.P();
            // The finally block disposes the enumerator even if a field write throws partway
            // through the list.
            try
            {
                while (enumerator.MoveNext())
                {
                    string tableName = enumerator.get_Current();
                    R.YX("TableName", tableName);
                    R.YX("BaseCatalogName", dct.bh());
                    R.YX("BaseSchemaName", dct.bm());
                    R.YX("TableType", "TABLE");
                    // qU ends the current record, so the four fields written above must all come
                    // before it.
                    R.qU();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    internal class WMz
    {
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Holds static registration data: g stores shared settings, V maps operation name strings to
    /// the types that perform them, and r assembles a chain of xF objects.
    /// </summary>
    internal class WiC
    {

        /// <summary>
        /// Keyed by operation name; each key is filled once in the static constructor below. A
        /// second e call with the same key would depend on tAG's handling of duplicates.
        /// </summary>
        public static tAG<string, Type> V = new tAG<string, Type>();

        /// <summary>
        /// Starts as null and is not assigned anywhere in this class.
        /// </summary>
        public static tAG<string, Type> o = null;

        public static LzH g = new LzH();

        /// <summary>
        /// Runs once, before the first use of WiC, so g and V are filled before any caller can read
        /// them.
        /// </summary>
        static WiC()
        {
            rho230R.WiC.g.x(LzG.y, true);
            rho230R.WiC.g.x(LzG.L, typeof(WMx));
            rho230R.WiC.g.x(LzG.r, LOC.byk);
            rho230R.WiC.g.x(LzG.i, true);
            rho230R.WiC.g.x(LzG.u, "NoFormula");
            rho230R.WiC.g.x(LzG.A, new LKr(LKr.M));
            LzH settings = rho230R.WiC.g;
            LzG dateFormatsKey = LzG.t;
            // Two formats are stored under the same key as one array; the order of the array is
            // kept as written.
            settings.x(dateFormatsKey, new string[] { "yyyy-MM-dd HH:mm:ss", "UNIXMILIS" });
            // Each name is bound to one type; the TESTCONNECTION entry points to WMz, which has no
            // members.
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.SYSTABLES", typeof(rho230R.WME));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.SYSTABLECOLUMNS", typeof(rho230R.WMj));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.SELECT", typeof(rho230R.WMQ));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.DELETE", typeof(rho230R.WMA));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.MODIFY", typeof(rho230R.WMi));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.DELETETABLE", typeof(rho230R.WMM));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.MODIFYTABLE", typeof(rho230R.WMO));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.TESTCONNECTION", typeof(rho230R.WMz));
            rho230R.WiC.V.e("MELMETRO.APACHEHBASEADOOPS.SCANTABLE", typeof(rho230R.WMB));
        }

        /// <summary>
        /// Builds the chain from the inside out: each new object receives the previous one, so LAS
        /// is innermost and LWp is the object returned.
        /// </summary>
        public static xF r(ir context, Lzi mode)
        {
            // Only mode Lzi.j adds tOC between LAt and LWp; every other mode value gets the
            // shorter three-part chain.
            if (mode == Lzi.j)
            {
                xF first = new LAS(context, null);
                xF second = new LAt(context, first);
                xF third = new tOC(context, second);
                xF last = new LWp(context, third);
                return last;
            }
            else
            {
                xF first = new LAS(context, null);
                xF second = new LAt(context, first);
                xF last = new LWp(context, second);
                return last;
            }
        }
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Base class for the REST handlers. P stores the operation state, o builds the base service
    /// URL, A opens a scanner, y writes schema records, and K logs raw response bytes.
    /// </summary>
    internal class WiL : tH, tB
    {

        /// <summary>
        /// Holds the current request client; A and the WiW/WiD handlers assign it, and each of
        /// those paths calls e on it in a finally block.
        /// </summary>
        protected internal Wt G = null;

        /// <summary>
        /// The operation passed to P; the helper methods read their inputs and write their output
        /// through it.
        /// </summary>
        protected internal tEV F = null;

        /// <summary>
        /// If a handler finds this set after a fetch, it throws the stored value instead of
        /// processing the response.
        /// </summary>
        protected internal pA L = null;

        protected internal ef E = null;

        /// <summary>
        /// The Logfile setting of the connection; ddb is obtained only when this value passes the
        /// KO.jj check.
        /// </summary>
        protected internal string v = null;

        /// <summary>
        /// Passed to every WH the handlers create, and used by K for logging; it stays null when no
        /// log file is configured.
        /// </summary>
        protected internal pF ddb = null;

        /// <summary>
        /// Column name used for the key column in schema records written by y.
        /// </summary>
        public static string U = "RowKey";

        /// <summary>
        /// Lower-case key column name used in row output; WiD also compares schema column names
        /// against it to leave the key out of its column mappings.
        /// </summary>
        public static string x = "rowkey";

        /// <summary>
        /// Suffix added to a column name to form its companion timestamp column, for example "info"
        /// becomes "info_updatetime".
        /// </summary>
        public static string S = "_updatetime";

        protected internal static string c = "<ns name='http://www.melmetro.com/ns?ApacheHBaseOps/v1/' />";

        /// <summary>
        /// Declares the common connection inputs: timeout, proxy settings, firewall settings and
        /// logfile.
        /// </summary>
        protected internal static string d = "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>";

        protected internal static string dda = "<input name='server'     desc='The server where Apache HBase REST service is located.' />\r\n<input name='port'       desc='The port used to connect to the Apache HBase REST service.' />";

        protected internal static string h = "<input name='pagesize'       desc='The size of the page.' />";

        protected internal static string p = "<input name='pagetoken'        desc='Page token, returned by a previous call, to request the next page of results.' />";

        protected internal static string w = "<input name='startindex'       desc='The start index, used when paging through results' />";

        public static string o(WCB connection)
        {
            string server = KO.RA(connection.lR("server"), "");
            if (!server.StartsWith("http:") && !server.StartsWith("https:"))
            {
                server = "http://" + server;
            }
            string result;
            if (!KO.jj(connection.lR("port")))
            {
                int hostStart = server.IndexOf("://") + 3;
                int pathStart = server.IndexOf("/", hostStart);
                if (pathStart == -1)
                {
                    pathStart = server.Length;
                }
                string url = WWx.x(server, 0, pathStart) + ":" + connection.lR("port") + WWx.x(server, pathStart);
                result = url.EndsWith("/") ? url : url + "/";
            }
            else
            {
                // Without a port, the server string is used as it is, with only a trailing "/"
                // added when missing.
                result = server.EndsWith("/") ? server : server + "/";
            }
            return result;
        }

        /// <summary>
        /// Must be called at the start of each handler's Ek: it sets F and E, and sets ddb when a
        /// log file is configured, and o, A, y and K all depend on that state.
        /// </summary>
        protected internal void P(tEV operation)
        {
            this.F = operation;
            this.E = (ef)this.F.la("connection");
            this.v = this.E.bb("Logfile");
            if (!KO.jj(this.v))
            {
                this.ddb = this.E.bq();
            }
        }

        /// <summary>
        /// Creates a server-side scanner for the table and returns the URL given in the Location
        /// response header; callers then read pages by adding "?n=" and a page size to that URL.
        /// </summary>
        protected internal string A(tEV operation)
        {
            WH request = new WH(operation.qG(), this.ddb);
            string baseUrl = KO.RA(rho230R.WiL.o(operation.qG()), "");
            request.xF(baseUrl + operation.lE("tablename") + "/scanner");
            request.Wd("text/xml");
            request.Wx("PostDataAfterNegotiate=false");
            request.rY(true);
            this.G = new Wt(request);
            WWM body = new WWM();
            // Every scanner requests one version per cell. The row bounds, time bounds and caching
            // attributes are added only when their inputs pass the KO.jj check, so an empty input
            // leaves its bound open.
            body.kW("<Scanner versions=\"1\"");
            if (!KO.jj(operation.lE("scannerStartRow")))
            {
                body.kW(" startRow=\"").kW(KO.jo(operation.lE("scannerStartRow"))).kW("\"");
            }
            if (!KO.jj(operation.lE("scannerStopRow")))
            {
                body.kW(" endRow=\"").kW(KO.jo(operation.lE("scannerStopRow"))).kW("\"");
            }
            if (!KO.jj(operation.lE("scannerStartTimestamp")))
            {
                body.kW(" startTime=\"").kW(operation.lE("scannerStartTimestamp")).kW("\"");
            }
            if (!KO.jj(operation.lE("scannerStopTimestamp")))
            {
                body.kW(" endTime=\"").kW(operation.lE("scannerStopTimestamp")).kW("\"");
            }
            // A missing ScannerCaching value falls back to "0", and "0" leaves the caching
            // attribute out entirely.
            string caching = KO.RA(operation.lE("ScannerCaching"), "0");
            if (!caching.Equals("0"))
            {
                body.kW(" caching=\"").kW(caching).kW("\"");
            }
            body.kW(">");
            // Each entry of the columns array becomes its own column element; with zero entries,
            // no column restriction is sent.
            for (int i = 0; i < operation.lG("columns"); i++)
            {
                body.kW("<column>").kW(KO.jo(operation.YU("columns", i))).kW("</column>");
            }
            if (!KO.jj(operation.lE("scannerfilter")))
            {
                body.kW("<filter>").kW(operation.lE("scannerfilter")).kW("</filter>");
            }
            body.kW("</Scanner>");
            this.G.M(body.ToString());
            // Any failure while sending is reported as a scanner creation error, and the finally
            // block still calls e on the client first.
            try
            {
                try
                {
                    this.G.H();
                }
                catch (Exception ex)
                {
                    throw new pA("ApacheHBaseCore", "Could not create scanner: " + ex.Message);
                }
            }
            finally
            {
                this.G.e();
            }
            String location = KO.RA((string)this.G.N().H("location"), "");
            // A scanner without a Location header cannot be read, so an empty header is treated as
            // an error rather than returned.
            if (KO.jj(location))
            {
                throw new pA("ApacheHBaseCore", "Returned Location was empty.");
            }
            string result;
            result = location;
            return result;
        }

        /// <summary>
        /// Writes schema records: first the fixed RowKey key column, then one record per detected
        /// column name, and, when exposeTimestamp is set, a datetime companion record after each
        /// column.
        /// </summary>
        protected internal void y(tEV operation, rO columnTypes, WWL columnNames, WWL columnEncodings, bool exposeTimestamp)
        {
            // Each record starts with li("*") and ends with qU(); the fields written in between
            // belong to that one record.
            operation.qE().li("*");
            operation.YX("ColumnName", rho230R.WiL.U);
            operation.YX("TableName", operation.lE("TableName"));
            operation.YX("IsKey", "true");
            operation.YX("SystemDataType", "string");
            operation.YX("Required", "false");
            operation.YX("IsReadOnly", "false");
            operation.YX("Description", "This is a generated column, no description is available.");
            operation.YX("@isschema", "true");
            operation.qU();
            // Copies the detected column names into an array, sized from the count that
            // columnTypes reports, before they pass through KO.Eq.
            string[] names = new string[columnTypes.V().e()];
            Wtj enumerator = columnTypes.V().Q();
            for (int i = 0; enumerator.Rp(); i++)
            {
                names[i] = (string)enumerator.Rt();
            }
            names = KO.Eq(names);
            for (int i = 0; i < names.Length; i++)
            {
                operation.qE().li("*");
                // A renamed column (from the case-collision handling) keeps its original name in
                // other:sourcefield, so output names and source fields can differ, e.g. ColumnName
                // "name_1" with sourcefield "Name".
                operation.YX("ColumnName", columnNames.ContainsKey(names[i]) ? (string)columnNames.H(names[i]) : names[i]);
                operation.YX("TableName", operation.lE("TableName"));
                operation.YX("IsKey", "false");
                // The data type comes from columnTypes, which is "string" unless row-scan type
                // detection recorded sample values for the column.
                operation.YX("SystemDataType", columnTypes.N(names[i]));
                operation.YX("Required", "false");
                operation.YX("IsReadOnly", "false");
                operation.YX("Description", "This is a generated column, no description is available.");
                operation.YX("@isschema", "true");
                operation.YX("other:sourcefield", names[i]);
                operation.YX("other:Encoding", columnNames.ContainsKey(names[i]) ? (string)columnEncodings.H(names[i]) : "UTF8");
                operation.qU();
                // The companion column gets the "_updatetime" suffix and the type datetime, with a
                // sourcefield that carries the same suffix.
                if (exposeTimestamp)
                {
                    operation.qE().li("*");
                    operation.YX("ColumnName", columnNames.ContainsKey(names[i]) ? columnNames.H(names[i]) + rho230R.WiL.S : names[i] + rho230R.WiL.S);
                    operation.YX("TableName", operation.lE("TableName"));
                    operation.YX("IsKey", "false");
                    operation.YX("SystemDataType", "datetime");
                    operation.YX("Required", "false");
                    operation.YX("IsReadOnly", "false");
                    operation.YX("Description", "This is a generated column, no description is available.");
                    operation.YX("@isschema", "true");
                    operation.YX("other:sourcefield", names[i] + rho230R.WiL.S);
                    operation.YX("other:Encoding", columnNames.ContainsKey(names[i]) ? (string)columnEncodings.H(names[i]) : "UTF8");
                    operation.qU();
                }
            }
        }

        /// <summary>
        /// Appends the raw response bytes, converted by KO.jy and followed by CRLF, to the log when
        /// one is configured.
        /// </summary>
        protected internal void K(byte[] data)
        {
            // Exceptions from logging are swallowed, so a failed log write never aborts the
            // request it belongs to.
            try
            {
                if (this.ddb != null)
                {
                    this.ddb.X(3, (rr)rK.k.e("ApacheHBase"), KO.jy(data) + "\r\n");
                }
            }
            catch (Exception)
            {
            }
        }

        public void CF(int code, string text)
        {
        }

        public void m(string name, int code, string text)
        {
        }

        public void CC(int code, string text)
        {
        }

        public void n(int code)
        {
        }

        public void Ct(int code, string text)
        {
        }

        public void Cp(string name, string value)
        {
        }

        public void l(int code, string name, string value)
        {
        }

        public void Cb(string text, bool[] flags)
        {
        }

        public void b(byte[] data, string first, string second, string third, bool[] flags)
        {
        }

        public void z(string text)
        {
        }

        public void t(string first, string second, string third, string fourth, string fifth, bool flag)
        {
        }

        public void CF(int code)
        {
        }

        public void k(string name, int code, string text)
        {
        }

        public void b(int code, long position, int length, byte[] data)
        {
        }
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Fetches a single row by table name and row key and writes it as one output record.
    /// </summary>
    internal class Wit : WiL, jH
    {

        public string Om()
        {
            string result = null;
            return result;
        }

        /// <summary>
        /// Both TableName and rowkey are checked by WMF.c before the URL is built from them, so the
        /// request always targets one specific row.
        /// </summary>
        public void Ek(tEV operation)
        {
            this.P(operation);
            WMF.c("TableName", operation);
            WMF.c("rowkey", operation);
            // The table name and row key each pass through KO.jE before being placed into the
            // path, with "/" between them.
            string url = rho230R.WiL.o(operation.qG()) + KO.jE(operation.lE("TableName")) + "/" + KO.jE(operation.lE("rowkey"));
            WH request = new WH(this.F.qG(), this.ddb);
            request.Wc(true);
            request.xF(url);
            request.I("application/x-protobuf");
            request.rY(true);
            Wt client = new Wt(request);
            byte[] response = null;
            try
            {
                try
                {
                    WM reader = new WM();
                    response = reader.M(client, "get");
                    this.K(response);
                    // A null or empty body produces no output record rather than an empty one.
                    if (response != null && response.Length > 0)
                    {
                        this.WriteRow(WOt.L().B(response));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in fetching, logging or decoding is rethrown as a single pA, and
                    // the finally block still calls e on the client.
                    throw new pA("ApacheHBaseGetSingleRow", KO.EF(ex));
                }
            }
            finally
            {
                client.e();
            }
        }

        /// <summary>
        /// Reads only the first row of the cell set; the rowkey field comes first, then one field
        /// per cell.
        /// </summary>
        private void WriteRow(WOt cellSet)
        {
            string encoding = KO.RA(this.F.lE("ColumnEncoding"), "None");
            bool exposeTimestamp = KO.Rd(this.F.lE("ExposeColumnTimestamp"), false);
            WCB output = this.F.qE();
            output.ln(true);
            output.li("*");
            output.UO(rho230R.WiL.x, cellSet.f().get_Item(0).u().I());
            for (int i = 0; i < cellSet.f().get_Item(0).V().get_Count(); i++)
            {
                string column = cellSet.f().get_Item(0).V().get_Item(i).f().I();
                string value = "";
                // None and UTF8 both read the value through P().I(), BASE64 passes the raw bytes
                // P().A() through KO.jy, and any other ColumnEncoding leaves the value as an empty
                // string.
                if (KO.RE(encoding, "None"))
                {
                    Wir cellValue = cellSet.f().get_Item(0).V().get_Item(i).P();
                    value = cellValue.I();
                }
                else
                {
                    if (KO.RE(encoding, "UTF8"))
                    {
                        value = cellSet.f().get_Item(0).V().get_Item(i).P().I();
                    }
                    else
                    {
                        if (KO.RE(encoding, "BASE64"))
                        {
                            value = KO.jy(cellSet.f().get_Item(0).V().get_Item(i).P().A());
                        }
                    }
                }
                output.UO(column, value);
                // With ExposeColumnTimestamp on, each cell adds a second field holding its
                // timestamp as a decimal string.
                if (exposeTimestamp)
                {
                    string timestampColumn = column + rho230R.WiL.S;
                    long timestamp = cellSet.f().get_Item(0).V().get_Item(i).o();
                    output.UO(timestampColumn, timestamp + "");
                }
            }
            this.F.qU();
        }
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Detects a table's columns by reading rows through a scanner, up to a row limit, and then
    /// writes schema records for the columns it found.
    /// </summary>
    internal class WiW : WiL, jH
    {

        private rO columnTypes;

        /// <summary>
        /// Controls the fetch loop; it is cleared when the server returns an empty body or when the
        /// row limit is reached.
        /// </summary>
        private bool hasMore = true;

        /// <summary>
        /// Running total of rows examined across all pages, compared against rowscandepth.
        /// </summary>
        private int scannedRows = 0;

        /// <summary>
        /// Lower-cased names already taken, used only to detect collisions that differ in case.
        /// </summary>
        private WWU lowerNames = new WWU();

        /// <summary>
        /// Maps each original column name to its unique output name.
        /// </summary>
        private WWU columnNames = new WWU();

        private WWU columnEncodings = new WWU();

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string Om()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Opens a scanner through A, then reads pages from it until hasMore is cleared, and
        /// finally writes the schema with y.
        /// </summary>
        public void Ek(tEV operation)
        {
            this.P(operation);
            // Defaults: 100 rows to scan and 10000 rows per page when the inputs do not supply
            // values.
            int rowScanDepth = KO.RK(operation.lE("rowscandepth"), 100);
            int pageSize = KO.RK(operation.lE("pagesize"), 10000);
            bool exposeTimestamp = KO.Rd(this.F.lE("ExposeColumnTimestamp"), false);
            rB options = new rB();
            options.H();
            options.Y = true;
            options.t = true;
            options.G = true;
            options.l = true;
            options.a = true;
            options.asc = true;
            this.columnTypes = new rO(options);
            // The page size is passed as the n query parameter on the scanner URL returned by A.
            string url = this.A(operation) + "?n=" + pageSize;
            WH request = new WH(operation.qG(), this.ddb);
            request.Wc(true);
            request.xF(url);
            request.I("application/x-protobuf");
            request.rY(true);
            this.G = new Wt(request);
            byte[] response = null;
            // Each pass fetches the next page from the same scanner client; only an empty body or
            // the row limit ends the loop.
            while (this.hasMore)
            {
                try
                {
                    WM reader = new WM();
                    response = reader.M(this.G, "get");
                    this.K(response);
                    // A stored error is thrown inside the try block, so it is wrapped in the same
                    // pA as any other failure.
                    if (this.L != null)
                    {
                        throw this.L;
                    }
                    if (response != null && response.Length > 0)
                    {
                        this.CollectColumns(WOt.L().B(response), rowScanDepth);
                    }
                    else
                    {
                        this.hasMore = false;
                    }
                }
                catch (Exception ex)
                {
                    throw new pA("ApacheHBaseOpsListColumns", ex.Message, ex);
                }
                finally
                {
                    // e is called on the client after every page, including the last one and any
                    // page that fails.
                    this.G.e();
                }
            }
            // Runs only after the loop ends, so columns from every scanned page are included.
            this.y(this.F, this.columnTypes, this.columnNames, this.columnEncodings, exposeTimestamp);
        }

        /// <summary>
        /// Records column names, their encodings and their types from at most rowScanDepth rows in
        /// total, counted across pages.
        /// </summary>
        private void CollectColumns(WOt cellSet, int rowScanDepth)
        {
            string encoding = KO.RA(this.F.lE("ColumnEncoding"), "None");
            string typeDetection = KO.RA(this.F.lE("typedetectionscheme"), "None");
            int rowCount = cellSet.f().get_Count();
            // Cuts the page down to the rows still allowed. With depth 100, 90 rows already
            // scanned and a page of 30, only 10 rows are read and scanning stops. A depth of 0 or
            // less means no limit.
            if (rowScanDepth > 0 && rowCount > rowScanDepth - this.scannedRows)
            {
                rowCount = rowScanDepth - this.scannedRows;
                this.hasMore = false;
            }
            for (int row = 0; row < rowCount; row++)
            {
                // Consecutive cells with the same column name (several versions of one column) are
                // handled only once per row.
                string previousColumn = "";
                for (int cell = 0; cell < cellSet.f().get_Item(row).V().get_Count(); cell++)
                {
                    string column = cellSet.f().get_Item(row).V().get_Item(cell).f().I();
                    // A column that is already mapped is not renamed again, but its encoding and
                    // type are still updated below.
                    if (!column.Equals(previousColumn))
                    {
                        previousColumn = column;
                        if (!this.columnNames.ContainsKey(column))
                        {
                            string lowerName = column.ToLower();
                            // Case collision: if "Name" is seen after "name", "name_1" is tried,
                            // then "name_2", and so on until a free lower-case name is found;
                            // "Name" then maps to "Name_1".
                            if (this.lowerNames.ContainsKey(lowerName))
                            {
                                int suffix = 0;
                                do
                                {
                                    suffix++;
                                    lowerName = column.ToLower() + "_" + suffix;
                                }
                                while (this.lowerNames.ContainsKey(lowerName));
                                // The chosen lower-case name is recorded below as well, so a later
                                // "NAME" would move on to suffix 2.
                                this.columnNames.J(column, column + "_" + suffix);
                            }
                            else
                            {
                                this.columnNames.J(column, column);
                            }
                            this.lowerNames.J(lowerName, "");
                        }
                        // With ColumnEncoding None, columns are marked UTF8; otherwise the given
                        // encoding is recorded for every column.
                        if (KO.RE(encoding, "None"))
                        {
                            Wir cellValue = cellSet.f().get_Item(row).V().get_Item(cell).P();
                            this.columnEncodings.J(column, "UTF8");
                        }
                        else
                        {
                            this.columnEncodings.J(column, encoding);
                        }
                        // RowScan hands each cell value to columnTypes so the type can be derived
                        // from real data; any other scheme gives new columns the type string.
                        if (KO.RE(typeDetection, "RowScan"))
                        {
                            string value = cellSet.f().get_Item(row).V().get_Item(cell).P().I();
                            this.columnTypes.e(column, value);
                        }
                        else
                        {
                            if (!this.columnTypes.H(column))
                            {
                                this.columnTypes.P(column, "string");
                            }
                        }
                    }
                }
            }
            // Counts only the rows actually examined, so a page that was cut short adds its
            // shortened count.
            this.scannedRows += rowCount;
        }
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Reads data either from one addressed row/cell or from a scanner, then writes it as parsed
    /// row records, as scan cell records, or as the raw response body.
    /// </summary>
    internal class WiD : WiL, jH
    {

        /// <summary>
        /// Maps a schema source field to its encoding; only "base64" (in any case) changes how a
        /// value is decoded.
        /// </summary>
        protected internal tAG<string, string> K = null;

        /// <summary>
        /// The URL that was requested; also written into each row record when q is set, and used in
        /// the page token during scans.
        /// </summary>
        protected internal string H = null;

        /// <summary>
        /// True when the data comes from a scanner or an explicit url input; false for a direct row
        /// fetch.
        /// </summary>
        protected internal bool q = false;

        /// <summary>
        /// Lower-case output names already taken, used for case-collision suffixes, like lowerNames
        /// in WiW.
        /// </summary>
        protected internal WWL ddc = new WWL();

        /// <summary>
        /// Maps a source field to its output column name; it is filled first from the schema inputs
        /// and then from columns seen in the response.
        /// </summary>
        protected internal WWL c = new WWL();

        protected internal WWL ddd = new WWL();

        public string Om()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Collects the schema mappings, chooses the URL, fetches one response and then dispatches
        /// to raw, scan or row output.
        /// </summary>
        public void Ek(tEV operation)
        {
            this.P(operation);
            bool parseResponse = KO.Rd(operation.lE("ParseResponse"), true);
            string responseJson = KO.RA(operation.lE("ResponseJSON"), "");
            int pageSize = KO.RK(operation.lE("pagesize"), 10000);
            int pushCount = KO.RK(operation.lE("pushCount"), 0);
            int scannerLimit = KO.RK(operation.lE("scannerLimit"), 0);
            this.K = new tAG<string, string>();
            // Every schema column except the rowkey column contributes its source field, encoding
            // and output name.
            for (int i = 0; i < this.F.lG("SchemaColumnName"); i++)
            {
                string columnName = this.F.YU("SchemaColumnName", i);
                if (!columnName.ToLower().Equals(rho230R.WiL.x))
                {
                    string sourceField = this.F.YU("SchemaColumnSourceField", i);
                    this.K.e(sourceField, this.F.YU("SchemaEncoding", i));
                    this.c.J(sourceField, columnName);
                }
            }
            this.q = true;
            this.H = KO.RA(operation.lE("url"), "");
            if (KO.jj(this.H))
            {
                // An explicit url input is used as given. Otherwise, when the operation is not
                // "scan" and a row_key is present, the row path is built directly (with an
                // optional column and timestamp), and any other case opens a scanner through A.
                if (!KO.RE(operation.lE("operation"), "scan") && !KO.jj(operation.lE("row_key")))
                {
                    rho230R.WMF.c("TableName", operation);
                    this.H = rho230R.WiL.o(operation.qG()) + KO.jE(operation.lE("tablename")) + "/" + KO.jE(operation.lE("row_key"));
                    if (!KO.jj(operation.lE("column")))
                    {
                        this.H = this.H + "/" + operation.lE("column");
                    }
                    if (!KO.jj(operation.lE("timestamp")))
                    {
                        this.H = this.H + "/" + operation.lE("timestamp");
                    }
                    // A direct row fetch is not a scanner, so no url field is written to its
                    // records.
                    this.q = (!true);
                }
                else
                {
                    this.H = this.A(operation);
                }
            }
            // The n page-size parameter is added to whichever URL was chosen, including a direct
            // row URL.
            string url = this.H + "?n=" + pageSize;
            WH request = new WH(operation.qG(), this.ddb);
            request.Wc(true);
            request.xF(url);
            request.I("application/x-protobuf");
            request.rY(true);
            this.G = new Wt(request);
            byte[] response = null;
            try
            {
                WM reader = new WM();
                response = reader.M(this.G, "get");
                this.K(response);
            }
            catch (pA ex)
            {
                throw new pA("ApacheHBaseOpsReceiveData", ex.g(), ex);
            }
            finally
            {
                this.G.e();
            }
            // A stored error takes priority over the response and is thrown before any output is
            // written.
            if (base.L != null)
            {
                throw base.L;
            }
            else
            {
                // With parsing turned off, the fetched body is returned as it is; the ResponseJSON
                // input stands in only when no body came back.
                if (!parseResponse)
                {
                    operation.YX("responsedata", response == null ? responseJson : System.Text.Encoding.UTF8.GetString(response));
                    operation.qU();
                    return;
                }
                // A null response writes no records in either the scan or the row branch.
                try
                {
                    if (response != null)
                    {
                        if (KO.RE(operation.lE("operation"), "scan"))
                        {
                            this.WriteScanRows(WOt.L().B(response), pageSize, pushCount, scannerLimit);
                        }
                        else
                        {
                            this.u(WOt.L().B(response));
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new pA("ApacheHBaseOpsReceiveData", ex.Message);
                }
                // For a 204 status, s is called on the client and the method returns; a failure in
                // s is ignored.
                if (this.G.y() == 204)
                {
                    try
                    {
                        this.G.s();
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one record per row: the rowkey, then one field per distinct column, named with
        /// its mapped name in lower case, plus url when q is set.
        /// </summary>
        public void u(WOt cellSet)
        {
            string encoding = KO.RA(this.F.lE("ColumnEncoding"), "None");
            bool exposeTimestamp = KO.Rd(this.F.lE("ExposeColumnTimestamp"), false);
            WCB output = this.F.qE();
            output.ln(true);
            for (int row = 0; row < cellSet.f().get_Count(); row++)
            {
                output.li("*");
                output.UO(rho230R.WiL.x, cellSet.f().get_Item(row).u().I());
                string previousColumn = "";
                for (int cell = 0; cell < cellSet.f().get_Item(row).V().get_Count(); cell++)
                {
                    string column = cellSet.f().get_Item(row).V().get_Item(cell).f().I();
                    // The encoding is recorded for every cell, including repeated versions of the
                    // same column.
                    if (KO.RE(encoding, "None"))
                    {
                        Wir cellValue = cellSet.f().get_Item(row).V().get_Item(cell).P();
                        this.ddd.J(column, "UTF8");
                    }
                    else
                    {
                        this.ddd.J(column, encoding);
                    }
                    // Only the first of several consecutive cells with the same column name is
                    // written, so repeated versions in one row do not overwrite it.
                    if ((!column.Equals(previousColumn)))
                    {
                        previousColumn = column;
                        string columnName = column;
                        string value = "";
                        // Columns from the schema keep their configured names; an unknown column
                        // gets the same case-collision suffixing used when detecting columns.
                        if (this.c.ContainsKey(column))
                        {
                            columnName = (string)this.c.H(column);
                        }
                        else
                        {
                            string lowerName = column.ToLower();
                            if (this.ddc.ContainsKey(lowerName))
                            {
                                int suffix = 0;
                                do
                                {
                                    suffix++;
                                    lowerName = column.ToLower() + "_" + suffix;
                                }
                                while (this.ddc.ContainsKey(lowerName));
                                this.c.J(column, column + "_" + suffix);
                                columnName = column + "_" + suffix;
                            }
                            else
                            {
                                this.c.J(column, column);
                            }
                            this.ddc.J(lowerName, "");
                        }
                        // Base64 output is chosen by the schema's encoding for the source field;
                        // columns with no schema entry use the P().I() value.
                        if (KO.RA(this.K.o(column), "").ToLower().Equals("base64"))
                        {
                            value = KO.jy(cellSet.f().get_Item(row).V().get_Item(cell).P().A());
                        }
                        else
                        {
                            value = cellSet.f().get_Item(row).V().get_Item(cell).P().I();
                        }
                        // Output names are lower-cased, so "Info" and a suffixed "info_1" appear
                        // as "info" and "info_1".
                        output.UO(columnName.ToLower(), value);
                        if (exposeTimestamp)
                        {
                            string timestampColumn = columnName.ToLower() + rho230R.WiL.S;
                            long timestamp = cellSet.f().get_Item(row).V().get_Item(cell).o();
                            output.UO(timestampColumn, timestamp + "");
                        }
                    }
                }
                if (this.q)
                {
                    output.UO("url", this.H);
                }
                KO.LK(output, this.F.qE(), (!true));
                this.F.qU();
            }
        }

        /// <summary>
        /// Writes one record per cell with ROW and COLUMN+CELL fields, stopping at scannerLimit
        /// rows counted across pages, and leaves a page token at the end of a full page.
        /// </summary>
        private void WriteScanRows(WOt cellSet, int pageSize, int pushCount, int scannerLimit)
        {
            WCB output = this.F.qE();
            output.ln(true);
            int rowCount = cellSet.f().get_Count();
            WWM builder = new WWM();
            for (int row = 0; row < rowCount; row++)
            {
                int cellCount = cellSet.f().get_Item(row).V().get_Count();
                // The row's position overall is row + pageSize * pushCount. With pageSize 10,
                // pushCount 2 and scannerLimit 25, row 5 gives 25 > 24, so output stops after 25
                // rows in total.
                if (!(scannerLimit > 0 && row + pageSize * pushCount > scannerLimit - 1))
                {
                    for (int cell = 0; cell < cellCount; cell++)
                    {
                        string column = cellSet.f().get_Item(row).V().get_Item(cell).f().I();
                        long timestamp = cellSet.f().get_Item(row).V().get_Item(cell).o();
                        string value = "";
                        if (KO.RA(this.K.o(column), "").ToLower().Equals("base64"))
                        {
                            value = KO.jy(cellSet.f().get_Item(row).V().get_Item(cell).P().A());
                        }
                        else
                        {
                            value = cellSet.f().get_Item(row).V().get_Item(cell).P().I();
                        }
                        builder.V(0);
                        string cellText = this.FormatCell(builder, column, timestamp, value);
                        // Each cell becomes its own record, so a row with three cells produces
                        // three records that repeat the same ROW value.
                        output.UO("ROW", cellSet.f().get_Item(row).u().I());
                        output.UO("COLUMN+CELL", cellText);
                        // True only for the last cell of row pageSize - 1, i.e. when the page is
                        // full; the token joins H, pushCount and scannerLimit with "|" and is
                        // given to the page provider only when it is an LDj.
                        if (!(row != pageSize - 1 || !(cell == cellCount - 1)))
                        {
                            LDG provider = (LDG)this.F.la("pageprovider");
                            if (provider is LDj)
                            {
                                LDj pageProvider = (LDj)provider;
                                pageProvider.tW(this.H + "|" + pushCount + "|" + scannerLimit);
                            }
                        }
                        // Ends the record for this single cell.
                        this.F.qU();
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Formats a cell as "column=c, timestamp=t, value=v" using the builder passed in by the
        /// caller.
        /// </summary>
        private string FormatCell(WWM builder, string column, long timestamp, string value)
        {
            builder.kW("column=").kW(column).kW(", ").kW("timestamp=").kW(timestamp).kW(", ").kW("value=").kW(value);
            string result;
            result = builder.ToString();
            return result;
        }
    }
}
namespace rho230R
{
    using System.Text;
    using System;
    using System.Data.Common;
    using System.Xml.Serialization;
    using System.Resources;
    using rho230R;

    /// <summary>
    /// Writes to or deletes from one row (optionally one column and timestamp), sending a JSON body
    /// built from path/value inputs.
    /// </summary>
    internal class WiS : WiL, jH
    {

        public string Om()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// TableName, rowkey and operation are checked by WMF.c first; the column and timestamp
        /// inputs each add one more path segment only when present.
        /// </summary>
        public void Ek(tEV operation)
        {
            this.P(operation);
            WMF.c("TableName", operation);
            WMF.c("rowkey", operation);
            WMF.c("operation", operation);
            string url = rho230R.WiL.o(operation.qG()) + KO.jE(operation.lE("TableName")) + "/" + KO.jE(operation.lE("rowkey"));
            if (!KO.jj(operation.lE("column")))
            {
                url = url + "/" + operation.lE("column");
            }
            if (!KO.jj(operation.lE("timestamp")))
            {
                url = url + "/" + operation.lE("timestamp");
            }
            WH request = new WH(operation.qG(), this.ddb);
            request.xF(url);
            request.Wd("application/json");
            request.I("application/json");
            request.rY(true);
            Wt client = new Wt(request);
            client.M(this.BuildJsonBody());
            try
            {
                try
                {
                    // The operation name is compared in upper case, so "delete" and "Delete" both
                    // go through s; every other value goes through H.
                    if (!operation.lE("operation").ToUpper().Equals("DELETE"))
                    {
                        client.H();
                    }
                    else
                    {
                        client.s();
                    }
                    // A Success record is written only after the call returns; on failure a pA is
                    // thrown instead and no record is written.
                    operation.YX("Success", "true");
                    operation.qU();
                }
                catch (Exception ex)
                {
                    throw new pA("ApacheHBaseOpsSendData", operation.lE("Operation") + " failed: " + ex.Message);
                }
            }
            finally
            {
                client.e();
            }
        }

        /// <summary>
        /// Pairs the JSONRequestPath and JSONRequestValue inputs by index and adds each pair to the
        /// JSON document.
        /// </summary>
        private string BuildJsonBody()
        {
            // The counts must match, since each path takes the value at the same index; a mismatch
            // is rejected before any JSON is built.
            if (this.F.lG("JSONRequestPath") != this.F.lG("JSONRequestValue"))
            {
                throw new pA("ApacheHBaseOpsSendData", "You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
            }
            SE json = new SE();
            for (int i = 0; i < this.F.lG("JSONRequestPath"); i++)
            {
                // Each path and value passes through KO.RA with "" as its second argument before
                // being added with SD<Sp>.O.
                json.L(KO.RA(this.F.YU("JSONRequestPath", i), ""), KO.RA(this.F.YU("JSONRequestValue", i), ""), SD<Sp>.O);
            }
            string result = json.ToString();
            return result;
        }
    }
}
