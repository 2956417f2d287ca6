/*
 * Runs one HTTP request for a SuiteQL page and streams the JSON reply into a SuiteQLJsonReader.
 * BuildRequest wires an HttpRequester to this object as its event handler, then sends. Reply bytes
 * arrive in OnTransfer, go through a UTF-8 CharDecoder, and come back as characters in
 * OnCharacters, which passes them to the reader. Failures inside callbacks are stored in Error
 * instead of being thrown, and BuildRequest throws them after Send returns. PageRowCount,
 * PageOffset and HasMoreData only read the reader, so they are meaningful only after BuildRequest
 * has finished.
 */
using System;

namespace ODBCm.Sample
{
    internal class JsonParser : IRequestHandler, IHttpEvents, IHttpsEvents, ICharacterSink
    {
        public string GetSampleBody()
        {
            string body = "";
            return body;
        }

        public void BuildRequest(Request request)
        {
            HttpConnection http = new HttpConnection(request.GetConnection(), ConnectionHelper.GetHttpSettings(request));
            HttpRequester requester = new HttpRequester(http);
            // Every HTTP event during Send comes back to this instance, which is how the reply
            // reaches the reader and decoder fields.
            requester.SetEventHandler(this);
            requester.SetPostData(request.GetInput("postdata"));
            string url = request.GetInput("");
            http.SetAuthorization(SuiteQLUtilities.GetAuthorization(request, request.GetConnection(), url));
            http.SetContentType("application/json");
            http.SetCompression("NONE");
            // The reader and decoder must exist before Send, because OnHeader, OnTransfer and
            // OnCharacters use them while the reply is still arriving.
            reader = new SuiteQLJsonReader(request);
            reader.SetStreaming(true);
            reader.SetRepeatPath(request.GetInput("repeatpath"));
            KeyIndex keyIndex = (KeyIndex)request.GetObject("keyindex");
            if (keyIndex != null) {
                reader.SetKeyIndex(keyIndex);
            }
            // The decoder calls back into OnCharacters (this object is its ICharacterSink), so
            // decoded text flows into the reader.
            decoder = new CharDecoder("utf-8", this);
            try {
                requester.Send(url);
            } catch (ProviderException ex) {
                // A record-level search error becomes an InvalidRecordException carrying the
                // original details. Other failures fall through to the checks below.
                if (Utils.GetMessage(ex).Contains("Search error occurred: Record '")) {
                    throw new InvalidRecordException(ex.GetDetails());
                }
                // The server message is kept and a hint about identifiers and role permissions is
                // added to it.
                if (Utils.GetMessage(ex).Contains("Unknown identifier")) {
                    throw new ProviderException("BAD_REQUEST", Utils.GetMessage(ex) + " This error may be thrown either due to an invalid identifier, or because of incorrect permissions. If you are confident the query is correct, check your permissions for the role associated with this connection.");
                }
                throw;
            }
            // Errors recorded by the callbacks do not escape Send, so they are raised here,
            // wrapped as an HttpException ProviderException.
            if (Error != null) {
                throw new ProviderException("HttpException", Utils.GetMessage(Error), Error);
            }
        }

        public int PageRowCount()
        {
            return reader.RowCount;
        }

        public int PageOffset()
        {
            return reader.Offset;
        }

        public bool HasMoreData()
        {
            return reader.MoreData;
        }

        public void OnConnected(int statusCode, string description)
        {
        }

        /// <summary>
        /// A non-zero status becomes an error only if nothing was recorded before, so the first
        /// failure is the one reported.
        /// </summary>
        public void OnDisconnected(int statusCode, string description)
        {
            if (Error == null && statusCode != 0) {
                Error = new ProviderException(statusCode.ToString(), description);
            }
        }

        public void OnLog(int logLevel, string message, string logType)
        {
        }

        public void OnRedirect(string location, bool[] accept)
        {
        }

        public void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
        }

        public void OnStatus(string httpVersion, int statusCode, string description)
        {
            this.statusCode = statusCode;
        }

        public void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            // Only transfers with direction 1 are decoded. Once Error is set, later chunks are
            // ignored, so a decode or parse failure stops further parsing.
            if (direction == 1 && Error == null) {
                try {
                    decoder.Write(text, 0, text.Length);
                } catch (Exception ex) {
                    Error = ex;
                }
            }
        }

        public void OnConnectionStatus(string connectionEvent, int statusCode, string description)
        {
        }

        public void OnStartTransfer(int direction)
        {
        }

        public void OnError(int errorCode, string description)
        {
        }

        public void OnHeader(string field, string value)
        {
            // The header name match is case-sensitive, so the reader is told the content type only
            // when the header is spelled exactly "Content-Type".
            if (field.Equals("Content-Type")) {
                reader.SetContentType(value);
            }
        }

        public void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
        }

        public void OnSSLStatus(string message)
        {
        }

        public void OnEndTransfer(int direction)
        {
        }

        public void OnCharacters(char[] chars, int offset, int count)
        {
            // statusCode is set by OnStatus. Reply bodies for 400 and 403 are never fed to the
            // reader, so they are not parsed as rows.
            if (this.statusCode != 400 && this.statusCode != 403) {
                reader.Write(chars, offset, count);
            }
        }

        private int statusCode = 0;
        public Exception Error = null;
        private CharDecoder decoder = null;
        private SuiteQLJsonReader reader = null;
    }
}
