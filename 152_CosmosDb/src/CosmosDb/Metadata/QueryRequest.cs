/*
 * Sends a query through an HttpRequestContext and gathers the response metadata. Execute builds
 * the context from ConnectionProperties, sets the x-ms-* request headers through
 * AddRequestHeaders, calls c.i with the requesttype property, and routes failures through
 * HandleError, which turns a 404 status into a ServiceException. ApplyHeader records, per header
 * name, the retry delay, continuation text, session token and request charge. Once both a
 * continuation and an item count are known, it hands "continuation|count" to the PageProvider
 * stored in m. BuildSettings configures JSON writer options from settings in m.
 */
using System;
namespace CosmosDb.Metadata
{
    internal class QueryRequest : DocumentRequestBase
    {
        /// <summary>
        /// itemCountSeen and continuationSeen pair the continuation and item-count headers:
        /// whichever arrives second reports to the page provider.
        /// </summary>
        private bool itemCountSeen;
        private bool continuationSeen;
        private bool notFound;
        private string sessionToken;
        private string requestCharge;
        /// <summary>
        /// Holds the continuation header value, plus name:value pairs of later headers while its
        /// text starts with "{" and does not yet end with "}"; GetBody returns this text.
        /// </summary>
        private StringAccumulator continuation = new StringAccumulator();
        /// <summary>
        /// Retry delay taken from the retry-after header; it stays -1 until that header is seen and
        /// is passed to any CancelException in HandleError.
        /// </summary>
        private int retryAfter = -1;
        public QueryRequest(RequestContext context, RequestSettings settings)
          : base(context, settings)
        {
        }

        public QueryRequest()
        {
        }

        public override RequestSettings BuildSettings()
        {
            RequestSettings settings = RequestSettings.Y((((HttpRequestContext)L).H()), m);
            JsonStreamWriter writer;
            string separator;
            int flattenArrays;
            RequestSettings result;
            // The options are applied only when the settings object is a JsonStreamWriter; any
            // other settings type is returned untouched.
            bool skip = !(settings is JsonStreamWriter);

            if (!skip)
            {
                writer = (JsonStreamWriter)settings;
                // sharedkeyxpaths is read together with sharedkeyindex, and only when
                // sharedkeyindex is present.
                skip = m.rN("sharedkeyindex") == null;

                if (!skip)
                {
                    writer.k.E((KeyIndex)(m.rN("sharedkeyindex")));
                    writer.k.P((Dictionary<string, int>)(m.rN("sharedkeyxpaths")));
                }
                // jx is given true as the default for UseLowercaseKeys and false for
                // PushRawJsonValues.
                writer.k.R(ConnectionHelpers.jx(m.rS("UseLowercaseKeys"), true));
                writer.k.O(ConnectionHelpers.jx(m.rS("PushRawJsonValues"), false));
                separator = m.rS("SeparatorCharacter");
                // Only the first character of SeparatorCharacter is used, so "__" gives '_'; '.'
                // is used when cI holds for the setting.
                writer.k.g(ConnectionHelpers.cI(separator) ? '.' : separator[0]);
                (((JsonWriterOptions)writer.k)).n(false);
                (((JsonWriterOptions)writer.k)).s(ConnectionHelpers.jx(m.rS("FlattenObjects"), false) ? -1 : 1);
                (((JsonWriterOptions)writer.k)).k(ConnectionHelpers.jx(m.rS("FlattenObjects"), false));
                // s is called twice, and the FlattenArrays value, -1 by default, is passed last.
                // When it is 0 or less, c(JsonNullMode.alm) is also applied; a FlattenArrays of 3
                // skips it.
                flattenArrays = ConnectionHelpers.jP(m.rS("FlattenArrays"), -1);
                (((JsonWriterOptions)writer.k)).s(flattenArrays);
                skip = flattenArrays > 0;

                if (!skip)
                {
                    writer.k.c(JsonNullMode.alm);
                }
            }
            result = settings;


            return result;
        }

