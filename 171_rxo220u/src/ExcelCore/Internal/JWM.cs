/*
 * Exposes provider metadata as read-only system tables, and sorts out which parts of a query the
 * provider cannot run itself. Each table class first sizes and fills its column array in
 * DefineColumns and then calls the base. FetchRows later builds in-memory rows against those same
 * ordinals, so DefineColumns must run before FetchRows. Every row is built the same way: a
 * RowValues sized to the column array is filled by ordinal and wrapped in a ResultRow.
 * ObjectDependencyWalker does all of its analysis in its constructor. It records the query parts
 * it rejects, grouped by kind, and only ever raises a single state value.
 */
using System;
using System.Data;

namespace ExcelCore.Internal
{
	/// <summary>
	/// 	<para>Contains sys_options to describe provider's features.</para>
	/// </summary>
	internal sealed class OptionsTable : SystemTableBase
	{
		/// <summary>
		/// These ordinals index both the column array built in DefineColumns and the RowValues
		/// slots set in CreateRow, so they must stay in step with the count of 2 assigned there.
		/// </summary>
		public static readonly int NameOrdinal = 0;
		public static readonly int ValueOrdinal = 1;

		public OptionsTable() : base("sys_options") {
		}

		///		<summary>
		/// 	<para>Prepare the schema columns.</para>
		///		</summary>
		public override void DefineColumns() {
			base.F = 2;
			this.M = new ColumnSpec[0];

			// With M empty, the array length is F alone, giving exactly the two slots filled at
			// ordinals 0 and 1.
			base.X = new ColumnDefinition[base.F + this.M.Length];
			base.X[NameOrdinal] = w(NameOrdinal, "Name", 255);
			base.X[ValueOrdinal] = w(ValueOrdinal, "Value", 2000);
			base.DefineColumns();
		}
		///		<summary>
		/// <para>Implement SELECT query on sys_options.</para>
		///		</summary>
		/// <param name="context">It denotes the request context.</param>
		/// <param name="node">It denotes the queried object with its WHERE clause.</param>
		/// <param name="parameters">It denotes the query parameters.</param>
		public override ResultList<DataRow2> FetchRows(RequestContext context, ObjectNode node, ParameterCollection parameters) {
			// Every option row is built first, and any WHERE filter is applied afterwards to that
			// list in memory.
			ResultList<DataRow2> rows = this.BuildOptionRows();
			Expression where = node.oZ();
			if ((where is FunctionExpression)) {
				FunctionExpression operatorBinary = (FunctionExpression)where;
				// Only one shape of WHERE is filtered: a single FunctionExpression whose G() is
				// Jnd and whose m() and K() are both non-null. Any other shape, including an AND
				// of several conditions, returns all option rows unfiltered.
				if ((operatorBinary.G() is Jnd) && operatorBinary.m() != null && operatorBinary.K() != null) {
					try {
						// The arguments are the column name, the operator text and the comparison
						// value. Any exception raised while evaluating the value or filtering is
						// rethrown as DataProviderException, with the original kept as the inner
						// exception.
						return FilterRows(operatorBinary.i(), operatorBinary.m(), operatorBinary.K().rH().f(null), rows);
					} catch (Exception obj2) {
						throw new DataProviderException("", ExceptionHelper.i(obj2), obj2);
					}
				}
			}

			return rows;
		}

		/// <summary>
		/// Keeps the rows whose named column matches target. LIKE (recognised through
		/// TextComparer.U) uses PatternMatcher.w, and "=" (an exact string Equals on the operator)
		/// uses TextComparer.U on the values. Any other operator, such as "&lt;&gt;", matches
		/// nothing, so the result is empty. A row whose column value is null is dropped whatever
		/// the operator.
		/// </summary>
		private static ResultList<DataRow2> FilterRows(string columnName, string operatorName, string target, ResultList<DataRow2> rows) {
			ResultList<DataRow2> arrayList = new ResultList<DataRow2>();
			RowCursor<DataRow2> cursor = rows.U();
			try {
				while (cursor.MoveNext()) {
					DataRow2 dataRow = cursor.Current;
					string text = dataRow.MH(columnName);
					if (text != null) {
						bool flag = false;
						if (TextComparer.U(operatorName, "LIKE")) {
							// Only the target is passed through PlatformUtil.WM before the pattern
							// match; the row text is used as it stands.
							flag = PatternMatcher.w(text, PlatformUtil.WM(target));
						} else if (operatorName.Equals("=")) {
							flag = TextComparer.U(text, target);
						}

						if (flag) {
							arrayList.Add(dataRow);
						}
					}
				}
			} finally {
				// Disposal sits in finally, so the cursor is released even when a comparison
				// throws partway through the rows.
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}

			return arrayList;
		}

