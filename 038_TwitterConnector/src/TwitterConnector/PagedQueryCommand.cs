/*
 * Runs a paged query in two calls: Execute reserves a page slot and a per-operation semaphore,
 * resolves what to run and opens a RequestReader, and ExecuteAndFetch then drains that reader and
 * gives back the slot and semaphore. What runs is the cached operation if one is registered,
 * otherwise the query ID itself, a file or a named script. Static dictionaries keyed by the
 * "_userconnection" property share the semaphores and slot pools among all instances, so at most
 * five pages per connection and operation are open at once.
 */
using System;
using System.Threading;

namespace TwitterConnector {
	/// <summary> Implementation of the request for paged queries.
	/// </summary>
	internal sealed class PagedQueryCommand : CommandBase2 {
		/// <summary>
		/// Given to the lookup and script paths, and also attached to the reader when it implements
		/// IResultCallback.
		/// </summary>
		private IResultHandler handler;
		/// <summary>
		/// Stays null when no file or script is found, in which case ExecuteAndFetch returns an
		/// empty list.
		/// </summary>
		private RequestReader reader;
		private string operationName;
		/// <summary>
		/// Index written to the "iterator@key" header; ReleasePage must get this same value to free
		/// the right slot.
		/// </summary>
		private int slot;

		public PagedQueryCommand(CommandHost host, ConnectionBase logger, QueryStatement statement, ScriptCatalog resolver, MetadataCommand query, ParameterList parameters, int behavior, object queryId, int method, ExecutionMode mode, ConnectionPropertySet headers, IResultHandler handler) : base(host, logger, statement, resolver, query, parameters, behavior, queryId, method, mode, headers) {
			this.handler = handler;
			// Part of the semaphore key, so every command built without a query shares one
			// semaphore per connection under the name "".
			if ((query != null)) {
				operationName = query.R();
			} else {
				operationName = "";
			}
		}
		/// <summary> Executes the cached operation if it exists; otherwise
		/// executes the directly specified query.
		/// </summary>
		public override void Execute() {
				// The slot is reserved before the rest of the setup, because AcquirePage writes it
				// into Headers. If a later step throws, the slot is released before rethrowing.
				if ((Headers == null))
					Headers = new ConnectionPropertySet();
				slot = AcquirePage(Logger, operationName, Headers);
				try {
				// Cached has to be set before the branch below picks between the cached operation
				// and the other paths.
				this.ResolveCached();
				CommandTextInfo text = Query == null ? null : Query.E();
				// No ResultSet is passed, because rows come from the reader rather than from the
				// context.
				Prepare(Query, Parameters, text, Behavior, Headers, this.Method, null);
				if (Cached != null) {
					this.reader = this.ExecuteLookup(Cached, Headers, handler);
				} else {
					string queryText = (string) QueryId;
					// For the default mode, or when StringUtil.g accepts the ID, the ID string
					// itself goes to the lookup instead of being resolved to a file or script.
					if (Mode == default(ExecutionMode) || StringUtil.g(queryText)) {
						this.reader = this.ExecuteLookup(queryText, Headers, handler);
					} else {
						string location = Logger.ResolveFilePath(Logger.GetLocationForSchema(), false);
						string scriptName = StringUtil.X(this.Context.v(), queryText);
						string tableName = StringUtil.R(this.Context.v(), queryText);
						string path = StringUtil.h(location, scriptName);
						// A path that StringUtil.g accepts is run as a file; otherwise the script
						// name is looked up in the Resolver.
						if (StringUtil.g(path)) {
							this.reader = this.ExecuteDirect(path, Headers);
						} else {
							string script = this.Resolver.GetScript(scriptName);
							// With no script, a level 2 trace is written and Execute returns with
							// no reader; the slot stays held until ExecuteAndFetch's finally
							// releases it.
							if (StringUtil.Pl(script)) {
								string objectName = tableName;
								string schema = Logger.GetSchemaSetting();
								if ((schema != null) && (schema.Length > 0))
									objectName = schema + "." + objectName;
								Logger.WriteTrace(MessageFormatter.E("Invalid object name '{0}'.", objectName), 2);
								return;
							} else {
								this.reader = this.ExecuteScript(script, scriptName, location, Headers, handler);
							}
						}
					}
				}
				// The reader is configured once here, before any fetch reads from it.
				if (this.reader != null) {
					this.reader.m(ZQ.q);
					this.reader.U(-1);
					if ((handler is IResultCallback)) {
						this.reader.h((IResultCallback) handler);
					}
				}
				} catch {
					ReleasePage(Logger, operationName, slot);
					throw;
				}
		}

