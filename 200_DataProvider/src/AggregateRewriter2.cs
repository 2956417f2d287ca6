/*
 * Rewrites a single-table derived query into an outer query that reads from an inner subquery,
 * splitting its clauses between the two levels. It also supplies the compilation context the query
 * engine reads settings, parameters and named filter cursors from. The rewriters form one
 * inheritance chain: AggregateRewriter2, SubqueryRewriter2, SelectListRewriter,
 * ConstantTermRewriter and RowOffsetRewriter. Their common pattern is to build inner and outer
 * pieces from the root, clear clauses on each, point the outer source at the inner one, then remap
 * columns, ORDER BY and HAVING through QueryRewriter2 alias maps. Each Build returns null when its
 * preconditions fail, and RowOffsetRewriter passes such a null straight through.
 * QueryEngineContext holds per-statement state, including lazily created matchers and name-keyed
 * registries of filters whose cursors are stepped together.
 */
using System;

namespace DataProvider
{
   internal class AggregateRewriter2 : CompositeRewriter
   {
      /// <summary>
      /// Function-name pairs handed to the column and filter resolvers only in aggregate mode:
      /// COUNT is paired with SUM, while SUM, MIN and MAX are paired with themselves. It is filled
      /// once by the static constructor and only read afterwards.
      /// </summary>
      private static ConnectionProperties<string, string> aggregateMap;
      static AggregateRewriter2()
      {
         aggregateMap=new ConnectionProperties<string, string>();
         aggregateMap.Set("COUNT", "SUM");
         aggregateMap.Set("SUM", "SUM");
         aggregateMap.Set("MIN", "MIN");
         aggregateMap.Set("MAX", "MAX");
      }
      public AggregateRewriter2(PlanBuilder planBuilder):base(planBuilder)
      {
      }
      public override bool IsDeferred()
      {
         return false;
      }
      /// <summary>
      /// Splits table into an outer scope that selects from an inner scope of the same table. The
      /// inner scope has LIMIT, OFFSET and HAVING cleared, and the outer has WHERE and HAVING
      /// cleared. The outer then receives the remapped columns and ORDER BY. When aggregate is true
      /// it also receives a GROUP BY over the inner output and the HAVING filter; when false its
      /// GROUP BY is empty and the HAVING becomes its WHERE. keepDefaultMode only picks the inner
      /// alias mode. Returns null when column resolution fails.
      /// </summary>
      private static AliasScope BuildAggregateScope(PlanBuilder planBuilder, DerivedTable table, bool aggregate, bool keepDefaultMode)
      {
         // Read from the input table before the new scopes clear their own HAVING, so the
         // condition is still available to rewrite at the end.
         Predicate having=table.GetHaving();
         AliasScope outer=new AliasScope(table, false, AliasScope.AliasMode.Explicit);
         AliasScope inner=new AliasScope(table, false, keepDefaultMode ? AliasScope.AliasMode.Default : AliasScope.AliasMode.Explicit);
         inner.SetLimit(null);
         inner.SetOffset((Expression)null);
         inner.SetHaving(null);
         outer.SetWhere(null);
         outer.SetHaving(null);
         string name=table.GetIdentifier();
         string alias=table.GetTable().GetAlias();
         // The outer source is named by the table's identifier, carries the table alias and wraps
         // the inner scope, so references remapped against it point one level down.
         QualifiedName source=QualifiedName.Begin(name).WithSource(inner).WithAlias(alias).Build();
         outer.SetSource(source);
         // The inner column list is read before SetColumns swaps in an empty list; ResolveColumns
         // then distributes those columns into outerColumns and the pushedColumns that the inner
         // select will output.
         ItemList2<SqlNode> innerColumns=inner.GetColumns();
         ItemList2<SqlNode> outerColumns=new ItemList2<SqlNode>();
         outer.SetColumns(outerColumns);
         ItemList2<SqlNode> pushedColumns=new ItemList2<SqlNode>();
         inner.SetColumns(pushedColumns);
         // A failed resolution abandons the whole rewrite with null.
         if(!QueryRewriter2.ResolveColumns(planBuilder, innerColumns, source, outerColumns, pushedColumns, aggregate ? aggregateMap : null, outer.GetSourceList()))
            return null;
         // RemapSelectList clears the list it receives after building the remapped copy, so the
         // returned list is the only one holding these ORDER BY items.
         ItemList2<AliasedExpression> orderBy=SelectListRewriter.RemapSelectList(planBuilder, inner.GetOrderBy(), source, outerColumns, pushedColumns, aggregate ? aggregateMap : null, outer.GetSourceList());
         outer.SetOrderBy(orderBy);
         if(aggregate)
         {
            ItemList2<Expression> groupBy=inner.GetGroupBy();
            var outerGroupBy=new ItemList2<Expression>();
            // Each grouping key needs an outer counterpart. Non-node expressions are copied
            // unchanged. A node whose name matches a pushed column alias, compared
            // case-insensitively, is reused as is. Otherwise the outer level groups on a column
            // expression built from the node's alias, and a clone of the node is added to the
            // pushed columns unless one of them is '*'.
            foreach(Expression item in groupBy)
            {
               if(!(item is SqlNode))
               {
                  outerGroupBy.Add(item);
                  continue;
               }
               bool selected=false;
               bool hasStar=false;
               SqlNode node=(SqlNode)item;
               foreach(SqlNode column in pushedColumns)
               {
                  if(!selected && StringHelper2.EqualsIgnoreCase(column.GetAlias(), node.GetName()))
                     selected=true;
                  if(!hasStar && StringHelper2.EqualsIgnoreCase(column.GetName(), "*"))
                     hasStar=true;
               }
               if(!selected)
               {
                  if(!hasStar)
                     pushedColumns.Add((SqlNode)node.Clone2());
                  outerGroupBy.Add(new ColumnExpression(node.GetAlias()));
               }
               else
                  outerGroupBy.Add(node);
            }
            // The outer grouping keeps the inner scope's rollup flag.
            outer.SetGroupBy(outerGroupBy, inner.IsRollup());
         }
         else
            outer.SetGroupBy(new ItemList2<Expression>(), false);
         if(having==null)
            return outer;
         // In aggregate mode the rewritten condition stays a HAVING on the outer scope; otherwise
         // it filters the outer rows, which have no grouping, as a WHERE.
         Predicate filter=SubqueryRewriter2.BuildSubqueryFilter(planBuilder, having, source, outerColumns, pushedColumns, aggregate ? aggregateMap : null, outer.GetSourceList());
         if(aggregate)
            outer.SetHaving(filter);
         else
            outer.SetWhere(filter);
         return outer;
      }
      /// <summary>
      /// Applies only to a DerivedTable root that is not already an AliasScope. A missing or empty
      /// Aggregate argument list, or any entry in it other than NullSentinel, hands the work to the
      /// base rewriter instead.
      /// </summary>
      protected override SelectStatement Build(PlanBuilder planBuilder, IScopeContext scope)
      {
         ColumnSchemaRow root=planBuilder.GetRoot();
         if(!(root is DerivedTable))
            return null;
         if(root is AliasScope)
            return null;
         RecordList2<object> failures=planBuilder.GetList(ArgumentKind.Aggregate);
         if(failures==null || failures.Length()==0)
            return base.Build(planBuilder, scope);
         using(ItemEnumerator<object> enumerator=failures.CreateEnumerator())
         {
            while(enumerator.MoveNext())
            {
               object failure=enumerator.Current;
               if(failure!=QueryTranslator.NullSentinel)
                  return base.Build(planBuilder, scope);
            }
         }
         DerivedTable table=(DerivedTable)root;
         ItemList2<QualifiedName> tables=table.GetTables();
         QualifiedName first=tables.GetCount()>0 ? tables.GetAt(0) : null;
         // Together these checks require exactly one table with no join condition: a zero count
         // leaves first null, and more than one fails the count test.
         if(!(tables.GetCount()<=1 && first!=null && !first.HasCondition()))
            return null;
         // The first pass groups and re-aggregates. When the input table has HAVING or ORDER BY, a
         // second, non-aggregate pass wraps that result, so the HAVING placed on the first outer
         // scope becomes the WHERE of the new outer scope.
         AliasScope result=BuildAggregateScope(planBuilder, table, true, true);
         if(result==null)
            return null;
         if(!(table.GetHaving()==null && !(table.GetOrderBy().GetCount()>0)))
         {
            result=BuildAggregateScope(planBuilder, result, false, false);
            if(result==null)
               return null;
         }
         // Keeps only source-list entries whose alias starts with the fixed prefix, and drops
         // entries without an alias. The list is cleared and refilled in place rather than
         // replaced.
         ItemList2<SqlNode> kept=new ItemList2<SqlNode>();
         foreach(SqlNode item in result.GetSourceList())
         {
            if(item.GetAlias()!=null && item.GetAlias().StartsWith("HPC0123456789"))
               kept.Add(item);
         }
         result.GetSourceList().Clear();
         result.GetSourceList().AddRange(kept);
         return result;
      }
   }
   /// <summary>
   /// Turns HAVING into a WHERE on an outer query over a copy of the root. It also supplies the
   /// static helpers the other rewriters call for HAVING filters and implicitly queried columns.
   /// </summary>
   internal class SubqueryRewriter2 : AggregateRewriter2
   {
      public SubqueryRewriter2(PlanBuilder planBuilder):base(planBuilder)
      {
      }
      private static Predicate RewritePredicate(Predicate condition, ConnectionProperties<SqlNode, SqlNode> columnMap)
      {
         return (Predicate)QueryRewriter2.RewriteExpression(condition, columnMap);
      }
      /// <summary>
      /// Counts the columns whose source target resolves QueryCompiler.ImplicitItemName. If every
      /// column qualifies, including an empty list where both counts are zero, nothing changes.
      /// Otherwise each qualifying column is swapped in place for a NULL constant that keeps its
      /// alias and column source, with one warning reported per swap. Example: three columns with
      /// one implicit gives one replacement and one warning, while three of three gives none.
      /// </summary>
      protected static void ReplaceUnqueriedColumns(ItemList2<SqlNode> columns, IScopeContext scope)
      {
         int implicitCount=0;
         for(int index=0;index<columns.GetCount();++index)
         {
            SqlNode column=columns.GetAt(index);
            ColumnSourceHolder holder=column.GetColumnSource();
            if(holder!=null)
            {
               ConnectionSettings5 target=holder.GetTarget();
               if(target!=null && target.ResolveName(QueryCompiler.ImplicitItemName)!=null)
                  ++implicitCount;
            }
         }
         if(implicitCount==columns.GetCount())
            return;
         IDiagnosticsReporter reporter=QueryExecModel.GetReporter((EvdeFenStatement)scope);
         for(int index=0;index<columns.GetCount();++index)
         {
            SqlNode column=columns.GetAt(index);
            ColumnSourceHolder holder=column.GetColumnSource();
            if(holder==null)
               continue;
            ConnectionSettings5 target=holder.GetTarget();
            if(target!=null && target.ResolveName(QueryCompiler.ImplicitItemName)!=null)
            {
               SqlNode replacement=new ConstantWrapper(column.GetAlias(), new ValueExpression(SqlValue.GetNullValue()), true);
               replacement.SetColumnSource(holder);
               // Removing and then inserting at the same index keeps column order and count, so
               // the loop index stays valid.
               columns.RemoveAt(index);
               columns.InsertAt(index, replacement);
               reporter.ReportNamed("Implicitly queried column replaced with NULL constant.", TraceLevel.Warning);
            }
         }
      }
      /// <summary>
      /// Returns null for a null condition. Otherwise it collects the column nodes the condition
      /// refers to, checked against the Having argument list, and maps them onto outer or inner
      /// columns with functionMap. The condition is then rewritten through that map.
      /// </summary>
      public static Predicate BuildSubqueryFilter(PlanBuilder planBuilder, Predicate condition, QualifiedName source, ItemList2<SqlNode> outerColumns, ItemList2<SqlNode> innerColumns, ConnectionProperties<string, string> functionMap, ItemList2<SqlNode> sourceList)
      {
         if(condition==null)
            return null;
         RecordList2<object> failures=planBuilder.GetList(ArgumentKind.Having);
         ItemList2<SqlNode> referenced=new ItemList2<SqlNode>();
         CreateFor.Collect(condition, failures, referenced, planBuilder, true);
         ConnectionProperties<SqlNode, SqlNode> columnMap=QueryRewriter2.BuildAliasMap(planBuilder, referenced, source, outerColumns, innerColumns, functionMap, sourceList);
         Predicate rewritten=RewritePredicate(condition, columnMap);
         return rewritten;
      }
      protected override SelectStatement Build(PlanBuilder planBuilder, IScopeContext scope)
      {
         ColumnSchemaRow root=planBuilder.GetRoot();
         if(!(root is DerivedTable))
            return null;
         ItemList2<QualifiedName> tables=((DerivedTable)root).GetTables();
         // tables.GetAt(0) is called after the count check, so an empty table list is skipped.
         if(!(tables!=null && tables.GetCount()==1 && !tables.GetAt(0).HasCondition()))
            return null;
         // outer is cloned from inner before inner's LIMIT, OFFSET, ORDER BY and HAVING are
         // cleared below, and outer itself loses WHERE, source, grouping and tables.
         var inner=(DerivedTable)root.Clone2();
         var outer=(DerivedTable)inner.Clone2();
         outer.SetWhere(null);
         outer.SetSource(null);
         outer.SetGroupBy(new ItemList2<Expression>(), inner.IsRollup());
         outer.SetTables(new ItemList2<QualifiedName>());
         inner.SetLimit(null);
         inner.SetOffset((Expression)null);
         inner.SetOrderBy(new ItemList2<AliasedExpression>());
         inner.SetHaving(null);
         ItemList2<SqlNode> innerColumns=inner.GetColumns();
         ItemList2<SqlNode> outerColumns=new ItemList2<SqlNode>();
         // Each outer column is a plain reference both named and aliased by the inner column's
         // alias, so the outer select passes the inner output through.
         foreach(SqlNode column in innerColumns)
            outerColumns.Add(new ColumnExpression(column.GetAlias(), column.GetAlias()));
         outer.SetColumns(outerColumns);
         // HAVING is read from outer because inner's HAVING was cleared above.
         Predicate having=outer.GetHaving();
         RecordList2<object> failures=planBuilder.GetList(ArgumentKind.Having);
         ItemList2<SqlNode> referenced=new ItemList2<SqlNode>();
         CreateFor.Collect(having, failures, referenced, planBuilder, true);
         string alias=tables.GetAt(0).GetAlias();
         string name=tables.GetAt(0).GetName();
         QualifiedName source=QualifiedName.Begin(name).WithSource(inner).WithAlias(alias).Build();
         outer.SetSource(source);
         // No function map is used, and a new source list is passed but not kept afterwards.
         ConnectionProperties<SqlNode, SqlNode> columnMap=QueryRewriter2.BuildAliasMap(planBuilder, referenced, source, outerColumns, innerColumns, null, new ItemList2<SqlNode>());
         inner.SetColumns(innerColumns);
         Predicate filter=RewritePredicate(having, columnMap);
         // The rewritten HAVING becomes the outer WHERE and the outer HAVING is cleared, so the
         // filter applies to rows the inner query has already grouped.
         outer.SetWhere(filter);
         outer.SetHaving(null);
         ReplaceUnqueriedColumns(innerColumns, scope);
         return outer;
      }
   }
   internal class SelectListRewriter : SubqueryRewriter2
   {
      public SelectListRewriter(PlanBuilder planBuilder):base(planBuilder)
      {
      }
      public override bool IsDeferred()
      {
         return false;
      }
      /// <summary>
      /// Rewrites ORDER BY items for an outer level. A null or empty list gives a new empty list.
      /// Column references from every item are collected first, checked against the OrderBy
      /// argument list, so one alias map covers them all. Each item is then rebuilt with its
      /// rewritten expression and its own alias, alias flag and hidden flag.
      /// </summary>
      public static ItemList2<AliasedExpression> RemapSelectList(PlanBuilder planBuilder, ItemList2<AliasedExpression> orderBy, QualifiedName source, ItemList2<SqlNode> outerColumns, ItemList2<SqlNode> innerColumns, ConnectionProperties<string, string> functionMap, ItemList2<SqlNode> sourceList)
      {
         ItemList2<AliasedExpression> result=new ItemList2<AliasedExpression>();
         if(orderBy==null || orderBy.GetCount()==0)
            return result;
         RecordList2<object> failures=planBuilder.GetList(ArgumentKind.OrderBy);
         ItemList2<SqlNode> referenced=new ItemList2<SqlNode>();
         foreach(AliasedExpression item in orderBy)
            CreateFor.Collect(item.GetExpression(), failures, referenced, planBuilder, true);
         ConnectionProperties<SqlNode, SqlNode> columnMap=QueryRewriter2.BuildAliasMap(planBuilder, referenced, source, outerColumns, innerColumns, functionMap, sourceList);
         foreach(AliasedExpression item in orderBy)
         {
            Expression rewritten=QueryRewriter2.RewriteExpression(item.GetExpression(), columnMap);
            AliasedExpression remapped=new AliasedExpression(rewritten, item.GetAlias(), item.HasAlias(), item.IsHidden());
            result.Add(remapped);
         }
         orderBy.Clear();
         return result;
      }
      /// <summary>
      /// Uses the same single-table gate as the aggregate rewriter. The inner scope takes the
      /// explicit alias mode when the cached entry for the table is a SlicingSpec reporting IsAll.
      /// Columns and ORDER BY are resolved without a function map, the outer level drops WHERE,
      /// HAVING and GROUP BY, and implicitly queried pushed columns become NULL constants.
      /// </summary>
      protected override SelectStatement Build(PlanBuilder planBuilder, IScopeContext scope)
      {
         ColumnSchemaRow root=planBuilder.GetRoot();
         if(!(root is DerivedTable))
            return null;
         ItemList2<QualifiedName> tables=((DerivedTable)root).GetTables();
         QualifiedName first=tables.GetCount()>0 ? tables.GetAt(0) : null;
         if(!(tables.GetCount()<=1 && first!=null && !first.HasCondition()))
            return null;
         QualifiedName tableName=root.GetTable();
         object spec=planBuilder.GetCached(tableName);
         AliasScope outer=new AliasScope((DerivedTable)root);
         AliasScope inner=spec is SlicingSpec && ((SlicingSpec)spec).IsAll() ? new AliasScope((DerivedTable)root, true, AliasScope.AliasMode.Explicit) : new AliasScope((DerivedTable)root);
         inner.SetLimit(null);
         inner.SetOffset((Expression)null);
         outer.SetWhere(null);
         outer.SetHaving(null);
         outer.SetGroupBy(new ItemList2<Expression>(), inner.IsRollup());
         string name=root.GetIdentifier();
         string alias=root.GetTable().GetAlias();
         QualifiedName source=QualifiedName.Begin(name).WithSource(inner).WithAlias(alias).Build();
         outer.SetSource(source);
         ItemList2<SqlNode> innerColumns=inner.GetColumns();
         ItemList2<SqlNode> outerColumns=new ItemList2<SqlNode>();
         outer.SetColumns(outerColumns);
         ItemList2<SqlNode> pushedColumns=new ItemList2<SqlNode>();
         inner.SetColumns(pushedColumns);
         if(!QueryRewriter2.ResolveColumns(planBuilder, innerColumns, source, outerColumns, pushedColumns, null, outer.GetSourceList()))
            return null;
         ItemList2<AliasedExpression> orderBy=RemapSelectList(planBuilder, inner.GetOrderBy(), source, outerColumns, pushedColumns, null, outer.GetSourceList());
         outer.SetOrderBy(orderBy);
         SubqueryRewriter2.ReplaceUnqueriedColumns(pushedColumns, scope);
         return outer;
      }
   }
   internal class ConstantTermRewriter : SelectListRewriter
   {
      public ConstantTermRewriter(PlanBuilder planBuilder):base(planBuilder)
      {
      }
      /// <summary>
      /// True when the call's name, or the name of any nested call argument at any depth, is an
      /// aggregate function. Only arguments that are themselves FunctionCall are descended into.
      /// </summary>
      private static bool ContainsAggregate(FunctionCall call)
      {
         if(SelectClauseBuilder.IsAggregateFunction(call.GetName()))
            return true;
         foreach(Expression argument in call.GetArguments())
         {
            if(argument is FunctionCall && ContainsAggregate((FunctionCall)argument))
               return true;
         }
         return false;
      }
      /// <summary>
      /// True for an empty list; false as soon as a top-level FunctionCall column contains an
      /// aggregate.
      /// </summary>
      private static bool HasNoAggregates(ItemList2<SqlNode> columns)
      {
         foreach(SqlNode column in columns)
         {
            if(column is FunctionCall && ContainsAggregate((FunctionCall)column))
               return false;
         }
         return true;
      }
      public override bool IsDeferred()
      {
         return false;
      }
      /// <summary>
      /// Wraps a clone of the root in a derived table under an alias made by CreateFor.Uniquify,
      /// passing the root's LIMIT to Derive and clearing it on the clone.
      /// </summary>
      protected override SelectStatement Build(PlanBuilder planBuilder, IScopeContext scope)
      {
         ColumnSchemaRow root=planBuilder.GetRoot();
         if(!(root is DerivedTable))
            return null;
         var table=(DerivedTable)planBuilder.GetRoot().Clone2();
         Expression offset=table.GetOffset();
         Expression limit=table.GetLimit();
         // The offset counts as pushed when one exists and the builder has no Offset argument
         // list. A pushed OFFSET stays on the inner clone; otherwise it moves to the wrapper.
         // Example: with LIMIT 10 OFFSET 5 and no Offset list, OFFSET 5 stays inside and LIMIT 10
         // goes to Derive. With an Offset list, the wrapper gets both.
         bool offsetPushed=offset!=null && planBuilder.GetList(ArgumentKind.Offset)==null;
         table.SetLimit(null);
         if(!offsetPushed)
         {
            table.SetOffset((Expression)null);
            QualifiedName tableName=root.GetTable();
            object spec=planBuilder.GetCached(tableName);
            if(spec is SlicingSpec && ((SlicingSpec)spec).IsAll())
            {
               // The simple form needs no DISTINCT, OFFSET, GROUP BY, ORDER BY, WHERE, HAVING or
               // aggregate column; only then is the clone turned into an explicit-mode AliasScope.
               bool simple=!table.IsDistinct() && offset==null && (table.GetGroupBy()==null || table.GetGroupBy().GetCount()==0) && (table.GetOrderBy()==null || table.GetOrderBy().GetCount()==0) && (table.GetWhere()==null && table.GetHaving()==null) && HasNoAggregates(table.GetColumns());
               if(simple)
               {
                  table=new AliasScope(table, true, AliasScope.AliasMode.Explicit);
                  // A clone of the limit is registered with the scope against the table, separate
                  // from the limit expression handed to Derive below.
                  if(limit!=null)
                     scope.RegisterBinding(table.GetTable(), (Expression)limit.Clone2());
               }
            }
         }
         string alias=CreateFor.Uniquify("mq1234567890");
         DerivedTable wrapped=CreateFor.Derive(table, alias, limit);
         if(!offsetPushed)
            wrapped.SetOffset(offset);
         return wrapped;
      }
   }
   internal sealed class RowOffsetRewriter : ConstantTermRewriter
   {
      public RowOffsetRewriter(PlanBuilder planBuilder):base(planBuilder)
      {
      }
      /// <summary>
      /// Starts from ConstantTermRewriter's wrapper. When the limit is a literal and the builder
      /// has no Limit argument list, a non-negative limit with a positive offset is added to the
      /// offset and set as the inner query's limit. This lets the inner level return enough rows
      /// for the wrapper to skip and then take. Example: LIMIT 10 OFFSET 5 sets the inner LIMIT to
      /// 15.
      /// </summary>
      protected override SelectStatement Build(PlanBuilder planBuilder, IScopeContext scope)
      {
         var table=(DerivedTable)base.Build(planBuilder, scope);
         if(table==null)
            return null;
         Expression limit=table.GetLimit();
         bool pushable=limit is ValueExpression && planBuilder.GetList(ArgumentKind.Limit)==null;
         if(pushable)
         {
            int offset=table.GetOffsetValue();
            int count=table.GetLimitValue();
            if(count>-1 && offset>0)
            {
               count+=offset;
               var total=new ValueExpression(new SqlValue(11, count, (DateFormats)null));
               // The cast expects the wrapper's table source to be a DerivedTable.
               var inner=(DerivedTable)table.GetTable().GetSource();
               inner.SetLimit(total);
            }
         }
         return table;
      }
   }
   /// <summary>
   /// Adds nothing to QueryRewriter2 beyond a constructor taking the plan builder; the three
   /// classes below have the same form.
   /// </summary>
   internal sealed class ProjectionRewriter : QueryRewriter2
   {
      public ProjectionRewriter(PlanBuilder planBuilder):base(planBuilder)
      {
      }
   }
   internal sealed class FilterRewriter2 : QueryRewriter2
   {
      public FilterRewriter2(PlanBuilder planBuilder):base(planBuilder)
      {
      }
   }
   internal sealed class SortRewriter : QueryRewriter2
   {
      public SortRewriter(PlanBuilder planBuilder):base(planBuilder)
      {
      }
   }
   internal sealed class JoinRewriter : QueryRewriter2
   {
      public JoinRewriter(PlanBuilder planBuilder):base(planBuilder)
      {
      }
   }
   /// <summary>
   /// Per-statement state for query engine compilation, captured from the scope and its connection
   /// at construction. The only fields changed later are busy, the lazily created matchers and the
   /// name registries.
   /// </summary>
   internal class QueryEngineContext : ICompilationContext
   {
      private IScopeContext scope;
      private TypedValueList parameters;
      private PlanBuilder planBuilder;
      private int flags;
      private ExecutionState2 state;
      private QualifiedName root;
      private bool active;
      private bool busy;
      private EndpointOrder endpointOrder;
      private IRecordComparer recordComparer;
      private IDatabaseEx database;
      private IValueConverter primaryConverter;
      private IValueConverter secondaryConverter;
      private bool caseSensitive;
      /// <summary>
      /// Keyed by lower-cased name, with null names sharing the empty key; the map is created on
      /// first registration.
      /// </summary>
      private ConnectionProperties<string, ScopedRegistry> registries;
      private ValueConverter3 primaryValueConverter;
      private ValueConverter3 secondaryValueConverter;
      /// <summary>
      /// Logs message at the given level under the SqlMessageLog entry tagged with the fixed
      /// message id, with no format arguments.
      /// </summary>
      public static void WriteDiagnostic(int level, string message, Logger logger)
      {
         logger.Log(level, LogEntry.SqlMessageLog.WithMessage("EM"), message, new object[0]);
      }
      public static void WriteMessage(string message, Logger logger)
      {
         WriteDiagnostic(6, message, logger);
      }
      public QueryEngineContext(IScopeContext scope, int flags, PlanBuilder planBuilder)
      {
         this.scope=scope;
         this.planBuilder=planBuilder;
         parameters=scope.GetParameters();
         this.flags=flags;
         state=scope.GetContextOwner();
         root=scope.GetActiveKey();
         endpointOrder=new Endpoint.EndpointComparer(this);
         recordComparer=new Fragment.FragmentComparer(this);
         database=(IDatabaseEx)scope.GetConnection();
         // Both switches default to false when the connection has no setting; caseSensitive is
         // only read back, inverted, by IsAlive.
         active=database.GetBoolSetting(ConnectionOption.UseQueryEngine, false);
         caseSensitive=database.GetBoolValue("QueryEngineCaseSensitive", false);
         // The converters wrap the connection's statistics and diagnostics objects respectively,
         // while GetMatcher keeps separate clones of those same two objects.
         primaryConverter=new ValueConverter2(database.GetStatistics());
         secondaryConverter=new ValueConverter2(database.GetDiagnostics());
      }
      public IValueConverter GetConverter(bool primary)
      {
         var converter=primary ? primaryConverter : secondaryConverter;
         return converter;
      }
      public bool IsActive()
      {
         return active;
      }
      public IDatabaseEx GetLogger()
      {
         return database;
      }
      /// <summary>
      /// Clones the statistics object for primary, or the diagnostics object otherwise, on the
      /// first call, and returns that same clone on every later call with the same flag.
      /// </summary>
      public ValueConverter3 GetMatcher(bool primary)
      {
         if(primary)
         {
            if(primaryValueConverter==null)
               primaryValueConverter=database.GetStatistics().Clone();
            return primaryValueConverter;
         }
         if(secondaryValueConverter==null)
            secondaryValueConverter=database.GetDiagnostics().Clone();
         return secondaryValueConverter;
      }
      public bool IsBusy()
      {
         return busy;
      }
      public void SetAlive(bool value)
      {
         busy=value;
      }
      /// <summary>
      /// Entries under one name keep registration order; registering the same source again replaces
      /// its filter without moving it.
      /// </summary>
      public void RegisterName(string name, SourceExpression source, InFilter filter)
      {
         ScopedRegistry registry;
         if(registries==null)
            registries=new ConnectionProperties<string, ScopedRegistry>();
         name=name==null ? "" : name.ToLower();
         if(registries.ContainsKey(name))
            registry=registries.Get(name);
         else
         {
            registry=new ScopedRegistry();
            registries.Set(name, registry);
         }
         registry.Register(source, filter);
      }
      /// <summary>
      /// Tries to step the name's filters through TryFire, starting at the first entry. If none can
      /// step, every cursor under the name is closed and false is returned. Unknown names, or no
      /// registrations at all, also give false.
      /// </summary>
      public bool HasName(string name)
      {
         if(registries==null)
            return false;
         name=name==null ? "" : name.ToLower();
         if(!registries.ContainsKey(name))
            return false;
         ScopedRegistry registry=registries.Get(name);
         if(registry!=null)
         {
            if(registry.TryFire(0))
               return true;
            registry.RunAll();
         }
         return false;
      }
      public bool ContainsName(string name)
      {
         if(registries==null)
            return false;
         name=name==null ? "" : name.ToLower();
         // True when any filter under the name reports ShouldKeepResult.
         return registries.ContainsKey(name) && registries.Get(name).HasPending();
      }
      public void RemoveName(string name)
      {
         if(registries==null)
            return;
         name=name==null ? "" : name.ToLower();
         // Closes the cursors but leaves the registry in the map, so later registrations under the
         // name add to it.
         if(registries.ContainsKey(name))
            registries.Get(name).RunAll();
      }
      private sealed class ScopedRegistry
      {
         private ConnectionProperties<SourceExpression, InFilter> filters=new ConnectionProperties<SourceExpression, InFilter>();
         private RecordList2<SourceExpression> order=new RecordList2<SourceExpression>();
         public void Register(SourceExpression source, InFilter filter)
         {
            if(!filters.ContainsKey(source))
               order.Add(source);
            filters.Set(source, filter);
         }
         /// <summary>
         /// Steps filters like digits of a counter, with entry 0 changing fastest.
         /// ResetCursor(false) is tried on the entry at index, and only if it fails is the next
         /// entry tried. When a later entry succeeds, this entry gets ResetCursor(true) on the way
         /// back. False means every entry from index on failed, or index is past the end. Example
         /// with A then B: A fails and B succeeds, so A gets ResetCursor(true) and the result is
         /// true.
         /// </summary>
         public bool TryFire(int index)
         {
            if(index>=order.Length())
               return false;
            SourceExpression source=order.GetAt(index);
            InFilter filter=filters.Get(source);
            if(filter.ResetCursor(false))
               return true;
            if(!TryFire(index+1))
               return false;
            filter.ResetCursor(true);
            return true;
         }
         public bool HasPending()
         {
            using(ItemEnumerator<SourceExpression> enumerator=order.CreateEnumerator())
            {
               while(enumerator.MoveNext())
               {
                  InFilter filter=filters.Get(enumerator.Current);
                  if(filter.ShouldKeepResult())
                     return true;
               }
            }
            return false;
         }
         /// <summary>
         /// Closes every filter's cursor in registration order.
         /// </summary>
         public void RunAll()
         {
            using(ItemEnumerator<SourceExpression> enumerator=order.CreateEnumerator())
            {
               while(enumerator.MoveNext())
               {
                  InFilter filter=filters.Get(enumerator.Current);
                  filter.CloseCursor();
               }
            }
         }
      }
      public EndpointOrder GetCache()
      {
         return endpointOrder;
      }
      public IRecordComparer GetTables()
      {
         return recordComparer;
      }
      public bool IsAlive()
      {
         // Returns the inverse of the QueryEngineCaseSensitive setting.
         return !caseSensitive;
      }
      public PlanBuilder GetTypes()
      {
         return planBuilder;
      }
      public TypedValueList GetHandles()
      {
         return parameters;
      }
      /// <summary>
      /// Zero and schema-only flags are returned unchanged. Row-limited flags drop to zero if the
      /// command's statement has a WHERE, DISTINCT, UNION, GROUP BY, ORDER BY or an aggregate
      /// FunctionCall column. All other flags are returned as stored.
      /// </summary>
      public int GetFlags()
      {
         if(flags==0 || SchemaFlags.IsSchemaOnly(flags))
            return flags;
         if(SchemaFlags.IsRowLimited(flags))
         {
            SelectStatement statement=scope.GetCommand().GetQuery().GetStatement();
            bool simple=statement.GetWhere()==null && !statement.IsDistinct() && !statement.HasUnion() && statement.GetGroupBy().GetCount()<=0 && !(statement.GetOrderBy().GetCount()>0);
            if(!simple)
               return 0;
            foreach(SqlNode column in statement.GetColumns())
            {
               if(column is FunctionCall && SelectClauseBuilder.IsAggregateFunction(column.GetName()))
                  return 0;
            }
         }
         return flags;
      }
      public ExecutionState2 GetContext()
      {
         return state;
      }
      public QualifiedName GetRoot()
      {
         return root;
      }
      public MetadataCache2 GetScopes()
      {
         return planBuilder.GetContext();
      }
      public QueryOptions2 GetOptions()
      {
         return planBuilder.GetFactory();
      }
      public IScopeContext GetFactory()
      {
         return scope;
      }
      public TypedValue GetSymbol(string name)
      {
         TypedValueList values=GetHandles();
         if(values==null || values.Count==0)
         {
            if(!SchemaFlags.IsSchemaOnly(flags))
               throw new Exception("Parameters not assigned");
            return new TypedValue(name, 16, "0");
         }
         if(name[0]=='@' || (name[0]=='?' && name.Length>1))
            name=StringSlicer.Slice(name, 1);
         foreach(TypedValue value in values)
         {
            string text=value.GetText();
            if(text[0]=='@' || (text[0]=='?' && text.Length>1))
               text=StringSlicer.Slice(text, 1);
            if(StringHelper2.EqualsIgnoreCase(name, text))
               return value;
         }
         throw new Exception("Parameter '"+name+"' not found");
      }
   }
   internal partial class QueryRewriteException : Exception
   {
      /// <summary>
      /// Carries an error kind and an arbitrary payload, both set at construction and exposed
      /// unchanged by the getters.
      /// </summary>
      private QueryRewriteException.ErrorKind kind;
      private object data;
      public QueryRewriteException(QueryRewriteException.ErrorKind kind, object data)
      {
         this.kind=kind;
         this.data=data;
      }
      public QueryRewriteException.ErrorKind GetErrorKind()
      {
         return kind;
      }
      public object GetErrorData()
      {
         return data;
      }
   }
   /// <summary>
   /// Replaces one specific Predicate instance with replacement, matched by reference, so an equal
   /// but separate predicate object is not replaced. Every other condition goes to the base
   /// RewriteCondition.
   /// </summary>
   internal class ExpressionSubstitutor : QueryRewriterBase
   {
      private readonly Predicate target;
      private readonly Predicate replacement;
      public ExpressionSubstitutor(Predicate target, Predicate replacement)
      {
         this.target=target;
         this.replacement=replacement;
      }
      protected override Predicate RewriteCondition(Predicate condition)
      {
         if(ReferenceEquals(condition, target))
            return replacement;
         return base.RewriteCondition(condition);
      }
   }
}