		/// <summary>
		/// Builds a standalone row with only the Name and Value slots set, sized to the full column
		/// array so the ordinals line up with DefineColumns.
		/// </summary>
		private DataRow2 CreateRow(string name, string value) {
			RowValues dataRowInfo = new RowValues(base.X.Length);
			dataRowInfo.V(base.X.Length);
			dataRowInfo.b(NameOrdinal, name);
			dataRowInfo.b(ValueOrdinal, value);
			DataRow2 dataRow = new ResultRow(new RowSource("", new RowRequest(false, P, dataRowInfo, (RowValues)null)), true);
			return dataRow;
		}

		/// <summary>
		/// Produces one row for each ProviderFeature enum value whose FeatureRegistry.H.E result is
		/// non-null and is a string, bool, int or string array. Nulls and values of any other type
		/// produce no row. The Name column holds the enum member name, and bool values pass through
		/// ToString, so they appear as True or False.
		/// </summary>
		private ResultList<DataRow2> BuildOptionRows() {
			ResultList<DataRow2> arrayList = new ResultList<DataRow2>();
			System.Array values = Enum.GetValues(typeof(ProviderFeature));
			if (values != null) {
				for (int i = 0; i < values.Length; i++) {
					ProviderFeature schemaOption = (ProviderFeature)values.GetValue(i);
					object DefaultOptionValue = FeatureRegistry.H.E(schemaOption);
					if (DefaultOptionValue != null) {
						if ((DefaultOptionValue is string) || (DefaultOptionValue is bool) || (DefaultOptionValue is int)) {
							arrayList.Add(this.CreateRow(Enum.GetName(typeof(ProviderFeature), schemaOption), DefaultOptionValue.ToString()));
						} else if ((DefaultOptionValue is string[])) {
							StringJoiner stringBuilder = new StringJoiner();
							string[] array = (string[])DefaultOptionValue;
							for (int j = 0; j < array.Length; j++) {
								// The separator is written before every element except the first.
								// So {"a","b","c"} becomes "a,b,c", a one-element array has no
								// comma, and an empty array gives the ToString of an empty joiner.
								if (j != 0) {
									stringBuilder.Mg(",");
								}

								stringBuilder.Mg(array[j]);
							}

							arrayList.Add(this.CreateRow(Enum.GetName(typeof(ProviderFeature), schemaOption), stringBuilder.ToString()));
						}
					}
				}
			}

			return arrayList;
		}
	}

	/// <summary>
	/// 	<para>Contains sys_information to describe provider features.</para>
	/// </summary>
	internal sealed class InformationTable : SystemTableBase
	{
		/// <summary>
		/// The ten ordinals 0 to 9 must match the F = 10 set in DefineColumns and the ten slots set
		/// in FetchRows.
		/// </summary>
		public static readonly int ProductOrdinal = 0;
		public static readonly int VersionOrdinal = 1;
		public static readonly int DatasourceOrdinal = 2;
		public static readonly int NodeIdOrdinal = 3;

		public static readonly int HelpUrlOrdinal = 4;
		public static readonly int LicenseOrdinal = 5;
		public static readonly int LocationOrdinal = 6;
		public static readonly int EnvironmentOrdinal = 7;

		public static readonly int DataSyncVersionOrdinal = 8;
		public static readonly int DataSyncCategoryOrdinal = 9;

		public InformationTable() : base("sys_information") {
		}

