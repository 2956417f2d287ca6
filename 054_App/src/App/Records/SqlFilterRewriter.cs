/*
 * Rewrites SELECT statements against MailChimp metadata so that a filter on one table also reaches
 * a related table through a generated sub-select. BuildFieldMappings collects every non-root
 * filter record. For each record's tables, ProcessRecord registers the join-style comparisons of
 * its filter in FieldMappings, asks GetCandidates for table bindings and trims them with
 * SelectCandidates and GetMatchKind. It then hands each remaining binding to
 * SelectStatementBuilder, which ANDs a sub-select into the statements that reference the table.
 * FieldMappings is rebuilt per record, and both it and MatchLimits are emptied when the pass ends.
 * The base CreateCandidates yields null, so bindings come only from overrides.
 */
using System;

namespace App.Records
{
	/// <summary>
	/// Rewrites SQL filters so that related MailChimp tables are reached through generated sub-selects.
	/// </summary>
	internal partial class SqlFilterRewriter : RewriterBase
	{
		/// <summary>
		/// The connection cast to settings at construction. It supplies key values, configuration
		/// and metadata to the sub-select builder.
		/// </summary>
		protected internal ConnectionSettings MetadataSource;

		/// <summary>
		/// Join-style comparisons of the record being processed, keyed by alias.column or by the
		/// bare lower-cased column.
		/// </summary>
		protected internal ParameterMap<string, FieldMapping> FieldMappings = new ParameterMap<string, FieldMapping>();

		/// <summary>
		/// Cap on chosen bindings per lower-case table name. Tables absent here get a cap of 1.
		/// </summary>
		protected internal ParameterMap<string, int> MatchLimits = new ParameterMap<string, int>();

		/// <summary>
		/// When true, RegisterMappings does not descend into non-AND compounds, so OR branches add
		/// no mappings.
		/// </summary>
		public bool FlattenOr = false;

		public SqlFilterRewriter(ConnectionBase connection, ConfigChain config) : base(connection, config)
		{
			MetadataSource = (ConnectionSettings)connection;
		}

		public override QueryCursor RewriteExpression(ExpressionNode expression, RecordReaderOptions options, int level)
		{
			QueryContext context = expression.Qy();
			QueryCursor cursor;
			// Both branches run the base rewrite. The only difference is that mappings and
			// sub-selects are built first when QueryHelper.K returns false.
			bool handled = !QueryHelper.K(MetadataSource, expression);
			if (!handled)
			{
				cursor = base.RewriteExpression(expression, options, level);
			}
			else
			{
				this.BuildFieldMappings(context);
				cursor = base.RewriteExpression(expression, options, level);
			}

			return cursor;
		}

		public virtual void BuildFieldMappings(QueryContext context)
		{
			// Only select expansions are rewritten.
			if (context.Xa().F() != ExpansionKind.Select)
			{
				return;
			}

			SqlFilterRewriter.StatementCollector collector = new SqlFilterRewriter.StatementCollector(context.Xa());
			ItemList<FilterRecord> records = collector.CollectStatements();
			using (ObjectEnumerator<FilterRecord> recordEnumerator = records.T())
			{
				while (recordEnumerator.MoveNext())
				{
					FilterRecord record = recordEnumerator.Current;
					// Reset for each record, so the mappings of one record never decide candidates
					// for another.
					FieldMappings = new ParameterMap<string, FieldMapping>();
					// Root records and records without a ja() table are skipped.
					if (record is RootRecord || record.ja() == null)
					{
						continue;
					}

					if (!record.ja().z())
					{
						// The record's own table is processed first, then the table of each column
						// condition, each time with the same record filter.
						ProcessRecord(record, record.ja().x(), record.ja().g());
					}

					using (ColumnEnumerator<ColumnCondition> conditions = record.XX().C())
					{
						while (conditions.MoveNext())
						{
							ColumnCondition condition = conditions.Current;
							if (!condition.q().z())
							{
								ProcessRecord(record, condition.q().x(), condition.q().g());
							}
						}
					}
				}
			}

			// Clearing MatchLimits here means limits set before the pass apply to that pass only.
			FieldMappings = new ParameterMap<string, FieldMapping>();
			MatchLimits = new ParameterMap<string, int>();
		}

