/*
 * Translates a parsed SQL query tree into N1QL text for Couchbase by overriding QueryTextWriter's
 * hooks for table references, joins, select lists, GROUP BY, field references, literals, function
 * calls and comparisons. TranslateSelect runs first for each query: it builds a QueryTranslator
 * family analysis and, when the tables form a family, an AliasBuilder whose aliases
 * BuildFromClause later emits as UNNEST or subclass join clauses. Problems are either gathered in
 * CollectedErrors or kept in PendingError, which GetQueryText throws after base generation. The
 * selectDepth and InSelectList flags are set around nested rendering to steer SELECT-alias lookup
 * and AS output. Type codes from GetExpressionType drive ConvertToType and BuildPredicate, which
 * wrap operands in N1QL conversion functions when the matching capability flag is off.
 */
using System;

namespace App.Counters
{
	internal abstract class N1qlTranslatorBase : QueryTextWriter
	{
		/// <summary>
		/// Holds the error GetQueryText rethrows. RecordError, GetQueryText and TranslateSelect's
		/// catch block set it only while it is null, so the earliest of those failures is the one
		/// thrown; the family-analysis failure and BuildImplicitGroupBy's catch assign it directly.
		/// </summary>
		protected internal Exception PendingError;
		/// <summary>
		/// True only while base.BuildSelectList runs. BuildSelectItem saves it, clears it for its
		/// inner rendering and restores it, then reads it to decide whether to add an AS alias.
		/// </summary>
		protected internal bool InSelectList;
		/// <summary>
		/// One QualifiedIdentifier for each distinct named SELECT column and for each DOCUMENT
		/// column, filled by BuildSelectList and returned by GetProjectedColumns. Nothing clears
		/// it, so repeated BuildSelectList calls add to the same list.
		/// </summary>
		protected internal ItemList<QualifiedIdentifier> ProjectedColumns;
		/// <summary>
		/// Created anew by each TranslateSelect call and null before the first one, which is why
		/// GetTableReference, BuildJoinSequence and BuildFieldReference test it for null.
		/// </summary>
		protected internal QueryTranslator FamilyAnalysis;
		/// <summary>
		/// Assigned only when FamilyAnalysis reports IsInFamily; BuildFromClause walks its
		/// aliasNames and resolves each one through GetAlias.
		/// </summary>
		protected internal AliasBuilder FamilyJoins;
		private string lastSelectName;
		/// <summary>
		/// Computed in TranslateSelect from the source counts. BuildSelectList uses it to strip
		/// "alias." prefixes, and IsFamilyJoin returns it directly.
		/// </summary>
		private bool hasMultipleSources;
		/// <summary>
		/// Decides what BuildFieldReference does when a metadata lookup throws ComparisonException
		/// outside a DmlStatement: true builds a synthetic column with CreateDataColumn, false
		/// rethrows.
		/// </summary>
		private bool allowMetaFallback;
		private FunctionTranslator functionTranslator;
		protected internal SchemaRegistry schemaInfo;
		/// <summary>
		/// Keyed by lower-cased table name, because GetTableMetadata lower-cases table.S() before
		/// the lookup.
		/// </summary>
		protected internal KeyIndex<string, ColumnInfo2> bucketMetadata;
		/// <summary>
		/// Separator handed to NestedPathHelper when building field paths and marker paths from
		/// column metadata.
		/// </summary>
		protected internal string PathSeparator;
		/// <summary>
		/// Joins parent and child alias names; BuildFromClause removes the parent name plus this
		/// separator to get a child's relative name.
		/// </summary>
		protected internal string AliasSeparator;
		/// <summary>
		/// Left unset by the constructor, so it must be set through SetEnhancedSqlMarker or
		/// CopyStateTo before BuildFunctionCall reaches its Contains test on function names.
		/// </summary>
		protected internal string EnhancedSqlMarker;
		/// <summary>
		/// Each of these four flags turns off operand conversion in BuildPredicate for one class of
		/// left-hand type: SupportsArrayFunctions for the integer and decimal sets,
		/// ConvertNumericCompare for code 3, SupportsTypeCoercion for the string set,
		/// SupportsDateCompare for the date-time set.
		/// </summary>
		protected internal bool ConvertNumericCompare;
		protected internal bool SupportsDateCompare;
		protected internal bool SupportsArrayFunctions;
		protected internal bool SupportsTypeCoercion;
		protected internal bool UseNestedJoins;
		protected internal bool PreferCompactOutput;
		/// <summary>
		/// Zero means top-level rendering. BuildFieldReference and GetExpressionType look up SELECT
		/// aliases only at zero, so callers set it to 1 around renders that must see the raw column
		/// and reset it to 0 afterwards.
		/// </summary>
		protected internal int selectDepth;
		/// <summary>
		/// In collect mode RecordError stores each offending source object in CollectedErrors
		/// instead of setting PendingError, so GetQueryText does not throw for those problems.
		/// </summary>
		protected internal bool CollectErrors;
		protected internal ItemList<object> CollectedErrors;
		/// <summary>
		/// When true, ValidateJoin accepts natural joins outright and skips the missing-condition
		/// check, and BuildJoinPart supplies ON 1=1 for a join that has no condition.
		/// </summary>
		protected internal abstract bool AllowsCrossJoin();
		/// <summary>
		/// Used by BuildFromClause in place of BuildUnnest when UseNestedJoins is set; it receives
		/// the child alias, its field path, the parent's name, the ji test of the parent alias and
		/// the alias's IsRoot flag.
		/// </summary>
		protected internal abstract string BuildJoinClause(string alias, string fieldPath, string parentAlias, bool isTopLevel, bool isRoot);
		protected internal abstract string FormatKeyRef(string tableName);
		protected internal abstract string FormatValueRef(string tableName);
		/// <summary>
		/// Receives the pieces of a function name split on EnhancedSqlMarker and returns the name
		/// BuildFunctionCall rebuilds the call with.
		/// </summary>
		protected internal abstract string ExpandDocumentColumns(string[] parts);
		/// <summary>
		/// Defaults leave every capability flag false, so BuildPredicate converts operands until
		/// setters enable native comparisons; the separators start as "." and "_".
		/// </summary>
		public N1qlTranslatorBase(QueryExpression query, KeyIndex<string, ColumnInfo2> metadata, SchemaRegistry schema)
			: base(query)
		{
			jk(query.C());
			PendingError = null;
			InSelectList = false;
			ProjectedColumns = new ItemList<QualifiedIdentifier>();
			hasMultipleSources = false;
			functionTranslator = new FunctionTranslator(this);
			allowMetaFallback = false;
			bucketMetadata = metadata;
			schemaInfo = schema;
			PathSeparator = ".";
			AliasSeparator = "_";
			ConvertNumericCompare = false;
			SupportsDateCompare = false;
			SupportsArrayFunctions = false;
			SupportsTypeCoercion = false;
			CollectErrors = false;
			PreferCompactOutput = false;
		}

		public ItemList<QualifiedIdentifier> GetProjectedColumns()
		{
			ItemList<QualifiedIdentifier> columns = ProjectedColumns;
			return columns;
		}

		public string GetLastSelectName()
		{
			string name = lastSelectName;
			return name;
		}

		/// <summary>
		/// Each call with true replaces CollectedErrors with an empty list and drops anything
		/// gathered before; false keeps the old list, but RecordError stops adding to it.
		/// </summary>
		public void SetCollectErrors(bool value)
		{
			CollectErrors = value;
			if (CollectErrors)
			{
				CollectedErrors = new ItemList<object>();
			}
		}

		public void SetPreferCompact(bool value)
		{
			PreferCompactOutput = value;
		}

		public ItemList<object> GetCollectedErrors()
		{
			ItemList<object> errors = CollectedErrors;
			return errors;
		}

		/// <summary>
		/// In collect mode only the source object is kept and the message is dropped; otherwise the
		/// first message is wrapped in a ComparisonException and later ones are ignored while
		/// PendingError is set.
		/// </summary>
		protected internal void RecordError(string message, object source)
		{
			if (CollectErrors)
			{
				CollectedErrors.Add(source);
			}
			else
			{
				if (PendingError == null)
				{
					PendingError = new ComparisonException("Couchbase", message);
				}
			}
		}

		public void SetAllowMetaFallback(bool value)
		{
			allowMetaFallback = value;
		}

		public void SetConvertNumericCompare(bool value)
		{
			ConvertNumericCompare = value;
		}

		public void SetSupportsDateCompare(bool value)
		{
			SupportsDateCompare = value;
		}

		public void SetSupportsArrayFunctions(bool value)
		{
			SupportsArrayFunctions = value;
		}

		public void SetSupportsTypeCoercion(bool value)
		{
			SupportsTypeCoercion = value;
		}

		public void SetPathSeparator(string value)
		{
			PathSeparator = value;
		}

		public void SetAliasSeparator(string value)
		{
			AliasSeparator = value;
		}

