/*
 * Runs a generic GET, POST, PUT or DELETE against a caller-given URL and parses the JSON response
 * into rows as it arrives. Accept configures a PagedJsonHandler and the HTTP request from context
 * values and registers this object as the page loader and as the response listener. OnData appends
 * each received chunk to a byte buffer and feeds the handler what the buffer releases. The handler
 * calls Initialize for each row; Initialize raises errors found in error rows and, on a page's
 * last row, writes a rows@next value for the next page based on stream position, offset or marker.
 * Parse errors raised inside OnData are kept in lastError and rethrown after the request.
 */
using System;
using System.Linq;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command GenericGetAll.
    /// </summary>
    internal class JsonQueryRequest : IIdentified, IPageLoader, IEventSink, IResponseListener, IEventWriter
    {
        private int limit = -1;

        /// <summary>
        /// Rows seen by Initialize in this call; compared with responseMapper.C().aw() to find the
        /// row that triggers paging.
        /// </summary>
        private int rowCount = 0;

        /// <summary>
        /// Rows from earlier pages, passed in as resultsSoFar; added to rowCount to form the
        /// running total written with the next-page value.
        /// </summary>
        private int resultsSoFar = 0;

        /// <summary>
        /// Starts as the url value and is rewritten on the last row with the next stream position,
        /// offset or marker.
        /// </summary>
        private string requestUrl = "";

        private PagedJsonHandler responseMapper;

        /// <summary>
        /// Collects response bytes across OnData calls; each call parses only what
        /// TakeCompleteUtf8Tail hands back, so part of a chunk can wait for the next one.
        /// </summary>
        private ByteBuilder buffer = new ByteBuilder();

        private bool hasError = false;

        private String errorMessage;

        private int errorCode;

        /// <summary>
        /// Holds a parse error from OnData, because that callback runs inside Execute; Accept
        /// throws it after Reset.
        /// </summary>
        private DetailedException lastError;

        public void Initialize(RequestContext context)
        {
            // Incremented first so the first row counts as 1 and the last-row test compares
            // counts, not indexes.
            rowCount++;
            AttributeCollection2 row = context.OV();
            if (!StringUtil.vO(row.Lf("type")))
            {
                // A row whose type matches error throws, with its status as the code. The only
                // exception is status 404 combined with a recurring value for which StringUtil.vO
                // is false; such a row passes through as an ordinary row.
                if (StringUtil.tA(row.Lf("type"), "error") && (!StringUtil.tA(row.Lf("status"), "404") || StringUtil.vO(context.La("recurring"))))
                {
                    // Uses the message column when no context_info_errors_message entry exists at
                    // index 0. Otherwise the indexed entries are joined with ", " until the first
                    // missing index, so entries A and B give "A, B".
                    String message = "";
                    if (StringUtil.vO(context.OV().Xi("context_info_errors_message", 0)))
                    {
                        message = context.OV().Lf("message");
                    }
                    else
                    {
                        for (int j = 0; !StringUtil.vO(context.OV().Xi("context_info_errors_message", j)); j++)
                        {
                            message += context.OV().Xi("context_info_errors_message", j);
                            if (!StringUtil.vO(context.OV().Xi("context_info_errors_message", j + 1))) { 
                                message += ", ";
                            }
                        }
                    }

                    throw new DetailedException(context.OV().Lf("status"), message);
                }
            }

            if(hasError) {
                String exception_message = (!StringUtil.vO(context.OV().Lf("message"))) ? context.OV().Lf("message") : errorMessage;
                throw new DetailedException(errorCode + "", exception_message);           
            }

            // Paging is decided only on the row whose running count equals the handler's count, so
            // rows@next is considered once per page.
            if (responseMapper.C().aw() == rowCount)
            {
                String text = "rows@next";
                String nextMarker = row.Lf("next_marker");
                // Stream paging: the next page is offered only while the handler's count is at
                // most chunk_size.
                if (!StringUtil.vO(row.Xi("chunk_size", 0)))
                {
                    if (requestUrl.Contains("stream_position="))
                    {
                        int position = requestUrl.IndexOf("stream_position=") + "stream_position=".Length;
                        // The current position is parsed so the exact stream_position=N text can
                        // be replaced. With stream_position=100 and next_stream_position 250, the
                        // URL ends up with stream_position=250.
                        long streamPositionOffset = long.Parse(StringSlicer.j(requestUrl, position));
                        requestUrl = StringUtil.ty(requestUrl, "stream_position=" + streamPositionOffset, "stream_position=" + row.Xi("next_stream_position", 0));
                    }
                    else
                    {
                        requestUrl = requestUrl + "&stream_position=" + row.Xi("next_stream_position", 0);
                    }

                    if (responseMapper.C().aw() <= int.Parse(row.Xi("chunk_size", 0)))
                        context.hS(text, "|" + requestUrl + "|" + (rowCount + resultsSoFar));
                }
                else if (!StringUtil.vO(row.Xi("total_count", 0)))
                {
                    // Offset paging: an existing offset grows by the larger of rowCount and 30, so
                    // offset=0 after 20 rows becomes offset=30. Without an offset, rowCount plus
                    // resultsSoFar is appended.
                    if (requestUrl.Contains("offset="))
                    {
                        int position = requestUrl.IndexOf("offset=");
                        position += 7;
                        int offset = int.Parse(StringSlicer.j(requestUrl, position));
                        requestUrl = StringUtil.ty(requestUrl, "offset=" + offset, "offset=" + (offset + Math.Max(rowCount, 30)));
                    }
                    else
                    {
                        requestUrl = requestUrl + "&offset=" + (rowCount + resultsSoFar);
                    }
                    // A next page is written only while the running total stays below total_count;
                    // 90 rows seen out of 100 still offers one.
                    if (rowCount + resultsSoFar < int.Parse(row.Xi("total_count", 0)))
                    {
                        context.hS(text, "|" + requestUrl + "|" + (rowCount + resultsSoFar));
                    }
                }
                else if (!StringUtil.vO(nextMarker))
                {
                    // Marker paging replaces the text after &marker= with next_marker, or appends
                    // it. No count check is made, so a next page is offered whenever this branch
                    // runs.
                    if (requestUrl.Contains("&marker="))
                    {
                        String previousMarker = StringSlicer.j(requestUrl, requestUrl.IndexOf("&marker=") + 8);
                        requestUrl = StringUtil.ty(requestUrl, "&marker=" + previousMarker, "&marker=" + nextMarker);
                    }
                    else
                    {
                        requestUrl = requestUrl + "&marker=" + nextMarker;
                    }
                    context.hS(text, "|" + requestUrl + "|" + (rowCount + resultsSoFar));
                }
            }
            context.Oh();
        }

        public void Accept(RequestContext context)
        {
            String accessToken = context.La("accesstoken");
            // The token is checked before anything is built, so no request is prepared without a
            // bearer token.
            if (StringUtil.vO(accessToken))
            {
                throw QueryErrorBuilder.CreateException("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new Object[0]);
            }

            String sharedLinkPassword = "";
            String text = "/json";
            Boolean useJsonPatch = false;
            Boolean byPassRecurring = false;
            CookieJar responseElementTypes = new CookieJar();
            requestUrl = context.La("url");
            String requestType = context.La("requesttype");
            String tableName = context.La("query:table");
            // The filemetadatainstances table gets its own handler settings and skips the
            // element-map entries below.
            bool isFileMetadata = StringUtil.tA(tableName, "filemetadatainstances");
            responseMapper = new PagedJsonHandler(context);

            if (isFileMetadata)
            {
                responseMapper.qo(false);
                responseMapper.qq(1);
                responseMapper.qL(false);
            }
            responseMapper.o(true);
            responseMapper.d(PagedJsonHandler.y);
            HttpRequest2 httpRequest = new HttpRequest2(context.OR(), ConnectionHelper.GetConnectionLogger(context));
            httpRequest.SetAccept(JsonMimeType);
            httpRequest.SetAuthorization("Bearer " + context.La("accesstoken"));
            String asUserId = context.La("AsUserId");
            if (!StringUtil.vO(asUserId))
            {
                httpRequest.SetHeader("As-User", asUserId);
            }

            httpRequest.SetUrl(requestUrl);
            // These five paging paths are mapped to named columns so Initialize can read them from
            // a page's last row.
            responseElementTypes.U("/json/next_stream_position", "next_stream_position");
            responseElementTypes.U("/json/chunk_size", "chunk_size");
            responseElementTypes.U("/json/total_count", "total_count");
            responseElementTypes.U("/json/offset", "offset");
            responseElementTypes.U("/json/next_marker", "next_marker");
            if (!StringUtil.vO(context.La("sharedlinkpassword")))
            {
                sharedLinkPassword = context.La("sharedlinkpassword");
            }
            if (!StringUtil.vO(context.La("sharedlink")))
            {
                // A shared link and its optional password travel in one header as
                // shared_link=...&shared_link_password=.... Without a link, the shareditems table
                // name is passed to QueryErrorBuilder.ValidateQuery.
                httpRequest.SetHeader("BoxApi", "shared_link=" + context.La("sharedlink") + (StringUtil.vO(sharedLinkPassword) ? "" : "&shared_link_password=" + sharedLinkPassword));
            }
            else if (StringUtil.tA("shareditems", tableName))
            {
                QueryErrorBuilder.ValidateQuery(tableName);
            }
            if (!StringUtil.vO(context.La("isjsonpatch")))
            {
                useJsonPatch = StringUtil.tX(context.La("isjsonpatch"), true);
            }
            String postData = null;
            // Only these four methods set byPassRecurring; any other requesttype leaves it false,
            // and Accept returns without sending anything.
            if (requestType.Equals("GET"))
            {
                if (!StringUtil.vO(context.La("limit")))
                {
                    // limit and resultsSoFar go through int.Parse, so non-numeric text throws
                    // FormatException.
                    limit = int.Parse(context.La("limit"));
                }
                if (!StringUtil.vO(context.La("resultsSoFar")))
                {
                    resultsSoFar = int.Parse(context.La("resultsSoFar"));
                }
                CookieJar aggregateMap = new CookieJar();
                // Aggregate paths, element-map paths and their names are lowercased on both sides
                // before they are added.
                for (int i = 0; i < context.LX("aggregatexpaths"); i++)
                {
                    aggregateMap.U(context.hf("aggregatexpaths", i).ToLower(), context.hf("aggregatenames", i).ToLower());
                }
                if (!isFileMetadata)
                {
                    for (int i = 0; i < context.LX("elementmap:path"); i++)
                    {
                        responseElementTypes.U(context.hf("elementmap:path", i).ToLower(), context.hf("elementmap:name", i).ToLower());
                    }
                }
                if (!StringUtil.vO(context.La("subRepeatElement")))
                {
                    responseMapper.j(context.La("subRepeatElement"));
                }
                if (!StringUtil.vO(context.La("repeatElementXpath")))
                {
                    text = context.La("repeatElementXpath");
                }
                // Registering this instance means Initialize is called for each parsed row of a
                // GET.
                responseMapper.qP((IPageLoader) this);
                if (isFileMetadata)
                {
                    responseMapper.qq(1);
                    responseMapper.qo(false);
                    responseMapper.qL(false);
                }
                else
                {
                    responseMapper.I(false);
                    responseMapper.qR("json");
                    responseMapper.qe(aggregateMap);
                }
                responseMapper.o(true);
                byPassRecurring = true;
            }
            else if (requestType.Equals("POST"))
            {
                httpRequest.SetContentType(JsonMimeType);
                postData = context.La("postdata");
                byPassRecurring = true;
            }
            else if (requestType.Equals("PUT"))
            {
                // For PUT, isjsonpatch chooses the JSON Patch content type; otherwise plain JSON
                // is sent.
                if (useJsonPatch)
                {
                    httpRequest.SetContentType(JsonPatchMimeType);
                }
                else
                {
                    httpRequest.SetContentType(JsonMimeType);
                }
                postData = context.La("postdata");
                httpRequest.SetUrl(requestUrl);
                byPassRecurring = true;
            }
            else if (requestType.Equals("DELETE"))
            {
                byPassRecurring = true;
            }

            HttpRequest httpConnection = new HttpRequest(httpRequest);
            // This object receives the raw response through OnData, so rows are parsed while data
            // arrives instead of after the transfer.
            httpConnection.SetHandler((IResponseListener) this);
            if (postData != null) { 
                httpConnection.SetBody(postData);
            }
            if (byPassRecurring)
            {
                // The mapping is started before Execute because OnData feeds the handler during
                // the transfer.
                responseMapper.T(responseElementTypes, text, true);
                try
                {
                    httpConnection.Execute(requestType);
                } catch(DetailedException e) {
                    // HandleRequestError either throws a more specific exception or returns; when
                    // it returns, the failure is dropped and processing continues as if the
                    // request had finished.
                    HandleRequestError(e, asUserId);
                }
                finally
                {
                    httpConnection.Reset();
                }
                // Parse errors captured in OnData surface here, after Reset has run.
                if (lastError != null)
                {
                    throw lastError;
                }
                // Closing call on the handler; it is reached only when neither the request nor a
                // stored parse error threw.
                responseMapper.d();
            }
        }
        /// <summary>
        /// A message containing both 401 and Unauthorized becomes a ConnectorException. A 404 code,
        /// or one of the two listed 400 messages, becomes HttpStatusException. When oAuthToken
        /// (Accept passes asUserId here) passes the check and the message contains one of the three
        /// listed texts, the method returns and the error is ignored. Everything else is rethrown
        /// unchanged.
        /// </summary>
        private void HandleRequestError(DetailedException ex, String oAuthToken)
        {
            String errorMessage = StringUtil.xB(ex);
            String code = ex.GetCode();
            if (StringUtil.tC(errorMessage, "401", true) && StringUtil.tC(errorMessage, "Unauthorized", true))
            {    
                throw new ConnectorException(code, ex);             
            }
            String[] timeoutExceptions = {
                    "[400] Bad Request. 'file_version' is required.",
                    "[400] Invalid metadata scope."
                };
            if (StringUtil.tA("404", code) || StringUtil.tg(timeoutExceptions, errorMessage.Trim(), true))
            {
                throw new HttpStatusException("Key not found!");
            }
            bool notSuitableForRetry = false;
            String[] nonRetryableErrors = {
                    "Access denied - insufficient permission",
                    "User must accept custom terms of service before action can be taken.",
                    "User needs to complete email confirmation"
                };
            if (!StringUtil.vO(oAuthToken))
            {
                foreach (String nonRetryableError in nonRetryableErrors)
                {
                    if (StringUtil.tC(errorMessage, nonRetryableError, true))
                    {
                        notSuitableForRetry = true;
                    }
                }
            }
            if (!notSuitableForRetry)
            {
                throw ex;
            }
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> records) { }

        public void Track(AttributeCollection2 record)
        {
        }

        public void WriteNumbered(int code, String text)
        {
        }

        public void WriteText(String text, int code, String value)
        {
        }

        public void SendHeader(int code, String text)
        {
        }

        public void OnStep(int step)
        {
        }

        public void RecordMessage(int code, String text)
        {
        }

        public void OnStatusUpdate(String name, String value)
        {
        }

        public void WriteTriple(int code, String first, String second)
        {
        }

        public void SetFlags(String text, bool[] flags)
        {
        }

        public void WriteHeader(String name, String value, String path, String domain, String expires, bool secure)
        {
        }

        public void HandleSslData(byte[] certificate, String subject, String issuer, String status, bool[] accept)
        {
        }

        public void LogConnectionMessage(String message)
        {
        }

        public void OnProgress(int percent)
        {
        }

        public void WriteEncoded(String text, int code, String value)
        {
        }

        /// <summary>
        /// Data with a direction other than 1 is ignored. Incoming bytes are appended first, and
        /// only what the buffer releases is parsed, so text split across chunks is joined before
        /// parsing.
        /// </summary>
        public void OnData(int direction, long position, int length, byte[] data)
        {
            if (direction == 1)
            {
                try
                {
                    buffer.Append(data);
                    responseMapper.T(buffer.TakeCompleteUtf8Tail());
                }
                catch (DetailedException ex)
                {
                    // Stored instead of thrown because this runs inside Execute; a later chunk
                    // that also fails overwrites it.
                    this.lastError = ex;
                }
            }
        }

        public string GetIdentifier()
        {
            string str = null;
            return str;
        }

        public static readonly string JsonMimeType = "application/json";

        public static readonly string JsonPatchMimeType = "application/json-patch+json";
    }
}
