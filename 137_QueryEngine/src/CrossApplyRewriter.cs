/*
 * Rewrites a query whose FROM chain uses CROSS APPLY with table-valued functions into left outer
 * joins on generated derived tables. ResolveSource deep-copies the statement and walks its source
 * and joins through RewriteSource, which keeps two parallel stacks: visible names and their column
 * lists. ExpandRoutines and QualifyColumn use those stacks to qualify bare column arguments and to
 * rebuild routine chains. A null from RewriteSource means nothing changed, and then no plan is
 * made; plans from this resolver are built as not cacheable.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;


namespace QueryEngine
{
	internal sealed class CrossApplyRewriter : ColumnResolverBase
	{
		/// <summary>
		/// Recognizes tables named with the prefix that RewriteSource gives to its generated
		/// derived tables.
		/// </summary>
		public static bool HasCrossApplyPrefix(TableInfo table)
		{
			bool result = table != null && table.GetName() != null && table.GetName().StartsWith("_ca1234567890");
			return result;
		}

		private static TableInfo ExpandRoutines(TableInfo table, FrameStack<string> names, FrameStack<string[]> columnNames)
		{
			FrameStack<RoutineDef> routines = new FrameStack<RoutineDef>();
			RoutineDef routine = table.GetRoutine();
			// The first pass walks the chain first to last. Each routine's arguments are qualified
			// against the names pushed so far. Then its alias, or its function name when the alias
			// is blank, is pushed together with its column names.
			while (routine != null)
			{
				routines.Push(routine);
				QualifyArguments(routine.GetFunction(), names, columnNames);
				names.Push(IdentifierUtil.IsBlank(routine.GetAlias()) ? routine.GetFunction().GetName() : routine.GetAlias());
				string[] columns = new string[routine.GetColumns().Size()];
				for (int index = 0; index < routine.GetColumns().Size(); index++)
				{
					ColumnDefinition column = routine.GetColumns().Get(index);
					columns[index] = column.Name;
				}
				columnNames.Push(columns);
				routine = routine.GetNext();
			}
			bool rebuilt = false;
			RoutineDef chain = null;
			while (routines.Count() > 0)
			{
				routine = routines.Pop();
				NodeList<ColumnDefinition> definitions = routine.GetColumns();
				// The second pass pops last to first. Once one routine is rebuilt, every earlier
				// one is rebuilt too, so that its next link points at the new chain. A routine met
				// before that point that has an alias and columns is reused as is.
				if (rebuilt || IdentifierUtil.IsBlank(routine.GetAlias()) || definitions.Size() == 0)
				{
					string alias = routine.GetAlias();
					// A STRING_SPLIT with no column list gets one column added to its existing
					// list: value, varchar, size 2000.
					if (definitions.Size() == 0 && IdentifierUtil.NamesEqual(routine.GetFunction().GetName(), "STRING_SPLIT"))
					{
						ColumnDefinition value = new ColumnDefinition();
						value.Name = "value";
						value.TypeName = "varchar";
						value.Size = "2000";
						definitions.Add(value);
					}
					chain = new RoutineDef(routine.GetFunction(), alias, definitions, chain);
					rebuilt = true;
				}
				else
				{
					chain = routine;
				}
				// These pops balance the pushes of the first pass, leaving both stacks as they
				// were on entry.
				names.Pop();
				columnNames.Pop();
			}
			TableInfo result = rebuilt ? new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(),
					table.GetParent(), table.GetQuery(), table.GetOptions(), chain, null) : table;
			return result;
		}

		private static void QualifyArguments(AggregateTerm function, FrameStack<string> names, FrameStack<string[]> columnNames)
		{
			NodeList<Expr> arguments = function.GetArguments();
			for (int index = 0; index < arguments.Size(); index++)
			{
				Expr argument = arguments.Get(index);
				Expr qualified = QualifyColumn(argument, names, columnNames);
				// Replacing is needed only when a new expression came back; nested function calls
				// are qualified in place and return the same object.
				if (!ReferenceEquals(argument, qualified))
				{
					arguments.RemoveAt(index);
					arguments.InsertAt(index, qualified);
				}
			}
		}

		private static Expr QualifyColumn(Expr expression, FrameStack<string> names, FrameStack<string[]> columnNames)
		{
		    Expr result;
			if (expression is AggregateTerm)
			{
				QualifyArguments((AggregateTerm)expression, names, columnNames);
			}
			else if (expression is ProjectionClause)
			{
			}
			else if (expression is ColumnExpression)
			{
				ColumnExpression column = (ColumnExpression)expression;
				if (column.GetTable() == null)
				{
					// A bare column with more than one name in scope goes to
					// SelectPlanBuilder.ThrowAmbiguousColumn. With a single name in scope, the
					// column is rebuilt against a table named by Peek(0).
					if (names.Count() > 1)
					{
						SelectPlanBuilder.ThrowAmbiguousColumn(column.GetName(), null);
					}
					TableInfo table = new TableInfo(names.Peek(0));
					column = new ColumnExpression(table, column.GetName(), column.GetAlias(), column.GetTypeInfo(), column.GetOrdinal());
					expression = column;
				}
			}
            result = expression;
			return result;
		}

		public CrossApplyRewriter(ExecutableCommand command, ICommandFactory factory) : base(command, factory)
		{
		}

		private static TableInfo RewriteSource(TableInfo table, EmptyDialect dialect, NodeList<BoolConstant> parameters, HashSet<string> aliases,
				FrameStack<string> names, FrameStack<string[]> columnNames)
		{
			// Each level pushes its own name with a * column list and pops both in the finally.
			// Recursion down the join chain therefore sees every enclosing table.
			names.Push(table.HasAlias() ? table.GetAlias() : table.GetName());
			columnNames.Push(new string[]{"*"});
			TableInfo result;
			try
			{
				ProjectionItem join = table.GetJoin();
				bool joinRewritten = false;
				if (join != null)
				{
					TableInfo joined = RewriteSource(join.GetTarget(), dialect, parameters, aliases, names, columnNames);
					if (joined != null)
					{
						join = new ProjectionItem(join.GetKind(), joined, join.GetCondition(), join.GetUsing(), join.IsNatural());
						joinRewritten = true;
					}
				}
				// Without a cross apply, a new table is made only if the join below was rewritten;
				// null tells the caller this level is unchanged.
				if (!table.HasCrossApply())
				{
					result = joinRewritten ? new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join,
							table.GetParent(), table.GetQuery(), table.GetOptions(), table.GetRoutine(), null) : null;
				}
				else
				{
					table = ExpandRoutines((TableInfo)table.Copy(), names, columnNames);
					int counter = 1;
					FrameStack<RoutineDef> routines = new FrameStack<RoutineDef>();
					RoutineDef routine = table.GetRoutine();
					while (routine != null)
					{
						routines.Push(routine);
						routine = routine.GetNext();
					}
					// The pops run last routine first. So the last routine gets counter 1 and ends
					// up as the innermost join, while the first routine is joined directly to the
					// table.
					int routineCount = routines.Count();
					while (routines.Count() > 0)
					{
						routine = routines.Pop();
						NodeList<Expr> arguments = new NodeList<Expr>();
						AggregateTerm function = (AggregateTerm)routine.GetFunction().Copy();
						string alias = routine.GetAlias();
						if (IdentifierUtil.IsBlank(alias))
						{
							// A blank alias is allowed only when the table has a single routine.
							if (routineCount > 1)
							{
								throw new System.Exception("Table-valued function '" + function.GetName() +
										"' in CROSS APPLY clause requires an alias");
							}
						}
						else
						{
							aliases.Add(alias.ToLower());
						}
						NodeList<ColumnDefinition> columns = routine.GetColumns();
						string functionName;
						// With a column list, the call is encoded as named arguments: OUTPARNUM
						// with the column count, then P1 to Pn with the column names (prefixed by
						// the alias when there is one), then INPARNUM with the input count, copies
						// of the inputs, and CA with the routine's SQL text. For example, alias s
						// with columns v and w gives P1 = s.v and P2 = s.w.
						if (columns.Size() > 0)
						{
							arguments.Add(new ColumnExpr("OUTPARNUM", new BoolConstant(new MarkerStyle(11, columns.Size(), null))));
							for (int index = 0; index < columns.Size(); index++)
							{
								ColumnDefinition column = columns.Get(index);
								string columnName = IdentifierUtil.IsBlank(alias) ? column.Name : alias + "." + column.Name;
								arguments.Add(new ColumnExpr("P" + (index + 1), new BoolConstant(new MarkerStyle(DataKind.String, columnName))));
							}
							arguments.Add(new ColumnExpr("INPARNUM", new BoolConstant(new MarkerStyle(11, function.GetArguments().Size(), null))));
							IExpressionEnumerator<Expr> inputs = function.GetArguments().CreateEnumerator();
							try
							{
								while (inputs.MoveNext())
								{
									Expr input = inputs.Current;
									arguments.Add((Expr)input.Copy());
								}
							}
							finally
							{
								if (inputs != null)
								{
									((IDisposable)inputs).Dispose();
								}
							}
							RoutineDef definition = new RoutineDef(routine.GetFunction(), routine.GetAlias(), routine.GetColumns(), null);
							string text = SqlDialect.GetDefault().FormatRoutine(definition);
							if (text == null)
							{
								throw new System.Exception(TableValueFunction.CrossApplyErrorMessage);
							}
							arguments.Add(new ColumnExpr("CA", new BoolConstant(new MarkerStyle(DataKind.String, text))));
							functionName = TableValueFunction.TableValueTypeName;
						}
						else
						{
							// Without a column list, the function call itself becomes the single
							// argument of a call named SumFunctionName.Name.
							arguments.Add(function);
							functionName = SumFunctionName.Name;
						}
						AggregateTerm call = new AggregateTerm(functionName, function.GetAlias(), arguments);
						NodeList<Expression> projection = new NodeList<Expression>();
						projection.Add(call);
						// Each routine becomes a scoped query, marked not correlated, over #DUMMY.
						// It projects the call and shares the statement's parameters.
						JoinStatement query = new ScopedNode(new JoinStatement(dialect), false, false);
						query.SetParameters(parameters);
						query.SetColumns(projection);
						query.SetSource(new TableInfo("#DUMMY", alias));
						// The new table is left-outer-joined and carries the join built so far, so
						// the generated tables nest inside one another.
						join = new ProjectionItem(JoinKind.LeftOuterJoin, new TableInfo(null, null, "_ca1234567890" + counter++,
								alias, join, null, query, null, null, null), null);
					}
					// The rebuilt table keeps its catalog, schema, name, alias and new join, and
					// is built without passing the routine chain.
					result = new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join);
				}
			}
			finally
			{
				names.Pop();
				columnNames.Pop();
			}
			return result;
		}

		protected override ColumnSet ResolveSource(ExecutableCommand command)
		{
			ColumnSet statement = command.GetTable().GetQuery().GetStatement();
			ColumnSet result;
			if (statement is JoinStatement)
			{
				TableInfo source = statement.GetSource();
				HashSet<string> aliases = new HashSet<string>();
				FrameStack<string> names = new FrameStack<string>();
				FrameStack<string[]> columnNames = new FrameStack<string[]>();
				// The source is read from the command's statement, rewritten, and then set on the
				// deep copy, so SetSource does not touch the command's own statement.
				statement = (ColumnSet)statement.DeepCopy();
				TableInfo rewritten = RewriteSource(source, statement.GetDialect(), statement.GetParameters(), aliases, names, columnNames);
				if (rewritten == null)
				{
					result = null;
				}
				else
				{
					statement.SetSource(rewritten);
					result = statement;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected override SourcePlan CreatePlan(BuildContext context, ExecutableCommand session, bool cacheable)
		{
			// The flag passed in is ignored and false is always used.
			SourcePlan plan = base.CreatePlan(context, session, false);
			return plan;
		}
	}
}