        public void Execute(ConnectionProperties properties)
        {
            L = new HttpRequestContext();

            try
            {
                ((HttpRequestContext)L).j(properties);
            }
            catch (System.Exception error)
            {
                // An exception from j(properties) is stored in czk rather than thrown, so the
                // headers are still set and the request still issued; czk goes to HandleError at
                // the end.
                czk = error;
            }
            L.n(properties);
            L.pC(true);
            L.y((properties.rw("token")));
            AddRequestHeaders(properties);
            oC(properties.rw("postdata"));

            try
            {
                // On a ConnectorException, HandleError runs first. After that, a StateException
                // held in czk is cleared, while any other stored error stays for the final
                // HandleError. c.O() runs in finally in every case.
                c.i((properties.rw("requesttype")));
            }
            catch (ConnectorException error)
            {
                HandleError(error);
                bool keep = !(czk is DocumentRequestBase.StateException);

                if (!keep)
                {
                    czk = null;
                }
            }
            finally
            {
                c.O();
            }
            HandleError(czk);
        }

        public override void RefreshToken()
        {
            // Same L.y call as in Execute, but the token comes from m instead of the properties
            // passed to Execute.
            L.y((m.rS("token")));
        }

        //Copy basic headers
        public void AddRequestHeaders(ConnectionProperties properties)
        {
            // Version, date, isquery (default "false"), consistency level and max item count
            // (default "-1") are always set. The cross-partition, partition range, partition key,
            // continuation and session headers are added only when their property passes the jx or
            // cI test.
            L.O("x-ms-version", (properties.rw("x-ms-version")));
            L.O("x-ms-date", (properties.rw("x-ms-date")));
            L.O("x-ms-documentdb-isquery", (ConnectionHelpers.ji((properties.rw("x-ms-documentdb-isquery")), "false")));
            L.O("x-ms-consistency-level", (ConnectionHelpers.cN((ConnectionHelpers.ca((properties.rw("consistencyLevel")))))));
            //Check for cross partition query
            string partitionKey, continuationToken, session;
            bool skip = !ConnectionHelpers.jx((properties.rw("enablecrosspartition")), false);

            if (!skip)
            {
                L.O("x-ms-documentdb-query-enablecrosspartition", "true");
            }
            skip = ConnectionHelpers.cI((properties.rw("partitionid")));

            if (!skip)
            {
                L.O("x-ms-documentdb-partitionkeyrangeid", (properties.rw("partitionid")));
            }
            partitionKey = (properties.rw("partitionkey"));
            skip = ConnectionHelpers.cI(partitionKey);

            if (!skip)
            {
                L.O("x-ms-documentdb-partitionkey", partitionKey);
            }
            L.O("x-ms-max-item-count", (ConnectionHelpers.ji((properties.rw("x-ms-max-item-count")), "-1")));
            continuationToken = (ConnectionHelpers.ji((properties.rw("x-ms-continuation")), null));
            skip = ConnectionHelpers.cI(continuationToken);

            if (!skip)
            {
                L.O("x-ms-continuation", continuationToken);
            }
            session = (ConnectionHelpers.ji((properties.rw("x-ms-session-token")), null));
            skip = ConnectionHelpers.cI(session);

            if (!skip)
            {
                L.O("x-ms-session-token", session);
            }
            // The single-argument O call passes the application/json type after the named headers.
            L.O("application/json");
        }

        public override void ReapplyHeaders()
        {
            // Rebuilds the headers from m.eF() with the same rules Execute uses.
            AddRequestHeaders(m.eF());
        }

