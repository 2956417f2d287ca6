/*
 * Provides three pieces of the data provider: a two-layer byte cipher, a set of SQL tree
 * rewriters, and a builder for column-list text. PasswordCipher encrypts data under a fresh random
 * content key and wraps that key under the caller's key. It packs both into one array that Decrypt
 * splits again by fixed offsets. QueryRewriter2 replaces star-style PseudoColumnNode entries with
 * concrete column references. It does this either from reader metadata (Rewrite), from per-table
 * column rows (ExpandColumns/ExpandAll), or through a resolver-driven tree visitor (ApplyVisitor).
 * Each path returns the original command object when nothing needs rewriting.
 */
using System;

namespace DataProviders
{
	class PasswordCipher
	{
		/// <summary>
		/// Output layout is the 16-byte random IV, then the wrapped content key, then the data
		/// ciphertext. The data layer uses an all-zero IV, so the random IV only protects the key
		/// layer. Empty or null data yields an empty data part, giving just IV plus wrapped key.
		/// </summary>
		public byte[] Encrypt(byte[] key, byte[] data)
		{
			byte[] zeroIv = new byte[16];
			byte[] contentKey = CreateRandomBytes(32);
			byte[] iv = CreateRandomBytes(16);
			byte[] encryptedData = EncryptBlock(contentKey, zeroIv, data);
			byte[] encryptedKey = EncryptBlock(key, iv, contentKey);
			byte[] result = this.Concat(iv, encryptedKey, encryptedData);
			return result;
		}
		/// <summary>
		/// Reads the layout as a 16-byte IV, a 32-byte wrapped key at offset 16, and everything
		/// from offset 48 as data ciphertext. Input shorter than 48 bytes gives a negative slice
		/// length, and allocating that array throws. Exactly 48 bytes gives an empty ciphertext,
		/// which DecryptBlock returns as an empty array.
		/// </summary>
		public byte[] Decrypt(byte[] key, byte[] data)
		{
			byte[] zeroIv = new byte[16];
			byte[] iv = Slice(data, 0, 16);
			byte[] encryptedKey = Slice(data, 16, 32);
			byte[] encryptedData = Slice(data, 48, data.Length - 16 - 32);
			byte[] contentKey = DecryptBlock(key, iv, encryptedKey);
			byte[] result = DecryptBlock(contentKey, zeroIv, encryptedData);
			return result;
		}
		/// <summary>
		/// Uses a new source per call; the length must be set before Generate, and the bytes are
		/// read only afterwards.
		/// </summary>
		byte[] CreateRandomBytes(int length)
		{
			RandomByteSource source = new RandomByteSource();
			source.SetLength(length);
			source.Generate();
			byte[] bytes = source.GetBytes();
			return bytes;
		}
		/// <summary>
		/// Copies the three arrays back to back, so the offsets of the second and third parts are
		/// the lengths of the parts before them.
		/// </summary>
		byte[] Concat(byte[] first, byte[] second, byte[] third)
		{
			byte[] result = new byte[first.Length + second.Length + third.Length];
			ArrayCopier.Copy(first, 0, result, 0, first.Length);
			ArrayCopier.Copy(second, 0, result, first.Length, second.Length);
			ArrayCopier.Copy(third, 0, result, first.Length + second.Length, third.Length);
			return result;
		}
		/// <summary>
		/// Allocates exactly length bytes and fills them from offset; a negative length fails at
		/// the allocation.
		/// </summary>
		byte[] Slice(byte[] source, int offset, int length)
		{
			byte[] result = new byte[length];
			ArrayCopier.Copy(source, offset, result, 0, length);
			return result;
		}
		/// <summary>
		/// A null or zero-length input short-circuits to an empty array without creating a cipher,
		/// so empty payloads never reach the cipher context.
		/// </summary>
		byte[] EncryptBlock(byte[] key, byte[] iv, byte[] data)
		{
			byte[] result;
			bool hasData = data != null && data.Length > 0;
			if (!hasData)
			{
				result = new byte[0];
			}
			else
			{
				CipherContext cipher = CreateCipher();
				cipher.SetKey(key);
				cipher.SetIV(iv);
				cipher.SetInput(data);
				cipher.Encrypt();
				result = cipher.GetOutput();
			}
			return result;
		}
		/// <summary>
		/// Mirrors EncryptBlock, including the empty-array result for null or empty input, so a
		/// zero-length data section round-trips.
		/// </summary>
		byte[] DecryptBlock(byte[] key, byte[] iv, byte[] data)
		{
			byte[] result;
			bool hasData = data != null && data.Length > 0;
			if (!hasData)
			{
				result = new byte[0];
			}
			else
			{
				CipherContext cipher = CreateCipher();
				cipher.SetKey(key);
				cipher.SetIV(iv);
				cipher.SetInput(data);
				cipher.Decrypt();
				result = cipher.GetOutput();
			}
			return result;
		}
		/// <summary>
		/// Both directions build a fresh context with the same fixed mode and padding settings.
		/// Changing either value in one place alone would break decryption of earlier output.
		/// </summary>
		CipherContext CreateCipher()
		{
			CipherContext cipher = new CipherContext();
			cipher.SetMode(2);
			cipher.SetPadding(3);
			return cipher;
		}
	}
	sealed class QueryRewriter2
	{
		/// <summary>
		/// Passed to FunctionNames.CollectLiterals to rebuild each table reference by kind; in
		/// every branch the new alias comes from GetSchemaName.
		/// </summary>
		private sealed class JoinMapper : IEntryMatcher
		{
			public TableReference TransformIdentifier(TableReference table, RewriteMode mode)
			{
				TableReference result;
				if (mode == RewriteMode.Table)
				{
					// The Table, View and fallback branches build the same name-plus-alias
					// reference; only Join and NestedQuery keep their parent or source.
					result = TableReference.ForName(table.GetTableName()).WithAlias(table.GetSchemaName()).Build();
				}
				else if (mode == RewriteMode.Join)
				{
					result = TableReference.ForJoin(table.GetParent()).WithJoinAlias(table.GetSchemaName()).Create();
				}
				else if (mode == RewriteMode.NestedQuery)
				{
					result = TableReference.ForNestedQuery(table.GetSource()).WithQueryAlias(table.GetSchemaName()).Create();
				}
				else if (mode == RewriteMode.View)
				{
					result = TableReference.ForName(table.GetTableName()).WithAlias(table.GetSchemaName()).Build();
				}
				else
				{
					result = TableReference.ForName(table.GetTableName()).WithAlias(table.GetSchemaName()).Build();
				}
				return result;
			}
			public bool ShouldVisitChildren(TableReference table, RewriteMode mode)
			{
				// Children are visited for every mode except Function.
				bool visit = !(mode == RewriteMode.Function);
				return visit;
			}
			public bool ShouldSkip(TableReference table, RewriteMode mode)
			{
				// No table is ever skipped.
				bool skip = false;
				return skip;
			}
		}
		/// <summary>
		/// Visitor that swaps each PseudoColumnNode in an expression list for the columns the
		/// resolver reports. It scopes the resolver to the relation or subquery being visited.
		/// </summary>
		private sealed class ContextRewriter : QueryRewriter
		{
			ColumnResolver resolver;
			ColumnCollector collector;
			public ContextRewriter(ColumnResolver resolver)
			{
				this.resolver = resolver;
				collector = new ColumnCollector();
			}
			public void SetValidator(ColumnFilter filter)
			{
				collector.SetValidator(filter);
			}
			/// <summary>
			/// Builds a new list but returns the original instance when no item was replaced,
			/// changed or dropped, which keeps reference identity for untouched lists. A null
			/// rewrite drops the item and counts as a change. For a pseudo column the original
			/// item, not its rewrite, is analysed; the collector's columns are spliced in at that
			/// position and then cleared so the next pseudo column starts empty.
			/// </summary>
			protected override ExprList<T> RewriteList<T>(ExprList<T> list)
			{
				ExprList<T> result = new ExprList<T>();
				bool changed = false;
				foreach (T item in list)
				{
					T rewritten = this.RewriteNode<T>(item);
					if ((object)item != (object)rewritten)
					{
						changed = true;
					}
					if ((object)item is PseudoColumnNode)
					{
						changed = true;
						resolver.AnalyzeColumn((ExprNode)(object)item, collector);
						ExprList<ExprNode> columns = collector.GetColumns();
						foreach (ExprNode column in columns)
						{
							result.Add((T)(object)column);
						}
						collector.ClearColumns();
					}
					else if ((object)rewritten != null)
					{
						result.Add(rewritten);
					}
				}
				return changed ? result : list;
			}
			/// <summary>
			/// For a named reference the resolver is swapped for a child bound to the link's scope
			/// while the base rewrite runs, then restored. Nested names therefore resolve against
			/// their own scope and not the outer one.
			/// </summary>
			protected override ExprNode RewriteRelation(ExprNode node)
			{
				ExprNode result;
				if (node is NamedReference)
				{
					NamedReference reference = (NamedReference)node;
					ScopeLink link = (ScopeLink)reference.GetTarget();
					ColumnResolver saved = resolver;
					resolver = resolver.CreateChild();
					resolver.SetSource(link.GetScope());
					result = base.RewriteRelation(node);
					resolver = saved;
				}
				else
				{
					result = base.RewriteRelation(node);
				}
				return result;
			}
			/// <summary>
			/// Same save, child and restore pattern as RewriteRelation, applied to table references
			/// that carry a subquery source.
			/// </summary>
			protected override TableReference RewriteQuerySpec(TableReference table)
			{
				TableReference result;
				if (table.HasSource())
				{
					ColumnResolver saved = resolver;
					resolver = resolver.CreateChild();
					resolver.SetSource(table.GetSource());
					result = base.RewriteQuerySpec(table);
					resolver = saved;
				}
				else
				{
					result = base.RewriteQuerySpec(table);
				}
				return result;
			}
			/// <summary>
			/// Binds the current resolver to the visited node before descending, so later lookups
			/// resolve against this command.
			/// </summary>
			protected internal override bool VisitNode(CommandParameters node)
			{
				resolver.SetSource(node);
				bool result = base.VisitNode(node);
				return result;
			}
		}
		/// <summary>
		/// Callback the resolver feeds while analysing a pseudo column. The column list is shared
		/// state that RewriteList reads and then clears after each pseudo column.
		/// </summary>
		private sealed class ColumnCollector : IVisitorCallback
		{
			private ExprList<ExprNode> columns;
			private ColumnFilter validator;
			public ColumnCollector()
			{
				this.columns = new ExprList<ExprNode>();
			}
			public void ClearColumns()
			{
				this.columns.Clear();
			}
			public ExprList<ExprNode> GetColumns()
			{
				return this.columns;
			}
			public void SetValidator(ColumnFilter filter)
			{
				validator = filter;
			}
			/// <summary>
			/// The table's schema name, when a table is given, replaces the column's own table
			/// name, but only for the filter check. A pseudo column rejected by the validator is
			/// dropped, and so is a hidden column. A missing validator lets every non-hidden column
			/// through.
			/// </summary>
			public void AddColumn(ColumnFinder finder, TableReference table, ExprNode expression, ColumnInfo column)
			{
				string tableName = column.GetTableName();
				string columnName = column.GetColumnName();
				if (table != null)
				{
					tableName = table.GetSchemaName();
				}
				bool isPseudo = KeywordValidator.ParseBool(column.GetProperty("IsPseudoColumn"), false);
				bool skip = false;
				if (isPseudo && validator != null && !validator.Includes(tableName, columnName))
				{
					skip = true;
				}
				else if (column.IsHidden())
				{
					skip = true;
				}
				if (!skip)
				{
					this.columns.Add(new ColumnRef(table, column.GetColumnName()));
				}
			}
			public void CheckColumnMissing(ColumnFinder finder, TableReference table, ExprNode expression, NotSupportedException2 error, bool[] handled)
			{
			}
		}