		///		<summary>
		/// 	<para>Prepare the schema columns.</para>
		///		</summary>
		public override void DefineColumns() {
			base.F = 10;
			base.M = new ColumnSpec[0];

			// With M empty, the array length is exactly F, so every one of its ten slots is
			// assigned below.
			base.X = new ColumnDefinition[base.F + base.M.Length];
			base.X[ProductOrdinal] = w(ProductOrdinal, "Product", 255);
			base.X[VersionOrdinal] = w(VersionOrdinal, "Version", 2000);
			base.X[DatasourceOrdinal] = w(DatasourceOrdinal, "Datasource", 255);
			base.X[NodeIdOrdinal] = w(NodeIdOrdinal, "NodeId", 2000);
			base.X[HelpUrlOrdinal] = w(HelpUrlOrdinal, "HelpURL", 2000);
			base.X[LicenseOrdinal] = w(LicenseOrdinal, "License", 255);
			base.X[LocationOrdinal] = w(LocationOrdinal, "Location", 4096);
			base.X[EnvironmentOrdinal] = w(EnvironmentOrdinal, "Environment", 255);
			base.X[DataSyncVersionOrdinal] = w(DataSyncVersionOrdinal, "DataSyncVersion", 255);
			base.X[DataSyncCategoryOrdinal] = w(DataSyncCategoryOrdinal, "DataSyncCategory", 255);
			base.DefineColumns();
		}
		///		<summary>
		/// <para>Implement SELECT query on sys_information.</para>
		///		</summary>
		/// <param name="context">It denotes the request context.</param>
		/// <param name="node">It denotes the queried object with its WHERE clause.</param>
		/// <param name="parameters">It denotes the query parameters.</param>
		public override ResultList<DataRow2> FetchRows(RequestContext context, ObjectNode node, ParameterCollection parameters) {
			// Always returns exactly one row and ignores the WHERE clause and the parameters. Each
			// column holds the Localizer.P lookup of that column's own name, for example "Version"
			// for VersionOrdinal.
			ResultList<DataRow2> arrayList = new ResultList<DataRow2>();
			RowValues dataRowInfo = new RowValues(base.X.Length);
			dataRowInfo.V(base.X.Length);
			dataRowInfo.b(ProductOrdinal, Localizer.P("Product"));
			dataRowInfo.b(VersionOrdinal, Localizer.P("Version"));
			dataRowInfo.b(DatasourceOrdinal, Localizer.P("Datasource"));
			dataRowInfo.b(NodeIdOrdinal, Localizer.P("NodeId"));
			dataRowInfo.b(HelpUrlOrdinal, Localizer.P("HelpURL"));
			dataRowInfo.b(LicenseOrdinal, Localizer.P("License"));
			dataRowInfo.b(LocationOrdinal, Localizer.P("Location"));
			dataRowInfo.b(EnvironmentOrdinal, Localizer.P("Environment"));
			dataRowInfo.b(DataSyncVersionOrdinal, Localizer.P("DataSyncVersion"));
			dataRowInfo.b(DataSyncCategoryOrdinal, Localizer.P("DataSyncCategory"));
			arrayList.Add(new ResultRow(new RowSource("", new RowRequest(false, P, dataRowInfo, (RowValues)null)), true));
			return arrayList;
		}
	}

	/// <summary>
	/// 	<para>Contains sys_schema_files to list spreadsheets as tables.</para>
	/// </summary>
	internal sealed class SchemaFilesTable : SystemTableBase
	{
		public static readonly int CatalogNameOrdinal = 0;
		public static readonly int SchemaNameOrdinal = 1;
		public static readonly int NameOrdinal = 2;
		public static readonly int TypeOrdinal = 3;
		public static readonly int LocationOrdinal = 4;

		public SchemaFilesTable() : base("sys_schema_files") {
		}

