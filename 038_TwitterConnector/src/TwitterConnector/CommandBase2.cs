namespace TwitterConnector {
	/// <summary> Implementation of the request that allows multiple statements to be executed in the same request.
	/// </summary>
	internal abstract class CommandBase2 : IExecutable {
		protected internal CommandHost Context;
		protected internal ScriptCatalog Resolver;
		protected internal QueryStatement Connection;
		protected internal ConnectionBase Logger;
		protected internal object QueryId;
		protected internal int Behavior;
		protected internal MetadataCommand Query;
		protected internal ConnectionPropertySet Headers;
		protected internal ParameterList Parameters;
		internal CommandBase Cached;
		protected internal int Method;
		protected internal ExecutionMode Mode;

		public abstract void Execute();

		public abstract List2<IInfoRow> ExecuteAndFetch();

		public CommandBase2(CommandHost host, ConnectionBase logger, QueryStatement statement, ScriptCatalog resolver, MetadataCommand query, ParameterList parameters, int behavior, object queryId, int method, ExecutionMode mode, ConnectionPropertySet headers) {
			Context = host;
			Logger = logger;
			Connection = statement;
			this.Resolver = resolver;
			Query = query;
			Parameters = parameters;
			Behavior = behavior;
			QueryId = queryId;
			this.Method = method;
			Mode = mode;
			Headers = headers;
		}
		/// <summary> Returns the connection that has been used to execute the request.
		/// </summary>
		/// <returns> the connection that has been used to execute the request
		/// </returns>
		public ConnectionBase GetLogger() {

				ConnectionBase connection = Logger;
				return connection;
			
		}

		/// <summary> Looks up the cached operation registered for the query ID.
		/// </summary>
		protected internal void ResolveCached() {
			// If there is an existing plan...
				Cached = null;
				if (TwitterOperationRegistry.ResultTypes != null && TwitterOperationRegistry.ResultTypes.ContainsKey(QueryId)) {
					// QueryId must be a string here, or the cast throws.
					Cached = (CommandBase) NQG.X(TwitterOperationRegistry.ResultTypes.Y((string) QueryId));
				}
			}

		/// <summary> 
		/// Binds the request to the context and sets the HTTP method header.
		/// </summary>
		protected internal void Prepare(MetadataCommand query, ParameterList parameters, CommandTextInfo text,  int behavior, ConnectionPropertySet headers, int method, ResultSet results) {
				BindContext(Logger, text, parameters, behavior, query==null ? "" : query.R());
				if (results != null) {
					Context.W(results);
				}
			
			// Only methods 0 to 4 set the method header. Any other value leaves the headers as the
			// caller passed them. headers must not be null.
			int selected = method;
			switch (selected) {
				case 0:
					headers.l("@x-http-method", "GET");
					
					break;
				case 1:
					headers.l("@x-http-method", "POST");
					
					break;
				case 2:
					headers.l("@x-http-method", "MERGE");
					
					break;
				case 3:
					headers.l("@x-http-method", "DELETE");
					
					break;
				case 4:
					headers.l("@x-http-method", "GETDELETED");
					
					break;
				default:
					break;
				
			}
			// Headers are handed to the context only after the method header is set.
			Context.Y(headers);
			
		}

		/// <summary> Stores the query details in the request context.
		/// </summary>
		/// <param name="connection"> the current connection
		/// </param>
		/// <param name="text">      the query to execute
		/// </param>
		private void BindContext(ConnectionBase connection, CommandTextInfo text,  ParameterList parameters, int behavior, string queryId) {

				((ConnectionWrapper) (object) Context.v()).X().H.c = true;
				((ConnectionWrapper) (object) Context.v()).X().H.w = true;
				// These names are the keys under which the query details are stored in the
				// context, so they must stay in step with whatever reads them.
				Context.v().Ae("query", text);
				Context.v().Ae("parameters", parameters);
				Context.v().Ae("behavior", (object)behavior);
				Context.v().Ae("connection", connection);
				Context.v().Ae("queryid", queryId);
				RequestPart[] parts = new RequestPart[2];
				parts[0]= new ConnectionPart(connection);
				parts[1]= new QueryPart(text, parameters, behavior);
				Context.h(parts);
				// The statement is stored only when one exists, so readers of the context must
				// handle its absence.
				if ((object) Connection != null) {
					Context.v().Ae("statement", Connection);
				}
			
		}
		}
}