		public virtual void ProcessRecord(FilterRecord record, string tableName, string alias)
		{
			if (record.Xu() != null)
			{
				// Mappings are registered before candidates are chosen, because SelectCandidates
				// consults them through HasMapping.
				RegisterMappings(record.Xu(), alias);
			}

			ItemList<TableBinding> candidates = GetCandidates(tableName, alias);
			if (candidates == null || candidates.jc() <= 0)
			{
				return;
			}

			candidates = SelectCandidates(tableName, alias, candidates);
			int listCount = 0;
			ItemList<TableBinding> selected = new ItemList<TableBinding>();
			using (ObjectEnumerator<TableBinding> enumerator = candidates.T())
			{
				while (enumerator.MoveNext())
				{
					TableBinding binding = enumerator.Current;
					MatchKind kind = GetMatchKind(binding, MetadataSource);
					binding.Kind = kind;
					// Of the list-style kinds only the first binding is kept, and None is always
					// dropped; for example, ValueList, SubSelect, Constant, None yields ValueList
					// and Constant.
					if (kind == MatchKind.ValueList || kind == MatchKind.SubSelect)
					{
						if (listCount == 0)
						{
							selected.Add(binding);
						}

						listCount++;
					}
					else if (kind != MatchKind.None)
					{
						selected.Add(binding);
					}
				}
			}

			using (ObjectEnumerator<TableBinding> enumerator = selected.T())
			{
				while (enumerator.MoveNext())
				{
					TableBinding binding = enumerator.Current;
					// Bindings that name columns get a WHERE built from the record filter
					// restricted to those columns. An empty condition leaves WhereClause
					// unchanged.
					if (binding.Columns.Length > 0)
					{
						string condition = BuildCondition(record.Xu(), binding.Columns, binding.GetAliasMap());
						if (!PropertyChecker.XE(condition))
						{
							binding.WhereClause = "WHERE " + condition;
						}
					}

					// A new builder walks the whole record for each binding, so several bindings
					// can each add their own sub-select.
					new SqlFilterRewriter.SelectStatementBuilder(MetadataSource, tableName, alias, binding).Run(record);
				}
			}
		}

		private string BuildCondition(FilterExpression filter, string[] columnNames, ParameterMap<string, string> aliases)
		{
			TextAppender text = new TextAppender();
			// Only AND compounds are combined, and OR, NOT and other nodes give an empty string
			// and drop out. With one side empty the other is used alone; for example, ListId = 'x'
			// AND Status = 'y' with columns [ListId] gives only the ListId comparison.
			if (filter is CompoundFilter && ((CompoundFilter)filter).q() == LogicalOperator.And)
			{
				CompoundFilter compound = (CompoundFilter)filter;
				string left = BuildCondition(compound.m(), columnNames, aliases);
				string right = BuildCondition(compound.e(), columnNames, aliases);
				if (!PropertyChecker.XE(left) && !PropertyChecker.XE(right))
				{
					text.ka("(").ka(left).ka(" ").ka(compound.q()).ka(" ").ka(right).ka(")");
				}
				else if (!PropertyChecker.XE(left))
				{
					text.ka(left);
				}
				else
				{
					text.ka(right);
				}
			}
			else if (filter is ComparisonFilter)
			{
				ComparisonFilter comparison = (ComparisonFilter)filter;
				// A comparison contributes only when a column term matching one of the names faces
				// a literal. The column is renamed through the alias map, and the literal is
				// quoted after EscapeLiteral.
				foreach (string columnName in columnNames)
				{
					if (comparison.W() is ColumnTerm && PropertyChecker.NI(((ColumnTerm)comparison.W()).P(), columnName))
					{
						if (comparison.K() is LiteralValue)
						{
							text.ka(ResolveAlias(((ColumnTerm)comparison.W()).P(), aliases)).ka(" ").ka(comparison.x()).ka(" '").ka(EscapeLiteral(((LiteralValue)comparison.K()).P())).ka("'");
						}
					}
					else if (comparison.K() is ColumnTerm && PropertyChecker.NI(((ColumnTerm)comparison.K()).P(), columnName))
					{
						if (comparison.W() is LiteralValue)
						{
							text.ka("'").ka(EscapeLiteral(((LiteralValue)comparison.W()).P())).ka("' ").ka(comparison.x()).ka(" ").ka(ResolveAlias(((ColumnTerm)comparison.K()).P(), aliases));
						}
					}
				}
			}

			return text.ToString();
		}