		///		<summary>
		/// 	<para>Prepare the schema columns.</para>
		///		</summary>
		public override void DefineColumns() {
			base.F = 5;
			base.M = new ColumnSpec[0];

			base.X = new ColumnDefinition[base.F + base.M.Length];
			base.X[CatalogNameOrdinal] = w(CatalogNameOrdinal, "CatalogName", 255);
			base.X[SchemaNameOrdinal] = w(SchemaNameOrdinal, "SchemaName", 255);
			base.X[NameOrdinal] = w(NameOrdinal, "Name", 255);
			base.X[TypeOrdinal] = w(TypeOrdinal, "Type", 255);
			base.X[LocationOrdinal] = w(LocationOrdinal, "Location", 2000);
			base.DefineColumns();
		}
		///		<summary>
		/// <para>Implement SELECT query on sys_schema_files.</para>
		///		</summary>
		/// <param name="context">It denotes the request context.</param>
		/// <param name="node">It denotes the queried object with its WHERE clause.</param>
		/// <param name="parameters">It denotes the query parameters.</param>
		public override ResultList<DataRow2> FetchRows(RequestContext context, ObjectNode node, ParameterCollection parameters) {
			// The request context is cast through ContextAccessor to reach the SessionContext; a
			// context of any other type throws InvalidCastException here.
			SessionContext schemaProviderCacheManager = (SessionContext)((ContextAccessor)context).aa();
			// The values read for CatalogName, SchemaName and Name are passed in that order as the
			// first three arguments of the lookup below.
			string text = this.V(node, "CatalogName", parameters);
			string text2 = this.V(node, "SchemaName", parameters);
			string text3 = this.V(node, "Name", parameters);
			FetchOptions sMFilterCriteria = new FetchOptions();
			// M is read from the session through WH, while T is read from the shared
			// FeatureRegistry.H. These two settings therefore come from different sources, and o,
			// V and q are fixed.
			sMFilterCriteria.M = schemaProviderCacheManager.WH(ProviderFeature.IncludeFileLocation, true);
			sMFilterCriteria.o = false;
			sMFilterCriteria.V = true;
			sMFilterCriteria.q = true;
			sMFilterCriteria.T = FeatureRegistry.H.R(ProviderFeature.CaseSensitiveNames, true);
			ResultItem[] tables;
			try {
				// Any failure in the lookup is rethrown as DataProviderException with the original
				// as the inner exception, so a partial list is never returned.
				tables = schemaProviderCacheManager.t(text, text2, text3, null, sMFilterCriteria);
			} catch (Exception val) {
				throw new DataProviderException("", PlatformUtil.Fh(val), val);
			}

			// A null lookup result gives an empty list rather than an error.
			if (tables == null) {
				return new ResultList<DataRow2>();
			}

			ResultList<DataRow2> arrayList = new ResultList<DataRow2>();
			for (int i = 0; i < tables.Length; i++) {
				ResultItem schemaTable = tables[i];
				string text4 = schemaTable.eu("Location");
				// Only items whose Location value is rejected by PlatformUtil.YF become rows;
				// items for which YF returns true are skipped entirely.
				if (!PlatformUtil.YF(text4)) {
					RowValues rec = new RowValues(base.X.Length);
					rec.V(base.X.Length);
					rec.b(CatalogNameOrdinal, schemaTable.E());
					rec.b(SchemaNameOrdinal, schemaTable.m());
					rec.b(NameOrdinal, schemaTable.C());
					rec.b(TypeOrdinal, schemaTable.j());
					rec.b(LocationOrdinal, text4);
					DataRow2 dataRow = new ResultRow(new RowSource("", new RowRequest(false, P, rec, (RowValues)null)), true);
					arrayList.Add(dataRow);
				}
			}

			return arrayList;
		}
	}

	/// <summary>
	/// 	<para>Contains sys_connection_hierarchy to list the connection hierarchy definitions.</para>
	/// </summary>
	internal sealed class ConnectionHierarchyTable : SystemTableBase
	{
		public static readonly int ContextOrdinal = 0;
		public static readonly int DefinitionOrdinal = 1;

		/// <summary>
		/// A key with its first character dropped is the resource name that is read, so "_ado" is
		/// looked up as "ado". The Context column, and the filter comparison, use the full key
		/// including the underscore.
		/// </summary>
		public static readonly string[] ResourceKeys = new string[3] { "_ado", "_synch", "_datahubh" };

		public ConnectionHierarchyTable() : base("sys_connection_hierarchy") {
		}

		///		<summary>
		/// 	<para>Prepare the schema columns.</para>
		///		</summary>
		public override void DefineColumns() {
			base.F = 2;
			base.M = new ColumnSpec[0];

			base.X = new ColumnDefinition[base.F + base.M.Length];
			base.X[ContextOrdinal] = w(ContextOrdinal, "Context", 255);
			base.X[DefinitionOrdinal] = w(DefinitionOrdinal, "Definition", 20000);
			base.DefineColumns();
		}

