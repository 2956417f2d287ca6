/*
 * Renders query trees as BigQuery SQL text by overriding the SqlWriterBase hooks for table names,
 * column references, select, projection and sort lists, comparisons, literals, functions and set
 * operations. Tables and columns are resolved through scopes from an optional ResultSchemaBuilder.
 * Column metadata comes from the SchemaReader or, failing that, the cached Schemas map. Select
 * items whose columns are not simple scalars are wrapped in TO_JSON_STRING, and their types are
 * recorded in TypeHints for the caller. WriteTableName collects partition-filter columns into
 * PartitionFilters, and WriteQueryPreamble appends them to the WHERE text, so they are emitted
 * only for tables written before that step ends. The setters configure a writer before use, and
 * CopyStateFrom carries that configuration into the writer that CloneForMySql builds.
 */
using System;
using System.Collections.Generic;

namespace BigQueryConnector
{
	internal class BigQueryQueryWriter: SqlWriterBase
	{
		/// <summary>
		/// When true, WriteQueryPreamble calls m(0) on three builders after the base call and never
		/// appends partition filters.
		/// </summary>
		protected internal bool IsCorrelated = false;

		/// <summary>
		/// Fallback metadata cache used by GetTableSchema and read directly by RecordColumnType;
		/// keys are the lower-cased table.c() text.
		/// </summary>
		protected internal NameMap<string,TableSchema> Schemas = null;
		/// <summary>
		/// Enables collection of partition-filter columns in WriteTableName and their output in
		/// WriteQueryPreamble.
		/// </summary>
		private bool requiresPartitionFilter = false;
		/// <summary>
		/// Built in the constructor around this writer and TypeNames; renders concatenation and any
		/// function it recognises.
		/// </summary>
		protected internal BigQueryFunctionTranslator FunctionFormatter;
		/// <summary>
		/// True only while base.WriteSelectList runs; WriteFunction clears it for the length of a
		/// function render, and WriteComparison clears it.
		/// </summary>
		private bool inSelectList;
		/// <summary>
		/// When true, WriteTableName must resolve a full catalog and schema for every plain table
		/// or it throws.
		/// </summary>
		protected internal bool IsCreateView;
		/// <summary>
		/// Used in CREATE VIEW mode, and also when a table names a schema but no catalog.
		/// </summary>
		protected internal string DefaultCatalog;
		protected internal string DefaultSchema;
		/// <summary>
		/// When null, every scope lookup below returns null, SyncScope does nothing and
		/// ResolveTableAlias falls back to its input.
		/// </summary>
		private ResultSchemaBuilder catalogProvider;
		/// <summary>
		/// Taken from the source writer's cgr in CopyStateFrom; SyncScope copies its table and
		/// column scopes onto sources that have none.
		/// </summary>
		private CommandSource parentSource;
		private SchemaReader schemaReader;
		/// <summary>
		/// Filled by QueryTranslator.CollectTables in WriteQueryPreamble and searched first by
		/// ResolveTable.
		/// </summary>
		private ConditionBatch<DatasetReference> referencedTables;
		/// <summary>
		/// Maps output column names to type names; TO_JSON_STRING columns get a "string:" prefix
		/// before the mapped SQL type.
		/// </summary>
		protected internal NameMap<string,string> TypeHints = new NameMap<string,string>();
		protected internal NameMap<string,string> ProjectedColumns = new NameMap<string,string>();
		/// <summary>
		/// May hold the same filter more than once; WriteQueryPreamble writes each distinct text
		/// only once.
		/// </summary>
		protected internal ConditionBatch<string> PartitionFilters = new ConditionBatch<string>();
		protected internal BigQueryDialect TypeNames = new BigQueryDialect();
		/// <summary>
		/// True only while projection, sort or FROM items are written; it makes
		/// WriteColumnReference use binding aliases and skip the table-alias prefix rule.
		/// </summary>
		private bool useAliases = false;
		/// <summary>
		/// Only SetSkipSampleSuffix changes it; when false, WriteQueryPreamble emits a zero row
		/// limit.
		/// </summary>
		private bool fetchRows = true;
		/// <summary>
		/// Makes table references go through ResolveTableAlias and makes FindModelFor use
		/// LookupByName.
		/// </summary>
		private bool useRewriteFilter = false;
		/// <summary>
		/// Values above zero add a TABLESAMPLE clause to plain tables that have no sample spec.
		/// </summary>
		private int tableSamplePercent = 0;

		public BigQueryQueryWriter(SqlDialect dialect): base(dialect)
		{
			// Created here so each instance, including one made by CloneForMySql, has a formatter
			// bound to itself.
			this.FunctionFormatter = new BigQueryFunctionTranslator(this, TypeNames);
			SqlBuilderOptions options = SqlBuilderOptions.cdj;
			options.h(true);
			this.nk(options);
		}
        
		public void SetSchemaReader(SchemaReader reader)
		{
			this.schemaReader = reader;
		}

		public void SetCatalogProvider(ResultSchemaBuilder provider)
		{
			this.catalogProvider = provider;
		}

		public void SetDefaultCatalog(string catalog)
		{
			this.DefaultCatalog = catalog;
		}

		public void SetDefaultSchema(string schema)
		{
			this.DefaultSchema = schema;
		}

		public void SetSchemas(NameMap<string,TableSchema> schemas)
		{
			this.Schemas = schemas;
		}

		public void SetCorrelated(bool value)
		{
			this.IsCorrelated = value;
		}

		/// <summary>
		/// Sets fetchRows rather than a separate flag, so passing false produces the zero limit in
		/// WriteQueryPreamble.
		/// </summary>
		public void SetSkipSampleSuffix(bool value)
		{
			this.fetchRows = value;
		}

		public void SetRequiresPartitionFilter(bool value)
		{
			this.requiresPartitionFilter = value;
		}

		public void SetUseRewriteFilter(bool value)
		{
			this.useRewriteFilter = value;
		}

		public void SetTableSamplePercent(int percent)
		{
			this.tableSamplePercent = percent;
		}

		public NameMap<string,string> GetTypeHints()
		{
			NameMap<string,string> hints = this.TypeHints;
			return hints;
		}

		public NameMap<string,string> GetProjectedColumns()
		{
			NameMap<string,string> columns = this.ProjectedColumns;
			return columns;
		}

		/// <summary>
		/// Ignores the database and delegates with an empty name.
		/// </summary>
		public override SqlDialect CreateDefaultDialect(NullDatabase database)
		{
			SqlDialect dialect = this.CloneForMySql("");
			return dialect;
		}

