/*
 * Resolves the columns a query statement refers to into ColumnMetadata and reports each one to a
 * ResolverBase sink. Visit picks a strategy by the column's runtime type. Table lookups go through
 * the table list that GetTables builds lazily and through FindTable, and column lists come from
 * GetColumns, which reads catalog columns through a ColumnCache. Nested queries are resolved by
 * child analyzers from CloneAnalyzer; these share the context and cache and point back through
 * parent, so an alias not found locally is looked up in enclosing scopes. The nested list classes
 * hold the strict-then-loose name matching used for table, column and cache lookups.
 */
using System;
using System.IO;


namespace QueryEngine
{
	internal sealed class ColumnAnalyzer
	{
		private AdapterOptions context;
		/// <summary>
		/// Optional column source; when it is set, GetTableColumns asks it for catalog columns
		/// instead of asking context.
		/// </summary>
		private Context visitContext;
		private IQueryNode statement;
		/// <summary>
		/// Flags passed to every match list this analyzer creates; both constructors set it to 0,
		/// so lookups take the strict-then-loose path in ToTypedArray.
		/// </summary>
		private int matchFlags;
		/// <summary>
		/// Built on first use by GetResolver and cleared by SetStatement, as are evaluationContext
		/// and tables.
		/// </summary>
		private ColumnResolver4 resolver;
		private EvaluationContext evaluationContext;
		/// <summary>
		/// Enclosing analyzer for a nested query; FindTable walks this chain outward when an alias
		/// is not found locally.
		/// </summary>
		private ColumnAnalyzer parent;
		/// <summary>
		/// Shared by reference with every clone made by CloneAnalyzer, so nested queries reuse
		/// catalog columns already fetched.
		/// </summary>
		private ColumnAnalyzer.ColumnCache columnCache;
		/// <summary>
		/// Null until GetTables builds it.
		/// </summary>
		private ColumnAnalyzer.TableMatchList tables;

		/// <summary>
		/// Within this class only CloneAnalyzer calls the private constructor, and it sets context
		/// itself.
		/// </summary>
		public ColumnAnalyzer(AdapterOptions context, IQueryNode select)
		{
			this.context = context;
			this.statement = select;
			this.columnCache = new ColumnAnalyzer.ColumnCache();
			this.matchFlags = 0;
		}

		private ColumnAnalyzer()
		{
			this.columnCache = new ColumnAnalyzer.ColumnCache();
			this.matchFlags = 0;
		}

		public IQueryNode GetStatement()
		{
			return this.statement;
		}

		/// <summary>
		/// Drops every cached value derived from the previous statement; a new ColumnCache is
		/// created, so clones made earlier keep the old one.
		/// </summary>
		public void SetStatement(IQueryNode statement)
		{
			this.statement = statement;
			this.columnCache = new ColumnAnalyzer.ColumnCache();
			this.tables = null;
			this.evaluationContext = null;
			this.resolver = null;
		}

