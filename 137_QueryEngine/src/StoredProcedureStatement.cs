/*
 * Runs a stored-procedure call as a query command. Parameter metadata is loaded lazily from the
 * binder into full, input and bound lists, and the call's arguments are matched to those
 * parameters. Execution either hands a prepared statement to an execution source or, for the
 * procedures listed in ScriptProcedures, runs a script resource and returns an empty reader. The
 * procedure identifier, validation flag and execution kind are cached per instance.
 * SimpleStoredProcedureStatement reads the identifier from another query node and skips argument
 * matching. ProcedureParameterReader turns a node's columns into ordered column definitions
 * through a ColumnAnalyzer visitor.
 */
using System;

namespace QueryEngine {
	internal class StoredProcedureStatement : QueryCommandBase {
		/// <summary>
		/// All parameters returned by the binder for the procedure. This stays null until
		/// LoadParameters fills it.
		/// </summary>
		protected internal ParameterNameList AllParameters;

		/// <summary>
		/// The subset of AllParameters whose W() code is 1, 4 or 2, kept in binder order.
		/// </summary>
		protected internal ParameterNameList InputParameters;

		/// <summary>
		/// Parameters that received an argument in the call text. BoundValues holds the matching
		/// arguments at the same indexes, so a position in one list maps to the other.
		/// </summary>
		protected internal ParameterNameList BoundParameters;

		protected internal ItemList<BoolConstant> BoundValues;

		/// <summary>
		/// Cached result of GetProcedureIdentifier; once set, it is returned without parsing again.
		/// </summary>
		private TableInfo procedureIdentifier;

		/// <summary>
		/// Set in GetParameters' finally block, so the existence check runs at most once even when
		/// it throws.
		/// </summary>
		private bool validated;

		/// <summary>
		/// -1 means not yet computed. GetExecutionKind sets it to 0 for script procedures and 1
		/// otherwise.
		/// </summary>
		private int executionKind = -1;

		#region Methods

		public StoredProcedureStatement() {
			this.validated = false;
		}

		/// <summary>
		/// Returns AllParameters, loading metadata on first use. FindParameter searches this list.
		/// </summary>
		public ParameterNameList CreateDbFactory() {
			if ((this.AllParameters == null)) {
				this.LoadParameters();
			}

			return this.AllParameters;
		}

		public ParameterNameList GetInputParameters() {
			if ((this.InputParameters == null)) {
				this.LoadParameters();
			}

			return this.InputParameters;
		}

		/// <summary>
		/// Returns BoundParameters, loading on first use. Its indexes line up with the list from
		/// GetPosition.
		/// </summary>
		public ParameterNameList GetConnection() {
			if ((this.BoundParameters == null)) {
				this.LoadParameters();
			}

			return this.BoundParameters;
		}

		public ItemList<BoolConstant> GetPosition() {
			if ((this.BoundValues == null)) {
				this.LoadParameters();
			}

			return this.BoundValues;
		}

		/// <summary>
		/// Binds parameters before choosing a path. Kind 0 runs a script resource. Any other kind
		/// reuses or creates the statement, records the procedure identifier in the statement's
		/// metadata table, and executes through the command factory.
		/// </summary>
		protected internal override DataReader ExecuteCore() {
			this.BindParameters();
			if ((0 == this.GetExecutionKind())) {
				return this.ExecuteScript();
			}

			else {
				IExecutionSource executor = this.GetCommandFactory();
				// A new statement is built only when the statement or its prepared handle is
				// missing, so later executions reuse it.
				if (((this.Statement == null) 
							|| (this.PreparedHandle == null))) {
					DbRequest request = new DbRequest(this.CurrentQuery, base.GetPosition(), null, null);
					this.Statement = this.CreateStatement(executor, request);
					if ((this.Statement is ConnectionContext2)) {
						((ConnectionContext2)(this.Statement)).C(this);
					}
				}

				// The metadata table is written back, with a fresh table when none existed, before
				// the entries below are added to it.
				SyncHashtable<string, object> 
					metadata = this.Statement.qX().F();
				this.Statement.qX().W(
							((metadata == null) 
							? new SyncHashtable<string, object>() : metadata));
				// "SpName" is always stored. "DataMetadata" is stored only when the
				// IncludeDataMetadata option check passes.
				this.Statement.qX().F().Put("SpName", this.GetProcedureIdentifier());
				if (this.Connection.iX(ConnectionOption.IncludeDataMetadata, false)) {
					this.Statement.qX().F().Put("DataMetadata", this.GetBinder());
				}

				DataReader reader = executor.lu(this.Statement, this.Parameters, this.GetFlags());
				// A null reader is reported as a missing procedure, named by the query text.
				if ((reader == null)) {
					throw ErrorFactory2.g("ExecuteException", "The \"{0}\" Stored Procedure is not found.", this.CurrentQuery.M());
				}

				return reader;
			}
		}