		/// <summary>
		/// Ignores the name argument; the new dialect wraps a fresh writer on this.cgq that carries
		/// this writer's configuration.
		/// </summary>
		public override SqlDialect CloneForMySql(string name)
		{
			SqlDialect dialect = SqlDialect.G("MySQL");
			BigQueryQueryWriter writer = new BigQueryQueryWriter(this.cgq);
			writer.CopyStateFrom(this);
			dialect.Q((SqlWriterBase)writer);
			SqlDialect result = dialect;
			return result;
		}

		/// <summary>
		/// Copies configuration only. TypeHints, ProjectedColumns, PartitionFilters,
		/// useRewriteFilter and the formatter stay with each writer, so a clone collects its own
		/// output state. parentSource takes the other writer's current source so that SyncScope in
		/// the clone can inherit its scopes.
		/// </summary>
		protected internal void CopyStateFrom(BigQueryQueryWriter other)
		{
			this.IsCorrelated = other.IsCorrelated;
			this.Schemas = other.Schemas;
			this.requiresPartitionFilter = other.requiresPartitionFilter;
			this.fetchRows = other.fetchRows;
			this.IsCreateView = other.IsCreateView;
			this.tableSamplePercent = other.tableSamplePercent;
			this.DefaultCatalog = other.DefaultCatalog;
			this.DefaultSchema = other.DefaultSchema;
			this.schemaReader = other.schemaReader;
			this.catalogProvider = other.catalogProvider;
			this.parentSource = other.cgr;
		}

		public override void WriteSetOperation(QueryNode node)
		{
			// Only these four set-operation kinds write a keyword; any other kind writes nothing.
			if (((SetOpNode)node).E() == SetOpKind.UnionDistinct)
			{
				cgv.YH("UNION DISTINCT");
			}
			else if (((SetOpNode)node).E() == SetOpKind.UnionAll)
			{
				cgv.YH("UNION ALL");
			}
			else if (((SetOpNode)node).E() == SetOpKind.Except)
			{
				cgv.YH("EXCEPT");
			}
			else if (((SetOpNode)node).E() == SetOpKind.Intersect)
			{
				cgv.YH("INTERSECT");
			}
		}

		/// <summary>
		/// Returns a copy whose table name is the alias found in the catalog scope, keeping the
		/// alias and other attributes. If no alias is found, the input comes back unchanged. Any
		/// exception does the same, including the NullReferenceException from a missing provider or
		/// scope.
		/// </summary>
		private DatasetReference ResolveTableAlias(DatasetReference table)
		{
			try {
				string alias = catalogProvider.FindTableScope(this.cgr).FindColumnByRef(this.cgr, table).GetAlias();
				if (!StringUtils.bJ(alias))
				{
					DatasetReference.TableRefBuilder builder = DatasetReference.b(table.G(), table.D(), alias);
					if (table.GK())
					{
						builder.h(table.y());
					}
					builder.b(table.U()).N(table.t()).U();
					return builder.U();
				}
			}
			catch (Exception) {}
			return table;
		}

		/// <summary>
		/// Works in order: optional alias rewrite, partition-filter collection, alias stripping for
		/// h() tables, then qualification and sampling for tables that are not kept as is.
		/// </summary>
		protected internal override string WriteTableName(DatasetReference table)
		{
			string result;
			if (useRewriteFilter)
			{
				table = ResolveTableAlias(table);
			}
			if (requiresPartitionFilter)
			{
				TableSchema schema = this.GetTableSchema(table);
				if (schema != null)
				{
					string filterColumn = null;
					int index = 0;
					// Only the first column flagged partitionFilterReq is used, even if several
					// columns are flagged.
					while (index < ((ItemList<ColumnRecord>)schema).r())
					{
						if (StringUtils.Bv(schema.Pl(index, "other:partitionFilterReq"), false))
						{
							filterColumn = schema.h(index);
							break;
						}
						index++;
					}
					if (filterColumn != null)
					{
						// With table alias o and column day, the filter text is `o`.`day`.
						string filter = "`" + table.y() + "`.`" + filterColumn + "`";
						this.PartitionFilters.Add(filter);
					}
				}
			}
			if (table.h())
			{
				// Rebuilds the reference with h(null), dropping its y() value before it is
				// written.
				table = DatasetReference.b(table.G(), table.D(), table.v()).h(null).b(table.U()).U();
			}
			bool keepAsIs = table.J() || table.h() || table.GS();
			if (keepAsIs)
			{
				result = base.WriteTableName(table);
			}
			else
			{
				// Missing parts are filled from the defaults. For example, ds.t with
				// DefaultCatalog p becomes p.ds.t, while an empty result for either part throws
				// instead of writing a partial name.
				if (IsCreateView)
				{
					string catalog = StringUtils.BP(table.G(), DefaultCatalog);
					string schemaName = StringUtils.BP(table.D(), DefaultSchema);
					if (StringUtils.bJ(catalog))
					{
						throw new BigQueryException("GoogleBigQuery", "Could not resolve catalog for table [" + table.I() + "] within CREATE VIEW AS");
					}
					if (StringUtils.bJ(schemaName))
					{
						throw new BigQueryException("GoogleBigQuery", "Could not resolve schema for table [" + table.I() + "] within CREATE VIEW AS");
					}
					table = DatasetReference.b(catalog, schemaName, table.v()).h(table.y()).U();
				}
				else if (StringUtils.bJ(table.G()) && !StringUtils.bJ(table.D()))
				{
					if (!StringUtils.bJ(DefaultCatalog))
					{
						table = DatasetReference.b(DefaultCatalog, table.D(), table.v()).h(table.y()).U();
					}
				}
				if (this.tableSamplePercent > 0)
				{
					string tableName = base.WriteTableName(table);
					TableIdentity sampleSpec = this.GetTableSampleSpec(table, true);
					// A table with a sample spec from the schema reader is written without
					// TABLESAMPLE. Otherwise, 10 percent gives name TABLESAMPLE SYSTEM (10
					// PERCENT).
					if (sampleSpec != null)
					{
						result = tableName;
					}
					else
					{
						result = tableName + " TABLESAMPLE SYSTEM (" + tableSamplePercent + " PERCENT)";
					}
				}
				else
				{
					result = base.WriteTableName(table);
				}
			}
			return result;
		}

		/// <summary>
		/// Prefers the output name of the catalog model for the table, then table.y(); a null table
		/// yields null.
		/// </summary>
		private string GetTableAlias(DatasetReference table)
		{
			string alias;
			if (table == null)
			{
				alias = null;
			}
			else
			{
				ColumnRef2 model = this.FindCatalogModel(table);
				string outputName = model != null ? model.GetOutputName() : null;
				alias = StringUtils.BP(outputName, table.y());
			}
			return alias;
		}