		private string BuildPlainCondition(FilterExpression filter, string[] columnNames)
		{
			// A null alias map makes ResolveAlias keep column names as written.
			string condition = BuildCondition(filter, columnNames, null);
			return condition;
		}

		private static string EscapeLiteral(string value)
		{
			// Doubling single quotes keeps the value inside its quoted SQL literal; for example,
			// O'Brien becomes O''Brien. Null stays null.
			return value == null ? null : value.Replace("'", "''");
		}

		private static string EscapeBraces(string value)
		{
			// Sub-select text carries {0} to {4} placeholders, so literal braces in values are
			// doubled as composite format strings require; for example, {x} becomes {{x}}.
			return value == null ? null : value.Replace("{", "{{").Replace("}", "}}");
		}

		private string ResolveAlias(string name, ParameterMap<string, string> aliases)
		{
			string result;
			// Without a map, or with one whose P() is zero, the name is kept. Otherwise a mapped
			// name replaces it only when the map holds that exact key.
			bool hasAliases = aliases != null && aliases.P() != 0;
			if (!hasAliases)
			{
				result = name;
			}
			else
			{
				result = aliases.ContainsKey(name) ? aliases.J(name) : name;
			}

			return result;
		}

		/// <summary>
		/// Registers the column mappings found in the comparisons of a filter.
		/// </summary>
		public virtual bool RegisterMappings(FilterExpression filter, string alias)
		{
			if (filter is CompoundFilter)
			{
				CompoundFilter compound = (CompoundFilter)filter;
				// Both children are visited for AND, and for any compound when FlattenOr is false.
				// NOT is unwrapped, so negated comparisons still register.
				if (!(FlattenOr && compound.q() != LogicalOperator.And))
				{
					RegisterMappings(compound.m(), alias);
					RegisterMappings(compound.e(), alias);
				}
			}
			else if (filter is NotFilter)
			{
				return RegisterMappings(((NotFilter)filter).Y(), alias);
			}
			else if (filter is ComparisonFilter)
			{
				ComparisonFilter comparison = (ComparisonFilter)filter;
				ColumnKind operation = comparison.l();
				// Only Equal and In count as join comparisons. The column may stand on either
				// side, and the value must yield a non-null XR().
				if (IsJoinOperator(operation))
				{
					ColumnTerm column = null;
					FilterExpression value = null;
					if (comparison.W() is ColumnTerm)
					{
						column = (ColumnTerm)comparison.W();
						value = comparison.K();
					}
					else if (comparison.K() is ColumnTerm)
					{
						column = (ColumnTerm)comparison.K();
						value = comparison.W();
					}

					if (column != null && value != null && value.XR() != null)
					{
						TermInfo term = column.Xy();
						FieldMapping mapping = new FieldMapping();
						mapping.b(column.P());
						mapping.D(value.XR().l((string)null));
						mapping.A(term);
						mapping.q(operation);
						if (term != null)
						{
							// With term info, the key uses an alias derived through Nt from the
							// term's g() and x(), falling back to the incoming alias. Without term
							// info the bare lower-cased column is the key, and a later comparison
							// on the same key goes through m with the newer mapping.
							alias = PropertyChecker.Nt(PropertyChecker.Nt(term.g(), term.x()), alias);
							FieldMappings.m(MakeKey(alias, mapping.m()), mapping);
						}
						else
						{
							FieldMappings.m(mapping.m().ToLower(), mapping);
						}
					}
				}
			}

			// Every path ends in false, including the NOT branch, whose recursion does the same.
			return false;
		}

		public virtual bool IsJoinOperator(ColumnKind operation)
		{
			bool result = operation == ColumnKind.Equal || operation == ColumnKind.In;
			return result;
		}

		protected internal virtual string MakeKey(string alias, string column)
		{
			column = PropertyChecker.Nt(column, "");
			// An empty alias gives the column alone; alias m and column listid give m.listid
			// before XN is applied.
			string key = PropertyChecker.XN(PropertyChecker.XE(alias) ? column : alias + "." + column);
			return key;
		}

		protected internal bool HasMapping(string alias, string column)
		{
			// The alias-qualified key is looked up first, then the bare column. A mapping with
			// term info counts only when its term's g() matches the alias, while one without term
			// info always counts.
			column = PropertyChecker.Nt(column, "").ToLower();
			FieldMapping mapping = FieldMappings.J(MakeKey(alias, column));
			bool result;
			bool found = mapping != null;
			if (!found)
			{
				mapping = FieldMappings.J(column);
			}

			found = mapping != null;
			if (!found)
			{
				result = false;
			}
			else
			{
				result = mapping.e() == null || PropertyChecker.NI(mapping.e().g(), alias);
			}

			return result;
		}

