/*
 * Rewrites a SELECT statement's FROM tree so that each CROSS APPLY of a table-valued function
 * becomes a cross-apply join to a generated derived select over #DUMMY, which calls a wrapper
 * function. RewritePlan clones the statement and hands its FROM node to RewriteNode. RewriteNode
 * walks joins recursively and keeps parallel stacks of in-scope table names and column lists,
 * which must be pushed and popped in pairs. PrepareApplies first qualifies bare column references
 * in function arguments and fills in missing column definitions, then RewriteNode builds the
 * wrapper calls and chains the generated nodes. At each level a null result means nothing changed.
 * SqlRowCounter reads row and column counts straight from the node under a cursor.
 */
using System;
using System.Collections.Generic;
namespace App.FileWriting
{
   internal sealed class CrossApplyRewriter : QueryVisitorBase
   {
      /// <summary>
      /// True only for nodes whose name carries the prefix that RewriteNode gives every generated
      /// apply node, so callers can tell generated nodes from user tables.
      /// </summary>
      public static bool IsCrossApplyAlias(SqlQueryNode node)
      {
         bool result = (node != null) && (node.GetName() != null) && node.GetName().StartsWith("_ca1234567890");
         return result;
      }
      /// <summary>
      /// First pass walks the applies list in order and pushes each entry's name and columns, so
      /// later functions see earlier ones in scope while their arguments are qualified. Second pass
      /// pops in reverse and rebuilds the linked list back to front. Once one entry is rebuilt,
      /// every entry before it must be rebuilt too, because its next pointer must reach the new
      /// chain. Example: for A -&gt; B -&gt; C where only C lacks an alias, C', B' and A' are all
      /// created; if only A lacks one, B and C are reused and only A' is new.
      /// </summary>
      private static SqlQueryNode PrepareApplies(SqlQueryNode node, Collector<string> names, Collector<string[]> columns)
      {
         Collector<SqlTableRef> refs = new Collector<SqlTableRef>();
         SqlTableRef tableRef = node.GetApplies();
         {
            while (tableRef != null)
            {
               refs.Push(tableRef);
               RewriteArguments(tableRef.GetFunction(), names, columns);
               // An unaliased function is put in scope under its function name.
               names.Push((SqlText.IsEmpty(tableRef.GetAlias()) ? ((Range)tableRef.GetFunction()).GetName() : tableRef.GetAlias()));
               string[] columnNames = new string[tableRef.GetColumns().Count()];
               for (int i = 0; i < tableRef.GetColumns().Count(); i += 1)
               {
                  SqlColumnDef column = tableRef.GetColumns().Get(i);
                  columnNames[i] = column.Name;
               }
               columns.Push(columnNames);
               tableRef = tableRef.GetNext();
            }
         }
         bool changed = false;
         SqlTableRef result = null;
         {
            while (refs.Count() > 0)
            {
               tableRef = refs.Pop();
               SqlList<SqlColumnDef> definitions = tableRef.GetColumns();
               if (changed || SqlText.IsEmpty(tableRef.GetAlias()) || definitions.Count() == 0)
               {
                  string alias = tableRef.GetAlias();
                  // STRING_SPLIT with no declared columns gets a single varchar(2000) column named
                  // value, so it goes through the column-list path in RewriteNode.
                  if (definitions.Count() == 0 && SqlText.EqualsIgnoreCase(((Range)tableRef.GetFunction()).GetName(), "STRING_SPLIT"))
                  {
                     SqlColumnDef value = new SqlColumnDef();
                     value.Name = "value";
                     value.DataType = "varchar";
                     value.Size = "2000";
                     definitions.Add(value);
                  }
                  result = new SqlTableRef(tableRef.GetFunction(), alias, definitions, result);
                  changed = true;
               }
               else
               {
                  result = tableRef;
               }
               // Balances the pushes from the first pass, one pair per entry, so the caller's
               // stacks end as they began.
               names.Pop();
               columns.Pop();
            }
         }
         // The original node is returned unchanged when no entry needed rebuilding.
         SqlQueryNode rewritten = changed ? new SqlQueryNode(node.GetCatalog(), node.GetSchema(), node.GetName(), node.GetAlias(), node.GetJoin(), node.GetBaseNode(), node.GetSubquery(), node.GetHints(), result, null) : node;
         return rewritten;
      }
      /// <summary>
      /// Nested function calls are rewritten in place through RewriteExpression. A slot is replaced
      /// only when a new expression object came back; RemoveAt followed by Insert keeps it at the
      /// same index.
      /// </summary>
      private static void RewriteArguments(IndexContext function, Collector<string> names, Collector<string[]> columns)
      {
         SqlList<SqlExpression> arguments = function.GetArguments();
         for (int i = 0; i < arguments.Count(); i += 1)
         {
            SqlExpression argument = arguments.Get(i);
            SqlExpression rewritten = RewriteExpression(argument, names, columns);
            bool replaced = !object.ReferenceEquals(argument, rewritten);
            if (replaced)
            {
               arguments.RemoveAt(i);
               arguments.Insert(i, rewritten);
            }
         }
      }
      private static SqlExpression RewriteExpression(SqlExpression expression, Collector<string> names, Collector<string[]> columns)
      {
         if (expression is IndexContext)
         {
            RewriteArguments((IndexContext)expression, names, columns);
         }
         else if (!(expression is SqlSubquery) && expression is SqlColumnRef)
         {
            SqlColumnRef column = (SqlColumnRef)expression;
            // Only unqualified column references are touched; those already naming a table pass
            // through as the same object, so RewriteArguments leaves them alone.
            if (column.GetTable() == null)
            {
               // With more than one name in scope, a bare column could belong to several sources,
               // so the ambiguity check runs before qualifying.
               if (names.Count() > 1)
               {
                  ColumnChecker.CheckAmbiguous(column.GetName(), null);
               }
               SqlQueryNode table = new SqlQueryNode(names.ItemAt(0));
               column = new SqlColumnRef(table, column.GetName(), column.GetIndex(), column.GetFlags(), column.GetDataType());
               expression = column;
            }
         }
         SqlExpression result = expression;
         return result;
      }
      public CrossApplyRewriter(QueryPlan plan, RewriterOptions options) : base(plan, options)
      {
      }
      /// <summary>
      /// The try/finally pops this level's name and "*" column entry on every exit, including early
      /// returns and exceptions. The join target is rewritten first, recursively. A node without
      /// applies returns a copy only when something below it changed, and otherwise returns null.
      /// </summary>
      private static SqlQueryNode RewriteNode(SqlQueryNode node, SqlContext context, SqlList<SqlValue> parameters, HashSet<string> aliases, Collector<string> names, Collector<string[]> columns)
      {
         names.Push((node.HasAlias() ? node.GetAlias() : node.GetName()));
         columns.Push(new string[] { "*" });
         try
         {
            SqlJoin join = node.GetJoin();
            if (join != null)
            {
               SqlQueryNode target = RewriteNode(join.GetTarget(), context, parameters, aliases, names, columns);
               if (target != null)
               {
                  join = new SqlJoin(join.GetKind(), target, join.GetCondition(), join.GetNext(), join.GetOptions());
                  if (!node.HasApplies())
                  {
                     return new SqlQueryNode(node.GetCatalog(), node.GetSchema(), node.GetName(), node.GetAlias(), join,
                           node.GetBaseNode(), node.GetSubquery(), node.GetHints(), node.GetApplies(), null);
                  }
               }
            }
            if (!node.HasApplies())
            {
               return null;
            }
            // Works on a clone so the caller's node is not touched. The join variable still holds
            // any rewritten join from above.
            node = PrepareApplies((SqlQueryNode)node.Clone(), names, columns);
            int counter = 1;
            Collector<SqlTableRef> refs = new Collector<SqlTableRef>();
            SqlTableRef tableRef = node.GetApplies();
            {
               while (tableRef != null)
               {
                  refs.Push(tableRef);
                  tableRef = tableRef.GetNext();
               }
            }
            // Applies are popped last-first, so each generated node wraps the join built so far.
            // Example: with A, B, node B gets suffix 1 and joins the original join, then A gets
            // suffix 2 and joins B. The result is node -> A -> B -> original join, which keeps the
            // written order.
            int total = refs.Count();
            while (refs.Count() > 0)
            {
               tableRef = refs.Pop();
               SqlList<SqlExpression> arguments = new SqlList<SqlExpression>();
               IndexContext function = (IndexContext)tableRef.GetFunction().Clone();
               string alias = tableRef.GetAlias();
               if (SqlText.IsEmpty(alias))
               {
                  // An empty alias is accepted only when the node has a single apply.
                  if (total > 1)
                  {
                     throw (new Exception(("Table-valued function '" + (((Range)function).GetName() + "' in CROSS APPLY clause requires an alias"))));
                  }
               }
               else
               {
                  aliases.Add(alias.ToLower());
               }
               SqlList<SqlColumnDef> definitions = tableRef.GetColumns();
               string functionName;
               // Example: alias s, columns a and b, call f(x) give OUTPARNUM 2, P1 "s.a", P2
               // "s.b", INPARNUM 1, a clone of x, then CA holding the formatted apply text.
               if (definitions.Count() > 0)
               {
                  arguments.Add(new SqlNamedArgument("OUTPARNUM", new SqlValue(new SqlDatum(11, definitions.Count(), null))));
                  for (int i = 0; i < definitions.Count(); i += 1)
                  {
                     SqlColumnDef definition = definitions.Get(i);
                     string columnName = SqlText.IsEmpty(alias) ? definition.Name : (alias + ("." + definition.Name));
                     arguments.Add(new SqlNamedArgument(("P" + (i + 1)), new SqlValue(new SqlDatum(SqlDataType.String, columnName))));
                  }
                  arguments.Add(new SqlNamedArgument("INPARNUM", new SqlValue(new SqlDatum(11, function.GetArguments().Count(), null))));
                  SqlEnumerator<SqlExpression> items = function.GetArguments().GetItems();
                  try
                  {
                     while (items.MoveNext())
                     {
                        SqlExpression item = items.Current;
                        arguments.Add((SqlExpression)item.Clone());
                     }
                  }
                  finally
                  {
                     if (items != null)
                     {
                        ((IDisposable)items).Dispose();
                     }
                  }
                  // Next is null, so only this single apply is formatted and not the rest of the
                  // chain.
                  SqlTableRef applied = new SqlTableRef(tableRef.GetFunction(), tableRef.GetAlias(), tableRef.GetColumns(), null);
                  string text = SqlFormatter.GetInstance().FormatTableRef(applied);
                  if (text == null)
                  {
                     throw (new Exception(Messages.CrossApplyFormatError));
                  }
                  arguments.Add(new SqlNamedArgument("CA", new SqlValue(new SqlDatum(SqlDataType.String, text))));
                  functionName = Messages.CrossApplyFunction;
               }
               else
               {
                  // Without column definitions the cloned call is passed whole, as the only
                  // argument of the generic table function.
                  arguments.Add(function);
                  functionName = FunctionNames.TableFunction;
               }
               IndexContext call = new IndexContext(functionName, function.GetOwner(), arguments);
               SqlList<Range> selectList = new SqlList<Range>();
               selectList.Add(call);
               SqlSelect select = new DerivedSelect(new SqlSelect(context), false, false);
               select.SetParameters(parameters);
               select.SetColumns(selectList);
               select.SetFrom(new SqlQueryNode("#DUMMY", alias));
               SqlQueryNode applyNode = new SqlQueryNode(null, null, ("_ca1234567890" + counter++), alias, join, null, select, null, null, null);
               join = new SqlJoin(JoinKind.CrossApply, applyNode, null);
            }
            // The returned node is built from catalog, schema, name, alias and the new join chain
            // only.
            return new SqlQueryNode(node.GetCatalog(), node.GetSchema(), node.GetName(), node.GetAlias(), join);
         }
         finally
         {
            names.Pop();
            columns.Pop();
         }
      }
      protected override SqlStatement RewritePlan(QueryPlan plan)
      {
         // The statement is popped off the plan's scope stack, not just read. Only SELECT
         // statements are rewritten.
         SqlStatement statement = plan.GetScope().GetStatements().Pop();
         if (!(statement is SqlSelect))
         {
            return null;
         }
         else
         {
            SqlQueryNode from = statement.GetFrom();
            HashSet<string> aliases = new HashSet<string>();
            Collector<string> names = new Collector<string>();
            Collector<string[]> columns = new Collector<string[]>();
            statement = (SqlStatement)statement.Clone();
            SqlQueryNode rewritten = RewriteNode(from, statement.GetContext(), statement.GetParameters(), aliases, names, columns);
            // Null means the FROM tree had no applies anywhere, so the caller gets no replacement
            // statement.
            if (rewritten == null)
            {
               return null;
            }
            statement.SetFrom(rewritten);
            return statement;
         }
      }
      protected override VisitResult VisitSource(SourceContext source, SourceRef reference, bool flag)
      {
         // False is always passed to the base visit, whatever flag the caller supplied.
         VisitResult result = base.VisitSource(source, reference, false);
         return result;
      }
   }
}
namespace App.FileWriting
{
   internal class SqlRowCounter : ExpressionWalkerBase
   {
      public SqlRowCounter(SlotMap map, SourceContext source, EvalOptions options) : base(map, source, options)
      {
      }
      protected override int GetRowCount(NodeCursor<SlotMap> cursor)
      {
         // The cursor's node must be an SqlRowSource, or the cast throws.
         SqlRowSource rows = (SqlRowSource)cursor.GetNode();
         int count = rows.GetRowCount();
         return count;
      }
      protected override int GetColumnCount(NodeCursor<SlotMap> cursor)
      {
         SqlRowSource rows = (SqlRowSource)cursor.GetNode();
         // The same node is cast to SqlStatement here, so it must be both types for column
         // counting to work.
         int count = ((SqlStatement)rows).GetColumnCount();
         return count;
      }
   }
}