		public override string WriteTableAlias(DatasetReference table)
		{
			string alias;
			// Tables with GK() false get no alias text at all.
			if (table.GK())
			{
				alias = "`" + GetTableAlias(table) + "`";
			}
			else
			{
				alias = "";
			}
			return alias;
		}

		/// <summary>
		/// Returns a rebuilt expression with its alias flag set, or null when no alias is needed;
		/// callers treat null as keeping the item unchanged. With keepName the column keeps its own
		/// name as alias; otherwise the binding supplies it.
		/// </summary>
		private ColumnExpr ApplyAlias(ColumnExpr expr, ColumnBinding binding, bool keepName)
		{
			bool aliased = expr.y() || expr is Bar;
			// For unaliased items bound to a J() source the name must be a valid identifier; in
			// every other case it need only contain no dot.
			bool validName = !aliased && binding != null && binding.source.J() ? QueryTranslator.IsValidIdentifier(expr.p()) : QueryTranslator.IsNotDotted(expr.p());
			// Only plain column references are aliased for having an unusable name.
			bool needsAlias = expr is ColumnRef && !aliased && !validName;
			if (aliased || (needsAlias || keepName))
			{
				if (expr is ColumnRef)
				{
					ColumnRef column = (ColumnRef)expr;
					string alias = keepName ? column.p() : binding.ResolveAlias();
					return new ColumnRef(column.ig(), column.p(), alias, column.il(), true);
				}
				if (expr is Bar)
				{
					Bar function = (Bar)expr;
					return new Bar(function.p(), binding.ResolveAlias(), function.h(), true, function.N());
				}
				if (expr is ValueExpr)
				{
					ValueExpr value = (ValueExpr)expr;
					return new ValueExpr(binding.ResolveAlias(), (Literal)value.ix());
				}
				if (expr is TypedExpr)
				{
					TypedExpr typed = (TypedExpr)expr;
					return new TypedExpr(binding.ResolveAlias(), (SubqueryHolder)typed.ix());
				}
				if (expr is WrappedExpr)
				{
					WrappedExpr wrapped = (WrappedExpr)expr;
					return new WrappedExpr(binding.ResolveAlias(), (BinaryExpr)wrapped.ix());
				}
			}
			return null;
		}

		/// <summary>
		/// Unqualified columns fall back to cgr.iu(); qualified ones are looked up by y() in cgr
		/// and kept as given when not found.
		/// </summary>
		private DatasetReference ResolveSourceTable(ColumnExpr expr)
		{
			DatasetReference table = expr.ig();
			DatasetReference result;
			if (table == null)
			{
				result = this.cgr.iu();
			}
			else
			{
				DatasetReference found = this.cgr.nS(table.y());
				if (found == null)
				{
					result = table;
				}
				else
				{
					result = found;
				}
			}
			return result;
		}

		/// <summary>
		/// Records a type hint keyed by column name and, when schema.Od(name) holds, a
		/// ProjectedColumns entry keyed by f(); columns missing from Schemas record nothing.
		/// </summary>
		private void RecordColumnType(ColumnRef column)
		{
			DatasetReference table = this.ResolveSourceTable(column);
			string name = column.p();
			TableSchema schema = this.Schemas.X(StringUtils.ho(table.c()));
			if (schema != null && schema.y(name))
			{
				string typeName = ColumnNameUtil.y(schema.c(name));
				if (!StringUtils.bJ(typeName))
				{
					this.TypeHints.X(name, typeName);
				}
				if (schema.Od(name))
				{
					this.ProjectedColumns.X(column.f(), column.f());
				}
			}
		}

		/// <summary>
		/// Splits on '.' and backticks each part, so a.b becomes `a`.`b`.
		/// </summary>
		private string QuoteDottedName(string name)
		{
			string[] parts = StringUtils.la(name, '.');
			IndentBuilder text = new IndentBuilder();
			int index = 0;
			while (index < parts.Length)
			{
				string part = parts[index];
				if (text.p() != 0)
				{
					text.YH(".");
				}
				text.YH("`").YH(part).YH("`");
				index++;
			}
			string quoted = text.ToString();
			return quoted;
		}

		public override void WriteQueryPreamble(QueryNode node)
		{
			DatasetReference table;
			// Collects the tables reachable from each top-level table so that ResolveTable can
			// match qualifiers against them.
			if (node is QueryList)
			{
				Cursor2<DatasetReference> tables = ((QueryList)node).Q().O();
				try {
					while (tables.MoveNext())
					{
						table = tables.Current;
						this.referencedTables = new ConditionBatch<DatasetReference>();
						QueryTranslator.CollectTables(table, this.referencedTables);
					}
				} finally {
					if (tables != null)
					{
						tables.Dispose();
					}
				}
			}
			// Runs before the base call so the current source has table and column scopes while
			// its parts are written.
			this.SyncScope(node);
			// call base to generate text
			base.WriteQueryPreamble(node);
			if (this.IsCorrelated)
			{
				this.l.m(0);
				this.Y.m(0);
				this.cgx.m(0);
			}
			if (node is QueryList)
			{
				QueryList list = (QueryList)node;
				// With more than one table, cgt is rebuilt as a comma-separated list of PE output,
				// with parentheses around tables whose Gv() is true.
				if (list.Q().t() > 1)
				{
					this.cgt.m(0);
					Cursor2<DatasetReference> tables = list.Q().O();
					try {
						while (tables.MoveNext())
						{
							table = tables.Current;
							if (this.cgt.p() > 0)
							{
								this.cgt.YH(", ");
							}
							if (table.Gv())
							{
								this.cgt.YH("(");
							}
							this.cgt.YH(this.PE(table));
							if (table.Gv())
							{
								this.cgt.YH(")");
							}
						}
					} finally {
						if (tables != null)
						{
							tables.Dispose();
						}
					}
				}
			}
			// fetchRows is false only after SetSkipSampleSuffix(false).
			if (!this.fetchRows && (node.O() == null))
			{
				// add LIMIT 0 modifier if not already there
				this.Y.m(0);
				this.Y.YH("0");
			}
			// Each distinct filter f becomes (f IS NULL OR f IS NOT NULL), which holds for every
			// row, so a table's partition-filter requirement is met without removing rows. With an
			// existing WHERE and filter `o`.`d`, the text gains AND ((`o`.`d` IS NULL OR `o`.`d`
			// IS NOT NULL)). Without one, no AND or outer parentheses are added.
			if (this.requiresPartitionFilter && this.PartitionFilters.oo() > 0 && !this.IsCorrelated)
			{
				// add WHERE clause criteria to AND
				bool hasWhere = this.u.p() > 0;
				if (hasWhere)
				{
					this.u.YH(" AND (");
				}
				bool first = true;
				// Used only as a set; a repeated filter text is skipped.
				Dictionary<string,string> seen = new Dictionary<string,string>();
				SetCursor<string> filters = this.PartitionFilters.N();
				try {
					while (filters.MoveNext())
					{
						string filter = filters.Current;
						if (seen.ContainsKey(filter))
						{
							continue;
						}
						seen.Add(filter, filter);
						if (!first)
						{
							this.u.YH(" AND ");
						}
						first = false;
						this.u.YH("(").YH(filter).YH(" IS NULL OR ");
						this.u.YH(filter).YH(" IS NOT NULL)");
					}
				} finally {
					if (filters != null)
					{
						filters.Dispose();
					}
				}
				if (hasWhere)
				{
					this.u.YH(")");
				}
			}
		}

