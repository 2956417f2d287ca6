/*
 * Shared plumbing for the ws_sql services. SendSoapRequest posts a SOAP envelope to
 * [url]/ws_sql/[method]?ver_=[version] with a Basic authorization value built from the user and
 * password in the context. The metadata helpers keep one table dictionary per connection id in the
 * static tableDic: RetrieveTables fills it on first use with a single GetDBMetaData call,
 * WriteTableNames and WriteColumnMetadata read from it, and RemoveCachedMetadata drops an entry so
 * the next call fetches again. ExtractProcedureName and MapXsdToSystemType are stateless helpers
 * that turn a CALL text into a procedure name and an HPCC or XSD type name into a system type
 * name.
 */
using System;

namespace Compression.Tables
{
    internal class SqlServiceBase
    {

        /// <summary>
        /// Table metadata cached per connection id.
        /// Each entry maps an upper-cased table name to the rows describing its columns.
        /// </summary>
        private static SyncDictionary<string, SyncDictionary<string, RowList>> tableDic = new SyncDictionary<string, SyncDictionary<string, RowList>>();

        /// <summary>
        /// If the table metadata of the connection is cached, return it.
        /// Otherwise fetch the metadata by calling HPCC services and parsing the result. 
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private static SyncDictionary<string, RowList> RetrieveTables(IServiceContext p)
        {
            //The connectionId is used to share the table metadata across service instances.
            string connectionId = p.hS("connectionid");
            // The check, fetch and store all run under one lock on tableDic, so calls for any
            // connection wait while a metadata request is in flight. A fetch that throws leaves
            // before tableDic.t is reached, so nothing is kept for that id and the next call
            // fetches again.
            lock (tableDic)
            {
                //There is only one thread that can visit the same connectionId meanwhile.
                if (!tableDic.ContainsKey(connectionId))
                {
                    string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <GetDBMetaDataRequest>\n" +
"   <IncludeTables>1</IncludeTables>\n" +
"   <IncludeStoredProcedures>1</IncludeStoredProcedures>\n" +
"   <IncludeTargetClusters>1</IncludeTargetClusters>\n" +
"  </GetDBMetaDataRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
                    String response = SendSoapRequest(p, "GetDBMetaData", content);

                    //parsing - begin
                    SoapResponseReader reader = new SoapResponseReader(p);
                    SyncDictionary<string, RowList> tables = new SyncDictionary<string, RowList>();
                    //Collect the columns of every table element
                    reader.x(new TableMetadataCollector(tables));
                    reader.B((XmlNamespaceMap)null, "/Envelope/Body/GetDBMetaDataResponse/Tables/Table", true);
                    reader.r(false);
                    reader.F(response);
                    reader.W();
                    //parsing - end
                    tableDic.t(connectionId, tables);
                }
                // This lookup runs inside the lock after the fill, so it finds either the entry
                // just added or one cached earlier.
                if (tableDic.ContainsKey(connectionId))
                {
                    return tableDic.W(connectionId);
                }
                return null;
            }
        }

        /// <summary>
        /// Takes the same lock as RetrieveTables, so a removal waits for any fetch in progress; an
        /// id that is not cached is ignored.
        /// </summary>
        protected internal static void RemoveCachedMetadata(string connectionid)
        {
            lock (tableDic)
            {
                if (tableDic != null && tableDic.ContainsKey(connectionid))
                {
                    tableDic.H(connectionid);
                }
            }
        }