        public override void ApplyHeader(string name, string value)
        {
            ConnectorException error;
            PageProvider pages;
            // The name is tested against each known header with jA in turn, and the first match
            // wins.
            bool skip = !ConnectionHelpers.jA(name, "x-ms-retry-after-ms");

            if (!skip)
            {
                try
                {
                    // 100 is added to what co returns; a ConnectorException leaves retryAfter as
                    // it was.
                    retryAfter = ConnectionHelpers.co(value) + 100;
                }
                catch (ConnectorException ex)
                {
                    error = ex;
                }
            }
            else
            {
                skip = !ConnectionHelpers.jA(name, "x-ms-continuation");

                if (!skip)
                {
                    try
                    {
                        // With no shared key index and a continuation for which cI does not hold,
                        // the page provider gets value + "|" + (GetItemCount() + pushedItems), but
                        // only once the item-count header was seen. A token abc with count 10 and
                        // pushedItems 5 gives "abc|15".
                        skip = ConnectionHelpers.cI(value) || m.rN("sharedkeyindex") != null;
                        if (!skip)
                        {
                            pages = (PageProvider)m.rN("pageprovider");
                            skip = pages == null || !itemCountSeen;
                            if (!skip)
                            {
                                pages.hI(value + "|" + (GetItemCount() + ConnectionHelpers.jP(m.rS("pushedItems"), 0)));
                            }
                        }
                        this.continuationSeen = true;
                        continuation.ep(value);
                    }
                    catch (ConnectorException ex)
                    {
                        error = ex;
                    }
                }
                else
                {
                    skip = !ConnectionHelpers.jA(name, "content-type");

                    if (!skip)
                    {
                        D.oX(value);
                    }
                    else
                    {
                        // While the continuation text starts with "{" and does not end with "}",
                        // any other header is appended as name:value, so the item-count, session
                        // and charge checks below are not reached until the text closes.
                        skip = ConnectionHelpers.cI(continuation.ToString()) || !continuation.ToString().StartsWith("{") || continuation.ToString().EndsWith("}");

                        if (!skip)
                        {
                            continuation.ep(name).ep(":").ep(value);
                        }
                        else
                        {
                            skip = !ConnectionHelpers.jA(name, "x-ms-item-count");

                            if (!skip)
                            {
                                // The item count reports only after a continuation was seen, using
                                // the accumulated text and this header's value. itemCountSeen is
                                // set either way, so a later continuation header can report
                                // instead.
                                skip = !this.continuationSeen;
                                if (!skip)
                                {
                                    try
                                    {
                                        skip = ConnectionHelpers.cI(continuation.ToString()) || m.rN("sharedkeyindex") != null;
                                        if (!skip)
                                        {
                                            pages = (PageProvider)m.rN("pageprovider");
                                            skip = pages == null;
                                            if (!skip)
                                            {
                                                pages.hI(continuation.ToString() + "|" + (ConnectionHelpers.jP(value, 0) + ConnectionHelpers.jP(m.rS("pushedItems"), 0)));
                                            }
                                        }
                                    }
                                    catch (ConnectorException ex)
                                    {
                                        error = ex;
                                    }
                                }
                                itemCountSeen = true;
                            }
                            else
                            {
                                skip = !ConnectionHelpers.jA(name, "x-ms-session-token");

                                if (!skip)
                                {
                                    sessionToken = value;
                                }
                                else
                                {
                                    skip = !ConnectionHelpers.jA(name, "x-ms-request-charge");

                                    if (!skip)
                                    {
                                        this.requestCharge = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void HandleError(System.Exception error)
        {
            // A 404 status from c.A() sets notFound and throws a ServiceException carrying
            // PY(error) before the base handler runs; otherwise a CancelException gets retryAfter
            // through i before base.HandleError.
            bool skip = !(c.A() == 404);

            if (!skip)
            {
                this.notFound = true;
                throw new ServiceException(ConnectionHelpers.PY(error));
            }
            skip = !(error is CancelException);

            if (!skip)
            {
                ((CancelException)error).i(retryAfter);
            }
            base.HandleError(error);
        }

        public int GetItemCount()
        {
            int count;
            // Returns -1 when the headers from c.j() lack x-ms-item-count; otherwise the header
            // value goes through jP with -1 as its default.
            bool missing = !(c.j().ContainsKey("x-ms-item-count"));

            if (!missing)
            {
                count = ConnectionHelpers.jP(((string)(c.j().q("x-ms-item-count"))), -1);
            }
            else
            {
                count = -1;
            }


            return count;
        }

        public string GetBody()
        {
            // Returns the text gathered in continuation, including any name:value pairs appended
            // while it was open.
            string result = continuation.ToString();


            return result;
        }

        public string GetSessionToken()
        {
            string result = sessionToken;


            return result;
        }

        public bool IsNotFound()
        {
            bool result = this.notFound;


            return result;
        }

        public string GetRequestCharge()
        {
            string result = this.requestCharge;


            return result;
        }
    }
}