		///		<summary>
		/// <para>Implement SELECT query on sys_connection_hierarchy.</para>
		///		</summary>
		/// <param name="context">It denotes the request context.</param>
		/// <param name="node">It denotes the queried object with its WHERE clause.</param>
		/// <param name="parameters">It denotes the query parameters.</param>
		public override ResultList<DataRow2> FetchRows(RequestContext context, ObjectNode node, ParameterCollection parameters) {
			// When a Context value is present, only the keys for which PlatformUtil.QN(value, key)
			// is true produce a row. A null value yields one row for each of the three keys, in
			// array order.
			string text = this.V(node, "Context", parameters);

			ResultList<DataRow2> arrayList = new ResultList<DataRow2>();
			foreach (string val in ResourceKeys) {
				if (text != null && !PlatformUtil.QN(text, val)) {
					continue;
				}

				string name = val.Substring(1);

				// read the resource only for the hierarchies
				string definition;
				// If any resource fails to read, the error is rethrown through ResourceException.f
				// naming that resource, so the whole query fails rather than skipping the row.
				try { definition = (string)PlatformUtil.Gr("HierarchyData", name); }
				catch (System.Exception x) { throw ResourceException.f("Core", "Error reading the resource file : '{0}'", x, name); }

				RowValues rec = new RowValues(base.X.Length);
				rec.V(base.X.Length);
				rec.b(ContextOrdinal, val);
				rec.b(DefinitionOrdinal, definition);
				DataRow2 item = new ResultRow(new RowSource("", new RowRequest(false, P, rec, (RowValues)null)), true);
				arrayList.Add(item);
			}
			
			return arrayList;
		}
	}

	/// <summary>
	/// Pairs a source name with a column name and turns them into a String column definition of
	/// size 255. SetSettings must be called before CreateColumn, because CreateColumn reads
	/// settings.d and a null settings throws NullReferenceException.
	/// </summary>
	internal sealed class ColumnSpec
	{
		public readonly string SourceName;
		public readonly string ColumnName;

		private ProviderSettings settings;

		public ColumnSpec(string extensionName, string extensionDesc) {
			SourceName = extensionName;
			ColumnName = extensionDesc;
		}

		/// <summary>
		///  Sets the settings used when creating the columns.
		/// </summary>
		public void SetSettings(ProviderSettings storageConfigurationInfo) {
			settings = storageConfigurationInfo;
		}

		public ColumnDefinition CreateColumn(int pos, string columnName) {
			// When settings.d is true, every name string passes through PlatformUtil.WD; otherwise
			// the literals and names are used as given. The columnName parameter, not the
			// ColumnName field, fills both column-name slots, and SourceName fills the next two.
			ColumnDefinition schemaColumn = new ColumnInfo(pos, settings.d ? PlatformUtil.WD("EvdeFen") : "EvdeFen", settings.d ? PlatformUtil.WD("Excel") : "Excel",
				settings.d ? PlatformUtil.WD(columnName) : columnName, settings.d ? PlatformUtil.WD(columnName) : columnName,
				settings.d ? PlatformUtil.WD(SourceName) : SourceName, settings.d ? PlatformUtil.WD(SourceName) : SourceName,
				DbType.String, 0, 255, 0, 0,
				false, false, false, true,
				false, false, false, null, null, null);

			return schemaColumn;
		}
	}

	/// <summary>
	///		<para>Collects the parts of a query that the provider cannot execute by itself.</para>
	/// </summary>
	internal sealed class ObjectDependencyWalker : ExpressionVisitor
	{
		///		<summary>
		/// <para>The current state of the analysis.</para>
		///		</summary>
		private VisitState state = VisitState.Partial;

		///		<summary>
		/// <para>The collected query parts, grouped by their kind.</para>
		///		</summary>
		internal LookupMap<DependencyKind, ResultList<object>> dependencies = new LookupMap<DependencyKind, ResultList<object>>();

		///		<summary>
		/// <para>It creates new ObjectDependencyWalker object and analyzes the given query.</para>
		///		</summary>
		/// <param name="logicalOperators">It denotes the QueryDefinition to analyze.</param>
		public ObjectDependencyWalker(QueryDefinition logicalOperators) {
			// All the analysis happens here, so GetState and GetDependencies only report results
			// that are fixed once construction ends.
			this.Analyze(logicalOperators);
		}

		///		<summary>
		/// <para>Returns the current state of the analysis.</para>
		///		</summary>
		public VisitState GetState() {
			VisitState o = this.state;
			return o;
		}

		public QueryDefinition GetSource() {
			QueryDefinition o = null;
			return o;
		}

		public ResultList<object> GetItems() {
			ResultList<object> o = null;
			return o;
		}

		public LookupMap<object, object> GetLookup() {
			LookupMap<object, object> o = null;
			return o;
		}

		///		<summary>
		/// <para>Returns the collected query parts, grouped by their kind.</para>
		///		</summary>
		public LookupMap<DependencyKind, ResultList<object>> GetDependencies() {
			LookupMap<DependencyKind, ResultList<object>> o = this.dependencies;
			return o;
		}