		public override string WriteFunctionSignature()
		{
			string signature = base.WriteFunctionSignature();
			string result;
			// Appends empty parentheses when cgr.m().t() is zero.
			if (this.cgr.m().t() == 0)
			{
				result = signature + "()";
			}
			else
			{
				result = signature;
			}
			return result;
		}

		public override string WriteSelectList(ExpressionList<ColumnExpr> items)
		{
			ExpressionList<ColumnExpr> rewritten = items;
			// Wrapping is on if the query's v() holds, or if any GROUP BY or ORDER BY item is not
			// simple after select-alias resolution.
			bool wrapJson = this.cgr is QueryNode && ((QueryNode)this.cgr).v();
			if (!wrapJson && this.cgr is QueryNode)
			{
				QueryNode query = (QueryNode)this.cgr;
				Cursor2<ConditionOperand> groupItems = query.uT().O();
				try {
					while (groupItems.MoveNext())
					{
						ConditionOperand operand = groupItems.Current;
						if (!this.IsSimpleColumn(operand, true))
						{
							wrapJson = true;
							break;
						}
					}
				} finally {
					if (groupItems != null)
					{
						groupItems.Dispose();
					}
				}
				if (!wrapJson)
				{
					Cursor2<OrderByItem> orderItems = query.ua().O();
					try {
						while (orderItems.MoveNext())
						{
							OrderByItem orderItem = orderItems.Current;
							if (!this.IsSimpleColumn(orderItem.s(), true))
							{
								wrapJson = true;
								break;
							}
						}
					} finally {
						if (orderItems != null)
						{
							orderItems.Dispose();
						}
					}
				}
			}
			// Once wrapping is on, every item goes through WrapJsonColumn, which returns simple
			// columns unchanged.
			rewritten = new ExpressionList<ColumnExpr>();
			ConditionBatch<ColumnBinding> bindings = this.GetPartitionFilters();
			// Bindings from the column scope are matched to select items by position; a missing
			// binding leaves the item as is.
			for (int index = 0; index < items.t(); index++)
			{
				ColumnExpr item = items.D(index);
				ColumnExpr aliased;
				if (bindings == null || bindings.dC(index) == null)
				{
					aliased = item;
				}
				else
				{
					aliased = this.ApplyAlias(item, bindings.dC(index), false);
				}
				// Without a usable binding, an item whose name matches a catalog model keeps its
				// own name as an explicit alias.
				if (aliased == null)
				{
					ColumnRef2 model = this.FindModelFor(item.p());
					if (model != null)
					{
						aliased = this.ApplyAlias(item, null, true);
					}
				}
				if (aliased == null)
				{
					aliased = item;
				}
				if (wrapJson)
				{
					rewritten.Add((ColumnExpr)this.WrapJsonColumn(aliased, true, false));
				}
				else
				{
					rewritten.Add(aliased);
				}
			}
			// Type hints are recorded after rewriting, so an item already replaced by
			// TO_JSON_STRING is not a ColumnRef here and keeps the hint WrapJsonColumn gave it.
			if (this.cgr is QueryNode)
			{
				Cursor2<ColumnExpr> columns = rewritten.O();
				try {
					while(columns.MoveNext())
					{
						ColumnExpr column = columns.Current;
						if (column is ColumnRef)
						{
							this.RecordColumnType((ColumnRef)column);
						}
					}
				} finally {
					if (columns != null)
					{
						columns.Dispose();
					}
				}
			}
			// Reset in finally so that a failing base call does not leave the flag set.
			this.inSelectList = true;
			string text;
			try {
				text = base.WriteSelectList(rewritten);
			}
			finally {
				this.inSelectList = false;
			}
			return text;
		}

		public override string WriteColumnReference(ColumnRef column)
		{
			// Every ColumnReference renders as a bare *.
			if (column is ColumnReference)
			{
				string star = "*";
				return star;
			}
			ColumnBinding binding = this.FindModelForColumn(column, this.useAliases);
			ColumnRecord columnInfo = (binding != null ? binding.columnInfo : null);
			DatasetReference table = (binding != null ? binding.source : this.ResolveTable(column.ig()));
			if (useRewriteFilter)
			{
				table = ResolveTableAlias(table);
			}
			string tableAlias = this.GetTableAlias(table);
			string columnName = null;
			// In alias mode the binding alias is used; J() sources prefer evdefenName over
			// sourceName; other bound columns use sourceName; unbound columns keep their own name.
			if (binding != null)
			{
				if (this.useAliases)
				{
					columnName = binding.ResolveAlias();
				}
				else if (binding.source != null && binding.source.J())
				{
					columnName = StringUtils.BP(binding.evdefenName, binding.sourceName);
				}
				else
				{
					columnName = binding.sourceName;
				}
			}
			else
			{
				// Unbound columns still take their column record from the table schema, so the
				// arraychild check below can apply to them.
				TableSchema schema = this.GetTableSchema(table);
				if (schema != null && schema.y(column.p()))
				{
					columnInfo = schema.O(column.p());
				}
			}
			columnName = StringUtils.BP(columnName, column.p());
			IndentBuilder text = new IndentBuilder();
			if (column.ig() != null)
			{
				// Explicit qualifiers become the backticked alias for GK() tables, otherwise the
				// backticked table name.
				if (table.GK())
				{
					text.YH("`").YH(this.GetTableAlias(table)).YH("`");
				}
				else
				{
					text.YH("`").YH(table.v()).YH("`");
				}
			}
			else if (!this.useAliases && StringUtils.BY(columnName, tableAlias))
			{
				text.YH("`").YH(table.y()).YH("`");
			}
			if (text.p() > 0)
			{
				text.YH(".");
			}
			// Columns flagged arraychild render as a typed NULL, such as CAST(NULL AS <standard
			// type name>), with no table prefix.
			if (columnInfo != null && StringUtils.Bv(columnInfo.iK("other:arraychild"), false))
			{
				string typeName = this.TypeNames.ToStandardTypeName(Constants.O(columnInfo.U()));
				string nullCast = "CAST(NULL AS " + typeName + ")";
				return nullCast;
			}
			else
			{
				text.YH(this.QuoteDottedName(columnName));
				string reference = text.ToString();
				return reference;
			}
		}

