/*
 * Sends one SuiteQL POST request and streams the response into a PagedResultReader, then exposes
 * that reader's row count, offset, total and more-results flag. PostQuery sets up the proxy, the
 * stream and the reader, with this instance receiving the response events. Response text reaches
 * the page reader only when the status is not 400 or 403, and data chunks of kind 1 go to the XML
 * stream parser. Errors noticed while streaming are kept in lastException and thrown once the
 * request has returned.
 */
using System.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Security;
using System.Data.Odbc;
namespace NetSuiteConnector
{
    internal class QueryResponseReader : IRecordHandler, IResponseSink, IXmlSink, IXmlParserHandler
    {
        public string GetText() {
            string text = "";
            return text;
        }
        public void PostQuery(ConfigSource context) {
            // Builds the POST from context: body from "postdata", an authorization header, a JSON
            // content type and the reader's repeat path.
            ServiceProxy proxy = new ServiceProxy(context.Pm(), TypeMapper.ug(context));
            ResourceStream stream = new ResourceStream(proxy);
            stream.G((IResponseSink) this);
            stream.K(context.nn("postdata"));
            string url = context.nn("");
            proxy.O(QueryHelpers.BuildAuthorizationHeader(context, context.Pm(), url));
            proxy.Yx("application/json");
            proxy.s("NONE");
            this.pageReader = new PagedResultReader(context);
            this.pageReader.i(true);
            this.pageReader.y(context.nn("repeatpath"));
            // A key index stored by MetadataCatalogReader.ScanTableRows is passed to the page
            // reader.
            ConnectionStringDictionary keyIndex = (ConnectionStringDictionary) context.nB("keyindex");
            if (keyIndex != null) {
                this.pageReader.l(keyIndex);
            }
            this.parser = new XmlStreamParser("utf-8", (IXmlParserHandler) this);
            try {
                stream.C(url);
            } catch (ConnectorException2 ex) {
                // Messages about an unknown record are rethrown as dqY. Messages about an unknown
                // identifier or field are rethrown as BAD_REQUEST with a hint that missing
                // permissions can cause the same error. Any other error is rethrown as it is.
                if (StringUtil.kl(ex).Contains("Search error occurred: Record '")) {
                    throw new dqY(ex.O());
                }
                if (StringUtil.kl(ex).Contains("Unknown identifier") || StringUtil.kl(ex).Contains("Search error occurred: Field '")) {
                    throw new ConnectorException2("BAD_REQUEST", StringUtil.kl(ex) + " This error may be thrown either due to an invalid identifier/field, or because of incorrect permissions. If you are confident the query is correct, check your permissions for the role associated with this connection.");
                }
                throw;
            }
            // Errors recorded by OnErrorCode or OnData are kept while streaming and surface here,
            // after the request returns.
            if (this.lastException != null) {
                throw new ConnectorException2("HttpException", StringUtil.kl(this.lastException), this.lastException);
            }
        }
        public int GetRowCount() {
            return this.pageReader.count;
        }
        public int GetIndex() {
            return this.pageReader.offset;
        }
        public int GetTotalRows() {
            return this.pageReader.totalResults;
        }
        /// <summary>
        /// Returns the page reader's hasMore flag; callers use it together with GetRowCount to
        /// decide whether to request another page.
        /// </summary>
        public bool IsComplete() {
            return this.pageReader.hasMore;
        }
        public void OnResponseChunk(int code, string text) {
            return;
        }
        public void OnErrorCode(int code, string message) {
            // Only the first nonzero error code is kept.
            if (this.lastException == null && code != 0) {
                this.lastException = new ConnectorException2(Convert.ToString(code), message);
            }
        }
        public void OnWarning(int code, string message, string detail) {
            return;
        }
        public void OnFlags(string name, bool[] flags) {
            return;
        }
        public void OnFieldInfo(string name, string value, string type, string scale, string precision, bool isKey) {
            return;
        }
        public void OnStatusCode(string version, int status, string description) {
            this.statusCode = status;
            return;
        }
        public void OnData(int kind, long position, int length, byte[] data) {
            // Only data of kind 1 is parsed. Parsing stops for good after the first recorded
            // error.
            if (kind != 1 || this.lastException != null) {
                return;
            }
            try {
                this.parser.Q(data, 0, data.Length);
            } catch (Exception ex) {
                this.lastException = ex;
            }
            return;
        }
        public void OnPart(string name, int index, string value) {
            return;
        }
        public void OnEnd(int code) {
            return;
        }
        public void OnMarker(int code, string text) {
            return;
        }
        public void OnHeader(string name, string value) {
            if (name.Equals("Content-Type")) {
                this.pageReader.u(value);
            }
            return;
        }
        public void OnAttachment(byte[] data, string name, string type, string disposition, bool[] flags) {
            return;
        }
        public void OnName(string name) {
            return;
        }
        public void OnResponseChunk(int code) {
            return;
        }
        public void OnResponseText(char[] buffer, int offset, int length) {
            // Text from responses with HTTP status 400 or 403 is not fed to the page reader.
            if (this.statusCode != 400 && this.statusCode != 403) {
                this.pageReader.kW(buffer, offset, length);
            }
            return;
        }
        private int statusCode;
        public System.Exception lastException;
        private XmlStreamParser parser;
        private PagedResultReader pageReader;
        public QueryResponseReader() {
            this.statusCode = 0;
            this.lastException = null;
            this.parser = null;
            this.pageReader = null;
            return;
        }
    }
}