		/// <summary> Returns all result sets created for this request.
		/// </summary>
		/// <returns> the result sets for this request.
		/// </returns>
		public override List2<IInfoRow> ExecuteAndFetch() {
				try {
					List2<IInfoRow> rows = new List2<IInfoRow>();
					if ((this.reader == null))
						return rows;
					// Rows are pulled one at a time while reader.f() is false and reader.X(-1)
					// succeeds.
					while (!this.reader.f() && this.reader.X(-1)) {
						rows.Add(this.reader.U());
					}
					return rows;
				} finally {
					// Runs after a normal drain, an empty result or an exception, making this the
					// release that pairs with a successful Execute.
					ReleasePage(Logger, operationName, slot);
				}
			}


		/// <summary> Executes a query stored in a file.
		/// </summary>
		/// <param name="path">the file of the query to execute
		/// </param>
		private RequestReader ExecuteDirect(string path, ConnectionPropertySet headers) {
				ConnectionWrapper connection = (ConnectionWrapper) (object) this.Context.v();
				RequestContext requestContext = connection.X();
				Request request = new Request(path);
				requestContext.cW().h = true;
				requestContext.cW().P = Logger.GetLocation();
				request.a();

				// Unlike the lookup and script paths, no result handler is passed here.
				RequestReader result = RequestReader.P(connection, request, null, headers, null, true);
				return result;
			}

		/// <summary> Executes a lookup-type query.
		/// </summary>
		/// <param name="lookup">    object corresponding to the lookup info
		/// </param>
		/// <returns> the result of the query
		/// </returns>
		private RequestReader ExecuteLookup(object lookup, ConnectionPropertySet headers, IResultHandler resultHandler) {
				ConnectionWrapper connection = (ConnectionWrapper) (object) this.Context.v();
				// The lookup object is either the cached CommandBase or the raw query ID string.
				RequestReader result = RequestReader.P(connection, lookup, null, headers, resultHandler, true);
				return result;
			}


		/// <summary> Executes a script.
		/// </summary>
		/// <param name="script">the script to execute
		/// </param>
		private RequestReader ExecuteScript(string script, string scriptName, string location, ConnectionPropertySet headers, IResultHandler resultHandler) {
				ConnectionWrapper connection = (ConnectionWrapper) (object) this.Context.v();
				RequestContext requestContext = connection.X();
				// The request gets no path; the script text, name and location are given to it
				// through E.
				Request request = new Request((string) null);
				requestContext.cW().h = true;
				requestContext.cW().P = Logger.GetLocation();
				request.E(location, scriptName, script, null, null);
				RequestReader result = RequestReader.P(connection, request, null, headers, resultHandler, true);
				return result;
			}