		///		<summary>
		/// <para>Walks the parts of the query and records those that need further processing.</para>
		///		</summary>
		/// <param name="logicalOperators">It denotes the QueryDefinition object.</param>
		private void Analyze(QueryDefinition logicalOperators) {
			// A null definition, a null parser, or a parser whose E() is null leaves the state at
			// its initial Partial and the dependency map empty.
			SqlParser itemDto = logicalOperators != null ? logicalOperators.G() : null;
			ObjectNode iDBSQLOperator;
			if (itemDto != null && itemDto.E() != null) {
				iDBSQLOperator = itemDto.E();
				// For a SELECT, every projected column is checked; otherwise only the single og()
				// column is checked. A rejected column sets Unsupported, which UpdateState never
				// lowers afterwards.
				if ((iDBSQLOperator is SelectNode)) {
					SelectNode iDBSQLForeignKey = (SelectNode)iDBSQLOperator;
					ICursor<ColumnNode> enumerator = iDBSQLForeignKey.R().m();
					try {
						while (enumerator.MoveNext()) {
							ColumnNode item = enumerator.Current;
							if (!this.IsSupportedColumn(item)) {
								this.UpdateState(VisitState.Unsupported);
								this.AddDependency(item, DependencyKind.Column);
							}
						}
					} finally {
						if (enumerator != null) {
							((IDisposable)enumerator).Dispose();
						}
					}
				} else if (!this.IsSupportedColumn(iDBSQLOperator.og())) {
					this.UpdateState(VisitState.Unsupported);
					this.AddDependency(iDBSQLOperator.og(), DependencyKind.Column);
				}

				// Any join at all makes the query Unsupported, and each join node is recorded
				// under Join.
				ItemCollection<JoinNode> iEnumerator = iDBSQLOperator.rJ();
				ICursor<JoinNode> enumerator2 = iEnumerator.m();
				try {
					while (enumerator2.MoveNext()) {
						JoinNode item2 = enumerator2.Current;
						this.UpdateState(VisitState.Unsupported);
						this.AddDependency(item2, DependencyKind.Join);
					}
				} finally {
					if (enumerator2 != null) {
						((IDisposable)enumerator2).Dispose();
					}
				}

				// When the WHERE root itself is rejected, Where is recorded with a null object,
				// which creates an empty Where list. When IsSupportedCondition accepts an AND but
				// rejects one of its sides, it records that side itself, so the Where list is
				// non-empty.
				if (iDBSQLOperator.oZ() != null && !this.IsSupportedCondition(iDBSQLOperator.oZ())) {
					this.UpdateState(VisitState.Partial);
					this.AddDependency(null, DependencyKind.Where);
				}

				// Every grouping item is recorded and marks the query Partial; it never makes it
				// Unsupported.
				if (iDBSQLOperator.rF() != null) {
					ICursor<TableReference> enumerator3 = iDBSQLOperator.rF().m();
					try {
						while (enumerator3.MoveNext()) {
							TableReference item3 = enumerator3.Current;
							this.UpdateState(VisitState.Partial);
							this.AddDependency(item3, DependencyKind.GroupBy);
						}
					} finally {
						if (enumerator3 != null) {
							((IDisposable)enumerator3).Dispose();
						}
					}
				}

				// Distinct is recorded with a null object, so it appears only as an empty list
				// under DependencyKind.Distinct.
				if ((iDBSQLOperator is SelectNode) && ((SelectNode)iDBSQLOperator).m() != null) {
					this.UpdateState(VisitState.Partial);
					this.AddDependency(null, DependencyKind.Distinct);
				}

				if (iDBSQLOperator.rk() != null) {
					ICursor<OrderByItem> enumerator4 = iDBSQLOperator.rk().m();
					try {
						while (enumerator4.MoveNext()) {
							OrderByItem current = enumerator4.Current;
							this.UpdateState(VisitState.Partial);
							this.AddDependency(current, DependencyKind.OrderBy);
						}
					} finally {
						if (enumerator4 != null) {
							((IDisposable)enumerator4).Dispose();
						}
					}
				}

				// The limit and offset objects are each stored as the single entry of their own
				// kind and mark the query Partial.
				if (iDBSQLOperator.d() != null) {
					this.UpdateState(VisitState.Partial);
					this.AddDependency(iDBSQLOperator.d(), DependencyKind.Limit);
				}

				if (iDBSQLOperator.R() != null) {
					this.UpdateState(VisitState.Partial);
					this.AddDependency(iDBSQLOperator.R(), DependencyKind.Offset);
				}
			}
		}