		public void SetEnhancedSqlMarker(string value)
		{
			EnhancedSqlMarker = value;
		}

		public void SetUseNestedJoins(bool value)
		{
			UseNestedJoins = value;
		}

		/// <summary>
		/// Runs the base generation and then throws whatever error was recorded, giving an earlier
		/// PendingError priority over an exception from base generation. When the family analysis
		/// found an orphan table, it returns an empty string instead of the generated text.
		/// </summary>
		public override string GetQueryText()
		{
			string text = null;
			string result;
			try
			{
				text = base.GetQueryText();
			}
			catch (Exception ex)
			{
				if (PendingError == null)
				{
					PendingError = ex;
				}
			}
			if (PendingError != null)
			{
				throw PendingError;
			}
			if (FamilyAnalysis != null && FamilyAnalysis.HasOrphanTable())
			{
				result = "";
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Must run before the select list is rendered: it sets FamilyAnalysis, FamilyJoins and
		/// hasMultipleSources, which the other overrides read during base.TranslateSelect.
		/// </summary>
		public override void TranslateSelect(FromClause query)
		{
			FamilyAnalysis = new QueryTranslator(bucketMetadata, schemaInfo, query);
			FamilyAnalysis.SetEnhancedSqlMode(UseNestedJoins);
			// Validation runs only for non-union queries; unions are checked below for DOCUMENT
			// columns instead.
			if (!(query is AliasedSource))
			{
				try
				{
					FamilyAnalysis.ValidateQuery();
				}
				catch (Exception ex)
				{
					if (PendingError == null)
					{
						PendingError = ex;
					}
				}
				finally
				{
					// Sits in finally so family messages are still recorded when ValidateQuery
					// threw. A first error replaces any pending error with a family-analysis
					// ComparisonException.
					if (FamilyAnalysis.IsInFamily())
					{
						string firstError = FamilyAnalysis.GetFirstError();
						ItemList<object> messages = FamilyAnalysis.GetMessages();
						if (firstError != null)
						{
							PendingError = new ComparisonException("Couchbase", "Failure during family join analysis: " + firstError);
						}
						if (messages != null && messages.GetCount() > 0)
						{
							using (StringEnumerator<object> messageIterator = messages.GetIterator())
							{
								while (messageIterator.MoveNext())
								{
									object message = messageIterator.Current;
									// Each message object is recorded under the same firstError
									// text; in collect mode the message objects are what end up in
									// CollectedErrors.
									RecordError(firstError, message);
								}
							}
						}
					}
				}
			}
			if (FamilyAnalysis.IsInFamily())
			{
				FamilyJoins = new AliasBuilder(FamilyAnalysis, schemaInfo, AliasSeparator);
			}
			if (query is AliasedSource)
			{
				AliasedSource union = (AliasedSource)query;
				// Both sides of the union are scanned, and every DOCUMENT column on either side
				// records its own error.
				using (ExpressionCursor<ColumnRef> leftColumns = union.W().cc().D())
				{
					while (leftColumns.MoveNext())
					{
						ColumnRef leftColumn = leftColumns.Current;
						if (IsDocumentColumn(leftColumn))
						{
							RecordError("Cannot execute UNION query containing DOCUMENT(*) without Support Enhanced SQL", leftColumn);
						}
					}
				}
				using (ExpressionCursor<ColumnRef> rightColumns = union.F().cc().D())
				{
					while (rightColumns.MoveNext())
					{
						ColumnRef rightColumn = rightColumns.Current;
						if (IsDocumentColumn(rightColumn))
						{
							RecordError("Cannot execute UNION query containing DOCUMENT(*) without Support Enhanced SQL", rightColumn);
						}
					}
				}
			}
			// With an orphan table nothing more is translated, and GetQueryText later returns an
			// empty string.
			if (FamilyAnalysis.HasOrphanTable())
			{
				return;
			}
			if (query is FromTableQuery)
			{
				// For example, a FromTableQuery whose y().m() count is 2 sets the flag; a count of
				// 1 leaves it false unless QJ().m() below is positive.
				hasMultipleSources = ((FromTableQuery)query).y().m() > 1;
			}
			hasMultipleSources = hasMultipleSources || query.QJ().m() > 0;
			base.TranslateSelect(query);
			// Runs after base translation because BuildFromClause calls y(0) on base.G and w and
			// then refills base.G with the family's root and its joins.
			if (FamilyAnalysis.IsInFamily())
			{
				BuildFromClause();
			}
		}

		/// <summary>
		/// Example: alias orders_items, fieldPath items and parent orders give the builder " UNNEST
		/// ", the quoted parent name, ".", "items", " AS " and the quoted alias, in that order. The
		/// leading space lets the text follow the root bucket without a separator.
		/// </summary>
		protected internal string BuildUnnest(string alias, string fieldPath, string parentAlias)
		{
			QueryBuilder builder = new QueryBuilder();
			builder.Ti(" UNNEST ");
			builder.Ti(CouchbaseContext.QuoteIdentifier(parentAlias));
			builder.Ti(".");
			builder.Ti(fieldPath);
			builder.Ti(" AS ");
			builder.Ti(CouchbaseContext.QuoteIdentifier(alias));
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// The base returns false; BuildFieldReference combines this with UseNestedJoins to decide
		/// whether key columns go through FormatKeyRef.
		/// </summary>
		protected internal virtual bool IsNestedQuery()
		{
			bool nested = false;
			return nested;
		}

		/// <summary>
		/// Hook called after the root bucket and its alias are written and before any family join
		/// or UNNEST text.
		/// </summary>
		protected internal virtual void OnBeforeFromClause()
		{
		}

		/// <summary>
		/// Rebuilds the FROM text for a family query from the root bucket, then adds one join or
		/// UNNEST per alias in FamilyJoins.aliasNames order, so parents must precede their children
		/// in that list for the parent names to resolve.
		/// </summary>
		protected internal virtual void BuildFromClause()
		{
			base.G.y(0);
			if (w != null)
			{
				w.y(0);
			}
			TableReference rootTable = null;
			using (StringEnumerator<TableReference> tables = FamilyAnalysis.GetFamilyTables().GetIterator())
			{
				// The loop keeps overwriting rootTable, so when several tables belong to the
				// family the last one in iteration order names the root.
				while (tables.MoveNext())
				{
					TableReference table = tables.Current;
					if (FamilyAnalysis.BelongsToFamily(table))
					{
						rootTable = table;
					}
				}
			}
			string rootAlias = FamilyAnalysis.GetAliasRoot();
			string rootName;
			// If no table belongs, the family root name from the analysis is used instead of a
			// table's S() name.
			if (rootTable != null)
			{
				rootName = rootTable.S();
			}
			else
			{
				rootName = FamilyAnalysis.GetFamilyRoot();
			}
			base.G.Ti(FormatBucketName(rootName));
			base.G.Ti(" AS ");
			base.G.Ti(CouchbaseContext.QuoteIdentifier(rootAlias));
			OnBeforeFromClause();
			using (StringEnumerator<string> aliasNames = FamilyJoins.aliasNames.GetIterator())
			{
				while (aliasNames.MoveNext())
				{
					string aliasName = aliasNames.Current;
					TableAlias alias = FamilyJoins.GetAlias(aliasName);
					string relativeName;
					// A top-level alias is used whole. For a child, the offset passed to
					// NameMatcher.r is the parent alias length plus the separator length: parent
					// "a" with "_" gives 2.
					if (alias.ParentAlias.Equals(""))
					{
						relativeName = aliasName;
					}
					else
					{
						relativeName = NameMatcher.r(aliasName, alias.ParentAlias.Length + AliasSeparator.Length);
					}
					string markers = NestedPathHelper.BuildMarkerPath(relativeName, AliasSeparator, false);
					string parentName;
					// Top-level aliases hang off the root alias; nested ones use their parent
					// alias's Name.
					if (alias.ParentAlias.Equals(""))
					{
						parentName = rootAlias;
					}
					else
					{
						parentName = FamilyJoins.GetAlias(alias.ParentAlias).Name;
					}
					string fieldPath = NestedPathHelper.BuildFieldPath(relativeName, markers, AliasSeparator);
					if (UseNestedJoins)
					{
						base.G.Ti(BuildJoinClause(alias.Name, fieldPath, parentName, KeywordValidator.ji(alias.ParentAlias), alias.IsRoot));
					}
					else
					{
						base.G.Ti(BuildUnnest(alias.Name, fieldPath, parentName));
					}
				}
			}
		}

		/// <summary>
		/// Acts only when J.y() is positive and chi.y() is zero. Every SELECT column must be an
		/// ExpressionOperand, and any column without an aggregate must be aggregate-free; otherwise
		/// an error is recorded and an empty string returned. If every column passes, chi receives
		/// "1" before the base builds the clause.
		/// </summary>
		protected internal override string BuildImplicitGroupBy()
		{
			if (J.y() > 0 && chi.y() == 0)
			{
				FromClause query = (FromClause)chf;
				using (ExpressionCursor<ColumnRef> columns = query.cc().D())
				{
					while (columns.MoveNext())
					{
						ColumnRef column = columns.Current;
						if (!(column is ExpressionOperand))
						{
							RecordError("Implicit GROUP BY can only be used with aggregation columns", query.Qh());
							return "";
						}
						if (!QueryRewriter.ContainsAggregate((ColumnValue)column, true))
						{
							try
							{
								// A non-aggregate function of constants, such as CONCAT('a','b'),
								// passes here; one that reads a column, such as LOWER(name), fails
								// and records the error.
								if (IsAggregateFree(column))
								{
									continue;
								}
							}
							catch (Exception ex)
							{
								// An exception from IsAggregateFree replaces any pending error,
								// and no GROUP BY text is produced.
								PendingError = ex;
								return "";
							}
							RecordError("Implicit GROUP BY can only be used with aggregation columns", query.Qh());
							return "";
						}
					}
				}
				chi.Ti("1");
			}
			return base.BuildImplicitGroupBy();
		}

		/// <summary>
		/// Several errors can be recorded for one join: a kind other than LEFT or DEFAULT records
		/// one, and a missing condition records another unless cross joins are allowed.
		/// </summary>
		private void ValidateJoin(JoinClause join)
		{
			JoinKind kind = join.p();
			if (AllowsCrossJoin() && (kind == JoinKind.NATURAL || kind == JoinKind.NATURAL_INNER || kind == JoinKind.NATURAL_LEFT))
			{
				return;
			}
			if (kind != JoinKind.LEFT && kind != JoinKind.DEFAULT)
			{
				RecordError("Only LEFT and INNER joins are supported when querying without Support Enhanced SQL", join);
			}
			Condition condition = join.E();
			if (condition == null && !AllowsCrossJoin())
			{
				RecordError("Joins must have conditions when querying without Support Enhanced SQL", join);
			}
		}

		/// <summary>
		/// In family mode it returns the placeholder "(ERROR)"; TranslateSelect later calls
		/// BuildFromClause, which resets and refills base.G. Otherwise bucket, scope and collection
		/// names are quoted and joined with dots, and the scope or collection is left out when ji
		/// reports true for it.
		/// </summary>
		public override string GetTableReference(TableReference table)
		{
			if (FamilyAnalysis != null && FamilyAnalysis.IsInFamily())
			{
				return "(ERROR)";
			}
			string bucketName = GetBucketName(table);
			string scopeName = GetScopeName(table);
			string collectionName = GetCollectionName(table);
			string reference = CouchbaseContext.QuoteIdentifier(bucketName);
			if (!KeywordValidator.ji(scopeName))
			{
				reference = reference + "." + CouchbaseContext.QuoteIdentifier(scopeName);
			}
			if (!KeywordValidator.ji(collectionName))
			{
				reference = reference + "." + CouchbaseContext.QuoteIdentifier(collectionName);
			}
			return reference;
		}

		/// <summary>
		/// Table-valued functions are rejected with an empty string. For a plain table the AS
		/// clause is added only when the alias differs from the collection name, or from the bucket
		/// name when no collection applies: table o over collection orders gets AS o, while a table
		/// named orders does not.
		/// </summary>
		protected internal override string BuildTableSource(TableReference table)
		{
			QueryBuilder builder = new QueryBuilder();
			if (table.r() != null)
			{
				RecordError("Server-side table-valued functions are not supported", table);
				return "";
			}
			if (table.y() != null || table.B() != null)
			{
				builder.Ti(base.BuildTableSource(table));
				if (!table.LO())
				{
					builder.Ti(" AS ").Ti(CouchbaseContext.QuoteIdentifier(table.S()));
				}
			}
			else
			{
				builder.Ti(base.BuildTableSource(table));
				if (!table.LO())
				{
					string bucketName = GetBucketName(table);
					string collectionName = GetCollectionName(table);
					string tableName = table.S();
					if (!KeywordValidator.ji(collectionName))
					{
						if (!collectionName.Equals(tableName))
						{
							builder.Ti(" AS ").Ti(CouchbaseContext.QuoteIdentifier(tableName));
						}
					}
					else
					{
						if (!bucketName.Equals(tableName))
						{
							builder.Ti(" AS ").Ti(CouchbaseContext.QuoteIdentifier(tableName));
						}
					}
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Walks the join chain from table.W() through each joined table's W(); each join is
		/// validated before it is rendered, so errors are recorded in chain order.
		/// </summary>
		public override string BuildJoinSequence(TableReference table)
		{
			if (FamilyAnalysis != null && FamilyAnalysis.IsInFamily())
			{
				return "(ERROR)";
			}
			QueryBuilder builder = new QueryBuilder();
			if (table != null)
			{
				builder.Ti(BuildTableSource(table));
				SGZ hint = table.LG();
				if (hint != null)
				{
					builder.Ti(Es(hint));
				}
				JoinClause join;
				for (join = table.W(); join != null; join = join.j().W())
				{
					ValidateJoin(join);
					builder.Ti(BuildJoinPart(join));
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Natural joins become comma joins with no ON clause. Other kinds use the keyword from
		/// join.o(); a join without a condition gets ON 1=1 when cross joins are allowed and no ON
		/// text otherwise, ValidateJoin having already recorded that case.
		/// </summary>
		public virtual string BuildJoinPart(JoinClause join)
		{
			QueryBuilder builder = new QueryBuilder();
			TableReference table = join.j();
			string joinKeyword = "";
			JoinKind kind = join.p();
			bool needsCondition = true;
			if (kind == JoinKind.NATURAL || kind == JoinKind.NATURAL_LEFT || kind == JoinKind.NATURAL_INNER)
			{
				needsCondition = false;
				joinKeyword = ",";
			}
			else
			{
				joinKeyword = join.o();
			}
			builder.Ti(" ").Ti(joinKeyword).Ti(" ");
			builder.Ti(BuildTableSource(table));
			if (needsCondition)
			{
				if (join.E() != null)
				{
					builder.Ti(" ON ").Ti(BuildPredicate(join.E()));
				}
				else
				{
					if (AllowsCrossJoin())
					{
						builder.Ti(" ON 1=1");
					}
				}
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Filters and checks the SELECT columns before the base renders them: it drops duplicate
		/// names, pulls DOCUMENT columns out, records a QualifiedIdentifier per kept column, and
		/// enforces GROUP BY consistency. On a grouping violation it records an error and returns
		/// an empty string.
		/// </summary>
		public override string BuildSelectList(ColumnCollection<ColumnRef> columns)
		{
			ColumnCollection<ColumnRef> selected = new ColumnCollection<ColumnRef>();
			KeyIndex<string, string> seenNames = new KeyIndex<string, string>();
			for (int i = 0; i < columns.m(); i++)
			{
				ColumnRef column = columns.I(i);
				string key = column.N();
				if (key != null)
				{
					// Duplicates are detected case-insensitively, so after "Name" a later "name"
					// column is dropped and gets no ProjectedColumns entry.
					key = key.ToLower();
				}
				TableReference table = ResolveTable(column.cf());
				string tableAlias = (table == null) ? (null) : (table.H());
				if (key == null)
				{
					// Unnamed columns are always kept and add no ProjectedColumns entry.
					selected.Add(column);
				}
				else if (IsDocumentColumn(column))
				{
					// DOCUMENT columns get a projected entry with type code 16 but are not added
					// to selected, so the base never renders them here.
					lastSelectName = column.N();
					ProjectedColumns.Add(new QualifiedIdentifier(false, null, column.N(), 16));
				}
				else if (!seenNames.ContainsKey(key))
				{
					seenNames.g(key, key);
					string columnName;
					if (hasMultipleSources && (column.N() != null) && column.N().StartsWith(tableAlias + "."))
					{
						// With several sources, alias "o" and name "o.total" yield "total"; with
						// one source the name is kept unchanged.
						columnName = column.N().Substring(tableAlias.Length + 1);
					}
					else
					{
						columnName = column.N();
					}
					// Because IsFamilyJoin returns hasMultipleSources, single-source columns are
					// qualified by their table alias; in multi-source queries non-bindings keep
					// their full name with no alias, and bindings are flagged true.
					if (!IsFamilyJoin(column))
					{
						ProjectedColumns.Add(new QualifiedIdentifier(false, tableAlias, columnName, GetExpressionType(column)));
					}
					else if (!(column is ColumnBinding))
					{
						ProjectedColumns.Add(new QualifiedIdentifier(false, null, column.N(), GetExpressionType(column)));
					}
					else
					{
						ProjectedColumns.Add(new QualifiedIdentifier(true, tableAlias, columnName, GetExpressionType(column)));
					}
					selected.Add(column);
				}
			}
			string text;
			if (chf is FromClause)
			{
				FromClause query = (FromClause)chf;
				ColumnCollection<ColumnValue> groupBy = query.Qh();
				KeyIndex<string, string> groupedTexts = new KeyIndex<string, string>();
				// With explicit GROUP BY items, each item is rendered at depth 1 and its text
				// stored; every selected column, with its alias removed, must match one of those
				// texts or pass IsGroupSafe, or the first failure records an error and the method
				// returns.
				if (groupBy != null && groupBy.m() > 0)
				{
					for (int i = 0; i < groupBy.m(); i++)
					{
						var groupItem = groupBy.I(i);
						ColumnValue groupExpression = groupItem;
						if (groupItem is ColumnBinding)
						{
							groupExpression = ResolveGroupByField((ColumnBinding)groupItem);
						}
						selectDepth = 1;
						text = su(groupExpression);
						selectDepth = 0;
						groupedTexts.g(text, text);
					}
					for (int i = 0; i < selected.m(); i++)
					{
						ColumnRef column = CloneWithoutAlias(selected.I(i));
						selectDepth = 1;
						text = su(column);
						selectDepth = 0;
						if (!(groupedTexts.ContainsKey(text) || IsGroupSafe(column, groupedTexts)))
						{
							RecordError("SELECT contains non-grouped, non-aggregated column [" + column.y() + "]", column);
							return "";
						}
					}
				}
				else
				{
					// With an empty but non-null GROUP BY list and a mix of aggregate and plain
					// columns, each column that is not group-safe is added to the query's own
					// GROUP BY list. Example: SELECT name, COUNT(*) adds name; aggregates pass
					// IsGroupSafe and are not added.
					if (query.Qh() != null)
					{
						bool hasAggregate = false;
						bool hasPlain = false;
						using (ExpressionCursor<ColumnRef> cursor = selected.D())
						{
							while (cursor.MoveNext())
							{
								ColumnRef column = cursor.Current;
								if (QueryRewriter.ContainsAggregate((ColumnValue)column, true))
								{
									hasAggregate = true;
								}
								else
								{
									hasPlain = true;
								}
							}
						}
						if (hasAggregate && hasPlain)
						{
							for (int i = 0; i < selected.m(); i++)
							{
								ColumnRef column = CloneWithoutAlias(selected.I(i));
								if (!IsGroupSafe(column, groupedTexts))
								{
									query.Qh().Add(column);
									selectDepth = 1;
									text = su(column);
									selectDepth = 0;
									groupedTexts.g(text, text);
								}
							}
						}
					}
				}
			}
			// If every column was a DOCUMENT column, a ColumnReference is added so the list is not
			// empty; BuildFieldReference renders it as "*".
			if (selected.m() == 0)
			{
				selected.Add(new ColumnReference());
			}
			InSelectList = true;
			selectDepth = 1;
			string selectText = base.BuildSelectList(selected);
			selectDepth = 0;
			InSelectList = false;
			string result = selectText;
			return result;
		}

		/// <summary>
		/// Removes GROUP BY duplicates by rendered text at depth 1: bindings are first resolved
		/// through SELECT aliases, other columns lose their alias. GROUP BY total, total leaves one
		/// item; an empty or null list yields an empty string.
		/// </summary>
		public override string BuildGroupByList(ColumnCollection<ColumnValue> groupBy)
		{
			if (groupBy == null || groupBy.m() == 0)
			{
				string empty = "";
				return empty;
			}
			ColumnCollection<ColumnValue> uniqueItems = new ColumnCollection<ColumnValue>();
			KeyIndex<string, string> seenTexts = new KeyIndex<string, string>();
			using (ExpressionCursor<ColumnValue> cursor = groupBy.D())
			{
				while (cursor.MoveNext())
				{
					ColumnValue item = cursor.Current;
					ColumnValue resolved = item;
					if (item is ColumnBinding)
					{
						resolved = ResolveGroupByField((ColumnBinding)item);
					}
					else if (item is ColumnRef)
					{
						resolved = CloneWithoutAlias((ColumnRef)item);
					}
					selectDepth = 1;
					string text = su(resolved);
					selectDepth = 0;
					if (!seenTexts.ContainsKey(text))
					{
						seenTexts.g(text, text);
						uniqueItems.Add(resolved);
					}
				}
			}
			selectDepth = 1;
			string groupText = base.BuildGroupByList(uniqueItems);
			selectDepth = 0;
			string result = groupText;
			return result;
		}

		public override string BuildSelectItem(ColumnRef column)
		{
			// InSelectList is cleared while the base renders, so any select item rendered inside
			// this one gets no AS clause, and is restored before the alias decision.
			bool wasInSelectList = InSelectList;
			InSelectList = false;
			QueryBuilder builder = new QueryBuilder();
			builder.Ti(base.BuildSelectItem(column));
			InSelectList = wasInSelectList;
			bool skipAlias = column.j() || (column is ExpressionOperand);
			// Function-call items normally skip the alias, but one whose j() is false and whose
			// name passes TempTableRules.lR keeps it.
			if (!column.j() && column is ExpressionOperand && TempTableRules.lR(column.y()))
			{
				skipAlias = false;
			}
			if (!skipAlias && InSelectList && !(column is ColumnReference))
			{
				string alias = column.N();
				if (alias != null)
				{
					builder.Ti(" AS ");
					builder.Ti(CouchbaseContext.QuoteIdentifier(alias));
				}
			}
			string result = builder.ToString();
			return result;
		}

		protected internal virtual string FormatTableAlias(TableReference table)
		{
			string alias = CouchbaseContext.QuoteIdentifier(table.H());
			return alias;
		}

		protected internal virtual string FormatBucketAlias(TableReference table)
		{
			string alias = CouchbaseContext.QuoteIdentifier(table.H());
			return alias;
		}

		/// <summary>
		/// Resolves a field to N1QL text. ColumnReference becomes "*". At depth 0 a name matching a
		/// different SELECT item is replaced by that item. Otherwise the column's metadata chooses
		/// META() id or expiration, a parent key reference, the whole document for "value" on
		/// flexible tables, or a path under the table alias.
		/// </summary>
		public override string BuildFieldReference(ColumnBinding field)
		{
			if (field is ColumnReference)
			{
				return "*";
			}
			if (selectDepth == 0)
			{
				// Example: with SELECT price*2 AS p, a later top-level reference to p becomes the
				// rendered price*2 expression at depth 1; if p names a plain column, its
				// alias-free clone is resolved instead.
				ColumnRef selectedColumn = FindSelectAlias(field);
				if (selectedColumn != null)
				{
					if (selectedColumn is ColumnBinding)
					{
						field = (ColumnBinding)CloneWithoutAlias(selectedColumn);
					}
					else
					{
						selectDepth++;
						string text = base.sg(selectedColumn);
						selectDepth--;
						return text;
					}
				}
			}
			TableReference table = ResolveTable(field.cf());
			ColumnInfo2 metadata = GetTableMetadata(table);
			ColumnDefinition column;
			try
			{
				// The metadata lookup can throw ComparisonException for an unknown field: DML
				// statements get a synthetic META column, allowMetaFallback gets a synthetic data
				// column, and anything else rethrows.
				column = metadata == null ? null : metadata.F(field.y());
			}
			catch (ComparisonException)
			{
				if (chf is DmlStatement)
				{
					column = CreateMetaColumn(table, field.y(), PathSeparator);
				}
				else if (allowMetaFallback)
				{
					column = CreateDataColumn(table, field);
				}
				else
				{
					throw;
				}
			}
			bool isKey = column != null && CouchbaseContext.IsKeyColumn(column);
			bool isParentReference = column != null && CouchbaseContext.IsParentReference(column);
			bool isTtl = column != null && CouchbaseContext.IsTtlColumn(column);
			string fieldPath = (column == null) ? (null) : (CouchbaseContext.GetFieldPath(column));
			string pathSpec = (column != null) ? KeywordValidator.tQ(column.Rn(CouchbaseContext.PathSpecKey), "") : "";
			bool isFlexible;
			// A table with LK, LF or Li set is never treated as flexible; otherwise the schema
			// registry decides from its name.
			if (table.LK() || table.LF() || table.Li())
			{
				isFlexible = false;
			}
			else
			{
				isFlexible = schemaInfo.IsFlexibleSchema(table.S());
			}
			string result;
			if (isKey)
			{
				// Key columns go through FormatKeyRef only when nested or family mode is combined
				// with UseNestedJoins. Family mode without nested joins reads META().id of the
				// root alias; a nested query outside family mode and without nested joins falls to
				// the table's own alias.
				bool useKeyRef = IsNestedQuery() || (FamilyAnalysis != null && FamilyAnalysis.IsInFamily());
				if (useKeyRef && UseNestedJoins)
				{
					result = FormatKeyRef(table.S());
				}
				else if (FamilyAnalysis != null && FamilyAnalysis.IsInFamily())
				{
					result = "META(" + CouchbaseContext.QuoteIdentifier(FamilyAnalysis.GetAliasRoot()) + ").id";
				}
				else
				{
					result = "META(" + CouchbaseContext.QuoteIdentifier(table.H()) + ").id";
				}
			}
			else if (isParentReference)
			{
				// Parent-reference columns render as the subclass's key reference for the table's
				// qualified name.
				string parentName = schemaInfo.GetQualifiedName(table.S());
				result = FormatKeyRef(parentName);
			}
			else if (isTtl)
			{
				if (FamilyAnalysis != null && FamilyAnalysis.IsInFamily())
				{
					result = "META(" + CouchbaseContext.QuoteIdentifier(FamilyAnalysis.GetAliasRoot()) + ").expiration";
				}
				else
				{
					result = "META(" + CouchbaseContext.QuoteIdentifier(table.H()) + ").expiration";
				}
			}
			else if (isFlexible && KeywordValidator.tw(field.y(), "value"))
			{
				if (UseNestedJoins)
				{
					result = FormatValueRef(table.S());
				}
				else
				{
					result = FormatBucketAlias(table);
				}
			}
			else
			{
				if (fieldPath != null)
				{
					// A metadata field path is expanded with its path spec; without one the field
					// name is quoted and placed after the table alias.
					result = FormatTableAlias(table) + "." + NestedPathHelper.BuildFieldPath(fieldPath, pathSpec, PathSeparator);
				}
				else
				{
					result = FormatTableAlias(table) + "." + CouchbaseContext.QuoteIdentifier(field.y());
				}
			}
			return result;
		}

		/// <summary>
		/// Booleans come out lower-cased; string values for which ji reports true become a pair of
		/// double quotes, and the rest go through xc with true. Values that NameParser.j accepts,
		/// and every other kind, go to the base.
		/// </summary>
		public override string BuildLiteral(ColumnAssignment literal)
		{
			if (NameParser.j(literal.cV()))
			{
				return base.BuildLiteral(literal);
			}
			ExpressionInfo info = literal.cY();
			if (info.F() == ValueKind.BOOLEAN)
			{
				return info.L("").ToLower();
			}
			if (info.F() == ValueKind.STRING || info.F() == ValueKind.WSTRING)
			{
				string value = info.L("");
				if (KeywordValidator.ji(value))
				{
					return "\"\"";
				}
				return KeywordValidator.xc(value, true);
			}
			return base.BuildLiteral(literal);
		}

		/// <summary>
		/// Finds the SELECT item that an unqualified field name refers to. It returns null for
		/// qualified fields, for names with no SELECT item, and when the match is the same column,
		/// with equal name, j() flag and N() alias, so a plain column is not replaced by itself.
		/// </summary>
		private ColumnRef FindSelectAlias(ColumnBinding field)
		{
			if (field.cf() != null)
			{
				return null;
			}
			ColumnRef candidate = chf.I(null, field.y());
			bool bothQualified = candidate != null && candidate.cf() != null && field.cf() != null;
			bool isSameColumn = candidate is ColumnBinding && candidate.y().Equals(field.y()) && candidate.j() == field.j() && candidate.N().Equals(field.N()) && (!bothQualified || candidate.cf().H().Equals(field.cf().H()));
			if (candidate == null || isSameColumn)
			{
				return null;
			}
			return candidate;
		}

		/// <summary>
		/// The four set tests below group codes for ConvertToType and BuildPredicate; GetTypeRank
		/// ranks the same codes, except that 9 falls to its default rank of 0.
		/// </summary>
		private bool IsStringType(int typeCode)
		{
			bool result = typeCode == 16 || typeCode == 1 || typeCode == 1 || typeCode == 1 || typeCode == 1 || typeCode == 9;
			return result;
		}

		private bool IsIntegerType(int typeCode)
		{
			bool result = typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 14;
			return result;
		}

		private bool IsDecimalType(int typeCode)
		{
			bool result = typeCode == 7 || typeCode == 8 || typeCode == 15;
			return result;
		}

		private bool IsDateTimeType(int typeCode)
		{
			bool result = typeCode == 5 || typeCode == 17 || typeCode == 6;
			return result;
		}

		/// <summary>
		/// Returns a type code for an expression, or -99 when no rule applies. A Condition gives 3;
		/// a binding uses its SELECT alias target at depth 0, then table metadata, and a lookup
		/// that throws leaves -99. CAST maps its second argument's type name; AVG and SUM give 8,
		/// COUNT and COUNT_DISTINCT 11; registered functions compute their own.
		/// </summary>
		public int GetExpressionType(ColumnValue expression)
		{
			if (expression is Condition)
			{
				return 3;
			}
			if (expression is ColumnBinding)
			{
				ColumnBinding field = (ColumnBinding)expression;
				if (selectDepth == 0)
				{
					ColumnRef selectedColumn = FindSelectAlias(field);
					if (selectedColumn != null)
					{
						selectDepth++;
						int selectedType = GetExpressionType(selectedColumn);
						selectDepth--;
						return selectedType;
					}
				}
				TableReference table = ResolveTable(field.cf());
				ColumnInfo2 metadata = GetTableMetadata(table);
				if (metadata != null)
				{
					try
					{
						return metadata.L(field.y());
					}
					catch (ComparisonException)
					{
					}
				}
			}
			else if (expression is ExpressionOperand)
			{
				ExpressionOperand function = (ExpressionOperand)expression;
				string functionName = function.y().ToUpper();
				ColumnCollection<ColumnValue> arguments = function.L();
				if (functionName.Equals("CAST") && arguments.m() >= 2)
				{
					string typeName = arguments.I(1).cY().L("string");
					return DataTypeMapper.A(typeName);
				}
				if (functionName.Equals("CASE") && arguments.m() >= 3)
				{
					// The branch results sit at indexes 2, 4 and so on; the first that is not -99
					// wins. With six arguments indexes 2 and 4 are tried, then, since the count is
					// even, the last argument at index 5.
					for (int i = 2; i < arguments.m(); i += 2)
					{
						int branchType = GetExpressionType(arguments.I(i));
						if (branchType != -99)
						{
							return branchType;
						}
					}
					if (arguments.m() % 2 == 0)
					{
						return GetExpressionType(arguments.I(arguments.m() - 1));
					}
				}
				else if (functionName.Equals("AVG") || functionName.Equals("SUM"))
				{
					return 8;
				}
				else if (functionName.Equals("COUNT") || functionName.Equals("COUNT_DISTINCT"))
				{
					return 11;
				}
				else if (FunctionTranslator.Functions.ContainsKey(functionName))
				{
					return FunctionTranslator.Functions.r(functionName).C(arguments);
				}
			}
			else if (expression is DatePartExpression)
			{
				DatePartExpression literal = (DatePartExpression)expression;
				if (literal.cK())
				{
					ExpressionInfo info = literal.cY();
					// A NULL literal gives -99, so comparisons against NULL are left unconverted.
					if (info.F() == ValueKind.NULL)
					{
						return -99;
					}
					return info.C();
				}
			}
			else if (expression is ColumnAssignment)
			{
				ColumnAssignment assignment = (ColumnAssignment)expression;
				return GetExpressionType(assignment.cV());
			}
			return -99;
		}

		/// <summary>
		/// Converts an expression's rendering to a target code with N1QL functions. If either code
		/// is -99 the expression is rendered unchanged. A SELECT alias may stand in for a field
		/// during the checks, but the output always renders the original expression.
		/// </summary>
		private string ConvertToType(ColumnValue expression, int targetType)
		{
			ColumnValue original = expression;
			int sourceType = GetExpressionType(expression);
			if (sourceType == -99 || targetType == -99)
			{
				return su(expression);
			}
			if (expression is ColumnBinding)
			{
				ColumnRef selectedColumn = FindSelectAlias((ColumnBinding)expression);
				if (selectedColumn != null)
				{
					expression = selectedColumn;
				}
			}
			// Same-type function calls and literals are rendered unchanged, but a same-type column
			// binding still goes through the tables below: an integer column converted to an
			// integer target comes out as TONUMBER(col).
			if (sourceType == targetType)
			{
				if (expression is ExpressionOperand || expression is DatePartExpression || expression is ColumnAssignment)
				{
					return su(original);
				}
			}
			// Literals are never rewritten between the integer and decimal sets; columns and
			// functions continue to the conversion tables.
			if ((IsIntegerType(sourceType) || IsDecimalType(sourceType)) && (IsIntegerType(targetType) || IsDecimalType(targetType)))
			{
				if (expression is DatePartExpression || expression is ColumnAssignment)
				{
					return su(original);
				}
			}
			if (IsStringType(sourceType))
			{
				if (IsIntegerType(targetType))
				{
					// A string-set source is parsed with TONUMBER and truncated to zero places for
					// an integer target, or left untruncated for a decimal target.
					return "TRUNC(TONUMBER(" + su(original) + "),0)";
				}
				if (IsDecimalType(targetType))
				{
					return "TONUMBER(" + su(original) + ")";
				}
				if (targetType == 3)
				{
					// For code 3 the lower-cased string is tested for membership in the fixed list
					// of accepted words.
					return "ARRAY_CONTAINS(['true', 't', 'yes', 'on'], LOWER(" + su(original) + "))";
				}
				if (targetType == 5)
				{
					return "MILLIS_TO_STR(STR_TO_MILLIS(" + su(original) + "),'1111-11-11')";
				}
				if (targetType == 17)
				{
					return "MILLIS_TO_STR(STR_TO_MILLIS(" + su(original) + "),'11:11:11')";
				}
			}
			else if (IsIntegerType(sourceType))
			{
				if (IsStringType(targetType))
				{
					return "TOSTRING(" + su(original) + ")";
				}
				if (targetType == 3)
				{
					return "TOBOOLEAN(" + su(original) + ")";
				}
				if (targetType == 5)
				{
					return "MILLIS_TO_STR(" + su(original) + ",'1111-11-11')";
				}
				if (targetType == 17)
				{
					return "MILLIS_TO_STR(" + su(original) + ",'11:11:11')";
				}
				if (targetType == 6)
				{
					return "MILLIS_TO_STR(" + su(original) + ")";
				}
				// Integer sources bound for either numeric set are wrapped in TONUMBER; decimal
				// sources below go through TRUNC for an integer target instead.
				if (IsIntegerType(targetType) || IsDecimalType(targetType))
				{
					return "TONUMBER(" + su(original) + ")";
				}
			}
			else if (IsDecimalType(sourceType))
			{
				if (IsStringType(targetType))
				{
					return "TOSTRING(" + su(original) + ")";
				}
				if (IsIntegerType(targetType))
				{
					return "TRUNC(" + su(original) + ",0)";
				}
				if (targetType == 3)
				{
					return "TOBOOLEAN(" + su(original) + ")";
				}
				if (targetType == 5)
				{
					return "MILLIS_TO_STR(" + su(original) + ",'1111-11-11')";
				}
				if (targetType == 17)
				{
					return "MILLIS_TO_STR(" + su(original) + ",'11:11:11')";
				}
				if (targetType == 6)
				{
					return "MILLIS_TO_STR(" + su(original) + ")";
				}
				if (IsDecimalType(targetType))
				{
					return "TONUMBER(" + su(original) + ")";
				}
			}
			else if (sourceType == 3)
			{
				if (IsStringType(targetType))
				{
					return "TOSTRING(" + su(original) + ")";
				}
				if (IsIntegerType(targetType) || IsDecimalType(targetType))
				{
					return "TONUMBER(" + su(original) + ")";
				}
			}
			else if (sourceType == 5)
			{
				// Codes 5, 17 and 6 go through STR_TO_MILLIS for numeric targets and are
				// reformatted with MILLIS_TO_STR among themselves.
				if (IsIntegerType(targetType) || IsDecimalType(targetType))
				{
					return "STR_TO_MILLIS(" + su(original) + ")";
				}
				if (targetType == 17)
				{
					return "MILLIS_TO_STR(STR_TO_MILLIS(" + su(original) + "),'11:11:11')";
				}
			}
			else if (sourceType == 17)
			{
				if (IsIntegerType(targetType) || IsDecimalType(targetType))
				{
					return "STR_TO_MILLIS(" + su(original) + ")";
				}
				if (targetType == 5)
				{
					return "MILLIS_TO_STR(STR_TO_MILLIS(" + su(original) + "),'1111-11-11')";
				}
			}
			else if (sourceType == 6)
			{
				if (IsIntegerType(targetType) || IsDecimalType(targetType))
				{
					return "STR_TO_MILLIS(" + su(original) + ")";
				}
				if (targetType == 5)
				{
					return "MILLIS_TO_STR(STR_TO_MILLIS(" + su(original) + "),'1111-11-11')";
				}
				if (targetType == 17)
				{
					return "MILLIS_TO_STR(STR_TO_MILLIS(" + su(original) + "),'11:11:11')";
				}
			}
			// Any pair without a rule, such as a code 3 source with a date-time target, is
			// rendered unchanged.
			return su(original);
		}

		/// <summary>
		/// CAST calls are rewritten through ConvertToType using the mapped target code. DOCUMENT
		/// calls that reach rendering record an error, since BuildSelectList never passes top-level
		/// ones on. Names containing EnhancedSqlMarker are expanded and rebuilt; other calls go
		/// first to functionTranslator.
		/// </summary>
		public override string BuildFunctionCall(ExpressionOperand function)
		{
			string result;
			if (IsCastCall(function))
			{
				ColumnValue operand = function.L().I(0);
				string typeName = function.L().I(1).cY().L("string");
				result = ConvertToType(operand, DataTypeMapper.A(typeName));
			}
			else if (IsDocumentColumn(function))
			{
				RecordError("DOCUMENT(*) columns can only be used in SELECT clauses when Support Enhanced SQL is false", function);
				result = "";
			}
			else
			{
				string functionName = function.y();
				if (functionName.Contains(this.EnhancedSqlMarker))
				{
					string[] parts = KeywordValidator.xD(functionName, this.EnhancedSqlMarker);
					string expandedName = ExpandDocumentColumns(parts);
					function = new ExpressionOperand(expandedName, function.N(), function.L(), function.j(), function.F());
				}
				else
				{
					string translated = functionTranslator.Translate(function);
					// A non-empty translation is returned directly, so it also bypasses the
					// parentheses added for CASE below.
					if (!translated.Equals(""))
					{
						return translated;
					}
				}
				if (KeywordValidator.tw(function.y(), "case"))
				{
					// CASE calls are wrapped in parentheses; any other call is returned as the
					// base renders it.
					result = "(" + base.BuildFunctionCall(function) + ")";
				}
				else
				{
					result = base.BuildFunctionCall(function);
				}
			}
			return result;
		}

		/// <summary>
		/// Renders each element and joins them with commas without spaces; an empty array becomes
		/// [].
		/// </summary>
		public override string BuildArrayLiteral(ArrayExpression array)
		{
			ColumnValue[] elements = array.g();
			QueryBuilder builder = new QueryBuilder();
			builder.Ti("[");
			for (int i = 0; i < elements.Length; i++)
			{
				if (i > 0)
				{
					builder.Ti(",");
				}
				builder.Ti(su(elements[i]));
			}
			builder.Ti("]");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Literals without ExpressionInfo go to the base; string values follow the same ji and xc
		/// rules as BuildLiteral.
		/// </summary>
		public override string BuildNamedLiteral(DatePartExpression literal)
		{
			ExpressionInfo info = literal.cY();
			if (info == null)
			{
				return base.BuildNamedLiteral(literal);
			}
			if (info.F() == ValueKind.STRING || info.F() == ValueKind.WSTRING)
			{
				string value = info.L("");
				if (KeywordValidator.ji(value))
				{
					return "\"\"";
				}
				return KeywordValidator.xc(value, true);
			}
			return base.BuildNamedLiteral(literal);
		}

		/// <summary>
		/// Rewrites equality-style criteria so both sides are compared under the left operand's
		/// type; other conditions go to the base. Conversion happens only when the capability flag
		/// for the left type is off. Example: an integer-set column against a string-set operand,
		/// with SupportsArrayFunctions false, gives TONUMBER(left) on the left and
		/// TRUNC(TONUMBER(right),0) on the right.
		/// </summary>
		public override string BuildPredicate(Condition condition)
		{
			if (!(condition is EqualityCriteria))
			{
				return base.BuildPredicate(condition);
			}
			EqualityCriteria criteria = (EqualityCriteria)condition;
			QueryBuilder builder = new QueryBuilder();
			if (criteria.m() == ComparisonOperator.IN_SET || criteria.m() == ComparisonOperator.NOT_IN_SET)
			{
				string keyword = criteria.m() == ComparisonOperator.IN_SET ? "IN" : "NOT IN";
				ColumnValue left = criteria.k();
				// The right side of IN and NOT IN is cast to ArrayExpression, and each element is
				// converted to the left operand's type.
				ColumnValue[] values = ((ArrayExpression)criteria.o()).g();
				int leftType = GetExpressionType(left);
				bool convert;
				if (IsIntegerType(leftType) || IsDecimalType(leftType))
				{
					convert = !SupportsArrayFunctions;
				}
				else if (leftType == 3)
				{
					convert = !ConvertNumericCompare;
				}
				else if (IsStringType(leftType))
				{
					convert = !SupportsTypeCoercion;
				}
				else if (IsDateTimeType(leftType))
				{
					convert = !SupportsDateCompare;
				}
				else
				{
					convert = true;
				}
				bool compareAsMillis = false;
				// For date-time operands needing conversion, both sides are wrapped in
				// STR_TO_MILLIS so they are compared as numbers; each right-hand value is
				// converted first and then wrapped.
				if (convert && IsDateTimeType(leftType))
				{
					compareAsMillis = true;
					builder.Ti("STR_TO_MILLIS(").Ti(su(left)).Ti(")");
				}
				else if (convert)
				{
					builder.Ti(ConvertToType(left, leftType));
				}
				else
				{
					builder.Ti(su(left));
				}
				builder.Ti(" ").Ti(keyword).Ti(" [");
				for (int i = 0; i < values.Length; i++)
				{
					if (i > 0)
					{
						builder.Ti(",");
					}
					if (convert)
					{
						if (compareAsMillis)
						{
							builder.Ti("STR_TO_MILLIS(");
						}
						builder.Ti(ConvertToType(values[i], leftType));
						if (compareAsMillis)
						{
							builder.Ti(")");
						}
					}
					else
					{
						builder.Ti(su(values[i]));
					}
				}
				builder.Ti("]");
			}
			else if (criteria.m() == ComparisonOperator.LOGICAL_FALSE)
			{
				return "false";
			}
			else
			{
				ColumnValue left = criteria.k();
				ColumnValue right = criteria.o();
				string valuedSuffix = null;
				// When one side of a VALUED test is a NULL literal, the other side is rendered
				// with the IS VALUED or IS NOT VALUED suffix and returned at once.
				if (criteria.m() == ComparisonOperator.UNARY_NOT_VALUED)
				{
					valuedSuffix = " IS NOT VALUED";
				}
				else if (criteria.m() == ComparisonOperator.UNARY_VALUED)
				{
					valuedSuffix = " IS VALUED";
				}
				ExpressionInfo leftInfo = left.cY();
				ExpressionInfo rightInfo = right.cY();
				if (valuedSuffix != null)
				{
					if (left.cK() && leftInfo.F() == ValueKind.NULL)
					{
						builder.Ti(su(right)).Ti(valuedSuffix);
						return builder.ToString();
					}
					if (right.cK() && rightInfo.F() == ValueKind.NULL)
					{
						builder.Ti(su(left)).Ti(valuedSuffix);
						return builder.ToString();
					}
				}
				int leftType = GetExpressionType(left);
				bool convert;
				if (IsIntegerType(leftType) || IsDecimalType(leftType))
				{
					convert = !SupportsArrayFunctions;
				}
				else if (leftType == 3)
				{
					convert = !ConvertNumericCompare;
				}
				else if (IsStringType(leftType))
				{
					convert = !SupportsTypeCoercion;
				}
				else if (IsDateTimeType(leftType))
				{
					convert = !SupportsDateCompare;
				}
				else
				{
					convert = true;
				}
				string operatorText;
				// Otherwise NOT VALUED falls back to the = operator and VALUED to !=, and both
				// sides go through the same conversion as ordinary comparisons.
				if (criteria.m() == ComparisonOperator.UNARY_NOT_VALUED)
				{
					operatorText = "=";
				}
				else if (criteria.m() == ComparisonOperator.UNARY_VALUED)
				{
					operatorText = "!=";
				}
				else
				{
					operatorText = criteria.H();
				}
				bool compareAsMillis = false;
				if (convert && IsDateTimeType(leftType))
				{
					compareAsMillis = true;
					builder.Ti("STR_TO_MILLIS(").Ti(su(left)).Ti(")");
				}
				else if (convert)
				{
					builder.Ti(ConvertToType(left, leftType));
				}
				else
				{
					builder.Ti(su(left));
				}
				builder.Ti(" ").Ti(operatorText).Ti(" ");
				if (convert)
				{
					if (compareAsMillis)
					{
						builder.Ti("STR_TO_MILLIS(");
					}
					builder.Ti(ConvertToType(right, leftType));
					if (compareAsMillis)
					{
						builder.Ti(")");
					}
				}
				else
				{
					builder.Ti(su(right));
				}
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Subclasses may override this; the base quotes the dataverse name the schema registry
		/// gives for the table.
		/// </summary>
		protected internal virtual string FormatBucketName(string tableName)
		{
			string bucketName = CouchbaseContext.QuoteIdentifier(schemaInfo.GetDataverseName(tableName));
			return bucketName;
		}

		protected internal bool IsCastCall(ColumnValue expression)
		{
			bool isCast = expression is ExpressionOperand && ((ExpressionOperand)expression).y().ToLower().Equals("cast");
			return isCast;
		}

		/// <summary>
		/// Ranks codes by set: code 3 lowest at 1, date-time 2, decimal 3, integer 4, codes 1 and
		/// 16 highest at 5; anything else is 0.
		/// </summary>
		protected internal int GetTypeRank(int typeCode)
		{
			int rank;
			switch (typeCode)
			{
				case 3:
					rank = 1;
					break;
				case 5:
				case 6:
				case 17:
					rank = 2;
					break;
				case 10:
				case 11:
				case 12:
				case 14:
					rank = 4;
					break;
				case 7:
				case 8:
				case 15:
					rank = 3;
					break;
				case 1:
				case 16:
					rank = 5;
					break;
				default:
					rank = 0;
					break;
			}
			return rank;
		}

		protected internal TableReference ResolveTable(TableReference table)
		{
			TableReference resolved = CouchbaseContext.ResolveTableOrDefault(chf, table);
			return resolved;
		}

		/// <summary>
		/// Depends only on hasMultipleSources; the column is not consulted.
		/// </summary>
		protected internal bool IsFamilyJoin(ColumnRef column)
		{
			bool result = hasMultipleSources;
			return result;
		}

		protected internal string GetBucketName(TableReference table)
		{
			string name = schemaInfo.GetDataverseName(table.S());
			return name;
		}

		protected internal string GetScopeName(TableReference table)
		{
			string name = schemaInfo.GetScopeName(table.S());
			return name;
		}

		protected internal string GetCollectionName(TableReference table)
		{
			string name = schemaInfo.GetCollectionName(table.S());
			return name;
		}

		protected internal string GetTypeName(TableReference table)
		{
			string name = schemaInfo.GetFlavorName(table.S());
			return name;
		}

		/// <summary>
		/// Returns null for tables with LK set or with no entry under their lower-cased name;
		/// BuildFieldReference and GetExpressionType treat null as having no column metadata.
		/// </summary>
		protected internal ColumnInfo2 GetTableMetadata(TableReference table)
		{
			ColumnInfo2 metadata;
			if (table.LK())
			{
				metadata = null;
			}
			else
			{
				metadata = bucketMetadata.r(table.S().ToLower());
			}
			return metadata;
		}

		protected internal bool IsDocumentColumn(ColumnRef column)
		{
			if (!(column is ExpressionOperand))
			{
				return false;
			}
			ExpressionOperand function = (ExpressionOperand)column;
			bool isDocument = KeywordValidator.tw(function.y(), "DOCUMENT");
			return isDocument;
		}

		/// <summary>
		/// Settings are copied through the setters, so target.SetCollectErrors first creates a
		/// fresh list; the last line then shares this translator's list, so errors recorded by the
		/// target land in the same collection.
		/// </summary>
		protected internal void CopyStateTo(N1qlTranslatorBase target)
		{
			target.SetConvertNumericCompare(ConvertNumericCompare);
			target.SetSupportsDateCompare(SupportsDateCompare);
			target.SetSupportsArrayFunctions(SupportsArrayFunctions);
			target.SetSupportsTypeCoercion(SupportsTypeCoercion);
			target.SetAliasSeparator(AliasSeparator);
			target.SetPathSeparator(PathSeparator);
			target.SetEnhancedSqlMarker(EnhancedSqlMarker);
			target.SetCollectErrors(CollectErrors);
			target.SetAllowMetaFallback(allowMetaFallback);
			target.SetUseNestedJoins(UseNestedJoins);
			target.SetPreferCompact(PreferCompactOutput);
			target.CollectedErrors = CollectedErrors;
		}

		/// <summary>
		/// Builds a synthetic column for a field missing from metadata in DML statements. It stores
		/// the field name, its marker path and the synthetic flag, and type code 16; whether the
		/// name matches DocumentIdField is passed as-is to two flags and inverted to a third.
		/// </summary>
		public static ColumnDefinition CreateMetaColumn(TableReference table, string columnName, string separator)
		{
			bool isIdField = KeywordValidator.tw(columnName, CouchbaseContext.DocumentIdField(separator));
			UserInputStore properties = new UserInputStore();
			properties.t(CouchbaseContext.FieldKey, columnName);
			properties.t(CouchbaseContext.PathSpecKey, NestedPathHelper.BuildMarkerPath(columnName, separator, true));
			properties.t(CouchbaseContext.IsSyntheticKey, "true");
			ColumnDefinition column = new ColumnDefinition(0, "EvdeFen", "Couchbase", table.S(), table.H(), columnName, columnName, 16, 2000, 0, 0, false, false, false, !isIdField, isIdField, isIdField, false, "", "", properties);
			return column;
		}

		/// <summary>
		/// Like CreateMetaColumn but for query fields when allowMetaFallback is set: it has type
		/// code -99, no synthetic flag, and fixed values in place of the id-field flags.
		/// </summary>
		protected internal ColumnDefinition CreateDataColumn(TableReference table, ColumnRef field)
		{
			UserInputStore properties = new UserInputStore();
			properties.t(CouchbaseContext.FieldKey, field.y());
			properties.t(CouchbaseContext.PathSpecKey, NestedPathHelper.BuildMarkerPath(field.y(), PathSeparator, true));
			ColumnDefinition column = new ColumnDefinition(0, "EvdeFen", "Couchbase", table.S(), table.H(), field.y(), field.y(), -99, 2000, 0, 0, false, false, false, true, false, false, false, "", "", properties);
			return column;
		}

		/// <summary>
		/// Returns the column unchanged when it is a ColumnReference or j() is false; otherwise it
		/// rebuilds it with a null alias and the flag cleared. Column kinds not listed return null.
		/// </summary>
		protected internal ColumnRef CloneWithoutAlias(ColumnRef column)
		{
			ColumnRef clone;
			if (column is ColumnReference || !column.j())
			{
				clone = column;
			}
			else if (column is ColumnBinding)
			{
				ColumnBinding field = (ColumnBinding)column;
				clone = new ColumnBinding(field.cf(), field.y(), null, field.cT(), false);
			}
			else if (column is ExpressionOperand)
			{
				ExpressionOperand function = (ExpressionOperand)column;
				clone = new ExpressionOperand(function.y(), null, function.L(), false, function.F());
			}
			else if (column is ColumnAssignment)
			{
				ColumnAssignment assignment = (ColumnAssignment)column;
				clone = new ColumnAssignment(null, (DatePartExpression)assignment.cV());
			}
			else if (column is SubqueryColumnExpression)
			{
				SubqueryColumnExpression subquery = (SubqueryColumnExpression)column;
				clone = new SubqueryColumnExpression(null, (SubquerySource)subquery.cV());
			}
			else
			{
				if (!(column is CaseExpression))
				{
					return null;
				}
				CaseExpression caseExpression = (CaseExpression)column;
				clone = new CaseExpression(null, (SZf)caseExpression.cV());
			}
			return clone;
		}

		/// <summary>
		/// Resolves a GROUP BY field through its SELECT alias, then strips the alias. If no alias
		/// matched and the result is not a plain binding, an error is recorded, although the result
		/// is still returned.
		/// </summary>
		protected internal ColumnRef ResolveGroupByField(ColumnBinding field)
		{
			ColumnRef resolved = FindSelectAlias(field);
			bool resolvedFromAlias = false;
			if (resolved == null)
			{
				resolved = field;
			}
			else
			{
				resolvedFromAlias = true;
			}
			ColumnRef clone = CloneWithoutAlias(resolved);
			if (clone != null)
			{
				resolved = clone;
			}
			if (!resolvedFromAlias && !(resolved is ColumnBinding))
			{
				RecordError("Unable to determine whether GROUP BY expression is safe", field);
			}
			ColumnRef result = resolved;
			return result;
		}

		/// <summary>
		/// Tells whether an expression can appear in a grouped SELECT. Aggregate calls and literals
		/// pass; column bindings pass only when their depth-1 rendering is a GROUP BY text;
		/// compound nodes pass when all their parts do; subquery sources and unknown nodes fail.
		/// Example: UPPER(name) passes when name is grouped.
		/// </summary>
		protected internal bool IsGroupSafe(ColumnValue expression, KeyIndex<string, string> groupedTexts)
		{
			if (expression == null)
			{
				return true;
			}
			if (expression is ExpressionOperand)
			{
				ExpressionOperand function = (ExpressionOperand)expression;
				if (QueryRewriter.ContainsAggregate(expression, false))
				{
					return true;
				}
				using (ExpressionCursor<ColumnValue> arguments = function.L().D())
				{
					while (arguments.MoveNext())
					{
						ColumnValue argument = arguments.Current;
						if (!IsGroupSafe(argument, groupedTexts))
						{
							return false;
						}
					}
				}
				return true;
			}
			if (expression is ColumnBinding)
			{
				selectDepth = 1;
				string text = su(expression);
				selectDepth = 0;
				return groupedTexts.ContainsKey(text);
			}
			if (expression is CaseExpression)
			{
				CaseExpression caseExpression = (CaseExpression)expression;
				return IsGroupSafe(caseExpression.cV(), groupedTexts);
			}
			if (expression is SubqueryColumnExpression)
			{
				SubqueryColumnExpression subquery = (SubqueryColumnExpression)expression;
				return IsGroupSafe(subquery.cV(), groupedTexts);
			}
			if (expression is ColumnAssignment || expression is DatePartExpression)
			{
				return true;
			}
			if (expression is SAn)
			{
				SAn unary = (SAn)expression;
				return IsGroupSafe(unary.j(), groupedTexts);
			}
			if (expression is SZf)
			{
				SZf binary = (SZf)expression;
				return IsGroupSafe(binary.B(), groupedTexts) && IsGroupSafe(binary.m(), groupedTexts);
			}
			if (expression is SubquerySource)
			{
				return false;
			}
			if (expression is SGm)
			{
				SGm wrapper = (SGm)expression;
				return IsGroupSafe(wrapper.A(), groupedTexts);
			}
			if (expression is SGT)
			{
				SGT exists = (SGT)expression;
				return IsGroupSafe(new SubquerySource(exists.u()), groupedTexts);
			}
			if (expression is IMergeNode)
			{
				IMergeNode merge = (IMergeNode)expression;
				return IsGroupSafe(merge.E(), groupedTexts) && IsGroupSafe(merge.L(), groupedTexts);
			}
			if (expression is EqualityCriteria)
			{
				EqualityCriteria criteria = (EqualityCriteria)expression;
				return IsGroupSafe(criteria.v(), groupedTexts) && IsGroupSafe(criteria.k(), groupedTexts) && IsGroupSafe(criteria.o(), groupedTexts);
			}
			return false;
		}

		/// <summary>
		/// Tells whether an expression reads no columns: any column binding makes it false,
		/// functions and compound nodes depend on all their parts, and subqueries on each of their
		/// select columns. COUNT(x) is therefore not aggregate-free, and BuildImplicitGroupBy uses
		/// this only for columns without aggregates.
		/// </summary>
		protected internal bool IsAggregateFree(ColumnValue expression)
		{
			if (expression == null)
			{
				return true;
			}
			if (expression is ExpressionOperand)
			{
				ExpressionOperand function = (ExpressionOperand)expression;
				using (ExpressionCursor<ColumnValue> arguments = function.L().D())
				{
					while (arguments.MoveNext())
					{
						ColumnValue argument = arguments.Current;
						if (!IsAggregateFree(argument))
						{
							return false;
						}
					}
				}
				return true;
			}
			if (expression is ColumnBinding)
			{
				return false;
			}
			if (expression is CaseExpression)
			{
				CaseExpression caseExpression = (CaseExpression)expression;
				return IsAggregateFree(caseExpression.cV());
			}
			if (expression is SubqueryColumnExpression)
			{
				SubqueryColumnExpression subquery = (SubqueryColumnExpression)expression;
				return IsAggregateFree(subquery.cV());
			}
			if (expression is ColumnAssignment || expression is DatePartExpression)
			{
				return true;
			}
			if (expression is SAn)
			{
				SAn unary = (SAn)expression;
				return IsAggregateFree(unary.j());
			}
			if (expression is SZf)
			{
				SZf binary = (SZf)expression;
				return IsAggregateFree(binary.B()) && IsAggregateFree(binary.m());
			}
			if (expression is SubquerySource)
			{
				SubquerySource source = (SubquerySource)expression;
				using (ExpressionCursor<ColumnRef> columns = source.y().cc().D())
				{
					while (columns.MoveNext())
					{
						ColumnRef column = columns.Current;
						if (!IsAggregateFree(column))
						{
							return false;
						}
					}
				}
				return true;
			}
			if (expression is SGm)
			{
				SGm wrapper = (SGm)expression;
				return IsAggregateFree(wrapper.A());
			}
			if (expression is SGT)
			{
				SGT exists = (SGT)expression;
				return IsAggregateFree(new SubquerySource(exists.u()));
			}
			if (expression is IMergeNode)
			{
				IMergeNode merge = (IMergeNode)expression;
				return IsAggregateFree(merge.E()) && IsAggregateFree(merge.L());
			}
			if (expression is EqualityCriteria)
			{
				EqualityCriteria criteria = (EqualityCriteria)expression;
				return IsAggregateFree(criteria.v()) && IsAggregateFree(criteria.k()) && IsAggregateFree(criteria.o());
			}
			return false;
		}
	}
}