		/// <summary>
		/// Resolves one column and passes it to sink.VisitColumn, choosing the path by the column's
		/// runtime type; any other type throws. The resolver handed to the sink is this analyzer's
		/// own, so the sink can resolve further columns in the same scope.
		/// </summary>
		public void Visit(ColumnBase column, ResolverBase sink)
		{
			if (column is ColumnProjection)
			{
				// When bN() returns null, the column expands to every column of every table from
				// GetTables, in table order.
				QueryField owner = column.bN();
				if (owner == null)
				{
					ColumnAnalyzer.TableMatchList tableList = this.GetTables();
					for (int i = 0; i < tableList.GetCount(); i++)
					{
						QueryField current = tableList.GetAt2(i);
						// includeDual is true on both expansion paths, so the IncludeDualTable
						// option can supply dummy columns here but not for a single named column.
						ColumnAnalyzer.ColumnMatchList matches = this.GetColumns(current, true);
						Cursor2<ColumnMetadata> cursor = matches.CreateEnumerator();
						try
						{
							while (cursor.MoveNext())
							{
								sink.VisitColumn(this.GetResolver(), current, column, cursor.Current);
							}
						}
						finally
						{
							if (cursor != null)
							{
								((IDisposable)cursor).Dispose();
							}
						}
					}
				}
				else
				{
					ColumnAnalyzer.TableMatchList tableList2 = this.GetTables();
					// ToTypedArray is a lookup by alias, not an array conversion; it returns null
					// when no table matches.
					QueryField table = tableList2.ToTypedArray(owner.GetAlias());
					if (table == null)
					{
						throw ErrorFactory.q("StatementAnalyze", "Unable to find the table {0}.", new object[]
						{
							owner.GetAlias()
						});
					}
					ColumnAnalyzer.ColumnMatchList matches2 = this.GetColumns(table, true);
					Cursor2<ColumnMetadata> cursor2 = matches2.CreateEnumerator();
					try
					{
						while (cursor2.MoveNext())
						{
							sink.VisitColumn(this.GetResolver(), table, column, cursor2.Current);
						}
					}
					finally
					{
						if (cursor2 != null)
						{
							((IDisposable)cursor2).Dispose();
						}
					}
				}
			}
			else if (column is ResultColumn)
			{
				// Unlike the expansion path, FindTable also searches enclosing analyzers, and a
				// null alias falls back to the statement's primary field.
				QueryField table = this.FindTable((column.bN() == null) ? null : column.bN().GetAlias());
				// When no table is found the list is empty, so the name lookup below fails and the
				// column goes to the error path instead of throwing here.
				ColumnAnalyzer.ColumnMatchList matches = (table == null) ? new ColumnAnalyzer.ColumnMatchList(this.matchFlags) : this.GetColumns(table, false);
				ColumnMetadata metadata = matches.ToTypedArray(column.h());
				if (metadata == null)
				{
					// One-element array used as an out flag: the sink sets handled[0] to suppress
					// the error, and VisitColumn is then still called below with null metadata.
					bool[] handled = new bool[1];
					SinkException error = ErrorFactory.q("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.", new object[]
					{
						column.h(),
						(table != null) ? (object)table.GetQualifiedName() : ((column.bN() == null) ? null : column.bN().GetAlias())
					});
					sink.HandleColumnError(this.GetResolver(), table, column, error, handled);
					if (!handled[0])
					{
						throw error;
					}
				}
				sink.VisitColumn(this.GetResolver(), table, column, metadata);
			}
			else if (column is RoutineReference || column is ColumnReference2 || column is SchemaNode)
			{
				// The type of a RoutineReference, ColumnReference2 or SchemaNode column comes from
				// evaluating the Expression2 produced for it against this analyzer's evaluation
				// context.
				Expression2 expression = ((DataConnection)this.context).Kr().Kz(column);
				EvaluationContext evaluation = this.GetEvaluationContext();
				ColumnMapping mapping = expression.oy(evaluation);
				// Synthetic metadata with index -1 and no table, named from column.h() and
				// column.n(), with the remaining type values taken from mapping.
				ColumnMetadata metadata2 = new ColumnMetadata(-1, null, null, null, null, column.h(), column.n(), mapping.X, -1, mapping.P, mapping.n, mapping.k, false, false, false, true, true, false, false, null, null, null);
				sink.VisitColumn(this.GetResolver(), null, column, metadata2);
			}
			else if (column is FromItem)
			{
				// The cast requires a FromItem's value source to be a SubqueryClause; any other
				// source throws InvalidCastException.
				SubqueryClause subquery = (SubqueryClause)((FromItem)column).GetValueSource();
				// The inner query runs in a child analyzer whose parent is this one, so FindTable
				// can see outer aliases from inside it.
				ColumnAnalyzer analyzer = this.CloneAnalyzer();
				analyzer.parent = this;
				analyzer.statement = subquery.GetInnerExpression();
				TypedList<ExtendedDescriptor> descriptors = analyzer.GetResolver().CollectColumns();
				ColumnMetadata metadata3;
				// The subquery must yield exactly one column; zero columns, several columns or a
				// null list all end in the error below.
				if (descriptors != null && descriptors.CountItems() == 1)
				{
					metadata3 = descriptors.GetAt(0);
				}
				else
				{
					metadata3 = null;
				}
				if (metadata3 == null)
				{
					throw ErrorFactory.q("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.", new object[]
					{
						column.h()
					});
				}
				sink.VisitColumn(this.GetResolver(), null, column, metadata3);
			}
			else
			{
				throw ErrorFactory.q("StatementAnalyze", "Not Support the column type.", new object[0]);
			}
		}