		/// <summary>
		/// A null statement leaves the command untouched. Otherwise the visitor runs over the
		/// object returned by GetObject, and that object is returned.
		/// </summary>
		public static ExecuteCommand ApplyVisitor(ExecuteCommand command, EvdeFenStatement statement)
		{
			ExecuteCommand result;
			if (statement == null)
			{
				result = command;
			}
			else
			{
				ColumnResolver resolver = new ColumnResolver((ConnectionProperties)statement.Properties, null);
				// Name normalization is off unless the statement's properties enable it.
				bool normalize = statement.Properties.GetBool(ConfigKey.NormalizeIdentifiers, false);
				if (normalize)
				{
					resolver.SetFlags(ColumnResolver.ResolveFlags.NormalizeNames);
				}
				ContextRewriter rewriter = new ContextRewriter(resolver);
				rewriter.SetValidator(statement.Properties.GetColumnFilter());
				ExecuteCommand copy = (ExecuteCommand)command.GetObject();
				rewriter.VisitNode(copy);
				result = copy;
			}
			return result;
		}
		/// <summary>
		/// Returns a new Select command only when expansion produced a different query object; a
		/// reference-equal query means nothing changed.
		/// </summary>
		public static ExecuteCommand Rewrite(ExecuteCommand command, IBlockReader reader)
		{
			QueryNode query = ExpandPseudoColumns(command.GetQuery(), reader);
			ExecuteCommand result;
			if (!ReferenceEquals(query, command.GetQuery()))
			{
				result = new ExecuteCommand(command.GetContext(), query, CommandType.Select);
			}
			else
			{
				result = command;
			}
			return result;
		}
		/// <summary>
		/// Works from the reader's result metadata instead of table column rows. A query that is
		/// null or needs no expansion comes back as the same instance.
		/// </summary>
		static QueryNode ExpandPseudoColumns(QueryNode query, IBlockReader reader)
		{
			if (query == null || !NeedsExpansion(query))
			{
				return query;
			}
			// For a compound query both branches are expanded and combined again.
			if (query is CompoundQuery)
			{
				CompoundQuery compound = (CompoundQuery)query;
				QueryNode inner = ExpandPseudoColumns(compound.GetInner(), reader);
				QueryNode outer = ExpandPseudoColumns(compound.GetOuter(), reader);
				CompoundQuery expanded = new CompoundQuery(inner, compound.IsExpandable());
				expanded.SetMode(compound.GetMode());
				expanded.SetInner(outer);
				return expanded;
			}
			QueryScope scope = (QueryScope)query;
			// Works on a copy of the select list so the original scope is left as is; count tracks
			// the list length as items are removed and inserted.
			ExprList<ExprNode> columns = new ExprList<ExprNode>();
			foreach (ExprNode column in scope.GetSources())
			{
				columns.Add(column);
			}
			int count = columns.GetCount();
			// Holds the explicit columns passed so far; a star only suppresses reader columns that
			// match a column before it in the select list.
			ItemList<ExprNode> seen = new ItemList<ExprNode>();
			int index = 0;
			while (index < count)
			{
				ExprNode column = columns.GetItem(index);
				if (!(column is PseudoColumnNode))
				{
					seen.Add(column);
					index++;
				}
				else if (column.GetTable() == null)
				{
					// An unqualified star is replaced by one PseudoColumnNode per collected
					// literal. The index is not advanced, so the inserted nodes are examined on
					// the next passes.
					ExprList<Literal> expanded = FunctionNames.CollectLiterals(scope, new JoinMapper());
					columns.RemoveAt(index);
					count--;
					for (int offset = 0; offset < expanded.GetCount(); offset++)
					{
						columns.InsertAt(index + offset, new PseudoColumnNode(expanded.GetItem(offset)));
						count++;
					}
				}
				else
				{
					TableReference table = column.GetTable();
					ItemList<ColumnInfo> matches = new ItemList<ColumnInfo>();
					ColumnInfo[] infos = reader.GetColumns();
					foreach (ColumnInfo info in infos)
					{
						string tableName = table.GetSchemaName();
						// A reader column belongs to the star's table when its alias, or its table
						// name when there is no alias, equals the star's schema name ignoring
						// case.
						string infoTable = info.GetTableAlias() != null ? info.GetTableAlias() : info.GetTableName();
						if (!KeywordValidator.EqualsIgnoreCase(tableName, infoTable))
						{
							continue;
						}
						bool duplicate = false;
						// An explicit column already in the list with the same name or label
						// consumes this reader column, and that seen entry is removed so it
						// suppresses only one. Example: for SELECT id, t.* with reader columns
						// t.id and t.name, t.id is skipped and the star becomes t.name.
						for (int position = seen.CountItems() - 1; position >= 0; position--)
						{
							ExprNode existing = seen.GetItemAt(position);
							string existingName = existing.GetAlias() != null ? existing.GetAlias() : existing.GetText();
							string infoName = info.GetColumnLabel() != null ? info.GetColumnLabel() : info.GetColumnName();
							if (KeywordValidator.EqualsIgnoreCase(existingName, infoName))
							{
								seen.RemoveItemAt(position);
								duplicate = true;
								break;
							}
						}
						if (!duplicate)
						{
							// Also drops a reader column whose label or name repeats one already
							// matched for this star.
							for (int position = 0; position < matches.CountItems(); position++)
							{
								ColumnInfo match = matches.GetItemAt(position);
								string matchName = match.GetColumnLabel() != null ? match.GetColumnLabel() : match.GetColumnName();
								string infoName = info.GetColumnLabel() != null ? info.GetColumnLabel() : info.GetColumnName();
								if (KeywordValidator.EqualsIgnoreCase(matchName, infoName))
								{
									duplicate = true;
									break;
								}
							}
						}
						if (!duplicate)
						{
							matches.Add(info);
						}
					}
					// With no matching reader columns the star stays in place and the loop moves
					// past it.
					if (matches.CountItems() == 0)
					{
						index++;
					}
					else
					{
						columns.RemoveAt(index);
						count--;
						for (int offset = 0; offset < matches.CountItems(); offset++)
						{
							ColumnInfo match = matches.GetItemAt(offset);
							columns.InsertAt(index + offset, new ColumnRef(table, match.GetColumnLabel() != null ? match.GetColumnLabel() : match.GetColumnName()));
							count++;
						}
						// Skips over the inserted references so they are not examined again.
						index += matches.CountItems();
					}
				}
			}
			// Rebuilds the scope with the new select list while every other clause, the flags and
			// the annotation carry over unchanged.
			QueryScope result = new QueryScope(columns, scope.GetWhere(), scope.GetCondition(), scope.GetJoins(), scope.GetFilters(), scope.IsGrouped(), scope.GetItems(), scope.GetParameters(), scope.IsDistinct(), scope.GetLimit(), scope.GetOffset(), scope.GetHints(), scope.IsExpandable());
			result.SetAnnotation(scope.GetAnnotation());
			return result;
		}
		/// <summary>
		/// Same as ExpandColumns with pseudo-column rows excluded from table expansions.
		/// </summary>
		public static ExecuteCommand ExpandAll(ExecuteCommand command, TypeMap<string, RowCollection> tableColumns, EvdeFenStatement statement)
		{
			ExecuteCommand result = QueryRewriter2.ExpandColumns(command, tableColumns, statement, true);
			return result;
		}
		public static ExecuteCommand ExpandColumns(ExecuteCommand command, TypeMap<string, RowCollection> tableColumns, EvdeFenStatement statement, bool skipPseudoColumns)
		{
			ExecuteCommand result;
			// A null query or one without expandable parts returns the original command object.
			bool unchanged = command.GetQuery() == null || !QueryRewriter2.NeedsExpansion(command.GetQuery());
			if (!unchanged)
			{
				QueryNode query = QueryRewriter2.ExpandQuery(command.GetQuery(), tableColumns, statement, skipPseudoColumns);
				result = new ExecuteCommand(command.GetContext(), query, command.GetCommandType());
			}
			else
			{
				result = command;
			}
			return result;
		}
		/// <summary>
		/// Recursive test: a scope defers to ScopeNeedsExpansion, a compound query needs expansion
		/// if either branch does, and any other node never does.
		/// </summary>
		static bool NeedsExpansion(QueryNode query)
		{
			bool result;
			if (query is QueryScope)
			{
				result = QueryRewriter2.ScopeNeedsExpansion((QueryScope)query);
			}
			else if (query is CompoundQuery)
			{
				CompoundQuery compound = (CompoundQuery)query;
				result = QueryRewriter2.NeedsExpansion(compound.GetInner()) || QueryRewriter2.NeedsExpansion(compound.GetOuter());
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// True when the scope itself is marked expandable, or when its primary table, its
		/// condition or its where clause leads to a query that needs expansion.
		/// </summary>
		static bool ScopeNeedsExpansion(QueryScope scope)
		{
			bool result;
			if (scope.IsExpandable())
			{
				result = true;
			}
			else if (QueryRewriter2.TableNeedsExpansion(scope.GetPrimaryItem()))
			{
				result = true;
			}
			else if (QueryRewriter2.ConditionNeedsExpansion(scope.GetCondition()))
			{
				result = true;
			}
			else if (QueryRewriter2.ConditionNeedsExpansion(scope.GetWhere()))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Checks the table's own subquery first, then walks the join chain through its arguments.
		/// It stops at the first joined table that needs expansion.
		/// </summary>
		static bool TableNeedsExpansion(TableReference table)
		{
			bool result = false;
			if (table != null)
			{
				if (table.HasSource())
				{
					result = QueryRewriter2.NeedsExpansion(table.GetSource());
				}
				if (!result)
				{
					while (table.HasArguments())
					{
						TableReference joined = table.GetArguments().GetTable();
						result = QueryRewriter2.TableNeedsExpansion(joined);
						if (result)
						{
							break;
						}
						table = joined;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only a condition that is itself a UnionNode or CaseNode is inspected; any other
		/// expression type counts as needing nothing.
		/// </summary>
		static bool ConditionNeedsExpansion(ValueExpr condition)
		{
			bool result = false;
			if (condition is UnionNode)
			{
				UnionNode union = (UnionNode)condition;
				result = QueryRewriter2.NeedsExpansion(union.GetQuery());
			}
			else if (condition is CaseNode)
			{
				CaseNode node = (CaseNode)condition;
				result = QueryRewriter2.NeedsExpansion(node.GetQuery());
			}
			return result;
		}
		/// <summary>
		/// Records, per normalized alias, the column references a star over this table should
		/// produce, appending each new key to order so stars expand in FROM order. Returns the
		/// table rebuilt with an expanded subquery or join; tables expanded only through their
		/// parent come back unchanged.
		/// </summary>
		static TableReference ExpandTable(TableReference table, TypeMap<string, RowCollection> tableColumns, EvdeFenStatement statement, TypeMap<string, ExprList<ExprNode>> expansions, ItemList<string> order, bool skipPseudoColumns)
		{
			TableReference result = table;
			if (table.HasSource())
			{
				QueryNode source = table.GetSource();
				// The subquery is expanded first so its output columns, and hence the aliases
				// listed below, already reflect inner stars.
				source = QueryRewriter2.ExpandQuery(source, tableColumns, statement, skipPseudoColumns);
				string key = KeywordValidator.Normalize(table.GetSchemaName());
				ExprList<ExprNode> columns = new ExprList<ExprNode>();
				foreach (ExprNode column in source.GetSources())
				{
					string alias = result.GetSchemaName();
					TableReference owner = TableReference.ForName(alias).Build();
					// Each output column of the subquery is exposed under the outer alias by the
					// source column's alias.
					columns.Add(new ColumnRef(owner, column.GetAlias()));
				}
				order.Add(key);
				expansions.Set(key, columns);
				// Rebuilt with null raw text and alias name, keeping the table name, alias and all
				// other parts, with the expanded subquery as its source.
				result = TableReference.ForQualified(null, null, table.GetTableName()).WithAlias(table.GetSchemaName()).WithArguments(table.GetArguments()).WithParent(table.GetParent()).WithSource(source).WithJoinSpec(table.GetJoinSpec()).WithWindow(table.GetWindow()).WithOrdering(table.GetOrdering()).Build();
			}
			else if (table.HasParent())
			{
				// Only the parent's expansions are recorded here; the rebuilt parent reference is
				// not used, so the result stays the original table.
				QueryRewriter2.ExpandTable(table.GetParent(), tableColumns, statement, expansions, order, skipPseudoColumns);
			}
			else
			{
				string name = KeywordValidator.Normalize(table.GetTableName());
				// The column rows are taken from the statement only when none were passed; this
				// replacement is local to this call.
				if (null == tableColumns && statement != null)
				{
					tableColumns = statement.GetTableColumns();
				}
				if (tableColumns != null && tableColumns.ContainsKey(name))
				{
					RowCollection rows = tableColumns.Get(name);
					ExprList<ExprNode> columns = new ExprList<ExprNode>();
					for (int row = 0; row < rows.GetRowCount(); row++)
					{
						// The owner name for each column is chosen in this order: the row's
						// internal table name, or the row's table name when that is empty. It
						// becomes the table's own name when that differs from the normalized name,
						// and the alias when the table is renamed.
						string internalName = rows.GetValue(row, "InternalTableName");
						if (skipPseudoColumns && KeywordValidator.EqualsIgnoreCase(rows.GetValue(row, "IsPseudoColumn"), "true"))
						{
							continue;
						}
						if (KeywordValidator.IsNullOrEmpty(internalName))
						{
							internalName = rows.GetTableName(row);
						}
						if (!KeywordValidator.EqualsIgnoreCase(internalName, name))
						{
							internalName = table.GetTableName();
						}
						if (table.IsRenamed())
						{
							internalName = table.GetSchemaName();
						}
						ColumnRef column = new ColumnRef(TableReference.ForName(internalName).Build(), rows.GetColumnName(row));
						columns.Add(column);
					}
					// A base table missing from the column rows records no entry, so a star over
					// it finds nothing to add.
					order.Add(KeywordValidator.Normalize(table.GetSchemaName()));
					expansions.Set(KeywordValidator.Normalize(table.GetSchemaName()), columns);
					QueryRewriter2.AddWindowColumns(table, expansions, order);
				}
			}
			if (table.HasArguments())
			{
				JoinNode join = table.GetArguments();
				TableReference joined = join.GetTable();
				TypeMap<string, ExprList<ExprNode>> joinedExpansions = new TypeMap<string, ExprList<ExprNode>>();
				ItemList<string> joinedOrder = new ItemList<string>();
				// The joined table is expanded into separate collections so its entries can be
				// merged without replacing keys already recorded for this side.
				TableReference expandedJoined = QueryRewriter2.ExpandTable(joined, tableColumns, statement, joinedExpansions, joinedOrder, skipPseudoColumns);
				join = new JoinNode(join.GetKind(), expandedJoined, join.GetOnCondition(), join.GetUsingColumns(), join.GetFlags());
				result = TableReference.ForQualified(result.GetRawText(), result.GetAliasName(), result.GetTableName()).WithAlias(result.GetSchemaName()).WithArguments(join).WithParent(result.GetParent()).WithSource(result.GetSource()).WithJoinSpec(result.GetJoinSpec()).WithWindow(result.GetWindow()).WithOrdering(result.GetOrdering()).Build();
				if (joinedExpansions.GetCount() > 0)
				{
					for (int position = 0; position < joinedOrder.CountItems(); position++)
					{
						string key = joinedOrder.GetItemAt(position);
						ExprList<ExprNode> columns = joinedExpansions.Get(key);
						// On a key clash the entry already present wins, and joined keys are
						// appended in their own order after existing ones.
						if (!expansions.ContainsKey(key))
						{
							expansions.Set(key, columns);
							order.Add(key);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Follows the window's linked TableSource chain through GetNext, recording one entry per
		/// source.
		/// </summary>
		static void AddWindowColumns(TableReference table, TypeMap<string, ExprList<ExprNode>> expansions, ItemList<string> order)
		{
			TableSource source = table.GetWindow();
			while (source != null)
			{
				QueryRewriter2.AddTableSourceColumns(source, expansions, order);
				source = source.GetNext();
			}
		}
		/// <summary>
		/// Each field becomes a reference on the source's table, keyed by the source's normalized
		/// name.
		/// </summary>
		static void AddTableSourceColumns(TableSource source, TypeMap<string, ExprList<ExprNode>> expansions, ItemList<string> order)
		{
			TableReference table = source.GetTable();
			ExprList<ExprNode> columns = new ExprList<ExprNode>();
			foreach (FieldInfo2 field in source.GetFields())
			{
				ExprNode column = new ColumnRef(table, field.Name);
				columns.Add(column);
			}
			order.Add(KeywordValidator.Normalize(source.GetName()));
			expansions.Set(KeywordValidator.Normalize(source.GetName()), columns);
		}
		/// <summary>
		/// Expansion needs column rows, taken from the statement when none are passed. Without any,
		/// or with an empty set, the scope is returned unchanged.
		/// </summary>
		static QueryNode ExpandQuery(QueryNode query, TypeMap<string, RowCollection> tableColumns, EvdeFenStatement statement, bool skipPseudoColumns)
		{
			QueryNode result;
			if (query is QueryScope && QueryRewriter2.NeedsExpansion(query))
			{
				QueryScope scope = (QueryScope)query;
				ExprList<ExprNode> sources = scope.GetSources();
				ValueExpr where = scope.GetWhere();
				ValueExpr condition = scope.GetCondition();
				ExprList<OrderItem> joins = scope.GetJoins();
				ExprList<SqlExpr> filters = scope.GetFilters();
				ExprList<TableReference> items = scope.GetItems();
				ExprList<Literal> parameters = scope.GetParameters();
				bool distinct = scope.IsDistinct();
				SqlExpr limit = scope.GetLimit();
				SqlExpr offset = scope.GetOffset();
				ExprList<ExprNode> columns = new ExprList<ExprNode>();
				ExprList<TableReference> expandedItems = new ExprList<TableReference>();
				TypeMap<string, ExprList<ExprNode>> expansions = new TypeMap<string, ExprList<ExprNode>>();
				ItemList<string> order = new ItemList<string>();
				if (tableColumns == null && statement != null)
				{
					tableColumns = statement.GetTableColumns();
				}
				if (!(tableColumns != null && tableColumns.GetCount() > 0))
				{
					result = query;
				}
				else
				{
					// All FROM items are expanded before the select list is scanned, so expansions
					// and order are complete when stars are replaced.
					foreach (TableReference item in items)
					{
						TableReference expandedItem = QueryRewriter2.ExpandTable(item, tableColumns, statement, expansions, order, skipPseudoColumns);
						expandedItems.Add(expandedItem);
					}
					for (int index = 0; index < sources.GetCount(); index++)
					{
						ExprNode column = sources.GetItem(index);
						if (column is PseudoColumnNode)
						{
							TableReference table = column.GetTable();
							if (table != null)
							{
								// A qualified star is looked up by its normalized alias, then by
								// the schema name of the item FindByName returns for that key. A
								// star that matches neither key adds no columns.
								string key = KeywordValidator.Normalize(table.GetSchemaName());
								if (!expansions.ContainsKey(key))
								{
									key = KeywordValidator.Normalize(scope.FindByName(key).GetSchemaName());
								}
								if (expansions.ContainsKey(key))
								{
									foreach (ExprNode expanded in expansions.Get(key))
									{
										columns.Add(expanded);
									}
								}
							}
							else if (expansions.GetCount() > 0)
							{
								// An unqualified star gets every recorded table's columns in FROM
								// order; with nothing recorded it adds no columns.
								for (int position = 0; position < order.CountItems(); position++)
								{
									string key = order.GetItemAt(position);
									foreach (ExprNode expanded in expansions.Get(key))
									{
										columns.Add(expanded);
									}
								}
							}
						}
						else
						{
							columns.Add(column);
						}
					}
					// Subqueries directly under the condition and where clause are expanded too,
					// wrapped in new nodes of the same kind.
					if (condition is UnionNode)
					{
						UnionNode union = (UnionNode)condition;
						condition = new UnionNode(QueryRewriter2.ExpandQuery(union.GetQuery(), tableColumns, statement, skipPseudoColumns));
					}
					else if (condition is CaseNode)
					{
						CaseNode node = (CaseNode)condition;
						condition = new CaseNode(node.GetCommandType(), QueryRewriter2.ExpandQuery(node.GetQuery(), tableColumns, statement, skipPseudoColumns), node.GetOperator(), node.GetOperand());
					}
					if (where is UnionNode)
					{
						// Same rewrite as for the condition, applied to the where clause.
						UnionNode union = (UnionNode)where;
						where = new UnionNode(QueryRewriter2.ExpandQuery(union.GetQuery(), tableColumns, statement, skipPseudoColumns));
					}
					else if (where is CaseNode)
					{
						CaseNode node = (CaseNode)where;
						where = new CaseNode(node.GetCommandType(), QueryRewriter2.ExpandQuery(node.GetQuery(), tableColumns, statement, skipPseudoColumns), node.GetOperator(), node.GetOperand());
					}
					// Rebuilt with the new select list, the expanded FROM items and the rewritten
					// clauses; grouping, hints, expandable flag and annotation come from the
					// original scope.
					QueryScope expandedScope = new QueryScope(columns, where, condition, joins, filters, scope.IsGrouped(), expandedItems, parameters, distinct, limit, offset, scope.GetHints(), scope.IsExpandable());
					expandedScope.SetAnnotation(scope.GetAnnotation());
					result = expandedScope;
				}
			}
			else if (query is CompoundQuery && QueryRewriter2.NeedsExpansion(query))
			{
				CompoundQuery compound = (CompoundQuery)query;
				QueryNode inner = QueryRewriter2.ExpandQuery(compound.GetInner(), tableColumns, statement, skipPseudoColumns);
				QueryNode outer = QueryRewriter2.ExpandQuery(compound.GetOuter(), tableColumns, statement, skipPseudoColumns);
				CompoundQuery expanded = new CompoundQuery(inner, compound.IsExpandable());
				expanded.SetMode(compound.GetMode());
				expanded.SetInner(outer);
				result = expanded;
			}
			else
			{
				result = query;
			}
			return result;
		}
	}
}

namespace DataProviders
{
	class ColumnListBuilder
	{
		/// <summary>
		/// Comma-joins the text of column references and of constants whose literal or literal
		/// value is null, and skips every other expression. Example: sources x, 5 and a null
		/// literal give the text of x and of the null literal separated by a comma. A node that is
		/// not a JoinClause gives an empty string.
		/// </summary>
		public string BuildColumnList(CommandParameters node)
		{
			SqlStringBuilder builder = new SqlStringBuilder(200);
			if (node is JoinClause)
			{
				JoinClause clause = (JoinClause)node;
				foreach (ExprNode column in clause.GetSources())
				{
					bool include = false;
					if (column.IsColumnReference())
					{
						include = true;
					}
					else if (column.IsConstant())
					{
						Literal literal = (Literal)column.GetExpression();
						if (!(literal != null && literal.GetValue() != null))
						{
							include = true;
						}
					}
					if (include)
					{
						// A comma is added only after the first entry, so the text never begins
						// with a separator.
						if (builder.GetLength() > 0)
						{
							builder.Append(",");
						}
						builder.Append(column.GetText());
					}
				}
			}
			string result = builder.ToString();
			return result;
		}
	}
}
