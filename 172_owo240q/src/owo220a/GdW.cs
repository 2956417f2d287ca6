/*
 * Builds JSON request bodies for SQL statements, sends them over HTTP with retry, waits for
 * long-running queries, and turns the final JSON response into a row reader. u is the entry point:
 * it picks the asynchronous path R or the polling path p from the useasyncquery property, and both
 * end by parsing rowtype metadata with h and building a GFo or GFp reader. The connection holds
 * shared state: _currentAsyncQueryId and _currentAsyncQueryText record the query being waited on,
 * so a later call with the same SQL can resume it when AttemptRecoveryAsyncQuery is set. The rest
 * maps column type names to numeric codes and back, escapes text for JSON, and formats bound
 * values per type.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace owo220a
{
	internal class GdW
	{
		/// <summary>
		/// Serializes a flat key/value list (key at even index, value at the next index) into a
		/// JSON object. Nested VCL values recurse into nested objects, bool becomes true/false,
		/// JsonNull becomes null, and RawJsonValue text from h() is inserted without quotes. Every
		/// other value is turned into text with ToString, passed through x and quoted. Keys are
		/// written as given.
		/// </summary>
		public static string a(VCL pairs)
		{
			int count = pairs.C();
			// An odd count would leave a key without a value, so it is rejected before anything is
			// written; an empty list passes and yields {}.
			if (count % 2 != 0)
			{
				throw new Ad("CoreException", "Invalid input data.");
			}
			VCR json = new VCR();
			json.AT("{");
			// The loop moves two slots per pair: one step from the index++ in the body and one
			// from the for header.
			for (int index = 0; index < pairs.C(); index++)
			{
				string key = (string)pairs.k(index);
				object value = pairs.k(index + 1);
				if (value is VCL)
				{
					json.AT("\"").AT(key).AT("\"")
						.AT(":")
						.AT(a((VCL)value));
				}
				else if (value is bool)
				{
					bool flag = (bool)value;
					json.AT("\"").AT(key).AT("\"")
						.AT(":")
						.AT(flag ? "true" : "false");
				}
				else if (value is JsonNull)
				{
					json.AT("\"").AT(key).AT("\"")
						.AT(":")
						.AT("null");
				}
				else if (value is RawJsonValue)
				{
					json.AT("\"").AT(key).AT("\"")
						.AT(":")
						.AT(((RawJsonValue)value).h());
				}
				else
				{
					// A null value becomes the text null, which is then written inside quotes like
					// any other text value.
					string text = value == null ? "null" : x(value.ToString());
					json.AT("\"").AT(key).AT("\"")
						.AT(":")
						.AT("\"")
						.AT(text)
						.AT("\"");
				}
				// Trace for four entries: index 0 writes pair one, becomes 1, and 1+1 < 4 so a
				// comma follows; the header moves to 2, pair two is written, index becomes 3, and
				// 3+1 >= 4 stops before a trailing comma.
				index++;
				if (index + 1 >= pairs.C())
				{
					break;
				}
				json.AT(",");
			}
			json.AT("}");
			string result = json.ToString();
			return result;
		}

		/// <summary>
		/// Runs a statement that is not describe-only and has no described job id; u still chooses
		/// the async or polling path.
		/// </summary>
		public static BT S(string sql, GTI columnOverrides, dG connection, VCL bindings, VCL parameters, string bindStage)
		{
			BT result = u(sql, columnOverrides, connection, bindings, parameters, bindStage, false, null);
			return result;
		}

		/// <summary>
		/// The useasyncquery property (default false) decides between R and p; both take the same
		/// arguments and return a row reader.
		/// </summary>
		public static BT u(string sql, GTI columnOverrides, dG connection, VCL bindings, VCL parameters, string bindStage, bool describeOnly, string describedJobId)
		{
			BT result;
			if (connection.Ym("useasyncquery", false))
			{
				result = R(sql, columnOverrides, connection, bindings, parameters, bindStage, describeOnly, describedJobId);
			}
			else
			{
				result = p(sql, columnOverrides, connection, bindings, parameters, bindStage, describeOnly, describedJobId);
			}
			return result;
		}

		/// <summary>
		/// Shortest form: no column overrides, bindings, parameters or bind stage, and always the
		/// polling path p, whatever useasyncquery says.
		/// </summary>
		public static BT j(string sql, dG connection)
		{
			BT result = j(sql, null, connection, null, null, null);
			return result;
		}

		public static BT j(string sql, GTI columnOverrides, dG connection, VCL bindings, VCL parameters, string bindStage)
		{
			BT result = p(sql, columnOverrides, connection, bindings, parameters, bindStage, false, null);
			return result;
		}

		/// <summary>
		/// Posts the statement to queries/v1/query-request and keeps fetching the result while the
		/// response still carries $.data.getResultUrl. The first response without that field is
		/// parsed into column metadata and a reader. A server error in any response is thrown;
		/// running past the deadline aborts the query and throws VRQ.
		/// </summary>
		public static BT p(string sql, GTI columnOverrides, dG connection, VCL bindings, VCL parameters, string bindStage, bool describeOnly, string describedJobId)
		{
			VCR requestUrl = new VCR();
			string baseUrl = connection.XH("url");
			if (baseUrl[baseUrl.Length - 1] != '/')
			{
				baseUrl += "/";
			}
			// asyncquerytimeout is multiplied by 1000 before being added to VCk.a(); 0, the
			// default, leaves deadline at 0, which turns off every expiry check. The interval
			// (default 3000) goes straight to Thread.Sleep, so it is in milliseconds.
			int timeout = connection.YY("asyncquerytimeout", 0) * 1000;
			int interval = connection.YY("asyncqueryinterval", 3000);
			long deadline = 0L;
			long now = VCk.a();
			if (timeout > 0)
			{
				deadline = now + (long)timeout;
			}
			string response = null;
			VG parser = new VG();
			bool expired = false;
			string requestId = Guid.NewGuid().ToString();
			string queryId = connection.XH("_currentAsyncQueryId");
			string pendingQueryText = connection.XH("_currentAsyncQueryText");
			// Recovery branch: taken only when recovery is on, a query id is stored, and the SQL
			// text matches the stored text exactly. Nothing is resent; the stored id is polled
			// until L reports a finished code.
			if (connection.Ym("AttemptRecoveryAsyncQuery", false) && !IF.Uq(queryId) && sql.Equals(pendingQueryText))
			{
				while (true)
				{
					if (deadline > 0L)
					{
						if (VCk.a() > deadline)
						{
							expired = true;
							break;
						}
					}
					System.Threading.Thread.Sleep(interval);
					response = FetchQueryResult(queryId, connection);
					if (L(queryId, response))
					{
						break;
					}
				}
			}
			else
			{
				// Fresh submission. Each call makes a new requestId GUID, and q is called with
				// asyncExec false.
				requestUrl.AT(baseUrl).AT("queries/v1/query-request").AT("?");
				requestUrl.AT("requestId=").AT(requestId);
				string body = a(q(false, IF.Ug(sql, false), bindings, parameters, IF.Ug(bindStage, false), describeOnly, describedJobId, I(connection)));
				response = e(requestUrl.ToString(), body, connection);
				while (true)
				{
					System.Exception error;
					if ((error = q(response)) != null)
					{
						throw error;
					}
					parser.e();
					parser.l("StringProcessingOptions=3");
					parser.s(response);
					parser.U(true);
					parser.l();
					// e returns a query id only while the response still has getResultUrl; once
					// that field is gone the response is final and the loop ends.
					queryId = e(parser);
					if (IF.Uq(queryId))
					{
						break;
					}
					// The id and SQL are stored before sleeping, so a later call with the same SQL
					// and recovery enabled can pick this query up again.
					connection.mK("_currentAsyncQueryId", queryId);
					connection.mK("_currentAsyncQueryText", sql);
					if (deadline > 0L)
					{
						if (VCk.a() > deadline)
						{
							expired = true;
							break;
						}
					}
					System.Threading.Thread.Sleep(interval);
					response = FetchQueryResult(queryId, connection);
				}
			}
			// pendingQueryText was read before any request was made. Stored values are cleared
			// only when that earlier text equals this SQL, so ids stored during a first-time
			// submission remain on the connection.
			if (!IF.Uq(pendingQueryText) && sql.Equals(pendingQueryText))
			{
				connection.mK("_currentAsyncQueryId", "");
				connection.mK("_currentAsyncQueryText", "");
			}
			// The abort request is sent before the error, so the server stops a query the client
			// no longer waits for.
			if (expired)
			{
				s(queryId, sql, connection);
				string message = "The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.";
				string[] args = new string[1];
				args[0] = sql;
				throw new VRQ(IF.sf(message, args));
			}
			parser.e();
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			bool decimalAsInt = connection.Ym("_persist_jdbc_treat_decimal_as_int", false);
			// The response is parsed a second time from scratch, because the loop's parser may
			// hold an earlier response or none at all on the recovery path.
			XWA[] columns = h(parser, decimalAsInt);
			parser.x("$.data.queryResultFormat");
			string resultFormat = parser.j();
			parser.x("$.data.queryId");
			string resultQueryId = parser.j();
			BT result;
			// A json result gets this call's requestId and the query id from the response;
			// MaxThreads defaults to 5.
			if (IF.Uj(resultFormat, "json"))
			{
				int maxThreads = connection.YY("MaxThreads", 5);
				result = new GFo(requestId, parser, columns, decimalAsInt, resultQueryId, maxThreads, connection);
			}
			else if (IF.Uj(resultFormat, "arrow"))
			{
				// Only arrow results take overrides. A column is replaced when columnOverrides.p
				// finds an entry for that column's N() value; columns with no match keep the
				// parsed metadata.
				if (columnOverrides != null)
				{
					for (int index = 0; index < columns.Length; index++)
					{
						XWs column = columnOverrides.p(columns[index].N());
						if (column != null)
						{
							columns[index] = column;
						}
					}
				}
				// The rowsetBase64 text is turned into bytes by IF.sz and passed to GFp together
				// with the columns and the parser.
				parser.x("$.data.rowsetBase64");
				byte[] rowset = IF.sz(parser.j());
				int maxThreads = connection.YY("MaxThreads", 5);
				LogReadingResults(connection, resultQueryId);
				result = new GFp(resultQueryId, requestId, maxThreads, rowset, columns, parser, connection, decimalAsInt);
			}
			else
			{
				throw new Ad("CoreException", "Unknown result format");
			}
			return result;
		}

		/// <summary>
		/// Sends the statement with asyncExec true, expects only a query id back, and then polls
		/// queries/{id}/result until L reports a finished code. Timeout, recovery, state clearing
		/// and abort-on-expiry follow the same rules as p.
		/// </summary>
		public static BT R(string sql, GTI columnOverrides, dG connection, VCL bindings, VCL parameters, string bindStage, bool describeOnly, string describedJobId)
		{
			string baseUrl = connection.XH("url");
			if (baseUrl[baseUrl.Length - 1] != '/')
			{
				baseUrl += "/";
			}
			int timeout = connection.YY("asyncquerytimeout", 0) * 1000;
			int interval = connection.YY("asyncqueryinterval", 3000);
			long deadline = 0L;
			long now = VCk.a();
			if (timeout > 0)
			{
				deadline = now + (long)timeout;
			}
			string response = null;
			bool expired = false;
			string queryId = connection.XH("_currentAsyncQueryId");
			string pendingQueryText = connection.XH("_currentAsyncQueryText");
			if (connection.Ym("AttemptRecoveryAsyncQuery", false) && !IF.Uq(queryId) && sql.Equals(pendingQueryText))
			{
				while (true)
				{
					if (deadline > 0L)
					{
						if (VCk.a() > deadline)
						{
							expired = true;
							break;
						}
					}
					System.Threading.Thread.Sleep(interval);
					response = FetchQueryResult(queryId, connection);
					if (L(queryId, response))
					{
						break;
					}
				}
			}
			else
			{
				// The only differences from p's body are asyncExec true and that L sends it.
				string body = a(q(true, IF.Ug(sql, false), bindings, parameters, IF.Ug(bindStage, false), describeOnly, describedJobId, I(connection)));
				// L retries transient failures and, before each resend, asks whether an earlier
				// attempt already created the query. Empty means no id could be found, which is
				// reported as a failed execution.
				queryId = L(baseUrl, body, connection);
				if (IF.Uq(queryId))
				{
					string message = "The asynchronous query '{0}' execute failed.";
					string[] args = new string[1];
					args[0] = sql;
					throw new VRQ(IF.sf(message, args));
				}
				// Stored right after submission, before any waiting, so recovery works even if the
				// first poll fails.
				connection.mK("_currentAsyncQueryId", queryId);
				connection.mK("_currentAsyncQueryText", sql);
				while (true)
				{
					if (deadline > 0L)
					{
						if (VCk.a() > deadline)
						{
							expired = true;
							break;
						}
					}
					System.Threading.Thread.Sleep(interval);
					response = FetchQueryResult(queryId, connection);
					if (L(queryId, response))
					{
						break;
					}
				}
			}
			if (!IF.Uq(pendingQueryText) && sql.Equals(pendingQueryText))
			{
				connection.mK("_currentAsyncQueryId", "");
				connection.mK("_currentAsyncQueryText", "");
			}
			if (expired)
			{
				s(queryId, sql, connection);
				string message = "The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.";
				string[] args = new string[1];
				args[0] = sql;
				throw new VRQ(IF.sf(message, args));
			}
			VG parser = new VG();
			parser.e();
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			bool decimalAsInt = connection.Ym("_persist_jdbc_treat_decimal_as_int", false);
			XWA[] columns = h(parser, decimalAsInt);
			parser.x("$.data.queryResultFormat");
			string resultFormat = parser.j();
			parser.x("$.data.queryId");
			string resultQueryId = parser.j();
			BT result;
			if (IF.Uj(resultFormat, "json"))
			{
				int maxThreads = connection.YY("MaxThreads", 5);
				// Unlike p, the reader gets the async query id here instead of a fresh request id.
				result = new GFo(queryId, parser, columns, decimalAsInt, resultQueryId, maxThreads, connection);
			}
			else if (IF.Uj(resultFormat, "arrow"))
			{
				if (columnOverrides != null)
				{
					for (int index = 0; index < columns.Length; index++)
					{
						XWs column = columnOverrides.p(columns[index].N());
						if (column != null)
						{
							columns[index] = column;
						}
					}
				}
				parser.x("$.data.rowsetBase64");
				byte[] rowset = IF.sz(parser.j());
				int maxThreads = connection.YY("MaxThreads", 5);
				LogReadingResults(connection, resultQueryId);
				result = new GFp(resultQueryId, queryId, maxThreads, rowset, columns, parser, connection, decimalAsInt);
			}
			else
			{
				throw new Ad("CoreException", "Unknown result format");
			}
			return result;
		}

		/// <summary>
		/// Submits a statement and returns its $.data.queryId at once, without waiting for
		/// completion. Bindings are null; a server error is thrown.
		/// </summary>
		public static string v(string sql, dG connection)
		{
			VCR requestUrl = new VCR();
			string baseUrl = connection.XH("url");
			if (baseUrl[baseUrl.Length - 1] != '/')
			{
				baseUrl += "/";
			}
			string requestId = Guid.NewGuid().ToString();
			requestUrl.AT(baseUrl).AT("queries/v1/query-request").AT("?");
			requestUrl.AT("requestId=").AT(requestId);
			// The third argument is the test-mode flag from I, so the sequenceId is always 1 when
			// either HTTP test-file property is set and comes from the shared counter otherwise.
			string body = a(a(IF.Ug(sql, false), null, I(connection)));
			VG parser = new VG();
			string response = e(requestUrl.ToString(), body, connection);
			System.Exception error;
			if ((error = q(response)) != null)
			{
				throw error;
			}
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			parser.x("$.data.queryId");
			string queryId = parser.j();
			return queryId;
		}

		/// <summary>
		/// Joins the connection url and path with exactly one slash and adds a fresh requestId.
		/// Example: url "B/" and path "queries/9/result" give
		/// "B/queries/9/result?requestId=&lt;guid&gt;". Both url and path must be non-empty,
		/// because their last and first characters are read.
		/// </summary>
		public static string D(dG connection, string path)
		{
			VCR url = new VCR();
			url.AT(connection.XH("url"));
			if (url.w(url.F() - 1) == '/')
			{
				url.D(url.F() - 1, url.F());
			}
			string requestId = Guid.NewGuid().ToString();
			// A path without a leading slash gets one; a path that already has one is appended as
			// is.
			if (path[0] != '/')
			{
				url.AT("/").AT(path).AT("?").AT("requestId=").AT(requestId);
			}
			else
			{
				url.AT(path).AT("?").AT("requestId=").AT(requestId);
			}
			string result = url.ToString();
			return result;
		}

		/// <summary>
		/// Writes a level-3 log line naming the query whose results are about to be read; it does
		/// nothing when the connection has no logger.
		/// </summary>
		private static void LogReadingResults(dG connection, string queryId)
		{
			WQ log = connection.fc();
			if (log != null)
			{
				log.YW(3, "", "Reading results for query: " + queryId);
			}
		}

		/// <summary>
		/// a, k and G add default arguments step by step (no parameters or bind stage, then
		/// asyncExec false) before reaching the full builder q.
		/// </summary>
		public static VCL a(string sql, VCL bindings, bool fixedSequence)
		{
			VCL result = k(sql, bindings, null, null, fixedSequence);
			return result;
		}

		public static VCL k(string sql, VCL bindings, VCL parameters, string bindStage, bool fixedSequence)
		{
			VCL result = G(false, sql, bindings, parameters, bindStage, fixedSequence);
			return result;
		}

		public static VCL G(bool asyncExec, string sql, VCL bindings, VCL parameters, string bindStage, bool fixedSequence)
		{
			VCL result = q(asyncExec, sql, bindings, parameters, bindStage, false, null, fixedSequence);
			return result;
		}

		/// <summary>
		/// Builds the key/value list that a serializes as the query-request body: bindStage only
		/// when given, then bindings, parameters, describedJobId, describeOnly, sqlText, sequenceId
		/// and asyncExec. Null bindings and an empty describedJobId become JSON null.
		/// </summary>
		public static VCL q(bool asyncExec, string sqlText, VCL bindings, VCL parameters, string bindStage, bool describeOnly, string describedJobId, bool fixedSequence)
		{
			VCL request = new VCL();
			if (parameters == null)
			{
				parameters = new VCL();
			}
			// The caller's parameters list, when one is passed, is changed in place by the added
			// pairs; a null list is replaced by a new one.
			parameters.Add("query_timeout");
			parameters.Add("0");
			// A non-empty bind stage also adds the NEW_SQL_FORMAT parameter, so the two always
			// travel together.
			if (!IF.Uq(bindStage))
			{
				parameters.Add("NEW_SQL_FORMAT");
				parameters.Add("True");
				request.Add("bindStage");
				request.Add(bindStage);
			}
			request.Add("bindings");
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
			if (IF.Uq(describedJobId))
			{
				request.Add(new JsonNull());
			}
			else
			{
				request.Add(describedJobId);
			}
			request.Add("describeOnly");
			request.Add(describeOnly ? "True" : "False");
			request.Add("sqlText");
			request.Add(sqlText);
			request.Add("sequenceId");
			// A fixed sequence always sends 1. Otherwise Interlocked.Increment on the shared
			// static counter gives each request in the process a distinct, rising value, starting
			// at 1, even across threads.
			if (fixedSequence)
			{
				request.Add(1);
			}
			else
			{
				request.Add(Interlocked.Increment(ref sequenceCounter));
			}
			request.Add("asyncExec");
			request.Add(asyncExec);
			VCL result = request;
			return result;
		}

		/// <summary>
		/// GET with the default accept type used for query traffic.
		/// </summary>
		public static string g(string url, dG connection)
		{
			string response = q(url, "application/snowflake", connection);
			return response;
		}

		/// <summary>
		/// Sends a GET through SendWithRetry. The session token, when stored, is given to SG after
		/// the Basic scheme; the Accept value is set only when non-empty, as
		/// FindQueryIdByRequestGuid passes null.
		/// </summary>
		public static string q(string url, string accept, dG connection)
		{
			VWX settings = XBF.F();
			FY.U(settings, (LU)connection);
			// GETs have no body, so an empty string is logged.
			LogRequest("", connection);
			bool testMode = I(connection);
			GV request = new GV(settings);
			request.GC(url);
			request.SB("application/json");
			request.SG("Basic");
			request.Sm(true);
			// In test mode the gzip header is left off, matching SendWithRetry, which then sends
			// the body uncompressed.
			if (!testMode)
			{
				request.w("Content-encoding", "gzip");
			}
			string token = connection.XH("_persist_sessiontoken");
			if (!IF.Uq(token))
			{
				request.SG("Snowflake Token=\"" + token + "\"");
			}
			if (!IF.Uq(accept))
			{
				request.Z(accept);
			}
			string response = SendWithRetry("GET", request, null, connection);
			return response;
		}

		public static string e(string url, string body, dG connection)
		{
			string response = j(url, body, "application/snowflake", connection);
			return response;
		}

		/// <summary>
		/// Submits an async query body with its own retry loop and returns the query id.
		/// requestGuid stays the same across attempts while requestId changes each time. Before a
		/// resend, the monitoring endpoint is asked whether the previous attempt already created
		/// the query; if so, that id is returned and nothing is resent.
		/// </summary>
		public static string L(string baseUrl, string body, dG connection)
		{
			string response = null;
			string queryId = null;
			System.Exception failure = null;
			int delay = XBV.M(connection);
			int maxRetries = XBV.e(connection);
			bool testMode = I(connection);
			VWX settings = XBF.F();
			FY.U(settings, (LU)connection);
			GV request = new GV(settings);
			request.SB("application/json");
			request.SG("Basic");
			request.Z("application/snowflake");
			request.Sm(true);
			ConfigureSensitiveHeaders(request);
			if (!testMode)
			{
				request.w("Content-encoding", "gzip");
			}
			string token = connection.XH("_persist_sessiontoken");
			if (!IF.Uq(token))
			{
				request.SG("Snowflake Token=\"" + token + "\"");
			}
			string requestId = null;
			string requestGuid = Guid.NewGuid().ToString();
			int attempt = 0;
			while (true)
			{
				// requestId is null only before the first attempt, so the duplicate check runs
				// only before resends.
				if (requestId != null)
				{
					queryId = FindQueryIdByRequestGuid(requestGuid, requestId, connection);
					if (!IF.Uq(queryId))
					{
						// response is cleared so the id from the monitoring lookup is not
						// overwritten after the loop.
						response = null;
						break;
					}
				}
				requestId = Guid.NewGuid().ToString();
				VCR url = new VCR();
				url.AT(baseUrl).AT("queries/v1/query-request").AT("?");
				url.AT("requestId=").AT(requestId).AT("&")
					.AT("request_guid=")
					.AT(requestGuid);
				request.GC(url.ToString());
				try
				{
					attempt++;
					Vp content = new Vp(request);
					if (testMode)
					{
						content.L(IF.nT(body));
					}
					else
					{
						content.L(GzipCompress(body));
					}
					Gk client = new Gk();
					response = client.h(content);
					failure = null;
				}
				catch (Ad ex)
				{
					// A failure is retryable when the exception is an IG or, after the IF.nl
					// check, when an IG is found in its inner-exception chain. Any other Ad is
					// rethrown at once.
					IG retryable = (object)ex as IG;
					if (retryable == null && IF.nl(ex, typeof(IG)))
					{
						for (System.Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
						{
							retryable = (object)inner as IG;
							if (retryable != null)
							{
								break;
							}
						}
					}
					if (retryable == null)
					{
						throw;
					}
					// attempt is counted before each send, so with maxRetries 2 the first and
					// second failures retry and the third stops: maxRetries + 1 sends in all.
					if (attempt > maxRetries)
					{
						failure = (System.Exception)retryable;
						break;
					}
					// A positive delay from the error replaces the configured delay and stays in
					// force for later retries.
					if (retryable.v() > 0)
					{
						delay = retryable.v();
					}
					if (connection.fc() != null)
					{
						WQ log = connection.fc();
						log.YW(1, "Snowflake ", Ws.j("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
						{
							attempt,
							IF.nW((System.Exception)retryable)
						}));
					}
					System.Threading.Thread.Sleep(delay);
					continue;
				}
				catch (System.Exception ex)
				{
					failure = ex;
				}
				break;
			}
			if (failure != null)
			{
				throw failure;
			}
			// A null response here means the monitoring lookup already supplied queryId.
			if (response != null)
			{
				queryId = L(response);
			}
			string result = queryId;
			return result;
		}

		/// <summary>
		/// POST through SendWithRetry with the stored session token and a caller-chosen Accept
		/// value. The body is logged, with passwords masked, before sending.
		/// </summary>
		public static string j(string url, string body, string accept, dG connection)
		{
			VWX settings = XBF.F();
			FY.U(settings, (LU)connection);
			LogRequest(body, connection);
			bool testMode = I(connection);
			GV request = new GV(settings);
			request.GC(url);
			request.SB("application/json");
			request.SG("Basic");
			request.Z(accept);
			request.Sm(true);
			ConfigureSensitiveHeaders(request);
			if (!testMode)
			{
				request.w("Content-encoding", "gzip");
			}
			string token = connection.XH("_persist_sessiontoken");
			if (!IF.Uq(token))
			{
				request.SG("Snowflake Token=\"" + token + "\"");
			}
			string response = SendWithRetry("POST", request, body, connection);
			return response;
		}

		/// <summary>
		/// One POST attempt with a token given by the caller instead of the one stored on the
		/// connection, with no retry. On an Ad failure, the error body from client.V() is checked
		/// first, so a server error message is preferred over the transport exception.
		/// </summary>
		public static string g(string url, string body, string accept, string token, dG connection)
		{
			VWX settings = XBF.F();
			FY.U(settings, (LU)connection);
			LogRequest(body, connection);
			bool testMode = I(connection);
			GV request = new GV(settings);
			request.GC(url);
			request.SB("application/json");
			request.SG("Basic");
			request.Z(accept);
			request.Sm(true);
			if (!testMode)
			{
				request.w("Content-encoding", "gzip");
			}
			if (!IF.Uq(token))
			{
				request.SG("Snowflake Token=\"" + token + "\"");
			}
			ConfigureSensitiveHeaders(request);
			Vp content = new Vp(request);
			Gk client = new Gk();
			string response;
			try
			{
				if (testMode)
				{
					content.L(IF.nT(body));
				}
				else
				{
					content.L(GzipCompress(body));
				}
				response = client.h(content);
			}
			catch (Ad ex)
			{
				string errorResponse = client.V();
				System.Exception error;
				if ((error = q(errorResponse)) != null)
				{
					throw error;
				}
				throw ex;
			}
			return response;
		}

		/// <summary>
		/// Reads /json/success and returns null on success or an exception built from /json/code
		/// and /json/message. A response without the success field throws VRQ at once instead of
		/// returning.
		/// </summary>
		public static System.Exception r(string response, bool ignoreMissing)
		{
			VG parser = new VG();
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			string successPath = "/json/success";
			if (!parser.h(successPath))
			{
				throw new VRQ("Invalid response");
			}
			parser.x(successPath);
			System.Exception error = null;
			// IF.Us reads the flag with default false, so a missing or unreadable value counts as
			// failure.
			if (!IF.Us(parser.j(), false))
			{
				parser.x("/json/code");
				string code = parser.j();
				parser.x("/json/message");
				string message = parser.j();
				int number = IF.z(code, 0);
				// Six codes map to AW and one to Uo; every other code becomes VRQ carrying the
				// numeric code, or -1 when it is not numeric.
				if (number == 390110 || number == 390111 || number == 390112 || number == 390113 || number == 390114 || number == 390115)
				{
					error = new AW(code, message);
				}
				else if (number == 390104)
				{
					error = new Uo(code, message);
				}
				else if (number == 605)
				{
					// With ignoreMissing, code 605 gives no error; the abort path s uses this.
					if (!ignoreMissing)
					{
						error = new VRQ(message);
					}
				}
				else
				{
					error = new VRQ(IF.z(code, -1), message);
				}
			}
			return error;
		}

		public static System.Exception q(string response)
		{
			System.Exception error = r(response, false);
			return error;
		}

		/// <summary>
		/// Finished when $.code exists and is the text null or a value IF.z reads as 0. Example:
		/// "0" or "null" ends polling, while a response without $.code keeps the caller polling.
		/// </summary>
		public static bool L(string queryId, string response)
		{
			VG parser = new VG();
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			bool finished = false;
			if (parser.h("$.code"))
			{
				parser.x("$.code");
				string code = parser.j();
				if (IF.Uj(code, "null") || IF.z(code, 0) == 0)
				{
					finished = true;
				}
			}
			return finished;
		}

		/// <summary>
		/// Returns $.data.queryId only when $.data.getResultUrl is present, so p takes null to mean
		/// the results are complete.
		/// </summary>
		public static string e(VG parser)
		{
			string resultUrlPath = "$.data.getResultUrl";
			string queryId;
			if (parser.h(resultUrlPath))
			{
				parser.x("$.data.queryId");
				queryId = parser.j();
			}
			else
			{
				queryId = null;
			}
			return queryId;
		}

		/// <summary>
		/// Parses a raw response and returns $.data.queryId, or null when the field is absent.
		/// </summary>
		public static string L(string response)
		{
			VG parser = new VG();
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			string queryIdPath = "$.data.queryId";
			string queryId;
			if (parser.h(queryIdPath))
			{
				parser.x(queryIdPath);
				queryId = parser.j();
			}
			else
			{
				queryId = null;
			}
			return queryId;
		}

		/// <summary>
		/// Posts to queries/v1/abort-request, sending the SQL text and the query id as requestId,
		/// then logs the cancellation at level 2. Server errors are thrown except code 605, which
		/// is ignored.
		/// </summary>
		public static void s(string queryId, string sql, dG connection)
		{
			VWX settings = XBF.F();
			FY.U(settings, (LU)connection);
			VCR url = new VCR();
			string baseUrl = connection.XH("url");
			if (baseUrl[baseUrl.Length - 1] != '/')
			{
				baseUrl += "/";
			}
			url.AT(baseUrl).AT("queries/v1/abort-request").AT("?");
			url.AT("requestId=").AT(Guid.NewGuid().ToString());
			VCL body = new VCL();
			body.Add("sqlText");
			body.Add(IF.Ug(sql, false));
			body.Add("requestId");
			body.Add(queryId);
			string response = e(url.ToString(), a(body), connection);
			System.Exception error;
			if ((error = r(response, true)) != null)
			{
				throw error;
			}
			if (connection.fc() != null)
			{
				WQ log = connection.fc();
				log.YW(2, "Connection", IF.sf("[Connection: {0}] Query '{1}' has canceled.", new string[]
				{
					connection.U(),
					sql
				}));
			}
		}

		/// <summary>
		/// Builds one column descriptor per entry of $.data.rowtype, reading each field by its
		/// indexed path. Numeric and nullable fields are set only when the text is non-empty and
		/// not null, so absent values keep GdZ's own defaults. column.L(index, decimalAsInt) makes
		/// the final XWA, keeping response order.
		/// </summary>
		public static XWA[] h(VG parser, bool decimalAsInt)
		{
			parser.x("/json/data/rowtype/");
			int count = parser.D();
			XEA<XWA> columns = new XEA<XWA>();
			string pathFormat = "$.data.rowtype[{0}].{1}";
			for (int index = 0; index < count; index++)
			{
				GdZ column = new GdZ();
				string text;
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Name" }));
				column.b = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Database" }));
				column.N = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Schema" }));
				column.a = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Table" }));
				column.e = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Collation" }));
				column.daq = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "ByteLength" }));
				text = parser.j();
				if (!IF.Uq(text) && !IF.Uj(text, "null"))
				{
					column.h = IF.z(text, 0);
				}
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Scale" }));
				text = parser.j();
				if (!IF.Uq(text) && !IF.Uj(text, "null"))
				{
					column.R = IF.z(text, 0);
				}
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Precision" }));
				text = parser.j();
				if (!IF.Uq(text) && !IF.Uj(text, "null"))
				{
					column.W = IF.z(text, 0);
				}
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Type" }));
				column.q = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Nullable" }));
				text = parser.j();
				if (!IF.Uq(text) && !IF.Uj(text, "null"))
				{
					// Nullable defaults to true when the text cannot be read as a boolean.
					column.d = IF.Us(text, true);
				}
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "Length" }));
				text = parser.j();
				if (!IF.Uq(text) && !IF.Uj(text, "null"))
				{
					column.S = IF.z(text, 0);
				}
				columns.Add(column.L(index, decimalAsInt));
			}
			XWA[] result = columns.q();
			return result;
		}

		/// <summary>
		/// Lists result chunks from $.data.chunks with url, row count and sizes. Missing numbers
		/// read as 0, and each chunk's p equals its position. A response without chunks gives an
		/// empty list.
		/// </summary>
		public static XEA<GdR> s(VG parser)
		{
			if (!parser.h("/json/data/chunks"))
			{
				return new XEA<GdR>();
			}
			parser.x("/json/data/chunks");
			int count = parser.D();
			XEA<GdR> chunks = new XEA<GdR>();
			string pathFormat = "$.data.chunks[{0}].{1}";
			for (int index = 0; index < count; index++)
			{
				GdR chunk = new GdR(index);
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "url" }));
				chunk.o = parser.j();
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "rowCount" }));
				chunk.x = IF.z(parser.j(), 0);
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "compressedSize" }));
				chunk.R = IF.z(parser.j(), 0);
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "uncompressedSize" }));
				chunk.m = IF.z(parser.j(), 0);
				chunk.p = index;
				chunks.Add(chunk);
			}
			return chunks;
		}

		/// <summary>
		/// Collects $.data.chunkHeaders into a name/value map; an absent object gives an empty map.
		/// </summary>
		public static VBG<string, string> y(VG parser)
		{
			if (!parser.h("/json/data/chunkHeaders"))
			{
				return new VBG<string, string>();
			}
			parser.x("/json/data/chunkHeaders");
			int count = parser.D();
			VBG<string, string> headers = new VBG<string, string>();
			for (int index = 0; index < count; index++)
			{
				// The parent is selected again on every pass because reading a value moves the
				// parser to the child path.
				parser.x("/json/data/chunkHeaders");
				string name = parser.a(index);
				parser.x("/json/data/chunkHeaders/" + name);
				string value = parser.j();
				headers.cu(name, value);
			}
			return headers;
		}

		/// <summary>
		/// Maps a column type name, normalized by IF.UO, to a numeric type code. Branches are
		/// tested in order and the first match wins; an unmatched name keeps the default 16.
		/// </summary>
		public static int k(string typeName, int precision, int scale, bool decimalAsInt)
		{
			typeName = IF.UO(typeName);
			int dataType = 16;
			if (IF.UT(typeName, "NUMBER") || IF.UT(typeName, "NUMERIC") || IF.UT(typeName, "DECIMAL") || IF.Uj(typeName, "FIXED"))
			{
				// Only scale 0 with decimalAsInt picks a narrower code by precision. Example:
				// precision 3 gives 10, 10 gives 12, and 19 falls through to 7; any non-zero scale
				// also gives 7.
				if (scale == 0 && decimalAsInt)
				{
					if (precision <= 2)
					{
						dataType = 2;
					}
					else if (precision <= 4)
					{
						dataType = 10;
					}
					else if (precision <= 9)
					{
						dataType = 11;
					}
					else if (precision <= 18)
					{
						dataType = 12;
					}
					else
					{
						dataType = 7;
					}
				}
				else
				{
					dataType = 7;
				}
			}
			else if (IF.UT(typeName, "INT") || IF.UT(typeName, "INTEGER"))
			{
				dataType = 11;
			}
			else if (IF.UT(typeName, "BIGINT"))
			{
				dataType = 12;
			}
			else if (IF.UT(typeName, "SMALLINT"))
			{
				dataType = 10;
			}
			else if (IF.z(typeName, "FLOAT", true) || IF.z(typeName, "DOUBLE", true) || IF.Uj(typeName, "REAL"))
			{
				dataType = 8;
			}
			else if (IF.UT(typeName, "VARCHAR") || IF.UT(typeName, "STRING") || IF.UT(typeName, "TEXT"))
			{
				dataType = 16;
			}
			else if (IF.UT(typeName, "CHAR") || IF.UT(typeName, "CHARACTER"))
			{
				dataType = 16;
			}
			else if (IF.UT(typeName, "BINARY"))
			{
				dataType = 1;
			}
			else if (IF.UT(typeName, "VARBINARY"))
			{
				dataType = 1;
			}
			else if (IF.UT(typeName, "BOOLEAN"))
			{
				dataType = 3;
			}
			else if (IF.UT(typeName, "DATE"))
			{
				dataType = 5;
			}
			else if (IF.UT(typeName, "TIME"))
			{
				dataType = 17;
			}
			else if (IF.UT(typeName, "TIMESTAMP") || IF.UT(typeName, "DATETIME") || IF.UT(typeName, "TIMESTAMP_TZ") || IF.UT(typeName, "TIMESTAMP_LTZ") || IF.UT(typeName, "TIMESTAMP_NTZ"))
			{
				dataType = 6;
			}
			else if (IF.UT(typeName, "OBJECT") || IF.UT(typeName, "VARIANT") || IF.UT(typeName, "ARRAY"))
			{
				dataType = 16;
			}
			int result = dataType;
			return result;
		}

		/// <summary>
		/// Only the exact name timestamp is replaced by the mapping; every other name comes back
		/// unchanged.
		/// </summary>
		public static string p(string typeName, string timestampMapping)
		{
			string result;
			if (IF.Uj(typeName, "timestamp"))
			{
				result = timestampMapping;
			}
			else
			{
				result = typeName;
			}
			return result;
		}

		/// <summary>
		/// Reverse of k for sending values: every fixed-point code gives FIXED, 8 and 15 give REAL,
		/// and unknown codes give TEXT. Example: BIGINT maps to 12 in k, and 12 maps back to FIXED.
		/// </summary>
		public static string z(int dataType, string timestampMapping)
		{
			string typeName = null;
			switch (dataType)
			{
			case 16:
				typeName = "TEXT";
				break;
			case 2:
			case 7:
			case 10:
			case 11:
			case 12:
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
				typeName = "DATE";
				break;
			case 17:
				typeName = "TIME";
				break;
			// Code 6 takes the session's timestamp mapping, except that TIMESTAMP_TZ is sent as
			// TEXT.
			case 6:
				if (IF.Uj(timestampMapping, "TIMESTAMP_TZ"))
				{
					typeName = "TEXT";
				}
				else
				{
					typeName = timestampMapping;
				}
				break;
			case 1:
				typeName = "BINARY";
				break;
			default:
				typeName = "TEXT";
				break;
			}
			string result = typeName;
			return result;
		}

		/// <summary>
		/// Builds an ALTER SESSION statement; name and value are inserted exactly as given, so any
		/// quoting the value needs must already be in it.
		/// </summary>
		public static string jO(string name, string value)
		{
			VCR sql = new VCR();
			sql.AT("ALTER SESSION SET ").AT(name).AT(" = ")
				.AT(value);
			string result = sql.ToString();
			return result;
		}

		/// <summary>
		/// Reads one session parameter with SHOW PARAMETERS and returns column index 1 of the first
		/// row as text, or an empty string when no row comes back. It always runs through j, so it
		/// uses the polling path.
		/// </summary>
		public static string jj(string name, dG connection)
		{
			VCR sql = new VCR();
			// Backslashes are doubled first and single quotes second, so the backslashes added for
			// quotes are not doubled again.
			string quotedName = name == null ? name : name.Replace("\\", "\\\\").Replace("'", "''");
			sql.AT("SHOW PARAMETERS LIKE '").AT(quotedName).AT("' IN SESSION");
			BT reader = j(sql.ToString(), connection);
			string value;
			if (reader.Xu())
			{
				value = (string)reader.mB(1, 16);
			}
			else
			{
				value = "";
			}
			return value;
		}

		/// <summary>
		/// Formats a bound value as text by type name: a null value returns settings.d; date and
		/// time values accept AT or parseable strings; binary accepts byte[] or a VFW stream;
		/// booleans are normalized. Any other type uses value.w() unchanged. Unsupported raw types
		/// for date/time or binary throw Ad.
		/// </summary>
		public static string x(string typeName, string format, XsV value, GTE settings)
		{
			object raw = value.y();
			string result;
			if (raw == null)
			{
				result = settings.d;
			}
			else if (IF.Uj(typeName, "time") || IF.Uj(typeName, "date") || IF.Uj(typeName, "timestamp") || IF.Uj(typeName, "timestamp_ltz") || IF.Uj(typeName, "timestamp_ntz") || IF.Uj(typeName, "timestamp_tz"))
			{
				if (raw is AT)
				{
					result = ((AT)raw).mE(format);
				}
				else if (raw is string)
				{
					result = AT.L((string)raw).mE(format);
				}
				else
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = typeName;
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (IF.Uj(typeName, "binary"))
			{
				if (raw is byte[])
				{
					byte[] bytes = (byte[])raw;
					result = IF.sp(IF.sj(bytes, false), "ISO8859-1");
				}
				else if (raw is VFW)
				{
					VFW stream = (VFW)raw;
					int read;
					byte[] buffer = new byte[1024];
					Um collected = new Um();
					// The stream is read in 1024-byte blocks until y returns 0 or less, and all
					// blocks are joined before encoding.
					while ((read = stream.y(buffer, 0, buffer.Length)) > 0)
					{
						collected.U(buffer, 0, read);
					}
					result = IF.sp(IF.sj(collected.U(), false), "ISO8859-1");
				}
				else
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = typeName;
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (IF.Uj(typeName, "boolean") || IF.Uj(typeName, "bool"))
			{
				// IF.UU reads the text with default false, so unreadable input becomes false
				// before IF.Uf formats it.
				result = IF.Uf(IF.UU(value.w(), false));
			}
			else
			{
				result = value.w();
			}
			return result;
		}

		/// <summary>
		/// Like x but chooses the conversion by numeric type code, converts date/time through jS,
		/// and escapes the final text with b. A null value or raw value returns null without
		/// escaping.
		/// </summary>
		public static string y(int dataType, XsV value, dG connection)
		{
			string result = null;
			if (value == null || value.y() == null)
			{
				return result;
			}
			object raw = value.y();
			// 17, 5 and 6 use jS with time, date or the client timestamp mapping. An empty result,
			// including a raw value that is neither AT nor string, throws Ad.
			if (dataType == 17 || dataType == 5 || dataType == 6)
			{
				string typeName = null;
				if (dataType == 17)
				{
					typeName = "time";
				}
				else if (dataType == 5)
				{
					typeName = "date";
				}
				else if (dataType == 6)
				{
					typeName = connection.XH("_persist_client_timestamp_mapping");
				}
				if (raw is AT)
				{
					result = jS((AT)raw, typeName);
				}
				else if (raw is string)
				{
					raw = AT.L((string)raw);
					result = jS((AT)raw, typeName);
				}
				if (IF.Uq(result))
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = typeName;
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (dataType == 1)
			{
				if (raw is byte[])
				{
					byte[] bytes = (byte[])raw;
					result = IF.sp(IF.sj(bytes, false), "ISO8859-1");
				}
				else if (raw is VFW)
				{
					VFW stream = (VFW)raw;
					int read;
					byte[] buffer = new byte[1024];
					Um collected = new Um();
					while ((read = stream.y(buffer, 0, buffer.Length)) > 0)
					{
						collected.U(buffer, 0, read);
					}
					result = IF.sp(IF.sj(collected.U(), false), "ISO8859-1");
				}
				else
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = string.Concat(dataType);
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (dataType == 3)
			{
				result = IF.Uf(IF.UU(value.w(), false));
			}
			else
			{
				result = value.w();
			}
			result = b(result);
			return result;
		}

		/// <summary>
		/// Same conversion keyed by type name. timestamp_ltz and timestamp_ntz use the connection's
		/// client timestamp mapping in jS, while timestamp_tz values are formatted directly or
		/// passed through as strings and never throw.
		/// </summary>
		public static string b(string typeName, XsV value, dG connection)
		{
			string result = null;
			if (value == null || value.y() == null)
			{
				return result;
			}
			object raw = value.y();
			if (IF.Uj(typeName, "time") || IF.Uj(typeName, "date") || IF.Uj(typeName, "timestamp"))
			{
				if (raw is AT)
				{
					result = jS((AT)raw, typeName);
				}
				else if (raw is string)
				{
					raw = AT.L((string)raw);
					result = jS((AT)raw, typeName);
				}
				if (IF.Uq(result))
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = typeName;
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (IF.Uj(typeName, "timestamp_ltz") || IF.Uj(typeName, "timestamp_ntz"))
			{
				typeName = connection.XH("_persist_client_timestamp_mapping");
				if (raw is AT)
				{
					result = jS((AT)raw, typeName);
				}
				else if (raw is string)
				{
					raw = AT.L((string)raw);
					result = jS((AT)raw, typeName);
				}
				if (IF.Uq(result))
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = typeName;
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (IF.Uj(typeName, "timestamp_tz"))
			{
				if (raw is AT)
				{
					string format = connection.XH("");
					result = ((AT)raw).mE(format);
				}
				else if (raw is string)
				{
					result = (string)raw;
				}
			}
			else if (IF.Uj(typeName, "binary"))
			{
				if (raw is byte[])
				{
					byte[] bytes = (byte[])raw;
					result = IF.sp(IF.sj(bytes, false), "ISO8859-1");
				}
				else if (raw is VFW)
				{
					VFW stream = (VFW)raw;
					int read;
					byte[] buffer = new byte[1024];
					Um collected = new Um();
					while ((read = stream.y(buffer, 0, buffer.Length)) > 0)
					{
						collected.U(buffer, 0, read);
					}
					result = IF.sp(IF.sj(collected.U(), false), "ISO8859-1");
				}
				else
				{
					string[] args = new string[2];
					args[0] = raw.ToString();
					args[1] = typeName;
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", args));
				}
			}
			else if (IF.Uj(typeName, "boolean") || IF.Uj(typeName, "bool"))
			{
				result = IF.Uf(IF.UU(value.w(), false));
			}
			else
			{
				result = value.w();
			}
			result = b(result);
			return result;
		}

		public static string b(string text)
		{
			if (IF.Uq(text))
			{
				return "";
			}
			VCR escaped = new VCR();
			char current = '\0';
			char previous;
			for (int index = 0; index < text.Length; index++)
			{
				previous = current;
				current = text[index];
				switch (current)
				{
				case '"':
				case '\\':
					escaped.AT('\\').AT(current);
					break;
				case '/':
					// A slash is escaped only right after '<', so "</" becomes "<\/" while other
					// slashes stay as they are.
					if (previous == '<')
					{
						escaped.AT('\\');
					}
					escaped.AT(current);
					break;
				case '\b':
					escaped.AT("\\b");
					break;
				case '\t':
					escaped.AT("\\t");
					break;
				case '\n':
					escaped.AT("\\n");
					break;
				case '\f':
					escaped.AT("\\f");
					break;
				case '\r':
					escaped.AT("\\r");
					break;
				default:
					// Printable means at least a space and outside 128–159 and 8192–8447; anything
					// else is escaped.
					bool printable = current >= ' ' && (current < 128 || current >= 160) && (current < 8192 || current >= 8448);
					if (!printable)
					{
						// Prefixing "000" and keeping the last four characters pads the hex to
						// four digits, for example "1" becomes "0001".
						string hex = "000" + IF.Ue((long)current, 4, false);
						escaped.AT("\\u").AT(VCm.t(hex, hex.Length - 4));
					}
					else
					{
						escaped.AT(current);
					}
					break;
				}
			}
			string result = escaped.ToString();
			return result;
		}

		/// <summary>
		/// Converts an AT value to the number text sent for a bind: time gives time-of-day scaled
		/// by W, date gives millis plus the local offset, and timestamps give (ticks − dap) × 100
		/// as a decimal. Any other type name throws Ad.
		/// </summary>
		public static string jS(AT value, string typeName)
		{
			string result;
			if (IF.Uj(typeName, "time"))
			{
				// The time zone is looked up on first use and cached in a static field for later
				// calls.
				if (localTimeZone == null)
				{
					localTimeZone = TimeZone.CurrentTimeZone;
				}
				long millis = value.XR();
				// The base offset comes from the current moment; the daylight delta for the
				// value's year is added only when the value's own date falls in daylight time.
				long offset = (long)DateTimeOffset.Now.Offset.TotalMilliseconds;
				if (localTimeZone.IsDaylightSavingTime(value.XU()))
				{
					offset += (long)localTimeZone.GetDaylightChanges(value.XU().Year).Delta.TotalMilliseconds;
				}
				long total = millis + offset;
				// The double modulo keeps the result in [0, Y) even for negative totals: total −1
				// gives Y − 1.
				long timeOfDay = (total % Y + Y) % Y;
				long nanos = timeOfDay * W;
				result = IF.Ur(nanos);
			}
			else if (IF.Uj(typeName, "date"))
			{
				if (localTimeZone == null)
				{
					localTimeZone = TimeZone.CurrentTimeZone;
				}
				long millis = value.XR();
				long offset = (long)DateTimeOffset.Now.Offset.TotalMilliseconds;
				if (localTimeZone.IsDaylightSavingTime(value.XU()))
				{
					offset += (long)localTimeZone.GetDaylightChanges(value.XU().Year).Delta.TotalMilliseconds;
				}
				result = IF.Ur(millis + offset);
			}
			else if (IF.Uj(typeName, "timestamp_ltz"))
			{
				if (localTimeZone == null)
				{
					localTimeZone = TimeZone.CurrentTimeZone;
				}
				// ltz and tz use the mX() form of the value, while ntz uses the value's own q().
				long ticks = value.mX().q() - dap;
				result = IF.Ue(new decimal(ticks) * new decimal(100));
			}
			else if (IF.Uj(typeName, "timestamp_ntz"))
			{
				long ticks = value.q() - dap;
				result = IF.Ue(new decimal(ticks) * new decimal(100));
			}
			else if (IF.Uj(typeName, "timestamp_tz"))
			{
				long ticks = value.mX().q() - dap;
				result = IF.Ue(new decimal(ticks) * new decimal(100));
			}
			else
			{
				throw new Ad("CoreException", "Unknown data type " + typeName);
			}
			return result;
		}

		/// <summary>
		/// Builds a lookup string for a column in INFORMATION_SCHEMA of the given catalog through
		/// GLE.
		/// </summary>
		public static string g(string catalog, string table, string column)
		{
			GLE builder = new GLE();
			Xjm target = new Xjm(catalog, "INFORMATION_SCHEMA", table, column);
			string result = builder.jD(target);
			return result;
		}

		/// <summary>
		/// Asks monitoring/queries for queries with the given request_guid and returns the id of
		/// the first entry whose requestId matches the earlier attempt. It returns null when no
		/// entry matches and throws VRQ when the response has no queries list.
		/// </summary>
		private static string FindQueryIdByRequestGuid(string requestGuid, string requestId, dG connection)
		{
			VCR url = new VCR();
			url.AT(connection.XH("url"));
			if (url.w(url.F() - 1) == '/')
			{
				url.D(url.F() - 1, url.F());
			}
			url.AT("/monitoring/queries").AT("?").AT("request_guid=")
				.AT(requestGuid);
			string response = q(url.ToString(), null, connection);
			System.Exception error;
			if ((error = q(response)) != null)
			{
				throw error;
			}
			VG parser = new VG();
			parser.l("StringProcessingOptions=3");
			parser.s(response);
			parser.U(true);
			parser.l();
			if (!parser.h("$.data.queries"))
			{
				string message = "Failed to get the asynchronous query state. Query ID '{0}'.";
				string[] args = new string[1];
				args[0] = requestGuid;
				throw new VRQ(IF.sf(message, args));
			}
			string queryId = null;
			parser.x("$.data.queries");
			string pathFormat = "$.data.queries[{0}].{1}";
			int count = parser.D();
			for (int index = 0; index < count; index++)
			{
				parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "requestId" }));
				string entryRequestId = parser.j();
				if (!IF.Uq(connection.XH("")) || requestId.Equals(entryRequestId))
				{
					parser.x(IF.sf(pathFormat, new string[] { string.Concat(index), "id" }));
					queryId = parser.j();
					break;
				}
			}
			string result = queryId;
			return result;
		}

		/// <summary>
		/// GETs queries/{id}/result with a fresh requestId and throws any server error found in the
		/// response body.
		/// </summary>
		private static string FetchQueryResult(string queryId, dG connection)
		{
			VCR path = new VCR();
			path.AT("/queries/").AT(queryId).AT("/result");
			string response = g(D(connection, path.ToString()), connection);
			System.Exception error;
			if ((error = q(response)) != null)
			{
				throw error;
			}
			string result = response;
			return result;
		}

		/// <summary>
		/// Sends one prepared request, retrying transient failures with the same rules as L: IG
		/// detection, maxRetries + 1 sends, and a server-given delay. A new Vp is built on every
		/// attempt; the body is attached only for POST with non-empty text, gzip-compressed unless
		/// in test mode.
		/// </summary>
		private static string SendWithRetry(string method, GV request, string body, dG connection)
		{
			string response = null;
			System.Exception failure = null;
			bool testMode = I(connection);
			int delay = XBV.M(connection);
			int maxRetries = XBV.e(connection);
			int attempt = 0;
			while (true)
			{
				Vp content = new Vp(request);
				if (method.Equals("POST") && !IF.Uq(body))
				{
					if (testMode)
					{
						content.L(IF.nT(body));
					}
					else
					{
						content.L(GzipCompress(body));
					}
				}
				Gk client = new Gk();
				try
				{
					attempt++;
					// Only POST and GET are sent; any other method leaves response null.
					if (IF.Uj(method, "POST"))
					{
						response = client.h(content);
					}
					else if (IF.Uj(method, "GET"))
					{
						response = client.I(content);
					}
					failure = null;
				}
				catch (Ad ex)
				{
					IG retryable = (object)ex as IG;
					if (retryable == null && IF.nl(ex, typeof(IG)))
					{
						for (System.Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
						{
							retryable = (object)inner as IG;
							if (retryable != null)
							{
								break;
							}
						}
					}
					if (retryable == null)
					{
						throw;
					}
					if (attempt > maxRetries)
					{
						failure = (System.Exception)retryable;
						break;
					}
					if (retryable.v() > 0)
					{
						delay = retryable.v();
					}
					if (connection.fc() != null)
					{
						WQ log = connection.fc();
						log.YW(1, "Snowflake ", Ws.j("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
						{
							attempt,
							IF.nW((System.Exception)retryable)
						}));
					}
					System.Threading.Thread.Sleep(delay);
					continue;
				}
				catch (System.Exception ex)
				{
					failure = ex;
				}
				break;
			}
			if (failure != null)
			{
				throw failure;
			}
			string result = response;
			return result;
		}

		/// <summary>
		/// Logs the request body at level 3 only when a logger exists and connection.ap() is at
		/// least 3, masking password values first.
		/// </summary>
		private static void LogRequest(string body, dG connection)
		{
			WQ log = connection.fc();
			if (log != null && connection.ap() >= 3)
			{
				string masked = MaskPasswords(body);
				string[] args = new string[1];
				args[0] = connection.U();
				string source = IF.sf("[Connection: {0}]", args);
				args = new string[1];
				args[0] = masked;
				log.YW(3, source, IF.sf("\t[Request]\n\n{0}", args));
			}
		}

		/// <summary>
		/// Replaces every match of pattern l, case-insensitively, with the masked text in c; a new
		/// Regex is built on each call.
		/// </summary>
		private static string MaskPasswords(string text)
		{
			Regex pattern = new Regex(l, RegexOptions.IgnoreCase);
			string result = pattern.Replace(text, c);
			return result;
		}

		public static string x(string text)
		{
			VCR escaped = new VCR();
			for (int index = 0; index < text.Length; index++)
			{
				char current = text[index];
				bool printable = current >= ' ' && (current < 128 || current >= 160) && (current < 8192 || current >= 8448);
				if (!printable)
				{
					string hex = "000" + IF.Ue((long)current, 4, false);
					escaped.AT("\\u").AT(VCm.t(hex, hex.Length - 4));
				}
				else
				{
					escaped.AT(current);
				}
			}
			string result = escaped.ToString();
			return result;
		}

		/// <summary>
		/// Test mode is on when either HttpTestFile or GenerateHttpTestFile is non-empty; it turns
		/// off gzip and fixes the sequenceId in v.
		/// </summary>
		public static bool I(dG connection)
		{
			bool testMode = !IF.Uq(connection.XH("HttpTestFile")) || !IF.Uq(connection.XH("GenerateHttpTestFile"));
			return testMode;
		}

		/// <summary>
		/// Calls SR(true) and passes a comma-separated list of header names to GL; used on the POST
		/// paths.
		/// </summary>
		private static void ConfigureSensitiveHeaders(GV request)
		{
			request.SR(true);
			request.GL("AWS_KEY_ID,AWS_SECRET_KEY,AWS_TOKEN,AWS_ID,AWS_KEY,x-amz-security-token,AZURE_SAS_TOKEN");
		}

		/// <summary>
		/// Compresses the UTF text from IF.nT with hmp into an in-memory VCZ. D() is called after
		/// all input is written and before the bytes are read from output.
		/// </summary>
		private static byte[] GzipCompress(string text)
		{
			hmp compressor = new hmp();
			byte[] input = IF.nT(text);
			VCZ output = new VCZ();
			compressor.k(4);
			compressor.g(0);
			compressor.y(output);
			compressor.a(input, 0, input.Length);
			compressor.D();
			byte[] result = output.U();
			return result;
		}

		/// <summary>
		/// Shared by all threads and connections and changed only through Interlocked.Increment in
		/// q.
		/// </summary>
		private static long sequenceCounter = 0L;
		private static TimeZone localTimeZone = null;
		/// <summary>
		/// c is the replacement text and l the case-insensitive pattern used by MaskPasswords.
		/// </summary>
		protected internal static string c = "\"PASSWORD\": \"******\"";
		protected internal static string l = "\"{1}PASSWORD\"{1}\\s*:{1}\\s*\"{1}.+\"{1}(?=\\s*[,}])";
		/// <summary>
		/// Y is the modulus and W the multiplier in jS's time branch.
		/// </summary>
		protected internal static readonly long Y = 86400000L;
		protected internal static readonly long K = 10000L;
		protected internal static readonly long W = 1000000L;
		protected internal static readonly long J = W * 1000L;
		/// <summary>
		/// Subtracted from tick counts in jS before they are multiplied by 100.
		/// </summary>
		protected internal static readonly long dap = 621355968000000000L;
	}
}