		/// <summary>
		/// Walks the whole statement with a StatementDispatcher that reports to sink; none of this
		/// analyzer's state is used.
		/// </summary>
		public void AnalyzeStatement(IQueryNode statement, EventSink sink)
		{
			new StatementDispatcher(sink).Visit(statement);
		}

		/// <summary>
		/// Built once per statement. Wrapped queries are unwrapped down to the first non-wrapped
		/// inner node, only a QueryBlock is accepted, and its bindings are added after its fields
		/// when CanOptimize is true.
		/// </summary>
		private ColumnAnalyzer.TableMatchList GetTables()
		{
			if (this.tables == null)
			{
				this.tables = new ColumnAnalyzer.TableMatchList(this.matchFlags);
				IQueryNode node = this.statement;
				if (this.statement is WrappedQuery)
				{
					// The loop has no body; the assignment in its condition steps inward, so
					// Wrapped(Wrapped(Block)) leaves node on Block.
					while ((node = ((WrappedQuery)node).GetInnerQuery()) is WrappedQuery)
					{
					}
				}
				if (node is QueryBlock)
				{
					this.tables.AddRange(this.ResolveTableSources((QueryBlock)node));
				}
				else
				{
					throw ErrorFactory.q("StatementAnalyze", "Not Support.", new object[0]);
				}
				if (node.CanOptimize())
				{
					// This cast requires an optimizable node to also be a ColumnSource.
					ColumnList<Binding> bindings = ((ColumnSource)node).GetIndexItems();
					for (int i = 0; i < bindings.C(); i++)
					{
						this.tables.Add(bindings.t(i).q());
					}
				}
			}
			return this.tables;
		}