		/// <summary>
		/// After the base checks, execution is rejected in two cases: caching is on without
		/// ProviderFeature.B, or the "readonly" option is set while the connection's bF() returns
		/// false.
		/// </summary>
		protected internal override void ValidateQuery() {
			base.ValidateQuery();
			if ((this.CacheEnabled 
						&& !(this.Connection.BF(ProviderFeature.B)))) {
				throw ErrorFactory2.g("SpStatement", "The provider does not allow the \"{0}\" operation.", "EXECUTE");
			}

			if ((this.Connection.iK("readonly", false) 
						&& !(this.Connection.bF()))) {
				throw ErrorFactory2.g("ExecuteException", "The read-only data source supports only SELECT queries.");
			}
		}

		protected internal override void PrepareQuery() {
			this.GetParameters();
			DbObject node = this.CurrentQuery.U();
			if ((node is ProcedureCallNode)) {
				ParameterNameList boundParameters = this.GetConnection();
				ItemList<BoolConstant> boundValues = this.GetPosition();
				NodeList<BoolConstant> arguments = this.CurrentQuery.U().Q();
				int index;
				for (index = 0; (index < arguments.fv()); index = (index + 1)) {
					BoolConstant argument = arguments.A(index);
					// The position is valid in boundParameters because LoadParameters always adds
					// to both lists together.
					int position = boundValues.IndexOf(argument);
					if ((position > -1)) {
						string name = boundParameters.g(position);
						if (name.StartsWith("@")) {
							arguments.V(index, argument.M(name));
						}

						else {
							arguments.V(index, argument.M(("@" + name)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Script procedures get a retry limit of 0, so they are not retried.
		/// </summary>
		public override int GetRetryLimit() {
			if ((0 == this.GetExecutionKind())) {
				return 0;
			}

			return base.GetRetryLimit();
		}

		/// <summary>
		/// Checks at most once that the procedure exists, and only when
		/// ValidateStoredProcedureParameters is set. The check is skipped when AllParameters
		/// already has entries.
		/// </summary>
		protected internal void GetParameters() {
			if (this.validated) {
				return;
			}

			try {
				if (this.Connection.iK("ValidateStoredProcedureParameters", false)) {
					if (((this.AllParameters != null) 
								&& (this.AllParameters.g() > 0))) {
						return;
					}

					TableInfo procedure = this.GetProcedureIdentifier();
					ParameterSchema schema = null;
					// Exceptions from the schema lookup are discarded. A failed lookup and an
					// empty schema therefore raise the same "does not exist" error.
					try {
						schema = this.Connection.B(procedure.I(), procedure.V(), procedure.A(), true);
					}
					catch (System.Exception) {
					}

					if (((schema == null) 
								|| (schema.g() == 0))) {
						throw ErrorFactory2.g("ExecuteException", "The procedure \'{0}\' does not exist.", procedure.A());
					}
				}
			}

			finally {
				this.validated = true;
			}
		}

		/// <summary>
		/// Resolves the identifier once and caches it. When BC() is non-null, the identifier comes
		/// from the query node's fu(). Otherwise the query text is parsed, as multipart name parts
		/// when ParseMultipartNames is set, else as one reference whose three parts are copied into
		/// a new TableInfo.
		/// </summary>
		protected internal virtual TableInfo GetProcedureIdentifier() {
			if ((this.procedureIdentifier != null)) {
				return this.procedureIdentifier;
			}

			TableInfo result;
			if ((this.CurrentQuery.BC() != null)) {
				result = this.CurrentQuery.U().fu();
			}

			else {
				try {
					if (this.Connection.BM(ConnectionOption.ParseMultipartNames)) {
						ItemList<string> parts = SqlParser.C(new SqlText(this.CurrentQuery.M()));
						result = SqlParser.S(parts);
					}

					else {
						TableInfo parsed = SqlParser.F(new SqlText(this.CurrentQuery.M()));
						result = new TableInfo(parsed.I(), parsed.V(), parsed.A());
					}
				}
				catch (System.Exception) {
					// Any parse failure falls back to using the whole query text as the
					// identifier.
					result = new TableInfo(this.CurrentQuery.M());
				}
			}

			return (this.procedureIdentifier = result);
		}

		/// <summary>
		/// Looks up a procedure parameter for each supplied item and applies its d() through C().
		/// Names starting with "?" are searched among bound parameters from their second character.
		/// Other names are matched through bound argument values, but only when the query has a
		/// node.
		/// </summary>
		protected internal virtual void BindParameters() {
			DbObject node = this.CurrentQuery.U();
			if ((null != this.Parameters)) {
				bool validate = this.Connection.iK(
							"ValidateStoredProcedureParameters", 
							false);
				int index;
				for (index = 0; (index < this.Parameters.fv()); index = (index + 1)) {
					IParameterItem parameter = this.Parameters.A(index);
					// A null item stops binding, and the error reports its index.
					if ((parameter == null)) {
						throw ErrorFactory2.g("ExecuteException", "Unable to bind the parameter: {0}.", index);
					}

					string name = parameter.Q();
					IProcedureParameter info;
					if (((name != null) 
								&& name.StartsWith("?"))) {
						info = this.FindBoundParameter(name, 1);
					}

					else if ((node != null)) {
						info = this.FindValueParameter(name, 0);
					}

					else {
						info = null;
					}

					if ((info != null)) {
						parameter.C(info.d());
					}

					// With validation on, the name is cut at the first "#" and compared from its
					// second character when it starts with "@". For example, "@id#2" is looked up
					// as "@id" with offset 1.
					if (validate) {
						name = parameter.Q();
						if ((name != null)) {
							int hashIndex = name.IndexOf("#");
							if ((hashIndex > -1)) {
								name = name.Substring(0, hashIndex);
							}

							int offset = 0;
							if (name.StartsWith("@")) {
								offset = 1;
							}

							if ((this.FindParameter(name, offset) == null)) {
								throw ErrorFactory2.g("ExecuteException", "The parameter \'{0}\' does not exist.", name);
							}
						}
					}
				}

				// Final binding uses the overload taking the connection's DN(), and runs only when
				// the query has a node.
				if ((this.CurrentQuery.U() != null)) {
					this.BindParameters(this.CurrentQuery, this.Parameters, this.Connection.DN());
				}
			}
		}

		/// <summary>
		/// Linear search over all parameters, returning the first whose d() at offset 0 satisfies
		/// StringUtil.Eu against name at offset, or null. Callers pass offset 1 to skip a prefix
		/// character.
		/// </summary>
		protected internal IProcedureParameter FindParameter(string name, int offset) {
			ParameterNameList parameters = this.CreateDbFactory();
			int index;
			for (index = 0; (index < parameters.g()); index = (index + 1)) {
				IProcedureParameter parameter = parameters.S(index);
				if (StringUtil.Eu(parameter.d(), 0, name, offset)) {
					return parameter;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the bound parameter at the index of the first argument whose S(), from offset 1,
		/// matches name. A matching index past the end of the bound list is skipped and the search
		/// continues.
		/// </summary>
		protected internal IProcedureParameter FindValueParameter(string name, int offset) {
			ItemList<BoolConstant> values = this.GetPosition();
			int index;
			for (index = 0; (index < values.CountItems()); index = (index + 1)) {
				BoolConstant value = values.GetAt(index);
				if (StringUtil.Eu(value.S(), 1, name, offset)) {
					ParameterNameList bound = this.GetConnection();
					if ((index < bound.g())) {
						return bound.S(index);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same search as FindParameter, restricted to bound parameters.
		/// </summary>
		protected internal IProcedureParameter FindBoundParameter(string name, int offset) {
			ParameterNameList parameters = this.GetConnection();
			int index;
			for (index = 0; (index < parameters.g()); index = (index + 1)) {
				IProcedureParameter parameter = parameters.S(index);
				if (StringUtil.Eu(parameter.d(), 0, name, offset)) {
					return parameter;
				}
			}

			return null;
		}

		/// <summary>
		/// Computed once: 1 by default, 0 when StringUtil.Ay matches the procedure's A() against a
		/// ScriptProcedures entry. The loop keeps going after a match, which leaves the result
		/// unchanged.
		/// </summary>
		private int GetExecutionKind() {
			if ((-1 == this.executionKind)) {
				this.executionKind = 1;
				TableInfo procedure = this.GetProcedureIdentifier();
				if ((procedure != null)) {
					string[] names = StoredProcedureStatement.ScriptProcedures;
					int index;
					for (index = 0; (index < names.Length); index = (index + 1)) {
						string name = names[index];
						if (StringUtil.Ay(name, procedure.A())) {
							this.executionKind = 0;
						}
					}
				}
			}

			return this.executionKind;
		}

		/// <summary>
		/// Loads the "&lt;name&gt;.rsb" binding. When it is missing, the procedure is reported as
		/// not existing. Parameter values are keyed by lowercased name and combined with the
		/// procedure name into a ResourceKey, and the binding is applied through an editor. The
		/// caller gets an empty, column-less reader rather than script output.
		/// </summary>
		private DataReader ExecuteScript() {
			TableInfo procedure = this.GetProcedureIdentifier();
			ICommandFactory factory = new ICommandFactory(this.Connection, null);
			Binding binding = factory.j((procedure.A() + ".rsb"), ICommandFactory.x);
			if ((binding == null)) {
				throw ErrorFactory2.g("ExecuteException", "The procedure \'{0}\' does not exist.", procedure.A());
			}

			ConnectionContext3 arguments = new ConnectionContext3();
			if ((null != this.Parameters)) {
				int count = this.Parameters.fv();
				int index;
				for (index = 0; (index < count); index = (index + 1)) {
					IParameterItem parameter = this.Parameters.A(index);
					arguments.R(parameter.Q().ToLower(), parameter.O());
				}
			}

			ResourceKey key = ResourceKey.U(procedure.A(), arguments);
			ItemBatch batch = new ItemBatch();
			IDocumentEditor editor = factory.F(key, batch);
			factory.I(editor, binding);
			DataReader reader = new QueryBuilder(this.Connection, null).T(new IColumnInfo[0], new JsonColumnList<JsonArray>()).R();
			return reader;
		}

		/// <summary>
		/// Runs the existence check, then loads metadata once. Binder lookup failures are wrapped
		/// in a CdcException. Arguments are then matched either positionally or by name to fill the
		/// bound lists.
		/// </summary>
		protected internal virtual void LoadParameters() {
			this.GetParameters();
			if ((this.AllParameters == null)) {
				TableInfo procedure = this.GetProcedureIdentifier();
				try {
					string catalog = procedure.I();
					string schema = procedure.V();
					string name = procedure.A();
					this.AllParameters = new ParameterNameList(this.GetBinder().yN(catalog, schema, name));
					this.InputParameters = new ParameterNameList();
					if ((this.AllParameters != null)) {
						IProcedureParameter[] parameters = this.AllParameters.W();
						int index;
						for (index = 0; (index < parameters.Length); index = (index + 1)) {
							IProcedureParameter parameter = parameters[index];
							if ((((parameter.W() == 1) 
										|| (parameter.W() == 4)) 
										|| (parameter.W() == 2))) {
								this.InputParameters.Q(parameter);
							}
						}
					}
				}
				catch (System.Exception ex) {
					throw new CdcException("StoredProcedureStatement", ExceptionFormatter.k(ex), ex);
				}

				// Matching runs only when the query has a node and its operation is not Call.
				// Otherwise every input parameter counts as bound, with no values.
				if ((((this.CurrentQuery != null) 
									&& (this.CurrentQuery.U() != null)) 
									&& (this.CurrentQuery.p() != OperationType.Call))) {
					int count = this.InputParameters.g();
					NodeList<BoolConstant> arguments = this.CurrentQuery.U().Q();
					this.BoundParameters = new ParameterNameList();
					this.BoundValues = new ItemList<BoolConstant>(count);
					// Positional mode applies when there are no arguments or any argument's Q() is
					// true; otherwise matching is by name.
					bool positional = false;
					if ((arguments.Count == 0)) {
						positional = true;
					}

					else {
						int index;
						for (index = 0; (index < arguments.Count); index = (index + 1)) {
							BoolConstant argument = arguments.A(index);
							if (argument.Q()) {
								positional = true;
								break;
							}
						}
					}

					if (positional) {
						int index;
						for (index = 0; (index < count); index = (index + 1)) {
							// A missing trailing argument throws only when its parameter's z() is
							// true and it has no "default" entry. With three inputs and two
							// arguments, only index 2 is checked this way.
							if ((index >= arguments.fv())) {
								IProcedureParameter parameter = this.InputParameters.S(index);
								if ((parameter.z() 
											&& (parameter.cD("default") == null))) {
									throw ErrorFactory2.g("ExecuteException", "The number of parameters specified does not match the number of required parameters to execute this procedure.");
								}

								continue;
							}

							BoolConstant argument = arguments.A(index);
							if ((argument != null)) {
								// Only arguments with I() true are recorded, each paired with the
								// input parameter at the same position.
								if (argument.I()) {
									IProcedureParameter parameter = this.InputParameters.S(index);
									this.BoundParameters.Q(parameter);
									this.BoundValues.Add(argument);
								}
							}
						}
					}

					else {
						int index;
						for (index = 0; (index < arguments.Count); index = (index + 1)) {
							BoolConstant argument = arguments.A(index);
							if ((argument != null)) {
								if (argument.I()) {
									// Named mode looks up S() from its second character. An
									// unknown name throws, and parameters with a W() code other
									// than 1, 4 or 2 are silently ignored.
									IProcedureParameter parameter = this.FindParameter(argument.S(), 1);
									if ((parameter == null)) {
										throw ErrorFactory2.g("ExecuteException", "Unable to bind the parameter: {0}.", argument.S());
									}

									int direction = parameter.W();
									if ((((direction == 1) 
												|| (direction == 4)) 
												|| (direction == 2))) {
										this.BoundParameters.Q(parameter);
										this.BoundValues.Add(argument);
									}
								}
							}
						}
					}
				}

				else {
					// Both fields refer to the same list object, so a change through one is seen
					// through the other.
					this.BoundParameters = this.InputParameters;
					this.BoundValues = new ItemList<BoolConstant>();
				}
			}
		}
		#endregion
		#region Fields

		/// <summary>
		/// Procedure names that GetExecutionKind compares to select script execution.
		/// </summary>
		private static string[] ScriptProcedures = new string[] {
				"sys_installtriallicense",
				"sys_activatelicense"};

		#endregion
		}

	/// <summary>
	/// Takes the identifier from BF().fu() instead of parsing, binds all parameters in one call,
	/// and loads only the full and input lists.
	/// </summary>
	internal sealed class SimpleStoredProcedureStatement : StoredProcedureStatement {

		/// <summary>
		/// Computed on every call, without the base class's cache.
		/// </summary>
		protected internal override TableInfo GetProcedureIdentifier() {
			TableInfo procedure = this.CurrentQuery.BF().fu();
			return procedure;
		}

		protected internal override void BindParameters() {
			this.BindParameters(this.CurrentQuery, this.Parameters, this.Connection.DN());
		}

		/// <summary>
		/// Unlike the base version, this reads AllParameters without a null check and never fills
		/// BoundParameters or BoundValues.
		/// </summary>
		protected internal override void LoadParameters() {
			this.GetParameters();
			if ((this.AllParameters == null)) {
				TableInfo procedure = this.GetProcedureIdentifier();
				try {
					string catalog = procedure.I();
					string schema = procedure.V();
					string name = procedure.A();
					this.AllParameters = new ParameterNameList(this.GetBinder().yN(catalog, schema, name));
					this.InputParameters = new ParameterNameList();
					IProcedureParameter[] parameters = this.AllParameters.W();
					int index;
					for (index = 0; (index < parameters.Length); index = (index + 1)) {
						IProcedureParameter parameter = parameters[index];
						if ((((parameter.W() == 1) 
									|| (parameter.W() == 4)) 
									|| (parameter.W() == 2))) {
							this.InputParameters.Q(parameter);
						}
					}
				}
				catch (System.Exception ex) {
					throw new CdcException("StoredProcedureStatement", ExceptionFormatter.k(ex), ex);
				}
			}
		}
	}

	internal class StatementHelper {
	}

	internal class ConnectionHelper2 {
	}

	/// <summary>
	/// Collects column definitions from a node by feeding its columns to a ColumnAnalyzer, using a
	/// ParameterBuilder as the visitor.
	/// </summary>
	internal sealed class ProcedureParameterReader {

		private ColumnAnalyzer analyzer;
		public ProcedureParameterReader(ColumnAnalyzer analyzer) {
			this.analyzer = analyzer;
		}

		public ProcedureParameterReader(IResultSource source, DbObject node) {
			this.analyzer = new ColumnAnalyzer(source, node);
		}

		public DbObject GetCommandInfo() {
			DbObject node = this.analyzer.GetSource();
			return node;
		}

		/// <summary>
		/// Every column of fJ() goes into one builder, so the definitions get ordinals 0, 1, 2 and
		/// onward in column order.
		/// </summary>
		public ItemList<ColumnDefinition3> GetParameters() {
			NodeList<Expression> columns = this.GetCommandInfo().fJ();
			ProcedureParameterReader.ParameterBuilder builder = new ProcedureParameterReader.ParameterBuilder();
			int index;
			for (index = 0; (index < columns.fv()); index = (index + 1)) {
				this.analyzer.EmitColumn(columns.A(index), builder);
			}

			ItemList<ColumnDefinition3> result = builder.Parameters;
			return result;
		}

		/// <summary>
		/// Resolves one column and returns its first definition, or null when the analyzer added
		/// none.
		/// </summary>
		public ColumnDefinition3 ResolveValueParameter(Expression column) {
			ProcedureParameterReader.ParameterBuilder builder = new ProcedureParameterReader.ParameterBuilder();
			this.analyzer.EmitColumn(column, builder);
			ColumnDefinition3 result = ((builder.Parameters.CountItems() > 0) 
						? builder.Parameters.GetAt(0) : null);
			return result;
		}

		/// <summary>
		/// Visitor that appends one definition per AddColumn call. Each ordinal is the list count
		/// before adding.
		/// </summary>
		internal sealed class ParameterBuilder : IColumnVisitor {

			public readonly ItemList<ColumnDefinition3> Parameters = new ItemList<ColumnDefinition3>();

			public void AddColumn(ProcedureParameterReader reader, TableInfo table, Expression column, IColumnInfo info) {
				ColumnDefinition3 definition;
				// A ProjectionClause keeps info's column name and takes table.C() only when it has
				// a qualifier. A ColumnExpression prefers the C() of table.H() and uses column.n()
				// as the column name.
				if ((column is ProjectionClause)) {
					TableInfo qualifier = column.fv();
					if ((qualifier == null)) {
						definition = this.CreateColumn(this.Parameters.CountItems(), info, null, null);
					}

					else {
						definition = this.CreateColumn(this.Parameters.CountItems(), info, table.C(), null);
					}
				}

				else if ((column is ColumnExpression)) {
					string tableName = null;
					if ((table != null)) {
						tableName = ((table.H() == null) 
									? table.C() : table.H().C());
					}

					definition = this.CreateColumn(this.Parameters.CountItems(), info, tableName, column.n());
				}

				else {
					definition = this.CreateColumn(this.Parameters.CountItems(), info, null, column.n());
				}

				this.Parameters.Add(definition);
			}

			/// <summary>
			/// Errors passed to this visitor are ignored, and handled is left untouched.
			/// </summary>
			public void OnColumnVisited(ProcedureParameterReader reader, TableInfo table, Expression column, CdcException error, bool[] handled) {
			}
			/// <summary>
			/// A null table or column name falls back to info.mc() or info.mf().
			/// </summary>
			private ColumnDefinition3 CreateColumn(int ordinal, IColumnInfo info, string tableName, string columnName) {
				if ((tableName == null)) {
					tableName = info.mc();
				}

				if ((columnName == null)) {
					columnName = info.mf();
				}

				ColumnDefinition3 definition = new ColumnDefinition3(ordinal, info.mw(), info.mK(), info.mc(), tableName, info.mf(), columnName, info.mm(), info.mX(), info.mr(), info.mv(), info.mG(), info.mN(), info.mZ(), info.Xa(), info.XE(), info.Xl(), info.Xy(), info.Xi(), info.Xs(), info.Xh(), ColumnMetadata.U(info));
				return definition;
			}
		}
	}
}