		/// <summary> Reserves a page slot and waits for the operation's semaphore.
		/// </summary>
		/// <returns> the reserved page slot.
		/// </returns>
		private static int AcquirePage(ConnectionSettings settings, string operationName, ConnectionPropertySet headers) {
				// Example keys: connection "c1" and operation "Users" give semaphore key
				// "c1:Users", and slot 3 gives held key "c1:3".
				int slot = 0;
				Semaphore semaphore = null;
				string connectionKey = settings.GetStringProperty("_userconnection");
				SlotPool pool;
				// An empty or missing connection key throws before any slot or semaphore is taken.
				if (StringUtil.Pl(connectionKey)) {
					throw new ConnectionException("rsb:pageresult:acquire page", "Unknown connection.  Shouldn't happen!");
				}
				lock (semaphores) {
					if (!semaphores.ContainsKey((object) (connectionKey + ":" + operationName))) {
						// A new operation starts with five free permits out of five.
						semaphore = new Semaphore(5, 5);
						semaphores.j(connectionKey + ":" + operationName, semaphore);
					} else {
						semaphore = semaphores.Y(connectionKey + ":" + operationName);
					}
				}
				lock (pools) {
					pool = null;
					if (!pools.ContainsKey((object) connectionKey)) {
						// Each connection has one pool of five slots, shared by all of its
						// operations.
						pool = new SlotPool(5);
						pools.j(connectionKey, pool);
					} else {
						pool = pools.Y(connectionKey);
					}
				}
				// The slot is taken and put in the header before the semaphore wait, so a failed
				// wait must give it back.
				slot = pool.Acquire();
				headers.l("iterator@key", slot.ToString());
				try {
					// Waits at most 120000 ms; the "Timeout." exception thrown inside the try is
					// caught by the handler below, so callers get "semaphore acquire failed." in
					// both cases.
					if (!semaphore.WaitOne(120000)) {
						throw new ConnectionException("rsb:iterator", "Timeout.");
					}
				} catch (Exception) {
					pool.Release(slot);
					throw new ConnectionException("rsb:iterator", "semaphore acquire failed.");
				}
				lock (heldSemaphores) {
					// Lets ReleasePage find the semaphore from the connection and slot alone.
					heldSemaphores.j(connectionKey + ":" + slot, semaphore);
				}
				return slot;
			}

		/// <summary> Frees the page slot and the operation's semaphore.
		/// </summary>
		private static void ReleasePage(ConnectionSettings settings, string operationName, int slot) {
				// Each step is skipped when its entry is missing, so the semaphore is released
				// only if the connection:slot entry was still recorded.
				Semaphore semaphore = null;
				string connectionKey = settings.GetStringProperty("_userconnection");
				SlotPool pool;
				lock (heldSemaphores) {
					if (heldSemaphores.ContainsKey((object) (connectionKey + ":" + slot))) {
						semaphore = heldSemaphores.Y(connectionKey + ":" + slot);
						heldSemaphores.S(connectionKey + ":" + slot);
					}
				}
				lock (pools) {
					if (pools.ContainsKey((object) connectionKey)) {
						pool = pools.Y(connectionKey);
						pool.Release(slot);
					}
				}
				if (semaphore != null)
					semaphore.Release(1);
			}

		/// <summary>
		/// Drops every semaphore whose key starts with "connectionKey:"; semaphores already
		/// recorded as held are still released through heldSemaphores.
		/// </summary>
		public static void ClearSemaphores(ConnectionSettings settings) {
				string connectionKey;
				IEnumeratorWrapper keys;
				string key;
				lock (semaphores) {
					connectionKey = settings.GetStringProperty("_userconnection");
					for (keys = semaphores.g(); keys.CM(); ) {
						key = (string) keys.Cq();
						if (key.StartsWith(connectionKey + ":")) {
							semaphores.S(key);
						}
					}
				}
			}

		/// <summary>
		/// The next AcquirePage for this operation creates a new semaphore with five free permits.
		/// </summary>
		public static void RemoveSemaphore(ConnectionSettings settings, string operationName) {
				string connectionKey;
				lock (semaphores) {
					connectionKey = settings.GetStringProperty("_userconnection");
					if (semaphores.ContainsKey((object) (connectionKey + ":" + operationName))) {
						semaphores.S(connectionKey + ":" + operationName);
					}
				}
			}

		private static Dictionary2<string, SlotPool> pools = new Dictionary2<string, SlotPool>();
		private static Dictionary2<string, Semaphore> semaphores = new Dictionary2<string, Semaphore>();
		private static Dictionary2<string, Semaphore> heldSemaphores = new Dictionary2<string, Semaphore>();
	}
}