		///		<summary>
		/// <para>Checks whether the column can be handled by the provider.</para>
		///		</summary>
		/// <param name="obj">It denotes the ColumnNode to check.</param>
		private bool IsSupportedColumn(ColumnNode obj) {
			// A column is rejected when either AA() or AG() is true, and accepted otherwise.
			if (obj.AA() || obj.AG()) {
				return false;
			}

			return true;
		}

		///		<summary>
		/// <para>Checks whether the WHERE clause can be handled by the provider.</para>
		///		</summary>
		/// <param name="oprnd">It denotes the Expression to check.</param>
		private bool IsSupportedCondition(Expression oprnd) {
			// Accepts AND trees whose leaves are Equal, Like or PREDICT TRUE function expressions;
			// a binary node other than AND fails. If both sides of an AND fail, the node fails and
			// is left for the caller to record. If only one side fails, that side goes under Where
			// with state Partial, and the node passes. For (a = 1) AND (b > 2), the left side
			// passes and the right fails, so the right operand is recorded and true is returned.
			// Operands that are not Expressions, and expressions of any other kind, count as
			// supported.
			if ((oprnd is BinaryExpression)) {
				BinaryExpression operatorNary = (BinaryExpression)oprnd;
				if (!JoinType.And.Equals(operatorNary.G())) {
					return false;
				}

				bool flag = true;
				bool flag2 = true;
				TableReference operand = operatorNary.m();
				if ((operand is Expression)) {
					flag = IsSupportedCondition((Expression)operand);
				}

				TableReference operand2 = operatorNary.n();
				if ((operand2 is Expression)) {
					flag2 = IsSupportedCondition((Expression)operand2);
				}

				if (!flag && !flag2) {
					return false;
				}

				// When both sides fail, the method has already returned false, so at most one
				// operand is recorded per AND node.
				if (!flag) {
					AddDependency(operand, DependencyKind.Where);
					UpdateState(VisitState.Partial);
				} else if (!flag2) {
					AddDependency(operand2, DependencyKind.Where);
					UpdateState(VisitState.Partial);
				}
			} else if ((oprnd is FunctionExpression)) {
				FunctionExpression operatorBinary = (FunctionExpression)oprnd;
				// A function expression passes when j() is Equal or Like, or when U() is the text
				// "PREDICT TRUE"; any other operator fails.
				if (!OperatorKind.Equal.Equals(operatorBinary.j()) && !OperatorKind.Like.Equals(operatorBinary.j()) && !"PREDICT TRUE".Equals(operatorBinary.U())) {
					return false;
				}
			}

			return true;
		}


		///		<summary>
		/// <para>Updates the state unless a stronger state is already set.</para>
		///		</summary>
		/// <param name="obj">It denotes the new VisitState.</param>
		private void UpdateState(VisitState obj) {
			// The state only rises, in the order Supported, Partial, Unsupported. Unsupported
			// always overwrites, Partial is ignored once the state is Unsupported, and Supported
			// is ignored once the state is Partial or Unsupported. For example, Unsupported
			// followed by Partial leaves Unsupported.
			if (obj == VisitState.Partial) {
				if (this.state == VisitState.Unsupported) {
					return;
				}
			} else if (obj == VisitState.Supported) {
				if (this.state == VisitState.Unsupported || this.state == VisitState.Partial) {
					return;
				}
			}

			this.state = obj;
		}

		///		<summary>
		/// <para>Stores the object in the list kept for the given kind.</para>
		///		</summary>
		/// <param name="obj">It denotes the query part to store.</param>
		/// <param name="type">It denotes the DependencyKind of the query part.</param>
		private void AddDependency(object obj, DependencyKind type) {
			// The list for a kind is created on first use even when obj is null, so a kind can be
			// present with an empty list. Non-null objects are appended in call order, duplicates
			// included.
			ResultList<object> arrayList;
			if (!dependencies.ContainsKey(type)) {
				arrayList = new ResultList<object>();
				dependencies.HJ(type, arrayList);
			} else {
				arrayList = dependencies.m(type);
			}

			if (obj != null) {
				arrayList.Add(obj);
			}
		}
	}
}