		/// <summary>
		/// Aliases stay on for the whole rewrite and base call, and finally switches them off
		/// again.
		/// </summary>
		public override string WriteProjectionList(ExpressionList<ConditionOperand> items)
		{
			this.useAliases = true;
			try {
				ExpressionList<ConditionOperand> rewritten = new ExpressionList<ConditionOperand>();
				Cursor2<ConditionOperand> cursor = items.O();
				try {
					while(cursor.MoveNext())
					{
						ConditionOperand item = cursor.Current;
						if (item is Condition)
						{
							// Each condition becomes a CASE function with arguments null, the
							// condition, 1, its negation, 0 and Literal.v(), so a boolean
							// projection yields a number.
							ExpressionList<ConditionOperand> caseArgs = new ExpressionList<ConditionOperand>();
							caseArgs.Add(null);
							caseArgs.Add(item);
							caseArgs.Add(new Literal(LiteralKind.Number, "1"));
							caseArgs.Add(new NotExpr(item));
							caseArgs.Add(new Literal(LiteralKind.Number, "0"));
							caseArgs.Add(Literal.v());
							Bar caseExpr = new Bar("CASE", caseArgs);
							rewritten.Add(caseExpr);
						}
						else if (item is ColumnRef)
						{
							// Passing true for resolveAlias lets a projection item that names a
							// select alias reuse that select item.
							ConditionOperand wrapped = this.WrapJsonColumn(item, false, true);
							rewritten.Add(wrapped);
						}
						else
						{
							rewritten.Add(item);
						}
					}
				} finally {
					if (cursor != null)
					{
						cursor.Dispose();
					}
				}
				string text = base.WriteProjectionList(rewritten);
				return text;
			}
			finally {
				this.useAliases = false;
			}
		}

		public override string WriteSortItems(ExpressionList<OrderByItem> items)
		{
			this.useAliases = true;
			try {
				ExpressionList<OrderByItem> rewritten = new ExpressionList<OrderByItem>();
				Cursor2<OrderByItem> cursor = items.O();
				try {
					while(cursor.MoveNext())
					{
						OrderByItem item = cursor.Current;
						ConditionOperand operand = item.s();
						ConditionOperand wrapped = this.WrapJsonColumn(operand, false, true);
						// Only the operand is rewritten; the three other OrderByItem values are
						// carried over unchanged.
						rewritten.Add(new OrderByItem(wrapped, item.N(), item.c(), item.J()));
					}
				} finally {
					if (cursor != null)
					{
						cursor.Dispose();
					}
				}
				string text = base.WriteSortItems(rewritten);
				return text;
			}
			finally {
				this.useAliases = false;
			}
		}

		public override string WriteFromItem(Condition condition)
		{
			this.useAliases = true;
			try {
				return base.WriteFromItem(condition);
			}
			finally {
				this.useAliases = false;
			}
		}

		/// <summary>
		/// Only literals, or operands whose iq() holds, are checked; everything else counts as not
		/// null.
		/// </summary>
		private bool IsNullLiteral(ConditionOperand operand)
		{
			LiteralData data = null;
			bool isNull;
			if (operand is Literal || operand.iq())
			{
				data = operand.iY();
			}
			if (data == null)
			{
				isNull = false;
			}
			else
			{
				isNull = data.D() == LiteralKind.Null;
			}
			return isNull;
		}

		public override string WriteLiteralValue(Literal literal)
		{
			// Routes all literals through WriteStringLiteral so its variable and escaping rules
			// apply.
			string text = base.WriteStringLiteral(literal);
			return text;
		}

		public override string WriteValueExpression(ValueExpr value)
		{
			string text = this.bY(value.ix());
			return text;
		}

		public override string WriteBinaryExpression(BinaryExpr expr)
		{
			// Concatenation goes to the function formatter; all other operators are handled below.
			if (expr.E() == ArithmeticOp.Concat)
			{
				string concat = this.FunctionFormatter.RenderConcatOperands(expr);
				return concat;
			}
			else if (this.IsNullLiteral(expr.X()) || this.IsNullLiteral(expr.h()))
			{
				string nullText = "NULL";
				return nullText;
			}
			else
			{
				string left = this.bY(expr.X());
				string right = this.bY(expr.h());
				if (StringUtils.BY(left, "null") || StringUtils.BY(right, "null"))
				{
					string nullText = "NULL";
					return nullText;
				}
				else
				{
					string text;
					// Modulo is written as a function, a % b as MOD(a, b); other operators are
					// written as (left op right) using the text from expr.O().
					if (expr.E() == ArithmeticOp.Modulo)
					{
						text = "MOD(" + left + ", " + right + ")";
					}
					else
					{
						text = "(" + left + " " + expr.O() + " " + right + ")";
					}
					return text;
				}
			}
		}

		public override string WriteFunction(Bar function)
		{
			bool previous = this.inSelectList;
			this.inSelectList = false;
			// An empty result from the formatter means it does not handle this function, and the
			// base writer renders it.
			string text = this.FunctionFormatter.RenderFunction(function);
			if (StringUtils.bJ(text))
			{
				text = base.WriteFunction(function);
			}
			this.inSelectList = previous;
			string result = text;
			return result;
		}

