namespace TwitterConnector {
	/// <summary> Implementation of the request for standard queries.
	/// </summary>
	internal sealed class QueryCommand : CommandBase2 {
		private ResultSet results;

		public QueryCommand(CommandHost host, ConnectionBase logger, QueryStatement statement, ScriptCatalog resolver, MetadataCommand query, ParameterList parameters, int behavior, object queryId, int method, ExecutionMode mode, ConnectionPropertySet headers) : base(host, logger, statement, resolver, query, parameters, behavior, queryId, method, mode, headers) { }
		/// <summary> Executes the cached operation if it exists; otherwise
		/// executes the directly specified query.
		/// </summary>
		public override void Execute() {
			this.ResolveCached();
			CommandTextInfo text;
			string location, scriptName, tableName, path, script, objectName, schema;
			if ((Headers == null))
				Headers = new ConnectionPropertySet();
			// Recreated on every Execute, so ExecuteAndFetch returns only the results of the
			// latest run. ExecuteAndFetch must therefore follow Execute.
			results = new ResultSet();
			text = Query == null ? null : Query.E();
			Prepare(Query, Parameters, text, Behavior, Headers, this.Method, results);
			// Check to see if we have a plan...
			if (Cached != null) {
				// Try the plan.
				Context.E(Cached);
			} else {
				// Fallback order: the cached plan, then a query file at the resolved path, then a
				// named script. If none applies, only a trace message is written and no exception
				// is raised.
				location = Logger.ResolveFilePath(Logger.GetLocationForSchema(), false);
				scriptName = StringUtil.X(Context.v(), (string) QueryId);
				tableName = StringUtil.R(Context.v(), (string) QueryId);
				path = StringUtil.h(location, scriptName);
				if (StringUtil.g(path)) {
					ExecuteDirect(path);
				} else {
					script = this.Resolver.GetScript(scriptName);
					if (StringUtil.Pl(script)) {
						objectName = tableName;
						schema = Logger.GetSchemaSetting();
						// The schema prefix is added only to the traced name, for example "dbo"
						// and "Users" give "dbo.Users".
						if ((schema != null) && (schema.Length > 0))
							objectName = schema + "." + objectName;
						{
							Logger.WriteTrace(MessageFormatter.E("Invalid object name '{0}'.", objectName), 2);
						}
					} else {
						ExecuteScript(script, scriptName, location);
					}
				}
			}
		}

		/// <summary> Returns all result sets created for this request.
		/// </summary>
		/// <returns> the result sets for this request.
		/// </returns>
		public override List2<IInfoRow> ExecuteAndFetch() {
				List2<IInfoRow> rows = results.i();
				// Callers always get a list, never null.
				if (rows == null) {
					return new List2<IInfoRow>();
				}
				return rows;
			
		}


		/// <summary> Executes a query stored in a file.
		/// </summary>
		/// <param name="path">the file of the query to execute
		/// </param>
		private void ExecuteDirect(string path) {
				OperationContext context = Context.v();
				((ConnectionWrapper) (object) context).Bk(path);
			
		}

		/// <summary> Executes a script.
		/// </summary>
		/// <param name="script"> the script to execute
		/// </param>
		/// <param name="scriptName">the name of the script
		/// </param>
		/// <param name="location">the location the script runs in
		/// </param>
		private void ExecuteScript(string script, string scriptName, string location) {
				// Cast the connection to its implementation, as
				// inspecting the object graph is dependent on knowing
				// the particular implementation in use.
				OperationContext context = Context.v();
				RequestContext requestContext = ((ConnectionWrapper) (object) context).X();
				Request request = new Request((string) null);
				requestContext.cW().h = true;
				requestContext.cW().P = Logger.GetLocation();
				request.E(location, scriptName, script, null, null);
				request.BL(requestContext);
			}
		}
}