		/// <summary>
		/// Returns the first entry in fields whose alias matches field's alias under Qn, or null; a
		/// field that is not plain never matches.
		/// </summary>
		private QueryField FindMatchingField(ColumnList<QueryField> fields, QueryField field)
		{
			if (field.IsPlainField())
			{
				for (int i = 0; i < fields.C(); i++)
				{
					QueryField candidate = fields.t(i);
					if (StringUtil.Qn(field.GetAlias(), candidate.GetAlias()))
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps the order and count of the block's field list but swaps in the matching entry from
		/// O() where one exists. Example: fields [a, b] with a match b' for b in O() gives [a, b'].
		/// </summary>
		private ColumnList<QueryField> ResolveTableSources(QueryBlock block)
		{
			ColumnList<QueryField> fields = block.GetFieldList();
			ColumnList<QueryField> sources = block.O();
			if (sources != null && sources.C() > 0)
			{
				ColumnList<QueryField> resolved = new ColumnList<QueryField>(fields.C());
				for (int i = 0; i < fields.C(); i++)
				{
					QueryField field = fields.t(i);
					QueryField match = this.FindMatchingField(sources, field);
					if (match == null)
					{
						resolved.Add(field);
					}
					else
					{
						resolved.Add(match);
					}
				}
				return resolved;
			}
			return fields;
		}

		/// <summary>
		/// Sources are tried in order: the cache; then dummy columns for a dual table, when
		/// includeDual and the IncludeDualTable option are both on; then visitContext; then
		/// context. The result is stored under the table for later calls.
		/// </summary>
		private ColumnMetadata[] GetTableColumns(QueryField table, bool includeDual)
		{
			ColumnMetadata[] columns = this.columnCache.Lookup(table);
			if (columns == null)
			{
				if (includeDual && StringUtil.QX(this.context.Hb("IncludeDualTable"), false) && SchemaHelper.IsDualTable(table.GetSchemaName(), table.GetTableName(), table.GetColumnName()))
				{
					columns = SchemaHelper.CreateDummyColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
				}
				else if (this.visitContext != null)
				{
					columns = this.visitContext.Vr(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
				}
				else
				{
					columns = this.context.yN(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
				}
				this.columnCache.Store(table, columns);
			}
			return columns;
		}

		/// <summary>
		/// Picks the column source by table kind. A nested query is analyzed by a child analyzer; a
		/// field with a parent field reads the parent's catalog columns; a group spec builds a
		/// ValuesRowSet; anything else reads its own catalog columns. includeDual only matters in
		/// the two catalog branches.
		/// </summary>
		private ColumnAnalyzer.ColumnMatchList GetColumns(QueryField table, bool includeDual)
		{
			ColumnAnalyzer.ColumnMatchList columns = new ColumnAnalyzer.ColumnMatchList(this.matchFlags);
			if (table.GetNestedQuery() != null)
			{
				ColumnSource source = table.GetNestedQuery();
				ColumnAnalyzer analyzer = this.CloneAnalyzer();
				analyzer.parent = this;
				analyzer.statement = source;
				TypedList<ExtendedDescriptor> descriptors = analyzer.GetResolver().CollectColumns();
				for (int i = 0; i < descriptors.Count; i++)
				{
					ExtendedDescriptor descriptor = descriptors[i];
					// Each descriptor becomes metadata tied to this table's alias, so outer
					// lookups find the nested columns under that alias.
					columns.Add(new ColumnMetadata(-1, null, null, table.GetAlias(), descriptor.GetTableName(), descriptor.GetPrecision(), descriptor.GetScale(), descriptor.GetMaxLength(), descriptor.GetFieldSize(), descriptor.GetStoreIndex(), false, false, false, true, true, false, false, descriptor.GetStoreTypeName(), descriptor.GetCollationName(), NameValueHelper.ToPairList(descriptor)));
				}
			}
			else if (table.GetParentField() != null)
			{
				columns.AddRange(this.GetTableColumns(table.GetParentField(), includeDual));
			}
			else if (table.HasGroupSpec())
			{
				columns.AddRange(ValuesRowSet.Create(table.GetGroupSpec()).GetColumns());
			}
			else
			{
				columns.AddRange(this.GetTableColumns(table, includeDual));
			}
			return columns;
		}

		/// <summary>
		/// A null alias gives the statement's primary field, swapped for its plain-field match in
		/// O() when one exists. Otherwise the nearest scope wins: this analyzer's tables are
		/// searched first, then each parent's in turn, with null if none matches.
		/// </summary>
		private QueryField FindTable(string alias)
		{
			if (alias == null)
			{
				QueryField primary = this.statement.GetPrimaryField();
				ColumnList<QueryField> fields = this.statement.O();
				QueryField result;
				if (fields != null && primary != null)
				{
					QueryField match = this.FindMatchingField(fields, primary);
					if (match != null)
					{
						result = match;
						return result;
					}
					result = primary;
					return result;
				}
				else
				{
					result = primary;
					return result;
				}
			}
			for (ColumnAnalyzer analyzer = this; analyzer != null; analyzer = analyzer.parent)
			{
				QueryField table = analyzer.GetTables().ToTypedArray(alias);
				if (table != null)
				{
					return table;
				}
			}
			return null;
		}

		/// <summary>
		/// Created on first use and reset by SetStatement; its FindFunction calls back into this
		/// analyzer's resolver.
		/// </summary>
		private EvaluationContext GetEvaluationContext()
		{
			if (this.evaluationContext == null)
			{
				this.evaluationContext = new ColumnAnalyzer.AnalysisContext(this, (IConnectionSettings)this.context, this.statement);
			}
			return this.evaluationContext;
		}

		private ColumnResolver4 GetResolver()
		{
			if (this.resolver == null)
			{
				this.resolver = new ColumnResolver4(this);
			}
			return this.resolver;
		}

		/// <summary>
		/// Shares only context and columnCache; callers set statement and parent before use, since
		/// tables, the resolver and the evaluation context are built from them later.
		/// </summary>
		protected internal ColumnAnalyzer CloneAnalyzer()
		{
			return new ColumnAnalyzer
			{
				context = this.context,
				columnCache = this.columnCache
			};
		}

		/// <summary>
		/// Bit flags tested with &amp; in MatchableList.ToTypedArray.
		/// </summary>
		public static class MatchOptions
		{
			public static readonly int ExactMatch = 1;
			public static readonly int LooseMatch = 2;
		}
		/// <summary>
		/// Stores catalog columns per table key; Lookup matches keys with CacheEntryMatchList, so a
		/// stored key with a null schema or table matches any value in that part.
		/// </summary>
		internal sealed class ColumnCache
		{
			public ColumnCache()
			{
				this.exactMatch = false;
			}

			public void Store(QueryField key, ColumnMetadata[] columns)
			{
				if (this.entries == null)
				{
					// exactMatch is only ever set to false, in the constructor, so the list gets
					// LooseMatch and lookups run both the strict and the loose pass.
					this.entries = new ColumnAnalyzer.CacheEntryMatchList(this.exactMatch ? ColumnAnalyzer.MatchOptions.ExactMatch : ColumnAnalyzer.MatchOptions.LooseMatch);
				}
				ColumnAnalyzer.ColumnCacheEntry entry = new ColumnAnalyzer.ColumnCacheEntry();
				entry.Key = key;
				entry.Columns = columns;
				// Appends without removing an older entry for the same key; Lookup returns the
				// first match.
				this.entries.Add(entry);
			}

			public ColumnMetadata[] Lookup(QueryField key)
			{
				if (this.entries == null)
				{
					return null;
				}
				ColumnAnalyzer.ColumnCacheEntry entry = this.entries.ToTypedArray(key);
				if (entry != null)
				{
					return entry.Columns;
				}
				return null;
			}

			private ColumnAnalyzer.CacheEntryMatchList entries;
			private bool exactMatch;
		}
		internal sealed class ColumnCacheEntry
		{
			public QueryField Key;
			public ColumnMetadata[] Columns;
		}
		/// <summary>
		/// Forwards to a DefaultEvaluationContext except for column lookups, which go through the
		/// analyzer so that columns inside expressions resolve against the same tables.
		/// </summary>
		internal sealed class AnalysisContext : EvaluationContext
		{
			public AnalysisContext(ColumnAnalyzer analyzer, IConnectionSettings settings, IQueryNode statement)
			{
				this.analyzer = analyzer;
				this.inner = new DefaultEvaluationContext(settings, statement, null);
			}

			private ColumnAnalyzer analyzer;
			private DefaultEvaluationContext inner;

			public override AdapterOptions GetHost()
			{
				return this.inner.GetHost();
			}

			public override ValueConverterBase GetPrimaryConverter()
			{
				return this.inner.GetPrimaryConverter();
			}

			public override ValueConverterBase GetSecondaryConverter()
			{
				return this.inner.GetSecondaryConverter();
			}

			public override IValueComparer GetExpressionBuilder()
			{
				return this.inner.GetExpressionBuilder();
			}

			/// <summary>
			/// Routine references return null here instead of being resolved as columns; everything
			/// else goes through ResolveColumn, which returns the first visited column or null.
			/// </summary>
			public override ColumnMetadata FindFunction(ColumnBase column)
			{
				if (column is RoutineReference)
				{
					return null;
				}
				return this.analyzer.GetResolver().ResolveColumn(column);
			}

			public override FunctionDefinition CreateTranslator(RoutineReference routine)
			{
				return this.inner.CreateTranslator(routine);
			}

			public override bool IsAcceptDateTimeStrings()
			{
				return this.acceptDateTimeStrings;
			}

			public override SynchronizedTable<string, object> GetDefaultValues()
			{
				return this.defaultValues;
			}
		}
		/// <summary>
		/// Typed list with name lookup; each subclass defines Matches for its strict and loose
		/// comparison.
		/// </summary>
		internal abstract class MatchableList<TItem, TKey> : TypedList<TItem> where TItem : class
		{
			protected MatchableList(int flags)
			{
				this.Flags = flags;
				this.BackingList = new TypedList<TItem>();
			}

			/// <summary>
			/// Returns the first item matching key, or null. Without ExactMatch it makes a strict
			/// pass over all items before the loose pass, so a strict match anywhere beats an
			/// earlier loose one: with items [A, B], where A matches only loosely and B strictly, B
			/// is returned.
			/// </summary>
			public TItem ToTypedArray(TKey key)
			{
				if ((this.Flags & ColumnAnalyzer.MatchOptions.ExactMatch) > 0)
				{
					for (int i = 0; i < this.GetCount(); i++)
					{
						TItem item = this.GetAt2(i);
						if (this.Matches(item, key, false))
						{
							return item;
						}
					}
				}
				else
				{
					for (int i = 0; i < this.GetCount(); i++)
					{
						TItem item = this.GetAt2(i);
						if (this.Matches(item, key, false))
						{
							return item;
						}
					}
					for (int i = 0; i < this.GetCount(); i++)
					{
						TItem item = this.GetAt2(i);
						if (this.Matches(item, key, true))
						{
							return item;
						}
					}
				}
				return default(TItem);
			}

			/// <summary>
			/// A null array adds nothing.
			/// </summary>
			public void AddRange(TItem[] items)
			{
				if (items != null)
				{
					for (int i = 0; i < items.Length; i++)
					{
						this.Add(items[i]);
					}
				}
			}

			public int GetCount()
			{
				return this.Count;
			}

			public TItem GetAt2(int index)
			{
				return this[index];
			}

			protected abstract bool Matches(TItem item, TKey key, bool loose);

			protected TypedList<TItem> BackingList;

			protected int Flags;
		}
		internal sealed class TableMatchList : ColumnAnalyzer.MatchableList<QueryField, string>
		{
			public TableMatchList(int flags) : base(flags)
			{
			}

			/// <summary>
			/// A field with a parent field is matched by the parent's alias, not its own; the
			/// strict pass compares with Qe and the loose pass with Qn.
			/// </summary>
			protected override bool Matches(QueryField item, string key, bool loose)
			{
				string alias;
				if (item.GetParentField() != null)
				{
					alias = item.GetParentField().GetAlias();
				}
				else
				{
					alias = item.GetAlias();
				}
				if (loose)
				{
					return StringUtil.Qn(alias, key);
				}
				return StringUtil.Qe(alias, key);
			}
		}
		internal sealed class ColumnMatchList : ColumnAnalyzer.MatchableList<ColumnMetadata, string>
		{
			public ColumnMatchList(int flags) : base(flags)
			{
			}

			/// <summary>
			/// Columns are matched by display name.
			/// </summary>
			protected override bool Matches(ColumnMetadata item, string key, bool loose)
			{
				if (loose)
				{
					return StringUtil.Qn(item.GetDisplayName(), key);
				}
				return StringUtil.Qe(item.GetDisplayName(), key);
			}
		}
		internal sealed class CacheEntryMatchList : ColumnAnalyzer.MatchableList<ColumnAnalyzer.ColumnCacheEntry, QueryField>
		{
			public CacheEntryMatchList(int flags) : base(flags)
			{
			}

			/// <summary>
			/// A null schema or table name on the stored key acts as a wildcard, while the column
			/// name has to match in both passes. Example: a stored key with a null schema, table T
			/// and column C matches a lookup for T and C in any schema.
			/// </summary>
			protected override bool Matches(ColumnAnalyzer.ColumnCacheEntry item, QueryField key, bool loose)
			{
				if (loose)
				{
					if (item.Key.GetSchemaName() != null && !StringUtil.Qn(item.Key.GetSchemaName(), key.GetSchemaName()))
					{
						return false;
					}
					if (item.Key.GetTableName() != null && !StringUtil.Qn(item.Key.GetTableName(), key.GetTableName()))
					{
						return false;
					}
					if (StringUtil.Qn(item.Key.GetColumnName(), key.GetColumnName()))
					{
						return true;
					}
				}
				else
				{
					if (item.Key.GetSchemaName() != null && !StringUtil.Qe(item.Key.GetSchemaName(), key.GetSchemaName()))
					{
						return false;
					}
					if (item.Key.GetTableName() != null && !StringUtil.Qe(item.Key.GetTableName(), key.GetTableName()))
					{
						return false;
					}
					if (StringUtil.Qe(item.Key.GetColumnName(), key.GetColumnName()))
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