		/// <summary>
		/// Precondition: the schema contains the column, since its record is dereferenced without a
		/// check. CompositeSource values are formatted one by one into a parenthesized list.
		/// </summary>
		private string FormatComparisonValue(ColumnExpr column, ConditionOperand value, TableSchema schema)
		{
			if (value is CompositeSource)
			{
				IndentBuilder text = new IndentBuilder();
				text.YH("(");
				ConditionOperand[] values = ((CompositeSource)value).X();
				int index = 0;
				while (index < values.Length)
				{
					if (index > 0)
					{
						text.YH(", ");
					}
					text.YH(this.FormatComparisonValue(column, values[index], schema));
					index++;
				}
				text.YH(")");
				string list = text.ToString();
				return list;
			}
			ColumnRecord columnInfo = schema.O(column.p());
			bool isTimestamp = columnInfo.U() == 6 && StringUtils.Bv(columnInfo.iK("other:timestamp"), false);
			bool isInterval = StringUtils.BY(columnInfo.iK("other:dataType"), "INTERVAL");
			string formatted = null;
			switch (columnInfo.U())
			{
				// Type 6 uses a microsecond pattern, with a zone offset only for columns flagged
				// other:timestamp. Values that do not parse are cast to TIMESTAMP or DATETIME
				// instead.
				case 6 :
				{
					string format = isTimestamp ? "yyyy-MM-dd HH:mm:ss.ffffffzzz" : "yyyy-MM-dd HH:mm:ss.ffffff";
					formatted = this.FormatDateTimeLiteral(value, format, false);
					if (StringUtils.bJ(formatted))
					{
						if (isTimestamp)
						{
							string timestampCast = "CAST(" + this.bY(value) + " AS TIMESTAMP)";
							return timestampCast;
						}
						else
						{
							string dateTimeCast = "CAST(" + this.bY(value) + " AS DATETIME)";
							return dateTimeCast;
						}
					}
					else
					{
						return formatted;
					}
				}
				// Types 5 and 17 use an empty format; an unparsable value is cast to DATE or TIME
				// respectively.
				case 5 :
				{
					formatted = this.FormatDateTimeLiteral(value, "", false);
					if (StringUtils.bJ(formatted))
					{
						string dateCast = "CAST(" + this.bY(value) + " AS DATE)";
						return dateCast;
					}
					else
					{
						return formatted;
					}
				}
				case 17 :
				{
					formatted = this.FormatDateTimeLiteral(value, "", false);
					if (StringUtils.bJ(formatted))
					{
						string timeCast = "CAST(" + this.bY(value) + " AS TIME)";
						return timeCast;
					}
					else
					{
						return formatted;
					}
				}
				case 3 :
				{
					if (value is Literal)
					{
						Literal literal = (Literal)value;
						switch (literal.U())
						{
							// Literal kind 11 is TRUE only when its text is "1"; kinds 3 and 16
							// use their text upper-cased, defaulting to FALSE.
							case 11 :
							{
								string boolText = StringUtils.BY(literal.iY().v("0"), "1") ? "TRUE" : "FALSE";
								return boolText;
							}
							case 3 :
							case 16 :
							{
								string boolText = literal.iY().v("FALSE").ToUpper();
								return boolText;
							}
							default:
							{
								return base.bY(value);
							}
						}
					}
					return base.bY(value);
				}
				case 8 :
				case 10 :
				case 11 :
				case 12 :
				case 14 :
				case 15 :
				{
					// For these types a kind-16 literal is written as its raw text, or NULL when
					// it has none.
					if (value is Literal && ((Literal)value).U() == 16)
					{
						string literalText = value.iY().v("NULL");
						return literalText;
					}
					return base.bY(value);
				}
				default:
				{
					// Columns whose other:dataType is INTERVAL get their value cast to INTERVAL.
					if (isInterval)
					{
						string intervalCast = "CAST(" + this.bY(value) + " AS INTERVAL)";
						return intervalCast;
					}
					else
					{
						return base.bY(value);
					}
				}
			}
		}

		public override string WriteComparison(Condition condition)
		{
			this.inSelectList = false;
			if (condition is QualifiedComparison)
			{
				QualifiedComparison qualified = (QualifiedComparison)condition;
				ComparisonOp op = qualified.A();
				// Qualified comparisons are rewritten: Equal with O() false becomes IN and
				// NotEqual with O() true becomes NOT IN. Any other operator except IN and NOT IN
				// throws.
				if (!qualified.O() && op == ComparisonOp.Equal)
				{
					string inText = this.WriteComparison(new Comparison(qualified.h(), ComparisonOp.In, qualified.N()));
					return inText;
				}
				else if (qualified.O() && op == ComparisonOp.NotEqual)
				{
					string notInText = this.WriteComparison(new Comparison(qualified.h(), ComparisonOp.NotIn, qualified.N()));
					return notInText;
				}
				else if (!(op == ComparisonOp.In || op == ComparisonOp.NotIn))
				{
					throw new BigQueryException("GoogleBigQuery", "BigQuery only supports = ANY and != ALL. Other qualified comparisons are not supported.");
				}
			}
			if (condition is Comparison)
			{
				Comparison comparison = (Comparison)condition;
				ConditionOperand left = comparison.h();
				ConditionOperand right = comparison.N();
				ColumnRef column = null;
				ConditionOperand value = null;
				// IS NULL and IS NOT NULL are written by the base unchanged.
				if (comparison.A() == ComparisonOp.IsNotNull || comparison.A() == ComparisonOp.IsNull)
				{
					string text = base.WriteComparison(comparison);
					return text;
				}
				else if (this.IsNullLiteral(left) || this.IsNullLiteral(right))
				{
					string falseText = "FALSE";
					return falseText;
				}
				else
				{
					// The column may sit on either side; comparisons with no column side are
					// written by the base.
					if (left is ColumnRef)
					{
						column = (ColumnRef)left;
						value = right;
					}
					else if (right is ColumnRef)
					{
						column = (ColumnRef)right;
						value = left;
					}
					else
					{
						string text = base.WriteComparison(comparison);
						return text;
					}
					DatasetReference table = this.ResolveColumnTable(column);
					TableSchema schema = this.GetTableSchema(table);
					// Without schema information for the column the value cannot be typed, so the
					// base form is used.
					if (schema == null || !schema.y(column.p()))
					{
						string text = base.WriteComparison(comparison);
						return text;
					}
					else
					{
						string valueText = this.FormatComparisonValue(column, value, schema);
						// The original operand order is kept, so a value on the left stays on the
						// left.
						if (left is ColumnRef)
						{
							string text = this.bT(column) + " " + comparison.p() + " " + valueText;
							return text;
						}
						else
						{
							string text = valueText + " " + comparison.p() + " " + this.bT(column);
							return text;
						}
					}
				}
			}
			string result = base.WriteComparison(condition);
			return result;
		}