		public virtual ItemList<SqlFilterRewriter.TableBinding> GetCandidates(string tableName, string alias)
		{
			ItemList<SqlFilterRewriter.TableBinding> candidates = CreateCandidates(tableName);
			return candidates;
		}

		public virtual ItemList<SqlFilterRewriter.TableBinding> CreateCandidates(string tableName)
		{
			ItemList<SqlFilterRewriter.TableBinding> candidates = null;
			// The base returns null, which ProcessRecord treats like an empty list.
			return candidates;
		}

		private static MatchKind GetMatchKind(SqlFilterRewriter.TableBinding binding, ConnectionSettings settings)
		{
			MatchKind kind;
			bool hasAlias = !PropertyChecker.XE(binding.Alias);
			// Checks run in order: no alias gives Direct; a key column whose settings.Oj value XE
			// does not reject gives Constant; non-empty InValues gives ValueList; a column name
			// gives SubSelect; anything else gives None.
			if (!hasAlias)
			{
				kind = MatchKind.Direct;
			}
			else
			{
				bool noKey = binding.KeyColumn == null || PropertyChecker.XE(settings.Oj(binding.KeyColumn));
				if (!noKey)
				{
					kind = MatchKind.Constant;
				}
				else
				{
					bool noValues = binding.InValues == null || !(binding.InValues.Length > 0);
					if (!noValues)
					{
						kind = MatchKind.ValueList;
					}
					else
					{
						bool noColumn = PropertyChecker.XE(binding.ColumnName);
						if (!noColumn)
						{
							kind = MatchKind.SubSelect;
						}
						else
						{
							kind = MatchKind.None;
						}
					}
				}
			}

			return kind;
		}

		private ItemList<SqlFilterRewriter.TableBinding> SelectCandidates(string tableName, string alias, ItemList<SqlFilterRewriter.TableBinding> candidates)
		{
			ItemList<SqlFilterRewriter.TableBinding> selected = new ItemList<SqlFilterRewriter.TableBinding>();
			// HasMapping is asked about each binding's table name. Candidates already mapped count
			// toward the limit without being returned, and unmapped ones are added until the count
			// reaches it. With limit 1, one mapped candidate means nothing is returned; with none
			// mapped only the first unmapped one is returned.
			int count = 0, limit = MatchLimits.ContainsKey(tableName.ToLower()) ? MatchLimits.J(tableName.ToLower()) : 1;
			using (ObjectEnumerator<SqlFilterRewriter.TableBinding> enumerator = candidates.T())
			{
				while (enumerator.MoveNext())
				{
					if (HasMapping(alias, enumerator.Current.TableName))
					{
						count++;
					}
				}
			}

			using (ObjectEnumerator<SqlFilterRewriter.TableBinding> enumerator = candidates.T())
			{
				while (enumerator.MoveNext())
				{
					SqlFilterRewriter.TableBinding binding = enumerator.Current;
					if (!HasMapping(alias, binding.TableName) && count < limit)
					{
						selected.Add(binding);
						count++;
					}
				}
			}

			return selected;
		}

		/// <summary>
		/// One candidate related table. Alias, KeyColumn, InValues and ColumnName decide Kind in
		/// GetMatchKind, and TableName, Alias, ColumnName and WhereClause fill placeholders {1} to
		/// {4} of the sub-select.
		/// </summary>
		public sealed class TableBinding
		{
			public string TableName;
			public string Alias;
			public string ColumnName;
			public string KeyColumn;
			public string WhereClause;
			public string[] InValues;
			public SqlFilterRewriter.MatchKind Kind;

			public TableBinding(string tableName, string alias, string columnName) : this(tableName, alias, columnName, null, null)
			{
			}

			/// <summary>
			/// Empty by default, in which case ProcessRecord builds no WHERE for the binding.
			/// </summary>
			public string[] Columns = new string[0];

			/// <summary>
			/// Starts empty and is returned live by GetAliasMap, so callers fill it in place for
			/// BuildCondition to rename columns.
			/// </summary>
			private ParameterMap<string, string> aliasMap = new ParameterMap<string, string>();