        /// <summary>
        /// Output the name of every cached table. 
        /// </summary>
        /// <param name="p"></param>
        protected internal static void WriteTableNames(IServiceContext p)
        {
            // Each table is named by the tablename attribute of its first column row, so a table
            // whose column list fails the M() > 0 test is left out.
            SyncDictionary<string, RowList> tables = RetrieveTables(p);
            if (tables != null)
            {
                KeyEnumerator keys = tables.B();
                while (keys.hj())
                {
                    RowList columns = tables.W((string)keys.ho());
                    if (columns != null && columns.M() > 0)
                    {
                        ResultRow row = (ResultRow)columns.J(0);
                        if (row != null)
                        {
                            p.YY("TableName", row.GetAttr("tablename"));
                            p.hY();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the tables cached and output the columns of the specified table by table name. 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="tableName"></param>
        protected internal static void WriteColumnMetadata(IServiceContext p, string tableName)
        {
            SyncDictionary<string, RowList> tables = RetrieveTables(p);

            //Current implementation doesn't distinguish database. Only the tableName will be used to find base table.
            if (tables != null && !TextValidator.Tw(tableName) && tables.ContainsKey(tableName.ToUpper()))
            {
                RowList columns = tables.W(tableName.ToUpper());
                for (int i = 0; i < columns.M(); i++)
                {
                    ResultRow row = (ResultRow)columns.J(i);
                    String columnType = row.GetAttr("columntype");
                    // DataSourceDataType keeps the raw HPCC type and SystemDataType holds its
                    // mapped name; for example, xs:integer gives int.
                    String columnSystemType = MapXsdToSystemType(columnType);
                    p.YY("TableName", row.GetAttr("tablename"));
                    p.YY("ColumnName", row.GetAttr("columnname"));
                    p.YY("DataSourceDataType", columnType);
                    p.YY("SystemDataType", columnSystemType);
                    p.hY();
                }
            }
        }
        /// <summary>
        /// Call the HPCC at URL according to the content. 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="pSource"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        protected internal static String SendSoapRequest(IServiceContext p, string pSource, string content)
        {
            string url = p.hS("url");
            string version = p.hS("version");
            string user = p.hS("user");
            string password = p.hS("password");
            string httpTestFile = p.hS("");

            String authorization = null;
            // For example, a base url B, method ExecuteSQL and version V give
            // B/ws_sql/ExecuteSQL?ver_=V.
            String urlInvoke = GetInvokeURL(url, pSource, version);
            if ("LDAP".Equals(""))
            {
                //LDAP mode
            }
            else
            {
                // The authorization value is the Basic scheme followed by user and password joined
                // with a colon and passed through TextValidator.Tz.
                authorization = "Basic " + TextValidator.Tz(user + ":" + password);
            }

            ResultRow localEC = p.hf();
            TextValidator.J(p.wz(), localEC, false);
            if (!TextValidator.Tw(httpTestFile))
            {
                localEC.SetAttr("__httptestfile", httpTestFile);
            }
            localEC.SetAttr("url", urlInvoke);

            // The parameterless y call in the finally block runs whether or not sending throws;
            // the response is read with O only after that, and an exception from sending leaves
            // the method before it is read.
            ConnectionManager http = new ConnectionManager(localEC);
            try
            {

                http.a("text/xml; chartset=UTF-8");
                http.g("SOAPAction", GetSOAPActionUrl(pSource, version));
                http.W(authorization);
                http.y(content);
                http.E();
            }
            finally
            {
                http.y();
            }

            string response = http.O();
            return response;
        }
        /// <summary>
        /// Build the SOAP action from the service method and version.
        /// </summary>
        /// <param name="pSource"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private static string GetSOAPActionUrl(string pSource, string version)
        {
            // For example, ExecuteSQL with version V gives ExecuteSQL?ver_=V, which serves both as
            // the SOAPAction header and as the tail of the request URL.
            return string.Format("{0}?ver_={1}", pSource, version);
        }

        /// <summary>
        /// According the Source Path and version, we can get the true
        /// action url.
        /// [baseUrl]/ws_sql/[Source Path]?ver_=[Source version]
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="pSource"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private static string GetInvokeURL(string baseUrl, string pSource, string version)
        {
            return string.Format("{0}/ws_sql/{1}", baseUrl, GetSOAPActionUrl(pSource, version));
        }

        /// <summary>
        /// Trims the text and drops one leading brace, then reads tokens. When the first token is
        /// CALL, the bcr of the next token is returned; otherwise the trimmed text is returned as
        /// it is. Tokenizer errors are rethrown as OperationException tagged SPName with their
        /// message.
        /// </summary>
        public static string ExtractProcedureName(string originalSPName)
        {
            string pureSPName;

            //remove space first
            if(originalSPName!=null){
                originalSPName=originalSPName.Trim();
            }
            if (originalSPName.StartsWith("{"))
            {
                originalSPName = NameMatcher.r(originalSPName, 1);
            }

            SqlTokenizer tp = new SqlTokenizer(originalSPName);

            try
            {
                SqlToken tokenResult = tp.g();

                if (tokenResult.Equals("{"))
                {
                    tokenResult = tp.g();
                }

                //call
                if (tokenResult.Equals("CALL"))
                {
                    tokenResult = tp.g();

                    pureSPName = tokenResult.bcr;
                }
                else
                {
                    pureSPName = originalSPName;
                }
            }
            catch (Exception e)
            {
                throw new OperationException("SPName", e.Message);
            }



            return pureSPName;
        }

        /// <summary>
        /// Input that fails the Tw test is returned unchanged. Otherwise the lower-cased type is
        /// matched in a fixed order: the string family, then the integer family (anything starting
        /// with unsigned or integer), double, float, long, boolean, decimal; anything else maps to
        /// string. Because of this order, unsigned8 becomes int, not long.
        /// </summary>
        protected internal static string MapXsdToSystemType(string hpccCType)
        {
            if (TextValidator.Tw(hpccCType))
            {
                return hpccCType;
            }
            hpccCType=hpccCType.ToLower();

            if (hpccCType.Equals("xs:string") || hpccCType.StartsWith("string") || hpccCType.StartsWith("varstring") || hpccCType.StartsWith("qstring"))
            {
                hpccCType = "string";
                return hpccCType;
            }
            if (hpccCType.Equals("xs:int") || hpccCType.Equals("xs:integer") || hpccCType.StartsWith("unsigned")
                || hpccCType.StartsWith("integer") || hpccCType.Equals("xs:unsignedint") || hpccCType.Equals("xs:unsignedshort")
                || hpccCType.Equals("xs:nonnegativeinteger") || hpccCType.Equals("xs:negativeinteger")
                || hpccCType.Equals("xs:nonpositiveinteger"))
            {
                hpccCType = "int";
                return hpccCType;
            }
            if (hpccCType.Equals("xs:double") || hpccCType.Equals("real8"))
            {
                hpccCType = "double";
                return hpccCType;
            }
            if (hpccCType.Equals("xs:float") || hpccCType.Equals("real4"))
            {
                hpccCType = "float";
                return hpccCType;
            }
            if (hpccCType.Equals("xs:unsignedlong") || hpccCType.Equals("xs:long"))
            {
                hpccCType = "long";
                return hpccCType;
            }
            if (hpccCType.Equals("xs:boolean") || hpccCType.Equals("boolean"))
            {
                hpccCType = "boolean";
                return hpccCType;
            }
            if (hpccCType.Equals("xs:decimal") || hpccCType.StartsWith("decimal"))
            {
                hpccCType = "decimal";
                return hpccCType;
            }
            hpccCType = "string";
            return hpccCType;
        }
    }
}