		public override string WriteStringLiteral(Literal literal)
		{
			// Literals starting with @@ are written verbatim.
			bool isVariable = literal.y() && literal.p().StartsWith("@@");
			if (isVariable)
			{
				string variable = literal.p();
				return variable;
			}
			else if (literal.y() && !this.cgs.h())
			{
				string text = base.WriteStringLiteral(literal);
				return text;
			}
			else
			{
				LiteralData data = literal.iY();
				// String values are single-quoted. CR and LF become \r and \n, and backslash and
				// quote get a leading backslash, so it's becomes 'it\'s'.
				if (data.D() == LiteralKind.String)
				{
					string value = data.v("");
					IndentBuilder text = new IndentBuilder("'");
					int index = 0;
					while (index < value.Length)
					{
						char ch = value[index];
						if (ch == '\r')
						{
							text.YH("\\r");
						}
						else if (ch == '\n')
						{
							text.YH("\\n");
						}
						else
						{
							if (ch == '\\' || ch == '\'')
							{
								text.YH('\\');
							}
							text.YH(ch);
						}
						index++;
					}
					text.YH("'");
					string quoted = text.ToString();
					return quoted;
				}
				else
				{
					string result = base.WriteStringLiteral(literal);
					return result;
				}
			}
		}

		/// <summary>
		/// Returns null for non-literals and for text that fails to parse; callers take null or
		/// empty as the signal to write a CAST instead. Lists recurse element by element.
		/// </summary>
		private string FormatDateTimeLiteral(ConditionOperand value, string format, bool withZone)
		{
			if (value is CompositeSource)
			{
				IndentBuilder text = new IndentBuilder();
				text.YH("(");
				ConditionOperand[] values = ((CompositeSource)value).X();
				int index = 0;
				while (index < values.Length)
				{
					ConditionOperand item = values[index];
					if (text.p() > 0)
					{
						text.YH(", ");
					}
					text.YH(this.FormatDateTimeLiteral(item, format, withZone));
					index++;
				}
				text.YH(")");
				string list = text.ToString();
				return list;
			}
			else if (value is Literal)
			{
				string raw = value.iY().v((string)null);
				CacheableResult parsed = null;
				try {
					parsed = CacheableResult.r(raw, withZone, true);
				}
				catch (Exception) {
					string failed = null;
					return failed;
				}
				LiteralData data = new LiteralData(LiteralKind.DateTime, parsed.U(format, withZone));
				string text = this.bY(new Literal(data));
				return text;
			}
			else
			{
				string none = null;
				return none;
			}
		}

		/// <summary>
		/// Qualifier lookup order is the tables collected in WriteQueryPreamble, then cgr.nS by
		/// y(), then the reference as given; a null reference means cgr.iu().
		/// </summary>
		private DatasetReference ResolveTable(DatasetReference table)
		{
			DatasetReference result;
			if (table == null)
			{
				result = cgr.iu();
			}
			else
			{
				DatasetReference found = null;
				if (this.referencedTables != null)
				{
					try {
						found = QueryTranslator.ResolveTableReference(table.y(), this.referencedTables);
					}
					catch (BigQueryException) {}
				}
				if (found == null)
				{
					found = this.cgr.nS(table.y());
				}
				if (found == null)
				{
					result = table;
				}
				else
				{
					result = found;
				}
			}
			return result;
		}

		/// <summary>
		/// A binding from the catalog scope takes precedence; otherwise the qualifier is resolved
		/// by ResolveTable.
		/// </summary>
		private DatasetReference ResolveColumnTable(ColumnExpr expr)
		{
			DatasetReference table;
			if (this.catalogProvider != null)
			{
				ColumnScope columns = this.catalogProvider.FindColumnScope(this.cgr);
				ColumnBinding binding = columns.FindColumn(this.cgr, expr, false);
				table = binding != null ? binding.source : this.ResolveTable(expr.ig());
			}
			else
			{
				table = this.ResolveTable(expr.ig());
			}
			return table;
		}