			public TableBinding(string tableName, string alias, string columnName, string keyColumn, string whereClause)
			{
				TableName = tableName;
				this.Alias = alias;
				ColumnName = columnName;
				KeyColumn = keyColumn;
				this.WhereClause = whereClause;
			}

			public ParameterMap<string, string> GetAliasMap()
			{
				ParameterMap<string, string> map = aliasMap;
				return map;
			}
		}

		/// <summary>
		/// Adds a sub-select on the bound table to the filter of a statement that references it.
		/// </summary>
		private sealed class SelectStatementBuilder : FilterVisitor
		{
			/// <summary>
			/// Set once a sub-select has been added to the current statement, which limits each
			/// statement to one.
			/// </summary>
			private bool subSelectAdded;

			private readonly string tableName;

			private readonly ConnectionSettings metadata;

			private readonly string alias;

			private readonly SqlFilterRewriter.TableBinding binding;

			/// <summary>
			/// Set by TransformTerm for a term whose z() holds. The next statement visit is then
			/// skipped once and the flag is cleared.
			/// </summary>
			private bool skipNext = false;

			private ItemList<TermInfo> terms = new ItemList<TermInfo>();

			/// <summary>
			/// Statements produced by BuildSubSelect. Visits to them are refused so the builder
			/// never injects into its own sub-selects.
			/// </summary>
			private readonly ItemList<QueryNode> injectedNodes = new ItemList<QueryNode>();

			public SelectStatementBuilder(ConnectionSettings metadata, string tableName, string alias, SqlFilterRewriter.TableBinding binding)
			{
				this.metadata = metadata;
				this.tableName = tableName;
				this.alias = alias;
				this.binding = binding;
			}

			public void Run(QueryNode node)
			{
				try
				{
					VisitStatement(node);
				}
				catch (Exception ex)
				{
					throw new MailChimpException("", PropertyChecker.ma(ex));
				}
			}

			protected override bool VisitStatement(QueryNode node)
			{
				bool result;
				if (skipNext)
				{
					skipNext = false;
					result = false;
				}
				else
				{
					// Per-statement state is reset on each visit, so ReferencesTarget only checks
					// terms seen since this statement began.
					subSelectAdded = false;
					terms = new ItemList<TermInfo>();
					if (injectedNodes.Contains(node))
					{
						result = false;
					}
					else
					{
						result = base.VisitStatement(node);
					}
				}

				return result;
			}

			protected override TermInfo TransformTerm(TermInfo term)
			{
				skipNext = term.z();
				if (!skipNext)
				{
					terms.Add(term);
				}

				return base.TransformTerm(term);
			}

			protected override FilterNode TransformNode(FilterNode node)
			{
				// This runs only in Select mode (dmj) and only once per statement. If a collected
				// term names the target table and alias, the sub-select is ANDed to the existing
				// filter, or becomes the filter when there is none.
				if (dmj == SelectionMode.Select && !subSelectAdded)
				{
					if (ReferencesTarget())
					{
						subSelectAdded = true;
						FilterNode subSelect = BuildSubSelect();
						if (subSelect is ReferenceNode)
						{
							injectedNodes.Add(((ReferenceNode)subSelect).v());
						}

						node = node == null ? subSelect : new CompoundFilter(node, LogicalOperator.And, subSelect);
					}
				}

				return base.TransformNode(node);
			}

			private bool ReferencesTarget()
			{
				bool found = false;
				using (ObjectEnumerator<TermInfo> enumerator = terms.T())
				{
					while (enumerator.MoveNext())
					{
						TermInfo term = enumerator.Current;
						// Table and alias must both match, and one matching term is enough.
						found |= PropertyChecker.NI(term.x(), tableName) && PropertyChecker.NI(term.g(), alias);
					}
				}

				return found;
			}

