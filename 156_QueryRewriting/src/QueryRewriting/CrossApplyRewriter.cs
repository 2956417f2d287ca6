/*
 * Rewrites SELECT queries that carry table-valued function modifiers (CROSS APPLY) into chains of
 * cross joins over generated derived queries, and runs the two halves of set queries row by row.
 * RewriteQuery hands the statement's query to RewriteCrossApply. RewriteCrossApply recurses into
 * the FROM source first and then calls ExpandFunctionModifiers. That call qualifies function
 * arguments and fills in missing column lists. Two stacks, of table aliases and of column-name
 * sets, are pushed and popped in matching pairs across these calls. RecursiveUnionIterator and its
 * subclasses merge top and bottom column metadata, convert row values to the merged types, and can
 * feed bottom rows back through a RecursionLimiter for recursive CTEs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal sealed class CrossApplyRewriter : QueryRewriter
	{
		/// <summary>
		/// True only for a non-null query whose name starts with the prefix that RewriteCrossApply
		/// gives each generated apply query, which is the prefix followed by 1, 2, and so on.
		/// </summary>
		public static bool IsCrossApplyAlias(SelectQuery query)
		{
			bool result = query != null && query.GetName() != null && query.GetName().StartsWith("_ca1234567890");
			return result;
		}

		/// <summary>
		/// Returns the query unchanged when no modifier needs rebuilding. Otherwise it returns a
		/// copy whose modifier chain is rebuilt. Callers must have pushed the outer table's alias
		/// first, because argument qualification reads the alias stack as it stands.
		/// </summary>
		private static SelectQuery ExpandFunctionModifiers(SelectQuery query, ItemStack<string> tableAliases, ItemStack<string[]> columnSets)
		{
			ItemStack<TableReference> pending = new ItemStack<TableReference>();
			// Pushing walks the modifiers in chain order, so each function's arguments are
			// qualified against the aliases of the outer table and of the modifiers before it.
			// Only after that does its own alias go on. A modifier with no alias is pushed under
			// its function name.
			for (TableReference modifier = query.GetModifiers(); modifier != null; modifier = modifier.t())
			{
				pending.R(modifier);
				QualifyArguments(modifier.G(), tableAliases, columnSets);
				tableAliases.R(StringUtil.IsNullOrEmpty(modifier.c()) ? ((Expression2)modifier.G()).F() : modifier.c());
				string[] columnNames = new string[modifier.N().l()];
				for (int index = 0; index < modifier.N().l(); index++)
				{
					ColumnDefinition column = modifier.N().t(index);
					columnNames[index] = column.D;
				}
				columnSets.R(columnNames);
			}

			// Popping returns the modifiers last-first, so the rebuilt chain is built from its
			// tail forward and keeps its original order.
			bool rewritten = false;
			TableReference result = null;
			while (pending.I() > 0)
			{
				// Each pop also pops one alias and one column set below, so both stacks leave this
				// method at the depth they had on entry.
				TableReference modifier = pending.D();
				ExpressionList<ColumnDefinition> columns = modifier.N();
				// Once one modifier is rebuilt, every modifier still to be solrolin front of it
				// must be rebuilt too, because each new TableReference takes the previous result
				// as its tail.
				if (rewritten || StringUtil.IsNullOrEmpty(modifier.c()) || columns.l() == 0)
				{
					string alias = modifier.c();
					// A STRING_SPLIT call written without a column list gets a single column,
					// value varchar(2000), added to the list read from the modifier.
					// RewriteCrossApply then takes its column-list path.
					if (columns.l() == 0 && StringUtil.NamesEqual(((Expression2)modifier.G()).F(), "STRING_SPLIT"))
					{
						ColumnDefinition valueColumn = new ColumnDefinition();
						valueColumn.D = "value";
						valueColumn.g = "varchar";
						valueColumn.M = "2000";
						columns.Add(valueColumn);
					}
					result = new TableReference(modifier.G(), alias, columns, result);
					rewritten = true;
				}
				else
				{
					result = modifier;
				}
				tableAliases.D();
				columnSets.D();
			}

			// `rewritten` is false only when every modifier already had both an alias and a column
			// list, and in that case no copy is made.
			return rewritten ? SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).N(query.GetAlias()).E(query.GetWhere()).G(query.GetParent()).H(query.GetNestedSource()).m(query.GetSource()).W(result).t(null).S() : query;
		}

		/// <summary>
		/// Arguments are updated in place. An argument is replaced only when QualifyExpression
		/// hands back a different object, and the count and positions stay as they were.
		/// </summary>
		private static void QualifyArguments(AliasedColumn function, ItemStack<string> tableAliases, ItemStack<string[]> columnSets)
		{
			ExpressionList<Expression> arguments = function.U();
			for (int index = 0; index < arguments.l(); index++)
			{
				Expression argument = arguments.t(index);
				Expression qualified = QualifyExpression(argument, tableAliases, columnSets);
				if (!ReferenceEquals(argument, qualified))
				{
					arguments.RemoveAt(index);
					arguments.S(index, qualified);
				}
			}
		}

		/// <summary>
		/// Nested function calls are qualified recursively in place and returned as the same
		/// object. Wildcards are left alone. Only a ColumnReference whose TB() is null gets a new
		/// object.
		/// </summary>
		private static Expression QualifyExpression(Expression expression, ItemStack<string> tableAliases, ItemStack<string[]> columnSets)
		{
			if (expression is AliasedColumn)
			{
				QualifyArguments((AliasedColumn)expression, tableAliases, columnSets);
			}
			else if (expression is WildcardExpression)
			{
				return expression;
			}
			else if (expression is ColumnReference)
			{
				ColumnReference column = (ColumnReference)expression;
				if (column.TB() == null)
				{
					// With more than one alias on the stack, an unqualified name cannot be tied to
					// one table. For the outermost query the stack holds one alias when the first
					// modifier is qualified and two by the second, so an unqualified column is
					// resolved only in the first.
					if (tableAliases.I() > 1)
					{
						SelectBinder.ThrowAmbiguousColumn(column.F(), null);
					}
					string alias = tableAliases.U(0);
					// The column is re-created against a placeholder query named by the chosen
					// alias. Its other parts are copied from the original reference.
					SelectQuery table = SelectQuery.StartBuilder(alias).S();
					column = new ColumnReference(table, column.F(), column.t(), column.TM(), column.A());
					expression = column;
				}
			}
			return expression;
		}

		public CrossApplyRewriter(IStateNode state, IQueryBuilder builder) : base(state, builder)
		{
		}

		/// <summary>
		/// Returns null when neither this query nor any query nested in its FROM source has
		/// modifiers, so callers can tell that nothing changed. The alias and column-set entries
		/// pushed here are popped in the finally, even when an error is thrown.
		/// </summary>
		private static SelectQuery RewriteCrossApply(SelectQuery query, ConnectionOptions options, ExpressionList<VariableExpression> variables, HashSet<string> aliases, ItemStack<string> tableAliases, ItemStack<string[]> columnSets)
		{
			tableAliases.R(query.HasDistinctAlias() ? query.GetAlias() : query.GetName());
			columnSets.R(new string[] { "*" });
			try
			{
				TableSource source = query.GetWhere();
				if (source != null)
				{
					// Nested sources are rewritten first, while this query's alias is still on the
					// stacks. A rewritten nested query replaces the source used below.
					SelectQuery nested = RewriteCrossApply(source.V(), options, variables, aliases, tableAliases, columnSets);
					if (nested != null)
					{
						source = new TableSource(source.p(), nested, source.N(), source.D(), source.A());
						if (!query.HasModifiers())
						{
							return SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).N(query.GetAlias()).E(source).G(query.GetParent()).H(query.GetNestedSource()).m(query.GetSource()).W(query.GetModifiers()).S();
						}
					}
				}
				if (!query.HasModifiers())
				{
					return null;
				}

				// From here `query` is the expanded copy, so the modifiers read below already have
				// their qualified arguments and any default column list.
				query = ExpandFunctionModifiers((SelectQuery)query.GetResult(), tableAliases, columnSets);
				int applyIndex = 1;
				ItemStack<TableReference> modifiers = new ItemStack<TableReference>();
				for (TableReference modifier = query.GetModifiers(); modifier != null; modifier = modifier.t())
				{
					modifiers.R(modifier);
				}
				int modifierCount = modifiers.I();

				// Each popped modifier wraps the current source in a new cross join. The last one
				// popped, which is the first in the chain, ends up outermost.
				while (modifiers.I() > 0)
				{
					TableReference modifier = modifiers.D();
					ExpressionList<Expression> parameters = new ExpressionList<Expression>();
					AliasedColumn function = (AliasedColumn)modifier.G().TT();
					string alias = modifier.c();
					// A missing alias is accepted only when the query has a single modifier.
					if (StringUtil.IsNullOrEmpty(alias))
					{
						if (modifierCount > 1)
						{
							throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Table-valued function '" + ((Expression2)function).F() + "' in CROSS APPLY clause requires an alias"));
						}
					}
					else
					{
						aliases.Add(alias.ToLower());
					}

					ExpressionList<ColumnDefinition> columns = modifier.N();
					string functionName;
					// With a column list, the call receives a fixed parameter layout. For alias t,
					// columns a and b, and a function with one argument, the list is OUTPARNUM=2,
					// P1="t.a", P2="t.b", INPARNUM=1, that argument, and then CA, which holds the
					// printed text of the modifier alone.
					if (columns.l() > 0)
					{
						parameters.Add(new ColumnAlias("OUTPARNUM", new VariableExpression(new SqlValue(11, (object)columns.l(), (FormatOptions)null))));
						for (int index = 0; index < columns.l(); index++)
						{
							ColumnDefinition column = columns.t(index);
							string columnName = StringUtil.IsNullOrEmpty(alias) ? column.D : alias + "." + column.D;
							parameters.Add(new ColumnAlias("P" + (index + 1), new VariableExpression(new SqlValue(ValueKind.String, columnName))));
						}
						parameters.Add(new ColumnAlias("INPARNUM", new VariableExpression(new SqlValue(11, (object)function.U().l(), (FormatOptions)null))));
						ListEnumerator<Expression> arguments = function.U().c();
						try
						{
							while (arguments.MoveNext())
							{
								parameters.Add((Expression)arguments.Current.TT());
							}
						}
						finally
						{
							if (arguments != null)
							{
								((IDisposable)arguments).Dispose();
							}
						}
						// The modifier is printed with no tail, so CA holds only this one function
						// application and not the rest of the chain.
						TableReference applied = new TableReference(modifier.G(), modifier.c(), modifier.N(), null);
						string appliedText = Printer.b().Cb(applied);
						if (appliedText == null)
						{
							throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, ErrorMessages.U));
						}
						parameters.Add(new ColumnAlias("CA", new VariableExpression(new SqlValue(ValueKind.String, appliedText))));
						functionName = ErrorMessages.f;
					}
					else
					{
						// Without a column list, a function name that CteRegistry.R accepts is
						// rejected. Any other function is passed whole as the only parameter.
						if (CteRegistry.R(((Expression2)function).F()))
						{
							throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Cross apply table valued function '" + ((Expression2)function).F() + "' should be used with WITH clause."));
						}
						parameters.Add(function);
						functionName = NodeRow.t;
					}

					AliasedColumn call = new AliasedColumn(functionName, function.t(), parameters);
					ExpressionList<Expression2> selectItems = new ExpressionList<Expression2>();
					selectItems.Add(call);
					// The call becomes the single select item of a derived query over "#dummy"
					// that carries the modifier's alias, so its output is referred to by that
					// alias.
					SelectNode derived = new DerivedQueryBuilder(new SelectNode(options), false, OutputFlags.None);
					derived.Y(variables);
					derived.ix(selectItems);
					derived.iM(SelectQuery.StartBuilder("#dummy").N(alias).S());
					// applyIndex is used and then incremented, so the first generated query gets
					// suffix 1 and the next gets 2.
					SelectQuery applyQuery = SelectQuery.StartQualified(null, null, "_ca1234567890" + applyIndex++).N(alias).E(source).G(null).H(derived).m(null).W(null).t(null).S();
					source = new TableSource(JoinKind.Cross, applyQuery, (PredicateNode)null);
				}

				return SelectQuery.StartQualified(query.GetCatalog(), query.GetSchema(), query.GetName()).N(query.GetAlias()).E(source).H(query.GetNestedSource()).S();
			}
			finally
			{
				tableAliases.D();
				columnSets.D();
			}
		}

		/// <summary>
		/// Returns null when the statement is not a SelectNode or when nothing was rewritten. The
		/// query is read from the original statement before `statement` is replaced by its TT()
		/// result, and that result is what receives the rewritten query.
		/// </summary>
		protected override ColumnSetNode RewriteQuery(IStateNode state)
		{
			ColumnSetNode statement = state.GetWorkspaceOptions().q().l();
			if (!(statement is SelectNode))
			{
				return null;
			}
			SelectQuery query = statement.Tv();
			HashSet<string> aliases = new HashSet<string>();
			ItemStack<string> tableAliases = new ItemStack<string>();
			ItemStack<string[]> columnSets = new ItemStack<string[]>();
			statement = (ColumnSetNode)statement.TT();
			SelectQuery rewritten = RewriteCrossApply(query, ((QueryNode)statement).p(), ((QueryNode)statement).D(), aliases, tableAliases, columnSets);
			if (rewritten == null)
			{
				return null;
			}
			statement.iM(rewritten);
			return statement;
		}

		protected override MockQueryExecutor BuildNode(IJsonSession session, IStateNode state, bool flag)
		{
			// The caller's flag is ignored, and false is always passed on.
			return base.BuildNode(session, state, false);
		}
	}

	/// <summary>
	/// Marks the request's workspace layout with ExecutedFromTopOfChain=true before each delegated
	/// call, when the request and its layout exist.
	/// </summary>
	internal class TopOfChainIterator : DelegatingConnection2
	{
		public TopOfChainIterator(IConnectionHost host, IQuerySource source) : base(host, source)
		{
		}

		public override IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, int flags)
		{
			if (request != null && request.GetWorkspaceLayout() != null)
			{
				request.GetWorkspaceLayout().W("ExecutedFromTopOfChain", true);
			}
			return base.GetItemOptions(request, parameters, flags);
		}
	}

	/// <summary>
	/// Produces the rows of a two-part set query. Top rows come first, then bottom rows, each
	/// converted to the merged column types. For a recursive CTE, running the bottom part is put
	/// off until the top is exhausted, and its rows go through an attached RecursionLimiter.
	/// </summary>
	internal class RecursiveUnionIterator : SetOperatorBase, IAttachable, ICollectionNode
	{
		private IItemCollection topResult;
		private IItemCollection bottomResult;
		private ColumnSetNode topQuery;
		private ColumnSetNode bottomQuery;
		/// <summary>
		/// Created only when the statement's recursion flag is None. While it is null,
		/// FetchNextRows does no duplicate filtering.
		/// </summary>
		private ExpressionSet3 seenRows;
		private ColumnInfo2[] topColumns;
		private ColumnInfo2[] bottomColumns;
		private ColumnInfo2[] resultColumns;
		/// <summary>
		/// Set by RewindBottom and cleared once the bottom result stops returning rows. While it is
		/// false, ReadNextRow either ends or runs a deferred bottom part.
		/// </summary>
		private bool bottomOpen;
		private ValueConverter2 converter;
		/// <summary>
		/// True when the bottom part must be run on first read instead of in CreateUnionNode. It is
		/// always set for recursive CTEs.
		/// </summary>
		private bool deferBottom;
		/// <summary>
		/// Row buffer and workspace kept from CreateUnionNode so that a deferred bottom part can be
		/// run later from ReadNextRow.
		/// </summary>
		private IItemList rowBuffer;
		private IWorkspaceModel model;
		private string cteName;
		private bool isRecursive;
		private bool topExhausted;
		private IBranchNode recursionSink;
		/// <summary>
		/// Lower-cased display names, and plain names where no display name already takes the key,
		/// mapped to merged columns. MergeColumns fills it and BindCteReference passes it on.
		/// </summary>
		private PropertyDictionary<string, ResultList<ColumnInfo2>> columnsByName = new PropertyDictionary<string, ResultList<ColumnInfo2>>();

		internal RecursiveUnionIterator(DataSourceProxy host, IJsonSession session, JoinNode statement, JoinKind joinKind, CancelFlag cancelFlag, bool flag, IWriterCursor cursor) : base(host, session, statement.t().Tv(), joinKind, cancelFlag, flag, cursor)
		{
			RecursionFlag recursion = statement.X();
			if (recursion == RecursionFlag.None)
			{
				seenRows = new ExpressionSet3(cursor);
			}
			if (statement is CteReference)
			{
				cteName = ((CteReference)statement).X();
				isRecursive = ((CteReference)statement).t();
			}
			topQuery = statement.t();
			bottomQuery = statement.E();
			converter = cursor.Push(false);
		}

		protected override void ReleaseBottomNode(IItemCollection result)
		{
			base.ReleaseBottomNode(result);
			if (bottomResult != null)
			{
				bottomResult.ClearItems();
			}
		}

		private bool HasRecursionSink()
		{
			return recursionSink != null;
		}

		/// <summary>
		/// When both a sink and a CTE name exist, the sink is registered on the root request under
		/// that name before the part runs. The tracer is given the exception or the result in every
		/// case, and exceptions are rethrown unchanged.
		/// </summary>
		private IItemCollection ExecutePart(IBranchNode sink, ColumnSetNode part, IWorkspaceModel workspace, IItemList row, int flags, string label)
		{
			if (sink != null && cteName != null)
			{
				CacheRequest request = workspace.GetModelRoot().GetRoot();
				if (request is IStateNode)
				{
					((IStateNode)request).RegisterBranch(cteName, sink);
				}
			}
			Exception error = null;
			IItemCollection result = null;
			IQueryTracer tracer = QueryExecutionModel.GetTracer(workspace.GetModelRoot().GetRoot());
			try
			{
				// Flags value 2 is labelled schema only in the trace text.
				tracer.Qx((QueryNode)part, "*** Executing " + label + " union query " + (flags == 2 ? "(Schema only) " : "") + "*** ");
				result = N(part, row, flags, workspace);
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				tracer.Qw(error, result);
			}
			return result;
		}

		/// <summary>
		/// The top part always runs here. When both parts have the same name under flag bit eight,
		/// the bottom part runs with flags 2. Under the stack condition, it is marked deferred and
		/// also runs with flags 2 here unless the query is recursive, and ReadNextRow runs it again
		/// with the model's depth flags when the top rows are used up.
		/// </summary>
		protected override IItemCollection CreateUnionNode(IWorkspaceModel workspace, SelectQuery query, ColumnInfo2[] columns, IItemList row, int flags)
		{
			rowBuffer = row;
			model = workspace;
			topResult = ExecutePart(null, topQuery, workspace, row, flags, "top");
			if (CacheFlagTests.HasBitEight(flags))
			{
				SelectQuery top = topQuery.Tv();
				SelectQuery bottom = bottomQuery.Tv();
				if (StringUtil.NamesEqual(top.GetName(), bottom.GetName()))
				{
					flags = 2;
				}
			}
			else if (!CacheFlagTests.HasBitTwo(flags) && workspace.GetModelRoot().GetStack().Z())
			{
				deferBottom = true;
				flags = 2;
			}

			if (isRecursive)
			{
				deferBottom = true;
				// MaximumRecursion defaults to 100 when the current model has no value for it.
				int maxRecursion = model.GetModelRoot().GetCurrent().Py("MaximumRecursion", 100);
				Attach(new RecursionLimiter(maxRecursion));
			}
			else
			{
				bottomResult = ExecutePart(null, bottomQuery, workspace, row, flags, "bottom");
			}
			return topResult;
		}

		protected override ColumnInfo2[] ResolveColumns(IItemCollection result, IWorkspaceModel workspace)
		{
			topColumns = topResult.GetAllItems();
			// With a recursion sink the bottom part has not run yet, so its columns are taken to
			// be the top's. The sink is given the top columns, which it reports as its own.
			bottomColumns = HasRecursionSink() ? topColumns : bottomResult.GetAllItems();
			resultColumns = MergeColumns();
			if (HasRecursionSink())
			{
				recursionSink.AddRange(topColumns);
			}
			return resultColumns;
		}

		/// <summary>
		/// Each output column takes its names and metadata from the top column and its type from
		/// whichever side the HZ.l comparison selects. Size, precision and scale are widened only
		/// when both sides have the same type code.
		/// </summary>
		private ColumnInfo2[] MergeColumns()
		{
			if (topColumns.Length != bottomColumns.Length)
			{
				// Differing item counts are rejected before any column is built.
				string message = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, string.Format(message, topColumns.Length, bottomColumns.Length)));
			}

			PropertyDictionary<string, ResultList<ColumnInfo2>> namesByAlias = new PropertyDictionary<string, ResultList<ColumnInfo2>>();
			ResultList<ColumnInfo2> merged = new ResultList<ColumnInfo2>();
			for (int index = 0; index < topColumns.Length; index++)
			{
				ColumnInfo2 source = topColumns[index];
				ColumnInfo2 typeSource;
				ColumnInfo2 other;
				if (NodeBase.HZ.l(topColumns[index].m(), bottomColumns[index].m()) > 0)
				{
					other = topColumns[index];
					typeSource = bottomColumns[index];
				}
				else
				{
					typeSource = topColumns[index];
					other = bottomColumns[index];
				}

				if (!NodeBase.HZ.N(typeSource.m(), other.m()))
				{
					throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Incompatible data types in UNION query: " + TypeMapper.J(topColumns[index].m()) + " and " + TypeMapper.J(bottomColumns[index].m())));
				}

				int size = typeSource.l();
				int precision = typeSource.H();
				int scale = typeSource.U();
				if (typeSource.m() == other.m())
				{
					size = Widen(size, other.l());
					precision = Widen(precision, other.H());
					scale = Widen(scale, other.U());
				}

				ColumnInfo2 column = new ColumnInfo3(source.S(), source.c(), source.k(), source.Y(), source.GetTypeName(), source.J(), source.GetDisplayName(), typeSource.m(), typeSource.X(), size, precision, scale, source.R(), source.G(), source.O(), source.Z(), source.Si(), source.SS(), source.Sc(), source.Sk(), source.SY(), PropertyListHelper.ToPairList(source));
				string name = column.J();
				string alias = column.GetDisplayName();
				if (StringUtil.IsNullOrEmpty(alias))
				{
					alias = name;
				}
				alias = alias.ToLower();
				name = name.ToLower();
				AddColumnName(columnsByName, alias, column, true);
				if (!StringUtil.NamesEqual(name, alias))
				{
					AddColumnName(namesByAlias, name, column, false);
				}
				merged.Add(column);
			}

			// Plain names go in only where no display name already uses the same key, so display
			// names take priority in lookups.
			foreach (string name in namesByAlias.l())
			{
				if (!columnsByName.ContainsKey(name))
				{
					columnsByName.W(name, namesByAlias.Y(name));
				}
			}
			return merged.Y(typeof(ColumnInfo2));
		}

		/// <summary>
		/// A negative value wins on either side. Otherwise the larger value is kept: Widen(10, 20)
		/// is 20, Widen(10, -1) is -1, and Widen(-1, 20) is -1.
		/// </summary>
		private int Widen(int current, int candidate)
		{
			return current >= 0 && (current < candidate || candidate < 0) ? candidate : current;
		}

		/// <summary>
		/// With keepAll false, the first column stored under a key is kept and later ones are
		/// dropped. With keepAll true, every column is added unless one with the same name and
		/// display name is already listed.
		/// </summary>
		private void AddColumnName(PropertyDictionary<string, ResultList<ColumnInfo2>> map, string key, ColumnInfo2 column, bool keepAll)
		{
			ResultList<ColumnInfo2> columns;
			if (map.ContainsKey(key))
			{
				if (!keepAll)
				{
					return;
				}
				columns = map.Y(key);
				RowEnumerator<ColumnInfo2> existing = columns.c();
				try
				{
					while (existing.MoveNext())
					{
						ColumnInfo2 current = existing.Current;
						if (StringUtil.NamesEqual(current.J(), column.J()) && StringUtil.NamesEqual(current.GetDisplayName(), column.GetDisplayName()))
						{
							return;
						}
					}
				}
				finally
				{
					if (existing != null)
					{
						((IDisposable)existing).Dispose();
					}
				}
			}
			else
			{
				columns = new ResultList<ColumnInfo2>();
				map.W(key, columns);
			}
			columns.Add(column);
		}

		protected override void BindCteReference(SelectQuery query, IWorkspaceModel workspace, ColumnInfo2[] columns)
		{
			ResultList<SelectQuery> queries = new ResultList<SelectQuery>();
			queries.Add(query);
			workspace.BuildModelEntry(query, queries, columnsByName, columns, 0);
		}

		private void RewindBottom()
		{
			bottomResult.ContainsIndex(ResultCursor.NoPosition);
			bottomOpen = true;
		}

		/// <summary>
		/// A deferred bottom part is not rewound here because it may not have run yet. ReadNextRow
		/// rewinds it right after running it.
		/// </summary>
		protected override void ResetUnionState(IItemCollection result)
		{
			base.ResetUnionState(result);
			if (!deferBottom)
			{
				RewindBottom();
			}
			if (seenRows != null)
			{
				seenRows.Clear();
			}
		}

		/// <summary>
		/// Top rows are returned first, with converted values written back into the row only where
		/// conversion produced a different object. Bottom rows are then appended value by value
		/// into the cleared row. A null return ends the stream.
		/// </summary>
		private IItemList ReadNextRow(IItemCollection result, IItemList row)
		{
			if (!topExhausted)
			{
				IItemList topRow = base.FetchNextRows(result, row);
				if (topRow != null)
				{
					for (int index = 0; index < result.GetItemCount(); index++)
					{
						object value = result.GetItemAt(index);
						object converted = ConvertValue(topColumns[index], resultColumns[index], value);
						if (value != converted)
						{
							((IList<IObjectHolder2>)row)[index] = new ValueNode2(converted, resultColumns[index].m(), base.D());
						}
					}
					return topRow;
				}
				// For a recursive CTE, exhausting the top closes the limiter's first level so it
				// starts counting recursion levels.
				if (HasRecursionSink())
				{
					topExhausted = true;
					recursionSink.Close();
				}
			}

			if (!bottomOpen)
			{
				if (!deferBottom)
				{
					return null;
				}
				int flags = model.GetModelRoot().GetDepth();
				bottomResult = ExecutePart(recursionSink, bottomQuery, model, rowBuffer, flags, HasRecursionSink() ? "recursive" : "bottom");
				RewindBottom();
				deferBottom = false;
			}

			OnBottomStarted();
			// A false result here means the bottom part has no further row. bottomOpen is cleared
			// so that later calls end at once unless the state is reset.
			if (!bottomResult.IsReadOnly())
			{
				bottomOpen = false;
				return null;
			}

			int count = bottomResult.GetItemCount();
			for (int index = 0; index < count; index++)
			{
				object value = bottomResult.GetItemAt(index);
				object converted = ConvertValue(bottomColumns[index], resultColumns[index], value);
				row.AddItem(new ValueNode2(converted, resultColumns[index].m(), base.D()));
			}
			return row;
		}

		protected virtual void OnBottomStarted()
		{
		}

		/// <summary>
		/// Repeats reads while seenRows.AddCopy reports false, so rows it has already taken are
		/// skipped. Without seenRows, each row is returned as read.
		/// </summary>
		protected override IItemList FetchNextRows(IItemCollection result, IItemList row)
		{
			IItemList next;
			do
			{
				row.Clear();
				next = ReadNextRow(result, row);
				if (next == null || seenRows == null)
				{
					return next;
				}
			}
			while (!seenRows.AddCopy(next));
			return next;
		}

		/// <summary>
		/// Identical column objects pass the value through. Otherwise the value is converted to
		/// text and then formatted to the target's type code and scale.
		/// </summary>
		private object ConvertValue(ColumnInfo2 source, ColumnInfo2 target, object value)
		{
			if (ReferenceEquals(source, target))
			{
				return value;
			}
			return converter.Format(converter.ToText(value), target.m(), target.U());
		}

		public void Attach(IBranchNode sink)
		{
			recursionSink = sink;
		}

		protected override void ApplyContext(IItemCollection result, IMessageSink sink)
		{
			result.AddItem(sink);
			if (bottomResult != null)
			{
				bottomResult.AddItem(sink);
			}
		}

		/// <summary>
		/// Without a sink, fetching always continues. With one, each batch is queued in the sink.
		/// The result is true when rows.ra() is positive, k() is true, or the sink's queue is
		/// empty.
		/// </summary>
		protected override bool ShouldContinueFetching(ResultList<IItemList> rows)
		{
			if (!HasRecursionSink() || rows == null)
			{
				return true;
			}
			recursionSink.SetChildren(rows);
			return rows.ra() > 0 || k() || recursionSink.IsClosed();
		}

		protected override bool IsNotRecursive()
		{
			return !HasRecursionSink();
		}

		/// <summary>
		/// Queue-backed row source for the recursive bottom part. It counts rows per level so that
		/// a level overflow is reported once `level` reaches maxRecursion.
		/// </summary>
		private sealed class RecursionLimiter : IBranchNode, IItemCollection
		{
			private IItemList currentRow;
			private ColumnInfo2[] columns;
			/// <summary>
			/// pendingCount counts rows queued for the next level. remainingInLevel counts rows not
			/// yet read from the current level.
			/// </summary>
			private int pendingCount;
			private int remainingInLevel;
			private bool levelClosed;
			private int maxRecursion;
			private RecursiveUnionIterator.RecursionLimiter.RowQueue queue = new RecursiveUnionIterator.RecursionLimiter.RowQueue();
			private int level = 0;

			public RecursionLimiter(int maxRecursion)
			{
				this.maxRecursion = maxRecursion;
			}

			/// <summary>
			/// The first read after Close starts a level from the pending rows without counting it.
			/// Later reads count down, so with remainingInLevel 1 and pendingCount 4, the next read
			/// raises `level` by one and starts a level of 4.
			/// </summary>
			private void AdvanceRow()
			{
				if (levelClosed)
				{
					remainingInLevel = pendingCount;
					pendingCount = 0;
					levelClosed = false;
				}
				else
				{
					remainingInLevel--;
					if (remainingInLevel > 0)
					{
						return;
					}
					level++;
					if (level >= maxRecursion)
					{
						throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("The maximum recursion " + maxRecursion + " has been exhausted before statement completion."));
					}
					remainingInLevel = pendingCount;
					pendingCount = 0;
				}
			}

			public void AddRange(ColumnInfo2[] value)
			{
				columns = value;
			}

			public void SetChildren(ResultList<IItemList> rows)
			{
				RowEnumerator<IItemList> enumerator = rows.c();
				try
				{
					while (enumerator.MoveNext())
					{
						IItemList row = enumerator.Current;
						queue.Enqueue(row);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				pendingCount += rows.ra();
			}

			public void Close()
			{
				levelClosed = true;
			}

			public bool IsClosed()
			{
				return queue.Count() == 0;
			}

			public bool IsEmpty()
			{
				return false;
			}

			/// <summary>
			/// Dequeues the next row, if any, and updates the level counters. It returns false when
			/// the queue is empty.
			/// </summary>
			public bool IsReadOnly()
			{
				currentRow = null;
				if (queue.Count() > 0)
				{
					currentRow = queue.Dequeue();
					AdvanceRow();
				}
				return currentRow != null;
			}

			/// <summary>
			/// Clears the current row. The return value only reports whether queued rows remain,
			/// and the queue is left as it is.
			/// </summary>
			public bool ContainsIndex(int index)
			{
				currentRow = null;
				return queue.Count() > 0;
			}

			public void ClearItems()
			{
			}

			public ColumnInfo2[] GetAllItems()
			{
				return columns;
			}

			public object GetItemAt(int index)
			{
				return currentRow == null ? null : currentRow.GetItemAt(index).GetHeldObject();
			}

			public object GetItemPair(int index, int length)
			{
				return GetItemAt(index);
			}

			public int GetItemCount()
			{
				return columns.Length;
			}

			public int GetItemCapacity()
			{
				return queue.Count();
			}

			public void AddItem(IMessageSink sink)
			{
			}

			private sealed class RowQueue
			{
				private Queue<IItemList> items = new Queue<IItemList>();

				public int Count()
				{
					return items.Count;
				}

				public void Enqueue(IItemList row)
				{
					items.Enqueue(row);
				}

				public IItemList Dequeue()
				{
					return items.Dequeue();
				}
			}
		}
	}

	/// <summary>
	/// On its first fetch it drains every row. All top rows are stored, but a bottom row is stored
	/// only if it is also among the top rows. It then returns top rows for which IsExcluded is
	/// false.
	/// </summary>
	internal class DistinctUnionIterator : RecursiveUnionIterator
	{
		private ExpressionSet3 activeRows;
		private ExpressionSet3 topRows;
		private ExpressionSet3 bottomRows;
		private bool loaded;

		internal DistinctUnionIterator(DataSourceProxy host, IJsonSession session, JoinNode statement, JoinKind joinKind, CancelFlag cancelFlag, bool flag, IWriterCursor cursor) : base(host, session, statement, joinKind, cancelFlag, flag, cursor)
		{
			topRows = new ExpressionSet3(cursor);
			bottomRows = new ExpressionSet3(cursor);
			activeRows = topRows;
			loaded = false;
		}

		protected virtual bool IsExcluded(IItemList row)
		{
			return bottomRows.Contains(row);
		}

		protected override void OnBottomStarted()
		{
			activeRows = bottomRows;
		}

		protected override void ResetUnionState(IItemCollection result)
		{
			base.ResetUnionState(result);
			topRows.Clear();
			bottomRows.Clear();
			activeRows = topRows;
			loaded = false;
		}

		protected override IItemList FetchNextRows(IItemCollection result, IItemList row)
		{
			if (!loaded)
			{
				for (IItemList next = base.FetchNextRows(result, row); next != null; next = base.FetchNextRows(result, row))
				{
					// activeRows is switched to bottomRows by OnBottomStarted, which separates the
					// two halves while they are read from one stream.
					if (!ReferenceEquals(activeRows, bottomRows) || topRows.ContainsCopy(next))
					{
						activeRows.AddCopy(next);
					}
				}
				loaded = true;
			}

			// Rows are taken from topRows with TakeAny until its Count reaches zero, so the rows
			// come out in whatever order TakeAny gives.
			while (topRows.Count > 0)
			{
				IItemList candidate = topRows.TakeAny();
				if (!IsExcluded(candidate))
				{
					return candidate;
				}
			}
			return null;
		}
	}

	internal sealed class ExceptUnionIterator : DistinctUnionIterator
	{
		internal ExceptUnionIterator(DataSourceProxy host, IJsonSession session, JoinNode statement, JoinKind joinKind, CancelFlag cancelFlag, bool flag, IWriterCursor cursor) : base(host, session, statement, joinKind, cancelFlag, flag, cursor)
		{
		}

		/// <summary>
		/// Inverts the base test, so only top rows that are also found among the stored bottom rows
		/// are returned.
		/// </summary>
		protected override bool IsExcluded(IItemList row)
		{
			return !base.IsExcluded(row);
		}
	}

	internal class UnionQueryBinder : SelectBinder
	{
		private Expression2 wildcard;

		internal UnionQueryBinder(IWriterCursor cursor, IJsonSession session, QueryNode node, CriteriaGroup<IWriterCursor> criteria) : base(cursor, session, node, criteria)
		{
		}

		/// <summary>
		/// Both target lists must be the same length when both exist. Output columns then come from
		/// a wildcard over the first source, and that wildcard is kept for GetWherePredicates.
		/// </summary>
		protected override void BindSourceColumns(ExpressionList<Expression2> items, ResultList<SelectQuery> sources)
		{
			JoinNode statement = (JoinNode)this.F();
			ExpressionList<Expression2> topItems = statement.t().Th();
			ExpressionList<Expression2> bottomItems = statement.E().Th();
			if (topItems != null && bottomItems != null && topItems.l() != bottomItems.l())
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Queries combined using a UNION operator must have an equal number of expressions in their target lists"));
			}
			SelectQuery source = sources.LB(0);
			Expression2 all = new WildcardExpression(source);
			wildcard = all;
			ILeafNode node = new SelectBinder.NestedQueryNode(0, all.F(), source);
			ResultList<ColumnExpression2> columns = this.ResolveOrderByColumns((ITreeNode)node, null, null, false, sources);
			RowEnumerator<ColumnExpression2> enumerator = columns.c();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnExpression2 column = enumerator.Current;
					ExpandSelectItem(column, sources);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Falls back to the query of the node's E() part when the base lookup finds none.
		/// </summary>
		protected override SelectQuery ResolveKey(QueryNode node)
		{
			SelectQuery key = base.ResolveKey(node);
			if (key == null)
			{
				key = ((JoinNode)node).E().Tv();
			}
			return key;
		}

		protected override ExpressionList<Expression> GetFromSources(QueryNode node)
		{
			return null;
		}

		protected override ExpressionList<OrderItem> GetGroupingTerms(QueryNode node)
		{
			return ((JoinNode)node).Lg();
		}

		protected override void BindSelectItems(QueryNode node, ResultList<SelectQuery> sources)
		{
		}

		/// <summary>
		/// Returns the wildcard saved by BindSourceColumns, or a new unbound one if that method has
		/// not run.
		/// </summary>
		protected override ExpressionList<Expression2> GetWherePredicates(QueryNode node)
		{
			ExpressionList<Expression2> predicates = new ExpressionList<Expression2>();
			if (wildcard == null)
			{
				wildcard = new WildcardExpression();
			}
			predicates.Add(wildcard);
			return predicates;
		}

		protected override SelectQuery RewriteCombinedItem(QueryNode node, SelectQuery query)
		{
			return query;
		}

		protected override void ExpandOutputChain(ResultList<SelectQuery> sources)
		{
		}

		protected override void ApplyQueryHints(QueryNode node, IWorkspaceModel model)
		{
			JoinNode statement = (JoinNode)node;
			model.SetModelIndex(statement.A());
			model.SetModelLimit(statement.D());
		}
	}

	/// <summary>
	/// Start and end limits come from the same JoinNode values that
	/// UnionQueryBinder.ApplyQueryHints sets on the model.
	/// </summary>
	internal class UnionLimitBinder : LimitBinderBase
	{
		public UnionLimitBinder(IWriterCursor cursor, IJsonSession session, IWorkspaceModel model) : base(cursor, session, model)
		{
		}

		protected override int GetStartLimit(CriteriaGroup<IWriterCursor> criteria)
		{
			JoinNode statement = (JoinNode)criteria.GetContext();
			return statement.A();
		}

		protected override int GetEndLimit(CriteriaGroup<IWriterCursor> criteria)
		{
			JoinNode statement = (JoinNode)criteria.GetContext();
			return statement.D();
		}
	}

	internal sealed class UnpivotIterator : UnpivotBase
	{
		private ResultList<string> sourceColumnNames;
		private ResultList<string> outputNames;
		private int maxNameLength = 0;

		public UnpivotIterator(AliasedColumn function, ITreeNode node) : base(function.t(), node)
		{
			this.ParseArguments(function);
		}

		/// <summary>
		/// The first two arguments name the output columns, and every later argument names a source
		/// column. For (val, col, a, bb) the outputs are val and col, the sources are a and bb, and
		/// maxNameLength is 2.
		/// </summary>
		private void ParseArguments(AliasedColumn function)
		{
			this.sourceColumnNames = new ResultList<string>();
			outputNames = new ResultList<string>();
			ListEnumerator<Expression> arguments = function.U().c();
			try
			{
				while (arguments.MoveNext())
				{
					Expression argument = arguments.Current;
					if (outputNames.ra() < 2)
					{
						outputNames.Add(((Expression2)argument).F());
					}
					else
					{
						string name = ((Expression2)argument).F();
						if (name.Length > maxNameLength)
						{
							maxNameLength = name.Length;
						}
						this.sourceColumnNames.Add(name);
					}
				}
			}
			finally
			{
				if (arguments != null)
				{
					((IDisposable)arguments).Dispose();
				}
			}
		}

		/// <summary>
		/// A right side whose Cd() equals either output name is skipped and not passed to the base
		/// filter.
		/// </summary>
		public override void FilterRow(ILeafNode left, ILeafNode right)
		{
			if (right == null || !StringUtil.NamesEqual(right.Cd(), outputNames.LB(0)) && !StringUtil.NamesEqual(right.Cd(), outputNames.LB(1)))
			{
				base.FilterRow(left, right);
			}
		}

		protected override void InitializeSource(IWriterCursor cursor)
		{
		}

		/// <summary>
		/// The first column reached sets the value column's type and metadata and the label
		/// column's width, which is maxNameLength. Every later column must share the first one's
		/// type code.
		/// </summary>
		protected override ColumnInfo3[] BuildUnpivotColumns()
		{
			ITreeNode[] sources = this.F();
			if (sources == null || sources.Length == 0)
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Unpivot columns should be specified."));
			}
			ColumnInfo3[] columns = null;
			int dataType = int.MaxValue;
			foreach (ITreeNode source in sources)
			{
				int ordinal = 0;
				foreach (ITreeNode ancestor in source.GetAncestors())
				{
					ColumnInfo3 column = ancestor.GetRange(ancestor.GetWidth(), ordinal);
					if (columns == null)
					{
						dataType = column.m();
						columns = new ColumnInfo3[2];
						columns[0] = new ColumnInfo3(Ci(), column.c(), column.k(), Cd(), Cd(), outputNames.LB(0), outputNames.LB(0), column.m(), column.X(), column.l(), column.H(), column.U(), column.R(), column.G(), column.O(), column.Z(), column.Si(), column.SS(), column.Sc(), null, null, null);
						columns[1] = new ColumnInfo3(Ci(), "", "", Cd(), Cd(), outputNames.LB(1), outputNames.LB(1), 16, 0, maxNameLength, 0, 0, false, false, false, true, true, false, false, null, null, null);
					}
					else if (column.m() != dataType)
					{
						throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Incomparable type of unpivot columns."));
					}
					ordinal++;
				}
			}
			return columns;
		}

		protected override IItemCollection CreateRowSet(IItemList row)
		{
			return new UnpivotRowSet(this.sourceColumnNames, A(row), this.U());
		}

		protected override IObjectHolder2 GetCellValue(IItemCollection result, int index)
		{
			return (IObjectHolder2)result.GetItemAt(index);
		}
	}

	/// <summary>
	/// Yields one row per source value. Column 0 is the value and column 1 is its source column's
	/// label. Position -1 means no row has been read yet.
	/// </summary>
	internal sealed class UnpivotRowSet : IItemCollection
	{
		private ResultList<string> labels;
		private ResultList<IObjectHolder2> values;
		private ColumnInfo2[] columns;
		private int position = -1;

		public UnpivotRowSet(ResultList<string> labels, ResultList<IObjectHolder2> values, ColumnInfo2[] columns)
		{
			this.labels = labels;
			this.values = values;
			this.columns = columns;
		}

		public bool IsEmpty()
		{
			return false;
		}

		/// <summary>
		/// Advances by one while values remain and returns false at the end without moving.
		/// </summary>
		public bool IsReadOnly()
		{
			if (position + 1 < values.ra())
			{
				position++;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only index -1 is accepted, and it rewinds to before the first row.
		/// </summary>
		public bool ContainsIndex(int index)
		{
			if (index == -1)
			{
				position = -1;
				return true;
			}
			return false;
		}

		public void ClearItems()
		{
			this.labels = null;
			values = null;
		}

		public ColumnInfo2[] GetAllItems()
		{
			return columns;
		}

		public object GetItemAt(int index)
		{
			if (position >= 0 && position < values.ra())
			{
				// Any index other than 0 returns the label for the current position.
				return index == 0 ? values.LB(position) : new ValueNode2((object)this.labels.LB(position), 16, false);
			}
			return null;
		}

		public object GetItemPair(int index, int length)
		{
			return GetItemAt(index);
		}

		public int GetItemCount()
		{
			return columns.Length;
		}

		public int GetItemCapacity()
		{
			return 0;
		}

		public void AddItem(IMessageSink sink)
		{
		}
	}
}
