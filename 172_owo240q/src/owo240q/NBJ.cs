/*
 * Builds JSON request bodies, sends them over HTTP with session renewal, retries and compression,
 * and turns server responses into result readers or exceptions. A query goes from N through B to U
 * (synchronous) or i (asynchronous). Both build the body with e and o, submit it, poll
 * /queries/{id}/result until the query is done or the AsyncQueryTimeout deadline passes, then pick
 * a reader from the response format. State shared between calls lives on the connection: session
 * and master tokens with their issue timestamp, and the id and text of a pending query used for
 * recovery. Further helpers map column type names to numeric type codes and back, escape JSON,
 * quote identifiers and format bound parameter values.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace owo240q
{
    /// <summary>
    /// Holds no instance state; every member is static, and sequenceCounter is shared by all
    /// callers through Interlocked.
    /// </summary>
    internal class NBJ
    {
        /// <summary>
        /// Serializes a flat list of alternating keys and values into a JSON object, recursing when
        /// a value is itself a Ruu. For example ["a", true, "n", 5] yields {"a":true,"n":"5"}: only
        /// Ruu, bool, JsonNull and RawJsonValue get unquoted forms, so numbers go out as quoted
        /// strings. A null value becomes the quoted string "null", while a JsonNull becomes a bare
        /// null.
        /// </summary>
        public static string o(Ruu values)
        {
            // An odd count means a key without its value, so the list is rejected before any
            // output is built.
            if (values.T() % 2 != 0)
            {
                throw new fL("CoreException", "Invalid input data.");
            }
            Ruv json = new Ruv();
            json.xe("{");
            // The index always sits on a key; the value is read at index + 1.
            for (int index = 0; index < values.T(); index += 2)
            {
                string key = (string)values.a(index);
                object value = values.a(index + 1);
                json.xe("\"").xe(key).xe("\"").xe(":");
                if (value is Ruu)
                {
                    json.xe(o((Ruu)value));
                }
                else if (value is bool)
                {
                    json.xe((bool)value ? "true" : "false");
                }
                else if (value is JsonNull)
                {
                    json.xe("null");
                }
                else if (value is RawJsonValue)
                {
                    json.xe(((RawJsonValue)value).w());
                }
                else
                {
                    json.xe("\"").xe(value == null ? "null" : R(value.ToString())).xe("\"");
                }
                // A comma follows every pair except the last; index + 2 is where the next key
                // would start.
                if (index + 2 < values.T())
                {
                    json.xe(",");
                }
            }
            json.xe("}");
            return json.ToString();
        }

        /// <summary>
        /// Chooses the path from the useasyncquery connection flag (default false) and always sends
        /// describeOnly false with no described job id.
        /// </summary>
        public static Xf N(string query, vc connection, Ruu bindings, Ruu parameters, string bindStage)
        {
            bool useAsync = connection.IM("useasyncquery", false);
            return B(query, connection, bindings, parameters, bindStage, false, null, useAsync);
        }

        /// <summary>
        /// Dispatches with identical arguments to the submit-and-poll path i or the synchronous
        /// path U.
        /// </summary>
        public static Xf B(string query, vc connection, Ruu bindings, Ruu parameters, string bindStage, bool describeOnly, string describedJobId, bool useAsync)
        {
            if (useAsync)
            {
                return i(query, connection, bindings, parameters, bindStage, describeOnly, describedJobId);
            }
            return U(query, connection, bindings, parameters, bindStage, describeOnly, describedJobId);
        }

        /// <summary>
        /// Runs a statement without bindings, parameters or bind stage, always on the synchronous
        /// path whatever useasyncquery says. c, GetInputFormat and RenewSession use it for their
        /// helper statements.
        /// </summary>
        public static Xf P(string query, vc connection)
        {
            return m(query, connection, null, null, null);
        }

        public static Xf m(string query, vc connection, Ruu bindings, Ruu parameters, string bindStage)
        {
            return U(query, connection, bindings, parameters, bindStage, false, null);
        }

        /// <summary>
        /// Synchronous execution. It posts the query with asyncExec false and keeps polling the
        /// result endpoint every asyncqueryinterval milliseconds (default 3000) while the response
        /// still carries $.data.getResultUrl. If AttemptRecoveryAsyncQuery is set, an id is stored
        /// and the stored text equals this query, it skips submission and only polls that id. On
        /// expiry the query is aborted and RpW thrown. Otherwise the final response chooses the
        /// reader: Nea when resultIds exist, NeJ for json, Nep for arrow.
        /// </summary>
        public static Xf U(string query, vc connection, Ruu bindings, Ruu parameters, string bindStage, bool describeOnly, string describedJobId)
        {
            Ruv url = new Ruv();
            string baseUrl = connection.dd("url");
            // Guarantees a trailing slash so that relative paths such as queries/v1/query-request
            // join correctly; an empty url string throws IndexOutOfRangeException on this index.
            if (baseUrl[baseUrl.Length - 1] != '/')
            {
                baseUrl += "/";
            }
            // AsyncQueryTimeout is in seconds and is converted to milliseconds. The default 0
            // leaves deadline at 0, which every loop reads as no limit. For example, 60 puts the
            // deadline 60000 ms after start.
            int timeout = connection.IQ("asyncquerytimeout", 0) * 1000;
            int interval = connection.IQ("asyncqueryinterval", 3000);
            long deadline = 0L;
            long start = Rfc.b();
            if (timeout > 0)
            {
                deadline = start + timeout;
            }
            string response = null;
            mp parser = new mp();
            bool expired = false;
            // Generated once per call; the same value goes into the request URL and into the
            // returned reader.
            string requestId = Guid.NewGuid().ToString();
            // Pending-query bookkeeping written by an earlier call. Reading it here lets an
            // interrupted query be picked up again instead of being submitted a second time.
            string queryId = connection.dd("_currentAsyncQueryId");
            string pendingQueryText = connection.dd("_currentAsyncQueryText");
            bool attemptRecovery = connection.IM("AttemptRecoveryAsyncQuery", false);
            // Recovery needs all three conditions: the flag, a stored id and an exact text match.
            // A different statement is therefore never attached to another query's results.
            if (attemptRecovery && !JQ.Wx(queryId) && query.Equals(pendingQueryText))
            {
                while (true)
                {
                    // The deadline is checked before each sleep, so the last poll can land up to
                    // one interval after the timeout.
                    if (deadline > 0L && Rfc.b() > deadline)
                    {
                        expired = true;
                        break;
                    }
                    // Sleeping before every poll, the first one included, spaces the result
                    // requests at least interval milliseconds apart.
                    Thread.Sleep(interval);
                    response = GetQueryResult(queryId, connection);
                    // a treats the response as final when $.code is null or zero; any other reply
                    // keeps the loop polling until the deadline.
                    if (a(queryId, response))
                    {
                        break;
                    }
                }
            }
            else
            {
                url.xe(baseUrl).xe("queries/v1/query-request").xe("?");
                url.xe("requestId=").xe(requestId);
                // The body uses asyncExec false. Query text and bind stage pass through JQ.IB, and
                // test mode, reported by v, pins sequenceId to 1.
                string body = o(e(false, JQ.IB(query, false), bindings, parameters, JQ.IB(bindStage, false), describeOnly, describedJobId, v(connection)));
                response = S(url.ToString(), body, connection);
                while (true)
                {
                    // Every response, the first one and each polled one, is checked for a server
                    // error before parsing, so failures surface immediately. The query text is
                    // passed along because some error messages include it.
                    Exception error = Y(response, query);
                    if (error != null)
                    {
                        throw error;
                    }
                    // The same parser is re-initialised for each response with the setup used
                    // throughout this class; the final response is parsed once more after the
                    // loop.
                    parser.i();
                    parser.S("StringProcessingOptions=3");
                    parser.D(response);
                    parser.R(true);
                    parser.x();
                    // h returns an id only while $.data.getResultUrl is present; a null id means
                    // this response already holds the results, and the loop ends.
                    queryId = h(parser);
                    if (JQ.Wx(queryId))
                    {
                        break;
                    }
                    // The id and text are stored before sleeping. If this call is interrupted, a
                    // later call with AttemptRecoveryAsyncQuery can then resume polling.
                    connection.AZ("_currentAsyncQueryId", queryId);
                    connection.AZ("_currentAsyncQueryText", query);
                    if (deadline > 0L && Rfc.b() > deadline)
                    {
                        expired = true;
                        break;
                    }
                    Thread.Sleep(interval);
                    response = GetQueryResult(queryId, connection);
                }
            }
            // Only bookkeeping that existed before this call and matches this query is cleared
            // here; an id stored during this call's own loop stays on the connection.
            if (!JQ.Wx(pendingQueryText) && query.Equals(pendingQueryText))
            {
                connection.AZ("_currentAsyncQueryId", "");
                connection.AZ("_currentAsyncQueryText", "");
            }
            // Expiry first sends an abort request for the query id, then throws. If the abort
            // request itself reports an error, that error is thrown instead.
            if (expired)
            {
                P(queryId, query, connection);
                throw new RpW(JQ.Wg("The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.", new string[] { query }));
            }
            parser.i();
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            // Column metadata is read before the format branches because NeJ and Nep need it. The
            // two numeric options are handed to each column's q inside T.
            bool treatDecimalAsInt = connection.IM("_persist_jdbc_treat_decimal_as_int", false);
            bool downcastNumbers = connection.IM("DowncastNumbers", true);
            int maxThreads = connection.IQ("MaxThreads", 5);
            mmk[] columns = T(parser, treatDecimalAsInt, downcastNumbers);
            parser.e("$.data.queryResultFormat");
            string resultFormat = parser.J();
            parser.e("$.data.queryId");
            string resultQueryId = parser.J();
            // A resultIds entry takes precedence over queryResultFormat and yields the
            // multi-result reader Nea, which receives the parser itself.
            if (parser.P("$.data.resultIds"))
            {
                parser.e("$.data.resultIds");
                string resultIds = parser.J();
                parser.e("$.data.resultTypes");
                string resultTypes = parser.J();
                return new Nea(resultIds, resultTypes, requestId, parser, treatDecimalAsInt, resultQueryId, maxThreads, connection);
            }
            if (JQ.IM(resultFormat, "json"))
            {
                return new NeJ(requestId, parser, columns, treatDecimalAsInt, resultQueryId, maxThreads, connection);
            }
            // Arrow rows arrive inline as base64 in rowsetBase64. They are decoded and a "Reading
            // results" trace is written before the reader is built.
            if (JQ.IM(resultFormat, "arrow"))
            {
                parser.e("$.data.rowsetBase64");
                byte[] rowset = JQ.PQ(parser.J());
                b(connection, resultQueryId);
                return new Nep(resultQueryId, requestId, maxThreads, rowset, columns, parser, connection, treatDecimalAsInt);
            }
            // The parser is disposed only on this failure path; every return path hands it to the
            // reader.
            parser.Dispose();
            throw new fL("CoreException", JQ.WC("Unknown result format: {0}", resultFormat));
        }

        /// <summary>
        /// Asynchronous execution. It submits with asyncExec true through q, which returns the
        /// query id without waiting. It stores the id and text on the connection, then polls
        /// GetQueryResult until a reports completion or the deadline passes. Recovery, clean-up,
        /// expiry and reader selection follow the rules in U, except that the readers receive the
        /// query id where U passes its requestId.
        /// </summary>
        public static Xf i(string query, vc connection, Ruu bindings, Ruu parameters, string bindStage, bool describeOnly, string describedJobId)
        {
            string baseUrl = connection.dd("url");
            if (baseUrl[baseUrl.Length - 1] != '/')
            {
                baseUrl += "/";
            }
            int timeout = connection.IQ("asyncquerytimeout", 0) * 1000;
            int interval = connection.IQ("asyncqueryinterval", 3000);
            long deadline = 0L;
            long start = Rfc.b();
            if (timeout > 0)
            {
                deadline = start + timeout;
            }
            string response = null;
            bool expired = false;
            string queryId = connection.dd("_currentAsyncQueryId");
            string pendingQueryText = connection.dd("_currentAsyncQueryText");
            bool attemptRecovery = connection.IM("AttemptRecoveryAsyncQuery", false);
            if (attemptRecovery && !JQ.Wx(queryId) && query.Equals(pendingQueryText))
            {
                while (true)
                {
                    if (deadline > 0L && Rfc.b() > deadline)
                    {
                        expired = true;
                        break;
                    }
                    Thread.Sleep(interval);
                    response = GetQueryResult(queryId, connection);
                    if (a(queryId, response))
                    {
                        break;
                    }
                }
            }
            else
            {
                string body = o(e(true, JQ.IB(query, false), bindings, parameters, JQ.IB(bindStage, false), describeOnly, describedJobId, v(connection)));
                // q retries transient HTTP failures. Before each resend it asks the monitoring
                // endpoint whether an earlier send already created the query, so the statement is
                // not started twice.
                queryId = q(baseUrl, body, connection);
                // A submit response without $.data.queryId produces no id, so an error reported by
                // the server at submission surfaces here as this generic failure.
                if (JQ.Wx(queryId))
                {
                    throw new RpW(JQ.Wg("The asynchronous query '{0}' execute failed.", new string[] { query }));
                }
                connection.AZ("_currentAsyncQueryId", queryId);
                connection.AZ("_currentAsyncQueryText", query);
                // Unlike in U, every poll result is judged by a, not by the presence of
                // getResultUrl.
                while (true)
                {
                    if (deadline > 0L && Rfc.b() > deadline)
                    {
                        expired = true;
                        break;
                    }
                    Thread.Sleep(interval);
                    response = GetQueryResult(queryId, connection);
                    if (a(queryId, response))
                    {
                        break;
                    }
                }
            }
            if (!JQ.Wx(pendingQueryText) && query.Equals(pendingQueryText))
            {
                connection.AZ("_currentAsyncQueryId", "");
                connection.AZ("_currentAsyncQueryText", "");
            }
            if (expired)
            {
                P(queryId, query, connection);
                throw new RpW(JQ.Wg("The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.", new string[] { query }));
            }
            // The parser is created only after polling, because no intermediate response is parsed
            // on this path.
            mp parser = new mp();
            parser.i();
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            bool treatDecimalAsInt = connection.IM("_persist_jdbc_treat_decimal_as_int", false);
            bool downcastNumbers = connection.IM("DowncastNumbers", true);
            int maxThreads = connection.IQ("MaxThreads", 5);
            mmk[] columns = T(parser, treatDecimalAsInt, downcastNumbers);
            parser.e("$.data.queryResultFormat");
            string resultFormat = parser.J();
            parser.e("$.data.queryId");
            string resultQueryId = parser.J();
            if (parser.P("$.data.resultIds"))
            {
                parser.e("$.data.resultIds");
                string resultIds = parser.J();
                parser.e("$.data.resultTypes");
                string resultTypes = parser.J();
                return new Nea(resultIds, resultTypes, queryId, parser, treatDecimalAsInt, resultQueryId, maxThreads, connection);
            }
            if (JQ.IM(resultFormat, "json"))
            {
                return new NeJ(queryId, parser, columns, treatDecimalAsInt, resultQueryId, maxThreads, connection);
            }
            if (JQ.IM(resultFormat, "arrow"))
            {
                parser.e("$.data.rowsetBase64");
                byte[] rowset = JQ.PQ(parser.J());
                b(connection, resultQueryId);
                return new Nep(resultQueryId, queryId, maxThreads, rowset, columns, parser, connection, treatDecimalAsInt);
            }
            parser.Dispose();
            throw new fL("CoreException", JQ.WC("Unknown result format: {0}", resultFormat));
        }

        /// <summary>
        /// Submits a query without bindings or parameters, with asyncExec false, and returns
        /// $.data.queryId from the first response. It does not poll or build a reader; a server
        /// error in that response is thrown.
        /// </summary>
        public static string i(string query, vc connection)
        {
            Ruv url = new Ruv();
            string baseUrl = connection.dd("url");
            if (baseUrl[baseUrl.Length - 1] != '/')
            {
                baseUrl += "/";
            }
            string requestId = Guid.NewGuid().ToString();
            url.xe(baseUrl).xe("queries/v1/query-request").xe("?");
            url.xe("requestId=").xe(requestId);
            string body = o(Y(JQ.IB(query, false), null, v(connection)));
            mp parser = new mp();
            string response = S(url.ToString(), body, connection);
            Exception error = Y(response, query);
            if (error != null)
            {
                throw error;
            }
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            parser.e("$.data.queryId");
            return parser.J();
        }

        /// <summary>
        /// Builds an absolute endpoint URL. It drops one trailing slash from the base url, adds a
        /// slash when path lacks a leading one, and appends a fresh requestId. For a base of host/
        /// and a path of queries/7/result the result is
        /// host/queries/7/result?requestId=&lt;guid&gt;. An empty path throws on path[0].
        /// </summary>
        public static string v(vc connection, string path)
        {
            Ruv url = new Ruv();
            url.xe(connection.dd("url"));
            if (url.R(url.a() - 1) == '/')
            {
                url.v(url.a() - 1, url.a());
            }
            string requestId = Guid.NewGuid().ToString();
            if (path[0] == '/')
            {
                url.xe(path).xe("?").xe("requestId=").xe(requestId);
            }
            else
            {
                url.xe("/").xe(path).xe("?").xe("requestId=").xe(requestId);
            }
            return url.ToString();
        }

        /// <summary>
        /// Writes a level-3 trace naming the query whose results are about to be read; without a
        /// logger on the connection it does nothing.
        /// </summary>
        public static void b(vc connection, string queryId)
        {
            fs logger = connection.dI();
            if (logger != null)
            {
                logger.H(3, uL.JV, "Reading results for query: " + queryId, new object[0]);
            }
        }

        /// <summary>
        /// Shortcut with no parameters, no bind stage and asyncExec false.
        /// </summary>
        public static Ruu Y(string sqlText, Ruu bindings, bool testMode)
        {
            return R(sqlText, bindings, null, null, testMode);
        }

        public static Ruu R(string sqlText, Ruu bindings, Ruu parameters, string bindStage, bool testMode)
        {
            return P(false, sqlText, bindings, parameters, bindStage, testMode);
        }

        /// <summary>
        /// Adds the asyncExec choice and fixes describeOnly to false with no described job id.
        /// </summary>
        public static Ruu P(bool asyncExec, string sqlText, Ruu bindings, Ruu parameters, string bindStage, bool testMode)
        {
            return e(asyncExec, sqlText, bindings, parameters, bindStage, false, null, testMode);
        }

        /// <summary>
        /// Builds the query-request body as alternating key/value entries for o. A parameters list
        /// supplied by the caller is extended in place with query_timeout 0, plus NEW_SQL_FORMAT
        /// True when a bind stage is set. Reusing the same list for another call therefore appends
        /// these pairs again.
        /// </summary>
        public static Ruu e(bool asyncExec, string sqlText, Ruu bindings, Ruu parameters, string bindStage, bool describeOnly, string describedJobId, bool testMode)
        {
            Ruu request = new Ruu();
            if (parameters == null)
            {
                parameters = new Ruu();
            }
            parameters.Add("query_timeout");
            parameters.Add("0");
            // A bind stage adds both the bindStage key and the NEW_SQL_FORMAT parameter; without
            // one, neither appears.
            if (!JQ.Wx(bindStage))
            {
                parameters.Add("NEW_SQL_FORMAT");
                parameters.Add("True");
                request.Add("bindStage");
                request.Add(bindStage);
            }
            request.Add("bindings");
            // Missing bindings and a missing job id are sent as JSON null, not as the quoted
            // string "null" that o writes for a plain null value.
            if (bindings == null)
            {
                request.Add(new JsonNull());
            }
            else
            {
                request.Add(bindings);
            }
            request.Add("parameters");
            request.Add(parameters);
            request.Add("describedJobId");
            if (JQ.Wx(describedJobId))
            {
                request.Add(new JsonNull());
            }
            else
            {
                request.Add(describedJobId);
            }
            request.Add("describeOnly");
            // describeOnly goes out as the quoted strings True or False. asyncExec below is a real
            // bool, so it serializes as bare true or false.
            request.Add(describeOnly ? "True" : "False");
            request.Add("sqlText");
            request.Add(sqlText);
            request.Add("sequenceId");
            // Test mode pins sequenceId to 1, so the body does not depend on how many requests ran
            // before. Otherwise the shared counter yields 1, 2, 3 and so on across all threads and
            // connections.
            if (testMode)
            {
                request.Add(1);
            }
            else
            {
                request.Add(Interlocked.Increment(ref sequenceCounter));
            }
            request.Add("asyncExec");
            request.Add(asyncExec);
            return request;
        }

        /// <summary>
        /// GET helper that always passes application/snowflake as the accept value.
        /// </summary>
        public static string E(string url, vc connection)
        {
            return o(url, "application/snowflake", connection);
        }

        /// <summary>
        /// Issues a GET. It renews the session when due and logs an empty body. The builder gets a
        /// JSON content type and Pb is called first with Basic, then with the token string when a
        /// session token is stored. An accept value is set only when one is given. SendRequest
        /// performs the send and its retries.
        /// </summary>
        public static string o(string url, string accept, vc connection)
        {
            RenewSessionIfNeeded(connection);
            RGc settings = epB.Y();
            hk.v(settings, connection);
            LogRequest("", connection);
            bool testMode = v(connection);
            RY request = new RY(settings, connection.dI());
            request.MY(url);
            request.Pf("application/json");
            request.Pb("Basic");
            request.PZ(true);
            request.ba(connection.dI());
            if (!testMode)
            {
                request.J("Content-encoding", "gzip");
            }
            string sessionToken = connection.dd("_persist_sessiontoken");
            if (!JQ.Wx(sessionToken))
            {
                request.Pb("Snowflake Token=\"" + sessionToken + "\"");
            }
            if (!JQ.Wx(accept))
            {
                request.a(accept);
            }
            return SendRequest("GET", request, null, connection);
        }

        /// <summary>
        /// POST helper that always passes application/snowflake as the accept value.
        /// </summary>
        public static string S(string url, string body, vc connection)
        {
            return Y(url, body, "application/snowflake", connection);
        }

        /// <summary>
        /// Submits an asynchronous query body. The request_guid stays the same across attempts
        /// while requestId changes on each one. Before every resend the guid is looked up through
        /// FindQueryIdByRequestGuid; if an earlier attempt already created the query, its id is
        /// returned without another POST. Only fL errors with a pc in their chain are retried, and
        /// other fL errors are rethrown at once. With maxRetries 3, up to four sends happen before
        /// the last pc is thrown.
        /// </summary>
        public static string q(string baseUrl, string body, vc connection)
        {
            RenewSessionIfNeeded(connection);
            string response = null;
            string queryId = null;
            Exception error = null;
            int retryDelay = euk.P(connection);
            int maxRetries = euk.J(connection);
            bool testMode = v(connection);
            RGc settings = epB.Y();
            hk.v(settings, connection);
            RY request = new RY(settings, connection.dI());
            request.Pf("application/json");
            request.Pb("Basic");
            request.a("application/snowflake");
            request.PZ(true);
            request.ba(connection.dI());
            ConfigureSensitiveHeaders(request);
            if (!testMode)
            {
                request.J("Content-encoding", "gzip");
            }
            string sessionToken = connection.dd("_persist_sessiontoken");
            if (!JQ.Wx(sessionToken))
            {
                request.Pb("Snowflake Token=\"" + sessionToken + "\"");
            }
            string requestId = null;
            string requestGuid = Guid.NewGuid().ToString();
            int attempt = 0;
            while (true)
            {
                // requestId is null only before the first send, so the lookup runs from the second
                // iteration on, using the previous attempt's requestId.
                if (requestId != null)
                {
                    queryId = FindQueryIdByRequestGuid(requestGuid, requestId, connection);
                    if (!JQ.Wx(queryId))
                    {
                        // response is cleared so the code after the loop keeps the id found by the
                        // lookup instead of reading one from a response.
                        response = null;
                        break;
                    }
                }
                requestId = Guid.NewGuid().ToString();
                Ruv url = new Ruv();
                url.xe(baseUrl).xe("queries/v1/query-request").xe("?");
                url.xe("requestId=").xe(requestId).xe("&").xe("request_guid=").xe(requestGuid);
                request.MY(url.ToString());
                try
                {
                    attempt++;
                    // The content object is rebuilt on every attempt. The body is sent as plain
                    // bytes in test mode and compressed otherwise, matching the Content-encoding
                    // header set above.
                    RO content = new RO(request);
                    if (testMode)
                    {
                        content.J(JQ.PS(body));
                    }
                    else
                    {
                        content.J(Compress(body));
                    }
                    Rh client = new Rh();
                    response = client.P(content);
                    error = null;
                }
                catch (fL ex)
                {
                    // The pc may be the exception itself or sit deeper. JQ.dl is consulted first,
                    // then the inner-exception chain is walked to the first pc.
                    pc httpError = ex as pc;
                    if (httpError == null && JQ.dl(ex, typeof(pc)))
                    {
                        for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                        {
                            if (inner is pc)
                            {
                                httpError = (pc)inner;
                                break;
                            }
                        }
                    }
                    if (httpError == null)
                    {
                        throw;
                    }
                    if (attempt > maxRetries)
                    {
                        error = httpError;
                        break;
                    }
                    // A positive value from httpError.w() replaces the delay, and the replacement
                    // also applies to later retries.
                    if (httpError.w() > 0)
                    {
                        retryDelay = httpError.w();
                    }
                    if (connection.dI() != null)
                    {
                        connection.dI().H(1, uL.JV, LT.N("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, JQ.Pl(httpError) }), new object[0]);
                    }
                    Thread.Sleep(retryDelay);
                    continue;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Reached after a success or after a non-fL exception; both end the loop, and a
                // stored error is thrown below.
                break;
            }
            if (error != null)
            {
                throw error;
            }
            if (response != null)
            {
                queryId = w(response);
            }
            return queryId;
        }

        /// <summary>
        /// POST with session renewal, masked request logging, the sensitive-header list and the
        /// shared retry loop in SendRequest.
        /// </summary>
        public static string Y(string url, string body, string accept, vc connection)
        {
            RenewSessionIfNeeded(connection);
            RGc settings = epB.Y();
            hk.v(settings, connection);
            LogRequest(body, connection);
            bool testMode = v(connection);
            RY request = new RY(settings, connection.dI());
            request.MY(url);
            request.Pf("application/json");
            request.Pb("Basic");
            request.a(accept);
            request.PZ(true);
            request.ba(connection.dI());
            ConfigureSensitiveHeaders(request);
            if (!testMode)
            {
                request.J("Content-encoding", "gzip");
            }
            string sessionToken = connection.dd("_persist_sessiontoken");
            if (!JQ.Wx(sessionToken))
            {
                request.Pb("Snowflake Token=\"" + sessionToken + "\"");
            }
            return SendRequest("POST", request, body, connection);
        }

        /// <summary>
        /// Single-attempt POST with an explicit token, used by RenewSession. It does not call
        /// RenewSessionIfNeeded, which would re-enter the renewal this call serves, and it has no
        /// retry loop. On an fL failure a nested pc is rethrown as it is. Failing that, the
        /// client's error body is parsed and the server's error thrown, and only when none is found
        /// is the original exception rethrown.
        /// </summary>
        public static string i(string url, string body, string accept, string token, vc connection)
        {
            RGc settings = epB.Y();
            hk.v(settings, connection);
            LogRequest(body, connection);
            bool testMode = v(connection);
            RY request = new RY(settings, connection.dI());
            request.MY(url);
            request.Pf("application/json");
            request.Pb("Basic");
            request.a(accept);
            request.PZ(true);
            request.ba(connection.dI());
            if (!testMode)
            {
                request.J("Content-encoding", "gzip");
            }
            if (!JQ.Wx(token))
            {
                request.Pb("Snowflake Token=\"" + token + "\"");
            }
            ConfigureSensitiveHeaders(request);
            RO content = new RO(request);
            Rh client = new Rh();
            string response;
            try
            {
                if (testMode)
                {
                    content.J(JQ.PS(body));
                }
                else
                {
                    content.J(Compress(body));
                }
                response = client.P(content);
            }
            catch (fL ex)
            {
                pc httpError = ex as pc;
                if (httpError == null)
                {
                    httpError = (pc)JQ.dd(ex, typeof(pc));
                }
                if (httpError != null)
                {
                    throw httpError;
                }
                string errorBody = client.w();
                Exception error = P(errorBody);
                if (error != null)
                {
                    throw error;
                }
                throw;
            }
            return response;
        }

        /// <summary>
        /// Turns a JSON response into an exception, or null when /json/success is true; a response
        /// without that entry throws RpW outright. On failure the code comes from
        /// /json/data/errorCode when sqlState exists, else from /json/code with sqlState XX000,
        /// else 200001 with the whole response in the message. The numeric code then picks the
        /// type: 390110–390115 give uN, 390104 gives pG, 605 gives RpW (null when ignoreCanceled),
        /// and 2043 or 2003 get the command added to the message.
        /// </summary>
        public static Exception v(string response, string command, bool ignoreCanceled)
        {
            mp parser = new mp();
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            string successPath = "/json/success";
            if (!parser.P(successPath))
            {
                throw new RpW("Invalid response");
            }
            parser.e(successPath);
            Exception error = null;
            if (!JQ.AO(parser.J(), false))
            {
                string errorCode;
                string message;
                string sqlState;
                if (parser.P("/json/data/sqlState"))
                {
                    parser.e("/json/data/sqlState");
                    sqlState = parser.J();
                    parser.e("/json/data/errorCode");
                    errorCode = parser.J();
                    parser.e("/json/message");
                    message = parser.J();
                }
                else if (parser.P("/json/code"))
                {
                    sqlState = "XX000";
                    parser.e("/json/code");
                    errorCode = parser.J();
                    parser.e("/json/message");
                    message = parser.J();
                }
                else
                {
                    sqlState = "XX000";
                    errorCode = "200001";
                    message = JQ.WC("Unknown error: {0}", response);
                }
                // When the parsed code is 0, none of the special cases match and an mWG is built.
                int code = JQ.AB(errorCode, 0);
                if (code == 390110 || code == 390111 || code == 390112 || code == 390113 || code == 390114 || code == 390115)
                {
                    error = new uN(errorCode, message);
                }
                else if (code == 390104)
                {
                    error = new pG(errorCode, message);
                }
                else if (code == 605)
                {
                    // The abort path passes ignoreCanceled true, so a cancellation reply counts as
                    // success there.
                    error = ignoreCanceled ? null : new RpW(message);
                }
                else if (code == 2043 || code == 2003)
                {
                    message = JQ.Wg("{0} Error happened during the command [{1}]. Please check the spelling/casing and ensure the user’s role has permissions to access this object.", new string[] { message, command });
                    error = new mWG(errorCode, sqlState, message);
                }
                else
                {
                    error = new mWG(errorCode, sqlState, message);
                }
            }
            return error;
        }

        public static Exception P(string response)
        {
            return v(response, "", false);
        }

        public static Exception Y(string response, string command)
        {
            return v(response, command, false);
        }

        /// <summary>
        /// Reports a poll result as final when $.code exists and is either the text null or
        /// evaluates to 0. A response without $.code counts as still running, so the caller keeps
        /// polling. The queryId argument is not consulted.
        /// </summary>
        public static bool a(string queryId, string response)
        {
            mp parser = new mp();
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            bool finished = false;
            if (parser.P("$.code"))
            {
                parser.e("$.code");
                string code = parser.J();
                if (JQ.IM(code, "null") || JQ.AB(code, 0) == 0)
                {
                    finished = true;
                }
            }
            return finished;
        }

        /// <summary>
        /// Returns $.data.queryId only when $.data.getResultUrl is present, which U reads as the
        /// query still being in progress; otherwise returns null.
        /// </summary>
        public static string h(mp parser)
        {
            string resultUrlPath = "$.data.getResultUrl";
            if (parser.P(resultUrlPath))
            {
                parser.e("$.data.queryId");
                return parser.J();
            }
            return null;
        }

        /// <summary>
        /// Parses a submit response on its own parser and returns $.data.queryId, or null when that
        /// entry is absent.
        /// </summary>
        public static string w(string response)
        {
            mp parser = new mp();
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            string queryIdPath = "$.data.queryId";
            if (parser.P(queryIdPath))
            {
                parser.e(queryIdPath);
                return parser.J();
            }
            return null;
        }

        /// <summary>
        /// Cancels a query through queries/v1/abort-request, sending the processed query text and
        /// the query id under the key requestId. A cancellation code in the reply is tolerated. Any
        /// other server error is thrown before the warning is logged.
        /// </summary>
        public static void P(string queryId, string queryText, vc connection)
        {
            RGc settings = epB.Y();
            hk.v(settings, connection);
            Ruv url = new Ruv();
            string baseUrl = connection.dd("url");
            if (baseUrl[baseUrl.Length - 1] != '/')
            {
                baseUrl += "/";
            }
            url.xe(baseUrl).xe("queries/v1/abort-request").xe("?");
            url.xe("requestId=").xe(Guid.NewGuid().ToString());
            Ruu request = new Ruu();
            request.Add("sqlText");
            request.Add(JQ.IB(queryText, false));
            request.Add("requestId");
            request.Add(queryId);
            string response = S(url.ToString(), o(request), connection);
            Exception error = v(response, queryText, true);
            if (error != null)
            {
                throw error;
            }
            if (connection.dI() != null)
            {
                connection.dI().H(1, uL.m.Aj(connection.JU()), JQ.Wg("Warning: Query '{0}' is canceled.", new string[] { queryText }), new object[0]);
            }
        }

        /// <summary>
        /// Reads one column description per rowtype element, building each path from the index, for
        /// example $.data.rowtype[2].Scale. Name, Database, Schema and Table are unquoted through
        /// i. Numeric fields and Nullable keep NBQ's defaults when they are empty or the text null.
        /// Each NBQ is turned into an mmk by q with the numeric options, in server order.
        /// </summary>
        public static mmk[] T(mp parser, bool treatDecimalAsInt, bool downcastNumbers)
        {
            parser.e("/json/data/rowtype/");
            int count = parser.w();
            epX<mmk> columns = new epX<mmk>();
            string pathFormat = "$.data.rowtype[{0}].{1}";
            for (int index = 0; index < count; index++)
            {
                NBQ column = new NBQ();
                string position = index.ToString();
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Name" }));
                column.x = i(parser.J());
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Database" }));
                column.F = i(parser.J());
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Schema" }));
                column.W = i(parser.J());
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Table" }));
                column.P = i(parser.J());
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Collation" }));
                column.i = parser.J();
                parser.e(JQ.Wg(pathFormat, new string[] { position, "ByteLength" }));
                string value = parser.J();
                if (!JQ.Wx(value) && !JQ.IM(value, "null"))
                {
                    column.k = JQ.AB(value, 0);
                }
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Scale" }));
                value = parser.J();
                if (!JQ.Wx(value) && !JQ.IM(value, "null"))
                {
                    column.m = JQ.AB(value, 0);
                }
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Precision" }));
                value = parser.J();
                if (!JQ.Wx(value) && !JQ.IM(value, "null"))
                {
                    column.w = JQ.AB(value, 0);
                }
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Type" }));
                column.Q = parser.J();
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Nullable" }));
                value = parser.J();
                if (!JQ.Wx(value) && !JQ.IM(value, "null"))
                {
                    column.emq = JQ.AO(value, true);
                }
                parser.e(JQ.Wg(pathFormat, new string[] { position, "Length" }));
                value = parser.J();
                if (!JQ.Wx(value) && !JQ.IM(value, "null"))
                {
                    column.emr = JQ.AB(value, 0);
                }
                columns.Add(column.q(index, treatDecimalAsInt, downcastNumbers));
            }
            return columns.X();
        }

        /// <summary>
        /// Lists the result chunks, returning an empty list when /json/data/chunks is absent. Each
        /// NBX gets its url, an expiry from K, its row count and both sizes; the index is used both
        /// as the constructor argument and for a.
        /// </summary>
        public static epX<NBX> J(mp parser, int storageType, bool testMode)
        {
            if (!parser.P("/json/data/chunks"))
            {
                return new epX<NBX>();
            }
            parser.e("/json/data/chunks");
            int count = parser.w();
            epX<NBX> chunks = new epX<NBX>();
            string pathFormat = "$.data.chunks[{0}].{1}";
            for (int index = 0; index < count; index++)
            {
                NBX chunk = new NBX(index);
                string position = index.ToString();
                parser.e(JQ.Wg(pathFormat, new string[] { position, "url" }));
                chunk.d = parser.J();
                chunk.A = K(chunk.d, storageType, testMode);
                parser.e(JQ.Wg(pathFormat, new string[] { position, "rowCount" }));
                chunk.M = JQ.AB(parser.J(), 0);
                parser.e(JQ.Wg(pathFormat, new string[] { position, "compressedSize" }));
                chunk.Q = JQ.AB(parser.J(), 0);
                parser.e(JQ.Wg(pathFormat, new string[] { position, "uncompressedSize" }));
                chunk.J = JQ.AB(parser.J(), 0);
                chunk.a = index;
                chunks.Add(chunk);
            }
            return chunks;
        }

        /// <summary>
        /// Collects /json/data/chunkHeaders into a name-to-value map. Names come from
        /// parser.y(index), and the header object path is selected again on every iteration before
        /// the name is taken.
        /// </summary>
        public static msi<string, string> T(mp parser)
        {
            if (!parser.P("/json/data/chunkHeaders"))
            {
                return new msi<string, string>();
            }
            parser.e("/json/data/chunkHeaders");
            int count = parser.w();
            msi<string, string> headers = new msi<string, string>();
            for (int index = 0; index < count; index++)
            {
                parser.e("/json/data/chunkHeaders");
                string name = parser.y(index);
                parser.e("/json/data/chunkHeaders/" + name);
                string value = parser.J();
                headers.P(name, value);
            }
            return headers;
        }

        /// <summary>
        /// Maps a column type name to a numeric type code; unrecognised names keep the default 16.
        /// NUMBER-family names become integer codes only when treatDecimalAsInt is on, scale is 0
        /// and precision is 1–18. DowncastNumbers then picks by precision: up to 4 gives 10, 5–9
        /// give 11, 10–18 give 12; with downcasting off, all give 12. Precision 20, or scale 2,
        /// gives 7.
        /// </summary>
        public static int o(string typeName, int precision, int scale, bool treatDecimalAsInt, bool downcastNumbers)
        {
            typeName = JQ.FR(typeName);
            int dataType = 16;
            if (JQ.IQ(typeName, "NUMBER") || JQ.IQ(typeName, "NUMERIC") || JQ.IQ(typeName, "DECIMAL") || JQ.IM(typeName, "FIXED"))
            {
                if (precision <= 0 || precision > 18 || scale != 0 || !treatDecimalAsInt)
                {
                    dataType = 7;
                }
                else if (!downcastNumbers)
                {
                    dataType = 12;
                }
                else if (precision <= 4)
                {
                    dataType = 10;
                }
                else if (precision <= 9)
                {
                    dataType = 11;
                }
                else
                {
                    dataType = 12;
                }
            }
            else if (JQ.IQ(typeName, "INT") || JQ.IQ(typeName, "INTEGER"))
            {
                dataType = 11;
            }
            else if (JQ.IQ(typeName, "BIGINT"))
            {
                dataType = 12;
            }
            else if (JQ.IQ(typeName, "SMALLINT"))
            {
                dataType = 10;
            }
            else if (JQ.YM(typeName, "FLOAT", true) || JQ.YM(typeName, "DOUBLE", true) || JQ.IM(typeName, "REAL"))
            {
                dataType = 8;
            }
            else if (JQ.IQ(typeName, "VARCHAR") || JQ.IQ(typeName, "STRING") || JQ.IQ(typeName, "TEXT"))
            {
                dataType = 16;
            }
            else if (JQ.IQ(typeName, "CHAR") || JQ.IQ(typeName, "CHARACTER"))
            {
                dataType = 16;
            }
            else if (JQ.IQ(typeName, "BINARY"))
            {
                dataType = 1;
            }
            else if (JQ.IQ(typeName, "VARBINARY"))
            {
                dataType = 1;
            }
            else if (JQ.IQ(typeName, "BOOLEAN"))
            {
                dataType = 3;
            }
            else if (JQ.IQ(typeName, "DATE"))
            {
                dataType = 5;
            }
            else if (JQ.IQ(typeName, "TIME"))
            {
                dataType = 17;
            }
            else if (JQ.IQ(typeName, "TIMESTAMP") || JQ.IQ(typeName, "DATETIME") || JQ.IQ(typeName, "TIMESTAMP_TZ") || JQ.IQ(typeName, "TIMESTAMP_LTZ") || JQ.IQ(typeName, "TIMESTAMP_NTZ"))
            {
                dataType = 6;
            }
            else if (JQ.IQ(typeName, "OBJECT") || JQ.IQ(typeName, "VARIANT") || JQ.IQ(typeName, "ARRAY"))
            {
                dataType = 16;
            }
            return dataType;
        }

        /// <summary>
        /// Reverse mapping from a type code to a binding type name; unlisted codes fall back to
        /// TEXT. Dates, times and timestamps become TEXT when bindingType matches TEXT, and a
        /// timestamp also becomes TEXT for TIMESTAMP_TZ. Otherwise a timestamp takes timestampType
        /// as given, for example TIMESTAMP_NTZ.
        /// </summary>
        public static string D(int dataType, string timestampType, string bindingType)
        {
            string typeName;
            switch (dataType)
            {
                case 16:
                    typeName = "TEXT";
                    break;
                case 7:
                case 10:
                case 11:
                case 12:
                case 14:
                    typeName = "FIXED";
                    break;
                case 8:
                case 15:
                    typeName = "REAL";
                    break;
                case 3:
                    typeName = "BOOLEAN";
                    break;
                case 5:
                    typeName = JQ.IM(bindingType, "TEXT") ? "TEXT" : "DATE";
                    break;
                case 17:
                    typeName = JQ.IM(bindingType, "TEXT") ? "TEXT" : "TIME";
                    break;
                case 6:
                    if (JQ.IM(bindingType, "TEXT") || JQ.IM(timestampType, "TIMESTAMP_TZ"))
                    {
                        typeName = "TEXT";
                    }
                    else
                    {
                        typeName = timestampType;
                    }
                    break;
                case 1:
                    typeName = "BINARY";
                    break;
                default:
                    typeName = "TEXT";
                    break;
            }
            return typeName;
        }

        /// <summary>
        /// Builds an ALTER SESSION statement by concatenation; name and value are inserted
        /// unchanged.
        /// </summary>
        public static string T(string name, string value)
        {
            Ruv statement = new Ruv();
            statement.xe("ALTER SESSION SET ").xe(name).xe(" = ").xe(value);
            return statement.ToString();
        }

        /// <summary>
        /// Reads one session parameter. Single quotes in the name are doubled inside the LIKE
        /// literal, and the statement runs synchronously. Column 1 of the first row is returned, or
        /// an empty string when no row comes back. LIKE wildcards such as _ or % in the name are
        /// passed through.
        /// </summary>
        public static string c(string name, vc connection)
        {
            Ruv statement = new Ruv();
            statement.xe("SHOW PARAMETERS LIKE '").xe(name == null ? null : name.Replace("'", "''")).xe("' IN SESSION");
            Xf result = P(statement.ToString(), connection);
            if (result.WO())
            {
                return (string)result.Ay(1, 16);
            }
            return "";
        }

        /// <summary>
        /// Formats a bound parameter with an explicit format and formatter. A null value gives
        /// options.d. Codes 17, 5 and 6 accept a uB or a string parsed by uB.v. Code 1 accepts a
        /// byte array up to 8388608 bytes or an Rmi stream, and code 3 goes through JQ.Ae and
        /// JQ.Fj. Anything else returns parameter.R(). Unlike h, the result is not passed through
        /// L.
        /// </summary>
        public static string j(string typeName, int dataType, string format, mRs parameter, NeL options, Lc formatter)
        {
            object value = parameter.S();
            if (value == null)
            {
                return options.d;
            }
            if (dataType == 17 || dataType == 5 || dataType == 6)
            {
                if (value is uB)
                {
                    return formatter.WQ(value, format);
                }
                if (value is string)
                {
                    return formatter.WQ(uB.v((string)value), format);
                }
                throw new fL("CoreException", JQ.Wg("Couldn't convert '{0}' to type '{1}'", new string[] { value.ToString(), typeName }));
            }
            if (dataType == 1)
            {
                byte[] bytes = value as byte[];
                if (bytes != null)
                {
                    // The limit is inclusive: exactly 8388608 bytes pass and one more fails, the
                    // same bound ReadBinaryStream enforces.
                    if (bytes.Length > 8388608)
                    {
                        throw new fL("Snowflake", "The parameter value exceeds the maximum length of 8 MB allowed for the binary type.");
                    }
                    return JQ.Wj(JQ.WQ(bytes, false), "ISO8859-1");
                }
                if (value is Rmi)
                {
                    return ReadBinaryStream((Rmi)value);
                }
                throw new fL("CoreException", JQ.Wg("Couldn't convert '{0}' to type '{1}'", new string[] { value.ToString(), typeName }));
            }
            if (dataType == 3)
            {
                return JQ.Fj(JQ.Ae(parameter.R(), false));
            }
            return parameter.R();
        }

        /// <summary>
        /// Formats a bound parameter for the request body; a null parameter or null value returns
        /// null. With BindingType default, temporal values become numeric strings through R or
        /// FormatDateTimeOffset. Any other BindingType formats them with the session input format
        /// from GetInputFormat. Every non-null result is JSON-escaped by L.
        /// </summary>
        public static string h(int dataType, mRs parameter, vc connection)
        {
            if (parameter == null || parameter.S() == null)
            {
                return null;
            }
            string result = null;
            object value = parameter.S();
            if (dataType == 17 || dataType == 5 || dataType == 6)
            {
                string mapping;
                if (dataType == 17)
                {
                    mapping = "time";
                }
                else if (dataType == 5)
                {
                    mapping = "date";
                }
                else
                {
                    // Timestamps take the connection's _persist_client_timestamp_mapping. A
                    // DateTimeOffset with a mapping other than timestamp_ltz or timestamp_tz
                    // therefore throws inside FormatDateTimeOffset.
                    mapping = connection.dd("_persist_client_timestamp_mapping");
                }
                if (JQ.IM(connection.dd("BindingType"), "default"))
                {
                    bool convertToGmt = connection.IM("convertdatetimetogmt", false);
                    if (value is uB)
                    {
                        result = R((uB)value, mapping, convertToGmt);
                    }
                    else if (value is string)
                    {
                        value = uB.v((string)value);
                        result = R((uB)value, mapping, convertToGmt);
                    }
                    else if (value is DateTimeOffset)
                    {
                        result = FormatDateTimeOffset((DateTimeOffset)value, mapping);
                    }
                }
                else
                {
                    string format = GetInputFormat(connection, dataType);
                    Lc formatter = connection.dH();
                    if (value is uB)
                    {
                        result = formatter.WQ(value, format);
                    }
                    else if (value is string)
                    {
                        result = formatter.WQ(uB.v((string)value), format);
                    }
                    else if (value is DateTimeOffset)
                    {
                        result = ((DateTimeOffset)value).ToString(format);
                    }
                }
                // A temporal value of any other runtime type leaves result unset and is rejected
                // here, as is a formatter that returns nothing.
                if (JQ.Wx(result))
                {
                    throw new fL("CoreException", JQ.Wg("Couldn't convert '{0}' to type '{1}'", new string[] { value.ToString(), mapping }));
                }
            }
            else if (dataType == 1)
            {
                byte[] bytes = value as byte[];
                if (bytes != null)
                {
                    if (bytes.Length > 8388608)
                    {
                        throw new fL("Snowflake", "The parameter value exceeds the maximum length of 8 MB allowed for the binary type.");
                    }
                    result = JQ.Wj(JQ.WQ(bytes, false), "ISO8859-1");
                }
                else if (value is Rmi)
                {
                    result = ReadBinaryStream((Rmi)value);
                }
                else
                {
                    throw new fL("CoreException", JQ.Wg("Couldn't convert '{0}' to type '{1}'", new string[] { value.ToString(), dataType.ToString() }));
                }
            }
            else if (dataType == 3)
            {
                result = JQ.Fj(JQ.Ae(parameter.R(), false));
            }
            else
            {
                result = parameter.R();
            }
            return L(result);
        }

        public static string L(string text)
        {
            if (JQ.Wx(text))
            {
                return "";
            }
            Ruv escaped = new Ruv();
            char current = '\0';
            for (int index = 0; index < text.Length; index++)
            {
                // previous holds the character before the current one. It starts as '\0', so a '/'
                // at the very start is never escaped.
                char previous = current;
                current = text[index];
                switch (current)
                {
                    case '"':
                    case '\\':
                        escaped.xe('\\').xe(current);
                        break;
                    case '/':
                        if (previous == '<')
                        {
                            escaped.xe('\\');
                        }
                        escaped.xe(current);
                        break;
                    case '\b':
                        escaped.xe("\\b");
                        break;
                    case '\t':
                        escaped.xe("\\t");
                        break;
                    case '\n':
                        escaped.xe("\\n");
                        break;
                    case '\f':
                        escaped.xe("\\f");
                        break;
                    case '\r':
                        escaped.xe("\\r");
                        break;
                    default:
                        bool printable = current >= ' ' && (current < 128 || current >= 160) && (current < 8192 || current >= 8448);
                        if (printable)
                        {
                            escaped.xe(current);
                        }
                        else
                        {
                            string hex = "000" + JQ.Yi(current, 4, false);
                            escaped.xe("\\u").xe(Rui.J(hex, hex.Length - 4));
                        }
                        break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Quotes an identifier: each double quote is doubled, so a"b becomes a""b, and G then
        /// wraps the result. A null identifier throws on Length before G is reached.
        /// </summary>
        public static string X(string identifier)
        {
            Ruv quoted = new Ruv();
            for (int index = 0; index < identifier.Length; index++)
            {
                char current = identifier[index];
                if (current == '"')
                {
                    quoted.xe("\"");
                }
                quoted.xe(current);
            }
            return G(quoted.ToString());
        }

        /// <summary>
        /// Applies the format from RYu.V.E() to the identifier. Null and the single * are returned
        /// untouched, so a wildcard is never wrapped.
        /// </summary>
        public static string G(string identifier)
        {
            if (identifier == null)
            {
                return identifier;
            }
            if ("*".Equals(identifier))
            {
                return identifier;
            }
            Ruv quoted = new Ruv();
            quoted.xe(string.Format(RYu.V.E(), identifier));
            return quoted.ToString();
        }

        /// <summary>
        /// Reverses X. A doubled quote collapses to one, then the outer quotes are removed when the
        /// collapsed text is longer than two characters and begins and ends with a quote. Tracing
        /// "a""b" gives "a"b" after collapsing and a"b after stripping. Names without quotes pass
        /// through unchanged.
        /// </summary>
        public static string i(string identifier)
        {
            Ruv unquoted = new Ruv();
            for (int index = 0; index < identifier.Length; index++)
            {
                char current = identifier[index];
                if (current == '"' && index + 1 < identifier.Length && identifier[index + 1] == '"')
                {
                    index++;
                }
                unquoted.xe(current);
            }
            if (unquoted.a() > 2 && unquoted.R(0) == '"' && unquoted.R(unquoted.a() - 1) == '"')
            {
                return Rui.o(unquoted, 1, unquoted.a() - 1);
            }
            return unquoted.ToString();
        }

        /// <summary>
        /// Converts a uB into the numeric strings used for binding. time gives nanoseconds since
        /// midnight: ticks of 100 ns times 100, so 00:00:01.5 is 15000000 ticks and yields
        /// 1500000000. date gives milliseconds from Epoch to the start of the day. Any other
        /// mapping gives ticks since Epoch with 00 appended, which is the same nanosecond scale.
        /// </summary>
        public static string R(uB value, string mapping, bool convertToGmt)
        {
            if (JQ.IM(mapping, "time"))
            {
                DateTime time = value.sC();
                return JQ.Fg((time.Ticks - time.Date.Ticks) * 100L);
            }
            if (JQ.IM(mapping, "date"))
            {
                DateTime date = value.sC().Date;
                TimeSpan sinceEpoch = date.Subtract(Epoch);
                long milliseconds = (long)sinceEpoch.TotalMilliseconds;
                return JQ.Fg(milliseconds);
            }
            DateTime timestamp = value.sC();
            return JQ.Wg("{0}00", new string[] { JQ.Fg(timestamp.Subtract(Epoch).Ticks) });
        }

        /// <summary>
        /// Uses the same nanosecond scale for a DateTimeOffset, taken from UtcTicks so the offset
        /// does not shift the instant. timestamp_tz appends the offset in minutes plus 1440, which
        /// keeps it positive: +02:00 yields 1560 and -05:00 yields 1140. Other mappings throw.
        /// </summary>
        private static string FormatDateTimeOffset(DateTimeOffset value, string mapping)
        {
            if (JQ.IM(mapping, "timestamp_ltz"))
            {
                return ((value.UtcTicks - Epoch.Ticks) * 100L).ToString();
            }
            if (JQ.IM(mapping, "timestamp_tz"))
            {
                return string.Format("{0} {1}", (value.UtcTicks - Epoch.Ticks) * 100L, value.Offset.TotalMinutes + 1440d);
            }
            throw new fL("CoreException", "Unknown data type " + mapping);
        }

        /// <summary>
        /// Composes a query over catalog.INFORMATION_SCHEMA.table filtered by condition using mBp,
        /// and renders it to text through RYk.Am.
        /// </summary>
        public static string G(string catalog, string table, string condition)
        {
            RYk builder = new RYk();
            mBp statement = mBp.q(catalog, "INFORMATION_SCHEMA", table).v(condition).v();
            return builder.Am(statement);
        }

        /// <summary>
        /// Asks the monitoring endpoint for queries tagged with requestGuid and returns the id of
        /// the matching entry, or null when none matches. A reply without $.data.queries throws
        /// RpW. While the connection's empty-named property is unset, only an entry whose requestId
        /// equals the last sent requestId is accepted; when that property is set, the first entry
        /// is taken.
        /// </summary>
        private static string FindQueryIdByRequestGuid(string requestGuid, string requestId, vc connection)
        {
            Ruv url = new Ruv();
            url.xe(connection.dd("url"));
            if (url.R(url.a() - 1) == '/')
            {
                url.v(url.a() - 1, url.a());
            }
            // The trailing slash was removed above because this path supplies its own leading
            // slash.
            url.xe("/monitoring/queries").xe("?").xe("request_guid=").xe(requestGuid);
            // The accept value is null, so the GET is sent without one.
            string response = o(url.ToString(), null, connection);
            Exception error = P(response);
            if (error != null)
            {
                throw error;
            }
            mp parser = new mp();
            parser.S("StringProcessingOptions=3");
            parser.D(response);
            parser.R(true);
            parser.x();
            if (!parser.P("$.data.queries"))
            {
                throw new RpW(JQ.Wg("Failed to get the asynchronous query state. Query ID '{0}'.", new string[] { requestGuid }));
            }
            string queryId = null;
            parser.e("$.data.queries");
            string pathFormat = "$.data.queries[{0}].{1}";
            int count = parser.w();
            for (int index = 0; index < count; index++)
            {
                parser.e(JQ.Wg(pathFormat, new string[] { index.ToString(), "requestId" }));
                string entryRequestId = parser.J();
                if (JQ.Wx(connection.dd("")) && !requestId.Equals(entryRequestId))
                {
                    continue;
                }
                parser.e(JQ.Wg(pathFormat, new string[] { index.ToString(), "id" }));
                queryId = parser.J();
                break;
            }
            return queryId;
        }

        /// <summary>
        /// Fetches the state or result of a query with a GET on /queries/{id}/result. Any server
        /// error in the reply is thrown, so the polling loops stop on a failure instead of polling
        /// on.
        /// </summary>
        private static string GetQueryResult(string queryId, vc connection)
        {
            Ruv path = new Ruv();
            path.xe("/queries/").xe(queryId).xe("/result");
            string response = E(v(connection, path.ToString()), connection);
            Exception error = P(response);
            if (error != null)
            {
                throw error;
            }
            return response;
        }

        /// <summary>
        /// Shared retry loop for GET and POST. For a POST with a body, the body is compressed
        /// outside test mode, and content and client are rebuilt on every attempt. Retries follow
        /// the rules in q: only fL errors with a pc in their chain, at most maxRetries retries, and
        /// a positive pc.w() replacing the delay. A method other than POST or GET sends nothing and
        /// returns null.
        /// </summary>
        private static string SendRequest(string method, RY request, string body, vc connection)
        {
            string response = null;
            Exception error = null;
            bool testMode = v(connection);
            int retryDelay = euk.P(connection);
            int maxRetries = euk.J(connection);
            int attempt = 0;
            while (true)
            {
                RO content = new RO(request);
                if (method.Equals("POST") && !JQ.Wx(body))
                {
                    if (testMode)
                    {
                        content.J(JQ.PS(body));
                    }
                    else
                    {
                        content.J(Compress(body));
                    }
                }
                Rh client = new Rh();
                try
                {
                    attempt++;
                    if (JQ.IM(method, "POST"))
                    {
                        response = client.P(content);
                    }
                    else if (JQ.IM(method, "GET"))
                    {
                        response = client.E(content);
                    }
                    error = null;
                }
                catch (fL ex)
                {
                    pc httpError = ex as pc;
                    if (httpError == null && JQ.dl(ex, typeof(pc)))
                    {
                        for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                        {
                            if (inner is pc)
                            {
                                httpError = (pc)inner;
                                break;
                            }
                        }
                    }
                    if (httpError == null)
                    {
                        throw;
                    }
                    if (attempt > maxRetries)
                    {
                        error = httpError;
                        break;
                    }
                    if (httpError.w() > 0)
                    {
                        retryDelay = httpError.w();
                    }
                    if (connection.dI() != null)
                    {
                        connection.dI().H(1, uL.JV, LT.N("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, JQ.Pl(httpError) }), new object[0]);
                    }
                    Thread.Sleep(retryDelay);
                    continue;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                break;
            }
            if (error != null)
            {
                throw error;
            }
            return response;
        }

        /// <summary>
        /// Logs the masked body at level 3 only when the connection's Jn() is at least 3, so
        /// masking runs only when the text will be logged.
        /// </summary>
        private static void LogRequest(string body, vc connection)
        {
            fs logger = connection.dI();
            if (logger != null && connection.Jn() >= 3)
            {
                string masked = MaskSecrets(body);
                logger.H(3, uL.m.Aj(connection.JU()), JQ.Wg("\t[Request]\n\n{0}", new string[] { masked }), new object[0]);
            }
        }

        /// <summary>
        /// Replaces text matched by Q with M and any oldSessionToken value with asterisks; for
        /// example "oldSessionToken": "abc" becomes "oldSessionToken": "******". Both patterns are
        /// compiled again on each call.
        /// </summary>
        private static string MaskSecrets(string text)
        {
            Regex passwordPattern = new Regex(Q, RegexOptions.IgnoreCase);
            string masked = passwordPattern.Replace(text, M);
            Regex tokenPattern = new Regex(SessionTokenPattern, RegexOptions.IgnoreCase);
            return tokenPattern.Replace(masked, SessionTokenMask);
        }

        /// <summary>
        /// Renews credentials ahead of expiry. Validity is the smaller of the session validity
        /// (credentialsexpiresin, default 3600 s) and the master validity (default 14400 s). With
        /// the defaults that is 3600000 ms. Renewal starts once 2880000 ms (80 %) have passed since
        /// _persist_credentials_timestamp, or when less than 30000 ms remain. A missing timestamp
        /// counts as 0, so the elapsed time equals the full clock value.
        /// </summary>
        private static void RenewSessionIfNeeded(vc connection)
        {
            long issuedAt = JQ.Ax(connection.dd("_persist_credentials_timestamp"), 0L);
            long sessionValidity = JQ.AB(connection.dd("credentialsexpiresin"), 3600);
            long masterValidity = JQ.Ax(connection.dd("_persist_mastervalidityinseconds"), 14400L);
            long validityMs = sessionValidity * 1000L;
            long masterValidityMs = masterValidity * 1000L;
            validityMs = Math.Min(validityMs, masterValidityMs);
            long now = Rfc.b();
            long elapsed = now - issuedAt;
            if (elapsed > validityMs * 0.8 || validityMs - elapsed < 30000L)
            {
                RenewSession(connection);
            }
        }

        /// <summary>
        /// Renews the session. It first sends a RENEW token-request authenticated with the master
        /// token; on success it stores the new tokens, both validities and the current time. If the
        /// server reports an error instead, it falls back to a full login through LJ with the first
        /// NBL in the provider chain and stores the tokens and validity that login returns. It then
        /// runs USE statements for any warehouse, database or schema the connection names but the
        /// new session lacks.
        /// </summary>
        private static void RenewSession(vc connection)
        {
            string masterToken = connection.dd("_persist_mastertoken");
            string sessionToken = connection.dd("_persist_sessiontoken");
            // Both tokens must already be present; renewal cannot start from an empty session.
            if (JQ.Wx(masterToken) || JQ.Wx(sessionToken))
            {
                throw new fL("SnowflakeException", "The master token or session token is missing. Please check whether the authentication-related properties are set correctly.");
            }
            string baseUrl = connection.dd("url");
            if (baseUrl[baseUrl.Length - 1] != '/')
            {
                baseUrl += "/";
            }
            Ruu request = new Ruu();
            request.Add("requestType");
            request.Add("RENEW");
            request.Add("oldSessionToken");
            request.Add(sessionToken);
            Ruv url = new Ruv();
            url.xe(baseUrl).xe("session/token-request").xe("?");
            url.xe("requestId=").xe(Guid.NewGuid().ToString());
            // Sends through the single-attempt i with the master token, which does not go back
            // into RenewSessionIfNeeded.
            string response = i(url.ToString(), o(request), "application/snowflake", masterToken, connection);
            mp parser = new mp();
            Exception error = P(response);
            if (error == null)
            {
                parser.S("StringProcessingOptions=3");
                parser.D(response);
                parser.R(true);
                parser.x();
                parser.e("$.data.masterToken");
                masterToken = parser.J();
                parser.e("$.data.sessionToken");
                sessionToken = parser.J();
                parser.e("$.data.validityInSecondsMT");
                string masterValidity = parser.J();
                parser.e("$.data.validityInSecondsST");
                string sessionValidity = parser.J();
                // Every field is read before any property is written, so if a read throws, the
                // stored tokens stay as they were.
                connection.AZ("_persist_mastertoken", masterToken);
                connection.AZ("_persist_sessiontoken", sessionToken);
                connection.AZ("_persist_mastervalidityinseconds", masterValidity);
                connection.AZ("credentialsexpiresin", sessionValidity);
                connection.AZ("_persist_credentials_timestamp", JQ.Fg(Rfc.b()));
            }
            else
            {
                eBp results = new eBp();
                kp provider = connection.dW();
                // Walks the provider chain through Ar() until it reaches an NBL or the end; a null
                // provider is passed to LJ when none is found.
                while (provider != null && !(provider is NBL))
                {
                    provider = provider.Ar();
                }
                LJ login = new LJ(connection, provider);
                RRk session = login.T(default(bool?), default(bool?));
                RGc settings = session.eH();
                CopyConnectionProperties(connection, settings);
                session.Ws((Ye)new RLi(), settings, results);
                epX<RGc> rows = results.w();
                // No result rows means the login produced nothing, so the error from the renewal
                // request is thrown.
                if (rows.HF() == 0)
                {
                    throw error;
                }
                RGc row = results.w().tC(0);
                bool success = JQ.AO(row.xQ("success"), false);
                if (!success)
                {
                    throw new fL("CoreException", JQ.Wg("[{0}] {1}", new string[] { row.xQ("code"), row.xQ("message") }));
                }
                connection.AZ("_persist_sessiontoken", row.xQ("data.token"));
                int validity = JQ.AB(row.xQ("data.validityinseconds"), 3600);
                connection.AZ("_persist_mastertoken", row.xQ("data.mastertoken"));
                connection.AZ("credentialsexpiresin", JQ.Fh(validity));
                connection.AZ("_persist_mastervalidityinseconds", row.xQ("data.masterValidityInSeconds"));
                // The timestamp is refreshed before the USE statements run. Their requests pass
                // through RenewSessionIfNeeded, which then sees almost no elapsed time and does
                // not renew again, provided the new validity exceeds 30 seconds.
                connection.AZ("_persist_credentials_timestamp", JQ.Fg(Rfc.b()));
                Ruv statement = new Ruv();
                string sessionWarehouse = row.xQ("data.sessioninfo.warehousename");
                if (JQ.Wx(sessionWarehouse) && !JQ.Wx(connection.dd("warehouse")))
                {
                    string warehouse = connection.dd("warehouse");
                    // The name is quoted with X, so any double quotes inside it are doubled.
                    statement.xe("USE WAREHOUSE ").xe(X(warehouse));
                    P(statement.ToString(), connection);
                }
                statement.D(0);
                string sessionDatabase = row.xQ("data.sessioninfo.databasename");
                if (JQ.Wx(sessionDatabase) && !JQ.Wx(connection.dd("database")))
                {
                    string database = connection.dd("database");
                    statement.xe("USE DATABASE ").xe(X(database));
                    P(statement.ToString(), connection);
                }
                statement.D(0);
                string sessionSchema = row.xQ("data.sessioninfo.schemaname");
                if (JQ.Wx(sessionSchema) && !JQ.Wx(connection.dd("schema")))
                {
                    string schema = connection.dd("schema");
                    statement.xe("USE SCHEMA ").xe(X(schema));
                    P(statement.ToString(), connection);
                }
            }
        }

        public static string R(string text)
        {
            Ruv escaped = new Ruv();
            for (int index = 0; index < text.Length; index++)
            {
                char current = text[index];
                bool printable = current >= ' ' && (current < 128 || current >= 160) && (current < 8192 || current >= 8448);
                if (printable)
                {
                    escaped.xe(current);
                }
                else
                {
                    string hex = "000" + JQ.Yi(current, 4, false);
                    escaped.xe("\\u").xe(Rui.J(hex, hex.Length - 4));
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Test mode is on when HttpTestFile or GenerateHttpTestFile is set. It turns off body
        /// compression and its header, pins sequenceId to 1 and makes K produce synthetic expiries.
        /// </summary>
        public static bool v(vc connection)
        {
            return !JQ.Wx(connection.dd("HttpTestFile")) || !JQ.Wx(connection.dd("GenerateHttpTestFile"));
        }

        /// <summary>
        /// Works out a chunk URL's expiry from its query string, per storage type. Type 1 reads se.
        /// Type 2 reads X-Amz-Date plus X-Amz-Expires seconds, and type 3 reads X-Goog-Date plus
        /// X-Goog-Expires, with 21600 passed as the default count. Other types take uB.h() adjusted
        /// by 21600. Types 1–3 without their parameters return null. Test mode ignores the URL's
        /// dates and adjusts uB.h() by 21600, or by -21600 when EvdeFenExpired is set true.
        /// </summary>
        public static uB K(string url, int storageType, bool testMode)
        {
            msi<string, string> query = ParseQueryString(url);
            uB expiry = null;
            if (testMode)
            {
                expiry = uB.h();
                if (query.ContainsKey("EvdeFenExpired") && JQ.AO(query.i("EvdeFenExpired"), true))
                {
                    expiry.b(-21600);
                }
                else
                {
                    expiry.b(21600);
                }
                return expiry;
            }
            switch (storageType)
            {
                case 1:
                    if (query.ContainsKey("se"))
                    {
                        expiry = uB.v(query.i("se"));
                    }
                    break;
                case 2:
                    if (query.ContainsKey("X-Amz-Date") && query.ContainsKey("X-Amz-Expires"))
                    {
                        int seconds = JQ.AB(query.i("X-Amz-Expires"), 21600);
                        expiry = uB.N(query.i("X-Amz-Date"), "yyyyMMdd'T'HHmmssZ");
                        expiry.b(seconds);
                    }
                    break;
                case 3:
                    if (query.ContainsKey("X-Goog-Date") && query.ContainsKey("X-Goog-Expires"))
                    {
                        int seconds = JQ.AB(query.i("X-Goog-Expires"), 21600);
                        expiry = uB.N(query.i("X-Goog-Date"), "yyyyMMdd'T'HHmmssZ");
                        expiry.b(seconds);
                    }
                    break;
                default:
                    expiry = uB.h();
                    expiry.b(21600);
                    break;
            }
            return expiry;
        }

        /// <summary>
        /// Copies every connection property that is set into the settings for the fallback login,
        /// along with fixed snowflakeversion and appname values and each name listed in RLD.w. Each
        /// entry of SSOProperties is read through LG, and any failure there is rethrown as fL with
        /// the original as inner exception. OAuth and PKCE schemes add OAuthVersion 2.0 and call
        /// RcO.K. hk.v runs last on the finished settings.
        /// </summary>
        private static void CopyConnectionProperties(vc connection, RGc settings)
        {
            if (!JQ.Wx(connection.dd("user"))) settings.ts("user", connection.dd("user"));
            if (!JQ.Wx(connection.dd("password"))) settings.ts("password", connection.dd("password"));
            if (!JQ.Wx(connection.dd("rolename"))) settings.ts("rolename", connection.dd("rolename"));
            if (!JQ.Wx(connection.dd(""))) settings.ts("authscheme", connection.dd(""));
            if (!JQ.Wx(connection.dd("url"))) settings.ts("url", connection.dd("url"));
            if (!JQ.Wx(connection.dd("account"))) settings.ts("account", connection.dd("account"));
            if (!JQ.Wx(connection.dd("applicationname"))) settings.ts("applicationname", connection.dd("applicationname"));
            if (!JQ.Wx(connection.dd("warehouse"))) settings.ts("warehouse", connection.dd("warehouse"));
            if (!JQ.Wx(connection.dd("database"))) settings.ts("database", connection.dd("database"));
            if (!JQ.Wx(connection.dd("schema"))) settings.ts("schema", connection.dd("schema"));
            if (!JQ.Wx(connection.dd("mfapasscode"))) settings.ts("mfapasscode", connection.dd("mfapasscode"));
            if (!JQ.Wx(connection.dd("privatekey"))) settings.ts("privatekey", connection.dd("privatekey"));
            if (!JQ.Wx(connection.dd("privatekeytype"))) settings.ts("privatekeytype", connection.dd("privatekeytype"));
            if (!JQ.Wx(connection.dd("privatekeypassword"))) settings.ts("privatekeypassword", connection.dd("privatekeypassword"));
            if (!JQ.Wx(connection.dd("privatekeysubject"))) settings.ts("privatekeysubject", connection.dd("privatekeysubject"));
            if (!JQ.Wx(connection.dd("ignorecase"))) settings.ts("ignorecase", connection.dd("ignorecase"));
            if (!JQ.Wx(connection.dd("asyncquerytimeout"))) settings.ts("asyncquerytimeout", connection.dd("asyncquerytimeout"));
            if (!JQ.Wx(connection.dd("PageBufferSize"))) settings.ts("PageBufferSize", connection.dd("PageBufferSize"));
            if (!JQ.Wx(connection.dd("PageSize"))) settings.ts("PageSize", connection.dd("PageSize"));
            settings.ts("snowflakeversion", "3.22.0");
            settings.ts("appname", "JDBC");
            if (!JQ.Wx(connection.dd("ReplaceInvalidUTF8Chars"))) settings.ts("ReplaceInvalidUTF8Chars", connection.dd("ReplaceInvalidUTF8Chars"));
            if (!JQ.Wx(connection.dd("RetryOnS3Timeout"))) settings.ts("RetryOnS3Timeout", connection.dd("RetryOnS3Timeout"));
            if (!JQ.Wx(connection.dd("parallellevel"))) settings.ts("parallellevel", connection.dd("parallellevel"));
            if (!JQ.Wx(connection.dd("UseVirtualHosting"))) settings.ts("UseVirtualHosting", connection.dd("UseVirtualHosting"));
            if (!JQ.Wx(connection.dd("MaxThreads"))) settings.ts("MaxThreads", connection.dd("MaxThreads"));
            if (!JQ.Wx(connection.dd("proofkey"))) settings.ts("proofkey", connection.dd("proofkey"));
            if (!JQ.Wx(connection.dd("externaltoken"))) settings.ts("externaltoken", connection.dd("externaltoken"));
            if (!JQ.Wx(connection.dd("sessionparameters"))) settings.ts("sessionparameters", connection.dd("sessionparameters"));
            if (!JQ.Wx(connection.dd("oauthauthenticator"))) settings.ts("oauthauthenticator", connection.dd("oauthauthenticator"));
            if (!JQ.Wx(connection.dd("state"))) settings.ts("state", connection.dd("state"));
            if (!JQ.Wx(connection.dd("PKCEVerifier"))) settings.ts("PKCEVerifier", connection.dd("PKCEVerifier"));
            for (int index = 0; index < RLD.w.Length; index++)
            {
                string name = RLD.w[index];
                if (!JQ.Wx(connection.dd(name)))
                {
                    settings.ts(name, connection.dd(name));
                }
            }
            if (!JQ.Wx(connection.dd("SSOProperties")))
            {
                try
                {
                    LG reader = new LG(connection.dd("SSOProperties"));
                    Yz property;
                    while ((property = reader.T()) != null)
                    {
                        settings.ts(property.n, property.m);
                    }
                }
                catch (Exception ex)
                {
                    throw new fL("CoreException", JQ.Pl(ex), ex);
                }
            }
            string authScheme = connection.dd("");
            if (JQ.IM(authScheme, "OAuth") || JQ.IM(authScheme, "PKCE"))
            {
                settings.ts("OAuthVersion", "2.0");
                if (JQ.IM(connection.dd("EvdeFenApp"), "CloudHub"))
                {
                    settings.ts("UseEvdeFenCallback", "True");
                }
                RcO.K(connection, settings, null, null, RcO.I);
            }
            hk.v(settings, connection);
        }

        /// <summary>
        /// Enables PO and passes the comma-separated AWS and Azure credential names to Mf. Every
        /// request builder in this class except the GET helper o calls it.
        /// </summary>
        private static void ConfigureSensitiveHeaders(RY request)
        {
            request.PO(true);
            request.Mf("AWS_KEY_ID,AWS_SECRET_KEY,AWS_TOKEN,AWS_ID,AWS_KEY,x-amz-security-token,AZURE_SAS_TOKEN");
        }

        /// <summary>
        /// Runs the bytes from JQ.PS(text) through OWe into a Ruh and returns that output. It is
        /// used whenever test mode is off, paired with the gzip Content-encoding header.
        /// </summary>
        private static byte[] Compress(string text)
        {
            OWe compressor = new OWe();
            byte[] data = JQ.PS(text);
            Ruh output = new Ruh();
            compressor.a(4);
            compressor.J(0);
            compressor.f(output);
            compressor.q(data, 0, data.Length);
            compressor.P();
            return output.b();
        }

        /// <summary>
        /// Reads the stream in 1024-byte blocks and fails as soon as the running total passes
        /// 8388608 bytes, so an oversized stream is never fully buffered. The collected bytes are
        /// then converted the same way as the byte-array path.
        /// </summary>
        private static string ReadBinaryStream(Rmi stream)
        {
            int total = 0;
            int read;
            byte[] buffer = new byte[1024];
            pa output = new pa();
            while ((read = stream.a(buffer, 0, buffer.Length)) > 0)
            {
                total += read;
                if (total > 8388608)
                {
                    throw new fL("Snowflake", "The parameter value exceeds the maximum length of 8 MB allowed for the binary type.");
                }
                output.h(buffer, 0, read);
            }
            return JQ.Wj(JQ.WQ(output.b(), false), "ISO8859-1");
        }

        /// <summary>
        /// Returns the session input format for codes 5, 17 and 6, and an empty string for any
        /// other code. The three formats are read once with SHOW PARAMETERS LIKE '%_INPUT_FORMAT'
        /// and cached under InputFormats_ plus JU(). Later calls reuse the cached NBW without
        /// another round trip.
        /// </summary>
        private static string GetInputFormat(vc connection, int dataType)
        {
            string format = "";
            string cacheKey = "InputFormats_" + connection.JU();
            eRi cache = connection.Jp();
            ha cached = cache.rU(cacheKey);
            NBW formats = cached as NBW;
            if (formats == null)
            {
                Xf result = P("SHOW PARAMETERS LIKE '%_INPUT_FORMAT' IN SESSION", connection);
                formats = new NBW();
                while (result.WO())
                {
                    string name = (string)result.Ay(0, 16);
                    string value = (string)result.Ay(1, 16);
                    if (JQ.IM("DATE_INPUT_FORMAT", name))
                    {
                        formats.q(ConvertInputFormat(value, 5));
                    }
                    else if (JQ.IM("TIME_INPUT_FORMAT", name))
                    {
                        formats.w(ConvertInputFormat(value, 17));
                    }
                    else if (JQ.IM("TIMESTAMP_INPUT_FORMAT", name))
                    {
                        formats.R(ConvertInputFormat(value, 6));
                    }
                }
                cache.WO(cacheKey, formats);
            }
            if (dataType == 5)
            {
                format = formats.L();
            }
            else if (dataType == 17)
            {
                format = formats.v();
            }
            else if (dataType == 6)
            {
                format = formats.h();
            }
            return format;
        }

        /// <summary>
        /// The value auto is replaced with a fixed default per type, for example YYYY-MM-DD for
        /// dates, before NeL.On converts the result.
        /// </summary>
        private static string ConvertInputFormat(string format, int dataType)
        {
            string result = format;
            if (JQ.IM(format, "auto"))
            {
                if (dataType == 5)
                {
                    result = "YYYY-MM-DD";
                }
                else if (dataType == 17)
                {
                    result = "HH24:MI:SS";
                }
                else if (dataType == 6)
                {
                    result = "YYYY-MM-DD HH24:MI:SS.FF3 TZH:TZM";
                }
            }
            return NeL.On(result);
        }

        /// <summary>
        /// Splits the text after the first ? on &amp;, then splits each decoded part on =. So
        /// ?se=x&amp;sp=r maps se to x and sp to r. Empty parts are skipped, and a URL without ?
        /// gives an empty map.
        /// </summary>
        private static msi<string, string> ParseQueryString(string url)
        {
            msi<string, string> values = new msi<string, string>();
            int queryStart = url.IndexOf('?');
            if (queryStart != -1)
            {
                string query = Rui.J(url, queryStart + 1);
                string[] parts = JQ.Iy(query, '&');
                for (int index = 0; index < parts.Length; index++)
                {
                    string part = parts[index];
                    if (!JQ.Wx(part))
                    {
                        // Decoding happens before the split on =, so key and value are split from
                        // the decoded text.
                        string decoded = JQ.WP(part);
                        string[] pair = JQ.Iy(decoded, '=');
                        values.P(pair[0], pair[1]);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Shared across all threads; Interlocked.Increment in e makes the first non-test request
        /// 1.
        /// </summary>
        private static long sequenceCounter = 0L;
        /// <summary>
        /// Unix epoch used by the date, time and timestamp conversions; FormatDateTimeOffset
        /// subtracts its Ticks from UtcTicks.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        /// <summary>
        /// Pattern MaskSecrets uses to find the old session token in RENEW bodies before logging.
        /// </summary>
        private static readonly string SessionTokenPattern = "\"oldSessionToken\"\\s*:\\s*\"[^\"]*\"";
        private static readonly string SessionTokenMask = "\"oldSessionToken\": \"******\"";
        /// <summary>
        /// Replacement MaskSecrets puts in place of any text matched by Q.
        /// </summary>
        protected internal static string M = "\"PASSWORD\": \"******\"";
        protected internal static string Q = "\"{1}PASSWORD\"{1}\\s*:{1}\\s*\"{1}.+\"{1}(?=\\s*[,}])";
        protected internal static readonly long eml = 86400000L;
        protected internal static readonly long n = 10000L;
        protected internal static readonly long emn = 1000000L;
        protected internal static readonly long t = emn * 1000L;
        protected internal static readonly long emo = 621355968000000000L;
    }
}