		/// <summary>
		/// Returns null for J() tables. A failed name split keeps the original parts. The schema
		/// reader is tried first, and any failure there falls back to the Schemas cache keyed by
		/// the unsplit table.c() lower-cased.
		/// </summary>
		protected internal TableSchema GetTableSchema(DatasetReference table)
		{
			if (table.J())
			{
				return null;
			}
			string catalog = table.G();
			string schemaName = table.D();
			string tableName = table.v();
			try {
				string[] parts = QueryResponseHandler.SplitTableName(catalog, schemaName, tableName, false);
				catalog = parts[0];
				schemaName = parts[1];
				tableName = parts[2];
			}
			catch (BigQueryException) {}
			if (schemaReader != null)
			{
				try {
					TableSchema schema = new TableSchema(schemaReader.Re(catalog, schemaName, tableName));
					return schema;
				}
				catch (Exception) {}
			}
			if (this.Schemas != null)
			{
				TableSchema cached = this.Schemas.X(table.c().ToLower());
				return cached;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Uses the same name split as GetTableSchema; primary selects RZ and otherwise Rx. The
		/// first identity is returned, and none or any failure gives null.
		/// </summary>
		protected internal TableIdentity GetTableSampleSpec(DatasetReference table, bool primary)
		{
			if (table.J())
			{
				return null;
			}
			string catalog = table.G();
			string schemaName = table.D();
			string tableName = table.v();
			try {
				string[] parts = QueryResponseHandler.SplitTableName(catalog, schemaName, tableName, false);
				catalog = parts[0];
				schemaName = parts[1];
				tableName = parts[2];
			}
			catch (BigQueryException) {}
			if (schemaReader != null)
			{
				try {
					TableIdentity[] identities = primary ? this.schemaReader.RZ(catalog, schemaName, tableName) : this.schemaReader.Rx(catalog, schemaName, tableName);
					if (identities.Length == 0)
					{
						return null;
					}
					return identities[0];
				}
				catch (Exception) { }
			}
			return null;
		}

		/// <summary>
		/// Expressions without an alias come back unchanged; the five known kinds are rebuilt with
		/// no alias and the flag cleared; any other kind gives null.
		/// </summary>
		protected internal ColumnExpr StripColumnAlias(ColumnExpr expr)
		{
			ColumnExpr stripped;
			if (!expr.y())
			{
				stripped = expr;
			}
			else if (expr is ColumnRef)
			{
				ColumnRef column = (ColumnRef)expr;
				stripped = new ColumnRef(column.ig(), column.p(), (string)null, column.il(), false);
			}
			else if (expr is Bar)
			{
				Bar function = (Bar)expr;
				stripped = new Bar(function.p(), (string)null, function.h(), false, function.N());
			}
			else if (expr is ValueExpr)
			{
				ValueExpr value = (ValueExpr)expr;
				stripped = new ValueExpr((string)null, (Literal)value.ix());
			}
			else if (expr is TypedExpr)
			{
				TypedExpr typed = (TypedExpr)expr;
				stripped = new TypedExpr((string)null, (SubqueryHolder)typed.ix());
			}
			else if (expr is WrappedExpr)
			{
				WrappedExpr wrapped = (WrappedExpr)expr;
				stripped = new WrappedExpr((string)null, (BinaryExpr)wrapped.ix());
			}
			else
			{
				stripped = null;
			}
			return stripped;
		}

		/// <summary>
		/// A column counts as not simple only when its record says record, geography or json, or
		/// mode repeated. Non-columns and columns without metadata or a data type count as simple.
		/// </summary>
		protected internal bool IsSimpleColumn(ConditionOperand operand, bool resolveAlias)
		{
			if (resolveAlias)
			{
				ConditionOperand original = operand;
				operand = this.FindSelectAlias(operand);
				if (operand == null)
				{
					operand = original;
				}
			}
			if (!(operand is ColumnRef))
			{
				return true;
			}
			ColumnRef column = (ColumnRef)operand;
			DatasetReference table = this.ResolveColumnTable(column);
			TableSchema schema = this.GetTableSchema(table);
			ColumnRecord columnInfo = schema == null ? null : schema.O(column.p());
			if (columnInfo == null)
			{
				return true;
			}
			string dataType = columnInfo.iK("other:dataType");
			string mode = columnInfo.iK("other:mode");
			if (StringUtils.bJ(dataType))
			{
				return true;
			}
			else
			{
				bool simple = !StringUtils.BY(dataType, "record") && !StringUtils.BY(dataType, "geography") && !StringUtils.BY(dataType, "json") && !StringUtils.BY(mode, "repeated");
				return simple;
			}
		}

		/// <summary>
		/// Precondition met by IsSimpleColumn: past the first check the operand is a ColumnRef with
		/// a schema record, so the cast and dereferences are valid. Passing !resolveAlias keeps the
		/// alias from being resolved twice. When recordType holds, the mapped type is recorded
		/// under the output name with a "string:" prefix.
		/// </summary>
		protected internal ConditionOperand WrapJsonColumn(ConditionOperand operand, bool recordType, bool resolveAlias)
		{
			bool resolved = false;
			ConditionOperand original = (ConditionOperand)operand.ii();
			if (resolveAlias)
			{
				operand = this.FindSelectAlias(operand);
				if (operand == null)
				{
					operand = original;
				}
				else
				{
					resolved = true;
				}
			}
			if (this.IsSimpleColumn(operand, !resolveAlias))
			{
				return original;
			}
			ColumnRef column = (ColumnRef)operand;
			DatasetReference table = this.ResolveColumnTable(column);
			TableSchema schema = this.GetTableSchema(table);
			ColumnRecord columnInfo = schema.O(column.p());
			string dataType = StringUtils.BP(columnInfo.iK("other:dataType"), "").ToUpper();
			string mode = StringUtils.BP(columnInfo.iK("other:mode"), "").ToUpper();
			string outputName = column.f();
			if (recordType)
			{
				string sqlType = QueryResponseHandler.MapToSqlType(dataType, mode);
				this.TypeHints.X(outputName, "string:" + sqlType);
			}
			// An operand reached through a select alias is returned as the original reference, not
			// wrapped again.
			if (resolved)
			{
				return original;
			}
			else
			{
				ExpressionList<ConditionOperand> args = new ExpressionList<ConditionOperand>();
				if (original is ColumnExpr)
				{
					args.Add(this.StripColumnAlias((ColumnExpr)original));
				}
				else
				{
					args.Add(original);
				}
				// The argument has its alias stripped, and the call takes the column's output
				// name, so the select list keeps the same column name.
				Bar toJson = new Bar("TO_JSON_STRING", outputName, args);
				return toJson;
			}
		}

		/// <summary>
		/// Qualified columns and unmatched names give null; an unqualified name equal to a select
		/// item's f() yields that item without its alias. Non-column operands are returned
		/// unchanged.
		/// </summary>
		protected internal ConditionOperand FindSelectAlias(ConditionOperand operand)
		{
			if (operand is ColumnRef)
			{
				ColumnRef column = (ColumnRef)operand;
				if (column.ig() != null)
				{
					return null;
				}
				Cursor2<ColumnExpr> items = this.cgr.iH().O();
				try {
					while(items.MoveNext())
					{
						ColumnExpr item = items.Current;
						if (StringUtils.BY(item.f(), column.p()))
						{
							ConditionOperand target = this.StripColumnAlias(item);
							return target;
						}
					}
				} finally {
					if (items != null)
					{
						items.Dispose();
					}
				}
				return null;
			}
			return operand;
		}

		/// <summary>
		/// Registers scopes only for sources that have none, copying the table and column scopes of
		/// parentSource.
		/// </summary>
		protected internal void SyncScope(CommandSource source)
		{
			if (catalogProvider == null)
			{
				return;
			}
			TableScope existing = catalogProvider.FindTableScope(source);
			if (existing != null)
			{
				return;
			}
			TableScope tables = catalogProvider.FindTableScope(this.parentSource);
			ColumnScope columns = catalogProvider.FindColumnScope(this.parentSource);
			catalogProvider.RegisterTable(source, tables, columns);
		}

		protected internal ColumnRef2 FindCatalogModel(DatasetReference table)
		{
			if (catalogProvider == null)
			{
				return null;
			}
			TableScope tables = catalogProvider.FindTableScope(cgr);
			if (tables == null)
			{
				return null;
			}
			return tables.FindColumnByRef(cgr, table);
		}

		protected internal ColumnRef2 FindModelFor(string name)
		{
			if (catalogProvider == null)
			{
				return null;
			}
			TableScope tables = catalogProvider.FindTableScope(cgr);
			if (tables == null)
			{
				return null;
			}
			// With useRewriteFilter set, names are looked up through LookupByName with true
			// instead of FindColumnByName.
			if (useRewriteFilter)
			{
				return tables.LookupByName(cgr, name, true);
			}
			return tables.FindColumnByName(cgr, name);
		}

		/// <summary>
		/// Returns the column bindings of the current source's column scope, which WriteSelectList
		/// matches to select items by position.
		/// </summary>
		protected internal ConditionBatch<ColumnBinding> GetPartitionFilters()
		{
			if (catalogProvider == null)
			{
				return null;
			}
			ColumnScope columns = catalogProvider.FindColumnScope(cgr);
			if (columns == null)
			{
				return null;
			}
			ConditionBatch<ColumnBinding> bindings = columns.GetColumns();
			return bindings;
		}

		protected internal ColumnBinding FindModelForColumn(ColumnExpr expr, bool useAlias)
		{
			if (catalogProvider == null)
			{
				return null;
			}
			ColumnScope columns = catalogProvider.FindColumnScope(cgr);
			if (columns == null)
			{
				return null;
			}
			return columns.FindColumn(cgr, expr, useAlias);
		}
	}
}