			private FilterNode BuildSubSelect()
			{
				TextAppender text = new TextAppender();
				string source;
				if (PropertyChecker.XE(alias))
				{
					source = "[" + tableName + "]";
				}
				else
				{
					source = "[" + tableName + "] AS [" + alias + "]";
				}

				if (binding.Kind == MatchKind.Direct)
				{
					text.ka("Select * From ").ka(source).ka(" {4}");
				}
				else if (binding.Kind == MatchKind.Constant)
				{
					text.ka("Select * From ").ka(source).ka(" WHERE [{0}].[{1}] = '").ka(EscapeBraces(EscapeLiteral(metadata.Oj(binding.KeyColumn)))).ka("'");
				}
				else if (binding.Kind == MatchKind.ValueList)
				{
					text.ka("Select * From ").ka(source).ka(" WHERE [{0}].[{1}] IN (");
					for (int index = 0; index < binding.InValues.Length; index++)
					{
						text.ka(index == 0 ? "" : ",").ka("'").ka(EscapeBraces(EscapeLiteral(binding.InValues[index]))).ka("'");
					}

					text.ka(")");
				}
				else if (binding.Kind == MatchKind.SubSelect)
				{
					text.ka("Select * From ").ka(source).ka(" WHERE [{0}].[{1}] IN (SELECT [{2}].[{3}] FROM [{2}] {4})");
				}

				// Placeholders are filled as follows: {0} is the record alias or table, {1} is the
				// binding's table name used as a column, {2} the binding alias, {3} the binding
				// column and {4} the WhereClause or empty. For example, SubSelect for Members AS m
				// with binding Lists, l, Id reads Select * From [Members] AS [m] WHERE [m].[Lists]
				// IN (SELECT [l].[Id] FROM [l] ).
				string[] arguments = new string[5];
				arguments[0] = PropertyChecker.Nt(alias, tableName);
				arguments[1] = binding.TableName;
				arguments[2] = binding.Alias;
				arguments[3] = binding.ColumnName;
				arguments[4] = PropertyChecker.Nt(binding.WhereClause, "");
				string statementText = PropertyChecker.tQ(text.ToString(), arguments);
				// The text is parsed, its table aliases resolved, joins rewritten and aliases
				// bound, in that order, before its filter node is returned as the sub-select.
				QueryDefinition statement = QueryDefinition.Bt(statementText);
				statement.P(RuleFactory.La(new string[] { "ResolveTableAlias" }), new TableAliasRewriter(metadata));
				new JoinRewriter(metadata).VisitStatement(statement);
				BindAliases(statement);
				return statement.H().Xu();
			}

			private void BindAliases(QueryDefinition statement)
			{
				ConfigChain config = metadata.Ep();
				ParameterMap<string, ColumnList> tables = new ParameterMap<string, ColumnList>();
				// Only the first ColumnResolver in the configuration chain triggers resolution.
				// Columns found for each referenced term are stored under the term's x() table.
				while (config != null)
				{
					if (config is ColumnResolver)
					{
						try
						{
							ColumnResolver resolver = new ColumnResolver(metadata, null);
							ResultColumns<TermInfo> referenced = ColumnWalker.W(statement.U());
							using (ColumnEnumerator<TermInfo> enumerator = referenced.C())
							{
								while (enumerator.MoveNext())
								{
									TermInfo term = enumerator.Current;
									ColumnInfo[] found = resolver.Gh(term.i(), term.s(), term.x());
									if (found != null)
									{
										tables.m(term.x(), new ColumnList(found));
									}
								}
							}
						}
						catch (Exception)
						{
						}

						// Resolution failures are ignored, and the chain walk stops here either
						// way. AliasBinder then runs with whatever tables were collected.
						break;
					}

					config = config.yL();
				}

				new AliasBinder(metadata, tables).VisitStatement(statement);
			}
		}

		/// <summary>
		/// Collects the filter records of a statement.
		/// </summary>
		private sealed class StatementCollector : FilterVisitor
		{
			private readonly QueryDefinition query;

			private readonly ItemList<FilterRecord> records = new ItemList<FilterRecord>();

			public StatementCollector(QueryDefinition query)
			{
				this.query = query;
			}

			protected override bool VisitStatement(QueryNode node)
			{
				bool result;
				// Records are added before their children are visited, so outer records precede
				// nested ones in the list.
				bool isRecord = node is FilterRecord;
				if (isRecord)
				{
					records.Add((FilterRecord)node);
				}

				result = base.VisitStatement(node);
				return result;
			}

			public ItemList<FilterRecord> CollectStatements()
			{
				try
				{
					// Exceptions from the walk are rethrown as a MailChimpException built from
					// PropertyChecker.ma.
					VisitStatement(query);
				}
				catch (Exception ex)
				{
					throw new MailChimpException("", PropertyChecker.ma(ex));
				}

				ItemList<FilterRecord> result = records;
				return result;
			}
		}
	}
}
