/*
 * Translates a parsed query's select list, conditions, table functions, grouping and pivot sources
 * into trees of column nodes, and binds every result column to one of the query's source
 * expressions. ComposeQuery runs the steps in a fixed order once the base visitor has produced the
 * source list. Each step translates expressions with TranslateExpression, flattens the trees into
 * result columns with ExpandSelectItems, and binds each column with ExpandColumn, which records it
 * in the shared ColumnMap. FinalizeRows then merges this level's map into the parent translator's
 * map, checks GROUP BY rules and hands the grouped columns to the planner. Nested QueryTranslator
 * instances created for subqueries receive the same ParameterStore.
 */
using System;
using System.Collections.Generic;

namespace App.Failures
{
  internal class QueryTranslator : QueryVisitor<QueryContext>
  {
    /// <summary>
    /// Passed unchanged to every subquery node and nested translator built here, so all levels of
    /// one translation use the same store instance.
    /// </summary>
    private readonly ParameterStore parameterStore;

    /// <summary>
    /// True when the name equals one of the AggregateNames constants or the pivot aggregation
    /// marker under StringUtil.s. TranslateFunction calls this with the name already upper-cased.
    /// </summary>
    public static bool IsAggregateFunctionName(string name)
    {
      bool returnAggregate = (StringUtil.s(name, AggregateNames.R) ||
        StringUtil.s(name, AggregateNames.G) ||
        StringUtil.s(name, AggregateNames.u) ||
        StringUtil.s(name, AggregateNames.Y) ||
        StringUtil.s(name, AggregateNames.H) ||
        StringUtil.s(name, AggregateNames.t) ||
        StringUtil.s(name, AggregateNames.p) ||
        StringUtil.s(name, AggregateNames.e) ||
        StringUtil.s(name, AggregateNames.K) ||
        StringUtil.s(name, AggregateNames.F) ||
        StringUtil.s(name, AggregateNames.M) ||
        StringUtil.s(name, "_@@@PIVOT_AGGREGATION@@@_"));

      return returnAggregate;
    }

    /// <summary>
    /// Recognises the two window names and the row-number marker; TranslateFunction uses it to
    /// build PBC nodes instead of ordinary function nodes.
    /// </summary>
    public static bool IsWindowFunctionName(string name)
    {
      bool returnWindowFunction = (StringUtil.s(name, "TumblingWindow") ||
                                   StringUtil.s(name, "HoppingWindow") ||
                                   StringUtil.s(name, "_ROW_NUMBER_"));

      return returnWindowFunction;
    }

    /// <summary>
    /// Both conditions must hold: jq() must be true and K() must match "NativeQuery" under
    /// StringUtil.s.
    /// </summary>
    public static bool IsNativeQueryColumn(Expr column)
    {
      bool isNative = column.jq() && StringUtil.s(column.K(), "NativeQuery");

      return isNative;
    }

    /// <summary>
    /// Always throws. The " for '...'" suffix is added only when column and its d() are both
    /// non-null, so ("id", null) gives "Ambiguous column name 'id' ".
    /// </summary>
    public static void ThrowAmbiguousColumn(string columnName, Expr column)
    {
      throw new Exception("Ambiguous column name '" + columnName + "' " +
        (column == null || column.d() == null ? "" :
          " for '" + column.d() + "'"));
    }

    /// <summary>
    /// Climbs fG() links from the column to the topmost node and names that node's fi() text in the
    /// message.
    /// </summary>
    static void ThrowStarNotAllowed(ResultColumn column)
    {
      ColumnNode root = ((object)column == null ? null : column.fG());
      if (root != null)
        while ((root.fG() != null))
          root = root.fG();

      throw new Exception("* cannot be put into clause " + root.fi());
    }

    /// <summary>
    /// Uses ".." as the name when column is null, names the topmost node's fi() text when the
    /// column has an fG() link, and keeps inner as the inner exception in both cases.
    /// </summary>
    static void ThrowUnknownColumn(ResultColumn column, Exception inner)
    {
      string columnName = (column == null ? ".." : column.PQ());

      ColumnNode root = ((object)column == null ? null : column.fG());
      if (root != null)
      {
        while ((root.fG() != null))
          root = root.fG();

        throw new Exception("Unknown column name '" + columnName + "'in " +
          root.fi(), inner);
      }

      throw new Exception("Unknown column name '" + columnName + "'", inner);
    }

    /// <summary>
    /// Chooses the wording by whether an enclosing expression text was given; e.g. ("price", "",
    /// "HAVING") gives "Column or expression 'price' is invalid in the HAVING clause because it is
    /// not contained in either an aggregate function or the GROUP BY clause."
    /// </summary>
    static void ThrowNotInGroupBy(string columnName, string expression, string clause)
    {
      XmlBuilder message = new XmlBuilder();
      if (expression.Length == 0)
        message.Bn("Column or expression '").Bn(columnName);
      else
        message.Bn("Expression '").Bn(expression);
      message.Bn("' is invalid in the ").Bn(clause)
        .Bn(" clause because it is not contained in " +
            "either an aggregate function or the GROUP BY clause.");

      throw new Exception(message.ToString());
    }

    /// <summary>
    /// Result columns bound at this query level, keyed "table.name"; cleared in ResetState and
    /// merged into the parent translator's map in FinalizeRows.
    /// </summary>
    readonly ColumnMap columns = new ColumnMap();
    /// <summary>
    /// Outcome of RewriteTableFunctions, handed to planner.SetProviders in FinalizeRows.
    /// </summary>
    private bool rewriteTableFunctions = false;

    /// <summary>
    /// The base constructor runs first, then d(), and only after that is the parameter store
    /// assigned.
    /// </summary>
    internal QueryTranslator(QueryContext context, ParameterStore store, Node node, QueryVisitor<QueryContext> parent) :
      base(context, node, parent)
    {
      d();

      parameterStore = store;
    }

    /// <summary>
    /// Merges a child level's columns (source) into its parent's map (target); does nothing when
    /// there is no parent map.
    /// </summary>
    void MergeParentColumns(ColumnMap target, ColumnMap source, int level)
    {
      if (target != null)
      {
        // The target's columns are copied into a list first because the loop below adds and
        // removes entries in target while walking them.
        CellList<ResultColumn> pending = new CellList<ResultColumn>();
        foreach (ColumnMap.ColumnNodeSet set in target.Values)
          foreach (ResultColumn column in set.GetNodes())
            pending.Add(column);

        foreach (ResultColumn column in pending.c())
        {
          string name = column.PQ();
          string table = column.Pu().K();

          // A star in the parent is replaced by the source's columns whose fD() is false, numbered
          // from the star's own ordinal upward; a star at ordinal 3 over source columns a and b
          // gives a at 3 and b at 4.
          if (name.Equals("*"))
          {
            int ordinal = column.Dv();
            foreach (ColumnMap.ColumnNodeSet sourceSet in source.Values)
            {
              if (sourceSet.HasMultipleSources())
                ThrowAmbiguousColumn(column.PQ(), column.Pu());

              target.RemoveColumn(column);

              foreach (ResultColumn sourceColumn in sourceSet.GetNodes())
              {
                if (sourceColumn.fD())
                  continue;

                target.AddColumn(sourceColumn.PS(), ordinal++, sourceColumn);
              }
            }
          }
          else
          {
            // Other parent columns look up the source set under the key built from Pu().K() and
            // PQ(), and fP is called with each source column in it whose fD() is false.
            string key = table + "." + name;
            if (source.ContainsKey(key))
            {
              ColumnMap.ColumnNodeSet sourceSet = source.fB(key);
              if (sourceSet.HasMultipleSources())
                ThrowAmbiguousColumn(column.PQ(), column.Pu());

              foreach (ResultColumn sourceColumn in sourceSet.GetNodes())
              {
                if (sourceColumn.fD())
                  continue;

                column.fP(sourceColumn);
              }
            }
          }
        }

        // Finally every source column whose fD() is false is added to the parent with ordinal -1,
        // so ResolveOrdinal appends it after the previously assigned ordinals.
        foreach (ColumnMap.ColumnNodeSet remainingSet in source.Values)
          foreach (ResultColumn sourceColumn in remainingSet.GetNodes())
          {
            if (sourceColumn.fD())
              continue;

            target.AddColumn(sourceColumn.PS(), -1, sourceColumn);
          }
      }
    }

    /// <summary>
    /// Requires a bound source (Pu() non-null); the column is recorded under scope V() with ordinal
    /// -1, so it is appended in registration order.
    /// </summary>
    void RegisterColumn(ResultColumn column)
    {
      Guard.j(column.Pu() != null);
      columns.AddColumn(V(), -1, column);
    }

    /// <summary>
    /// Binds an unbound result column to one of the candidate sources and registers it; a column
    /// that already has a source is registered as is.
    /// </summary>
    protected void ExpandColumn(ResultColumn column, CellList<Expr> sources)
    {
      Guard.j(column != null);
      Guard.j(column.IsActive() || !StringUtil.T(column.PQ()));

      Expr source = column.Pu();
      if (source == null)
      {
        string name = column.PQ();
        // With no candidate source at all the name cannot be resolved.
        if (sources.GB() == 0)
          ThrowUnknownColumn(column, null);

        // If there's more than one column with this name
        if ((sources.GB() > 1)
            && !column.DQ())
        {
          // If multiple columns specified using SELECT *
          if (PathUtil.w(name, "*"))
          {
            // Each leaf of each candidate source gets its own copy of the star column, so a star
            // over two sources with 2 and 3 leaves registers 5 copies; the original star column is
            // not registered.
            foreach (Expr candidate in sources.c())
              foreach (Expr leaf in GetLeafColumns(candidate))
              {
                ResultColumn copy = column.Pk();
                copy.fC(leaf);
                RegisterColumn(copy);
              }
            return;
          }
          else
          {
            // Otherwise the source must come from the context's tB(); a null result means the name
            // cannot be pinned to one source.
            source = K().tB();
            if (source == null)
              ThrowAmbiguousColumn(name, null);

            column.fC(source);
          }
        }
        else
        {
          // Reached with exactly one candidate, or with several when DQ() is true; the first
          // candidate is taken in both cases.
          source = sources.Gr(0);
          column.fC(source);
        }
      }

      RegisterColumn(column);
    }

    /// <summary>
    /// Recursive step of GetLeafColumns. When jw() is true the c() of b() is processed first. A
    /// node with neither h() nor O() is a leaf and is added. A node with h() recurses into h(). A
    /// node with only O() is added itself and the recursion stops there.
    /// </summary>
    static void CollectLeafColumns(CellList<Expr> target, Expr column)
    {
      if (column.jw())
      {
        CollectLeafColumns(target, column.b().c());
      }

      Expr inner = column.h();
      ChildrenNode children = column.O();
      if ((inner == null) &&
          (children == null))
      {
        target.Add(column);
      }
      else
      {
        if (inner != null)
        {
          column = inner;
        }
        else if (children != null)
        {
          target.Add(column);
          return;
        }

        CollectLeafColumns(target, column);
      }
    }

    /// <summary>
    /// Starts from h() when present (otherwise the column itself), then appends the K() of each
    /// link in the g()/R() chain in chain order.
    /// </summary>
    public static CellList<Expr> GetLeafColumns(Expr column)
    {
      CellList<Expr> leaves = new CellList<Expr>();

      if (column.h() != null)
      {
        CollectLeafColumns(leaves, column.h());
      }
      else
      {
        leaves.Add(column);
      }

      nIn link = column.g();
      while (link != null)
      {
        leaves.Add(link.K());
        link = link.R();
      }

      CellList<Expr> resultExpressions = leaves;
      return resultExpressions;
    }

    /// <summary>
    /// Builds the node for a function call or a plain column expression. Aggregates, pivot/unpivot
    /// markers, DISTINCT, PHC and PlW names get dedicated node types. Other functions are resolved
    /// through the session factory and end up as native (PIH), server-side (Pxt or PBC) or detached
    /// (PHB) nodes, after which their arguments are translated under the result.
    /// </summary>
    ChildNode TranslateFunction(ColumnExpression item, ColumnNode parent, bool grouping, CellList<Expr> sources)
    {
      if (item is FunctionCall)
      {
        // Function
        FunctionCall call = (FunctionCall)item;
        ChildNode result = null;

        string functionName = call.s();
        // Upper-casing makes every name check below case-insensitive; a null name stays null.
        if (functionName != null)
          functionName = functionName.ToUpper();

        bool detached = false;
        if (IsAggregateFunctionName(functionName))
        {
          // It is derived from aggregate function
          if ((parent != null) &&
              parent.fl())
          {
            // An aggregate is rejected when its parent already reports fl(), which per the message
            // marks an enclosing aggregate.
            throw new Exception("Cannot perform an aggregate " +
              "function on an expression containing an aggregate");
          }
          // The pivot aggregation marker gets a Pxn node; every other aggregate name gets a PHJ.
          if (functionName.StartsWith("_@@@PIVOT_AGGREGATION@@@_"))
          {
            result = new Pxn(call, parent);
          }
          else
          {
            result = new PHJ(call, parent);
          }
        }
        else
        {
          // It is derived from row functions
          if (StringUtil.s(functionName, "_@@@UNPIVOT@@@_"))
            result = new PBU(call, parent, sources);
          else if (StringUtil.s(functionName, "_@@@PIVOT@@@_"))
            result = new Pxg(call, parent, sources);
          else if (StringUtil.s(functionName, "DISTINCT"))
            result = new PDv(call, parent);
          else if (StringUtil.s(functionName, PHC.I))
            // Does not recognize qualified name
            result = new PHC(functionName, parent, K());
          else if (StringUtil.s(functionName, PlW.y))
            // Does not recognize qualified name
            result = new PlW(functionName, parent, K());
          else
          {
            // Any other name is looked up through the writer for I(); the returned command decides
            // whether the call can be bound to a native source.
            IFullContext context = K().tf();
            ISessionFactory sessionFactory = context.GetWriter(I());
            ISqlCommand command = sessionFactory.CreateSession(call);
            Guard.j(command != null);

            bool serverSide = false;
            if (command != null && command.IsPrepared())
            {
              // Arguments are translated here only to find which sources they read; the map is
              // keyed by upper-cased source name.
              KeyValueMap<string, Expr> argumentSources = new KeyValueMap<string, Expr>();
              foreach (SqlExpression argument in call.N().q())
              {
                ChildNode argumentNode = TranslateExpression(argument, ((ColumnExpression)call).V(), null, null, grouping, sources);
                CollectColumnSources(argumentNode, argumentSources);
              }
              // Exactly one source name among the arguments binds the whole call to that source;
              // e.g. f(a.x, a.y) collects only key "A".
              if (argumentSources.O() == 1)
              {
                Expr nativeSource = null;
                foreach (Expr candidate in argumentSources.K())
                  nativeSource = candidate;
                return new PIH(call, parent, nativeSource);
              }
              else if (argumentSources.O() == 0 && sources.GB() == 1)
              {
                return new PIH(call, parent, sources.Gr(0));
              }
              else
              {
                ISqlCommand serverCommand = null;
                try
                {
                  // Any exception from the lookup is swallowed, which leaves serverCommand null so
                  // the check below rejects the call.
                  serverCommand = sessionFactory.CreateNamedSession(functionName, 1, null);
                }
                catch (Exception)
                {
                }

                // The argument count must lie between GetPriority() and GetRetryCount(); with 1
                // and 3, a two-argument call passes and a four-argument call throws.
                int argumentCount = call.N().K();
                if (serverCommand == null || serverCommand.GetPriority() > argumentCount || serverCommand.GetRetryCount() < argumentCount)
                {
                  throw new Exception("Statement clause with server-side function is not supported: " +
                    SqlDialect.N().Jq(call));
                }

                serverSide = true;
              }
            }
            else if (IsWindowFunctionName(functionName))
            {
              result = PBC.O(call, parent);
              call = ((PBC)result).M();
            }

            // A call not yet classified still runs server-side when its parent is a PHC or reports
            // fl(), fD(), fB() or fZ().
            if (!serverSide)
            {
              serverSide = (parent != null) && ((parent is PHC) || parent.fl() ||
                parent.fD() || parent.fB() || parent.fZ());
            }

            if (serverSide)
            {
              // PBC.O may return a node holding a different call, so call is replaced and the
              // argument loop below reads that call's arguments.
              if (IsWindowFunctionName(functionName))
              {
                result = PBC.O(call, parent);
                call = ((PBC)result).M();
              }
              else
              {
                gBl plan = gBg.T.kW(call);
                ngB layout = context.GetLayout();
                result = new Pxt(call, plan, functionName, parent, layout);
              }
            }
            else
            {
              // Everything else becomes a PHB and is marked detached, so its arguments below are
              // built with a null parent.
              result = new PHB(functionName, parent);
              detached = true;
            }
          }
        }

        // Arguments are attached to the result in order; a detached call still receives each
        // argument subtree, but those subtrees are built with no parent link.
        foreach (SqlExpression argument in call.N().q())
          result.uW(null, TranslateExpression(argument, ((ColumnExpression)call).V(), detached ? null : result,
            null, grouping, sources));

        return result;
      }
      else
      {
        // Non-function expressions either wrap an inner expression, which is translated in their
        // place with their own alias, or are column references.
        SqlExpression inner = item.Ci();
        if (inner != null)
        {
          return TranslateExpression(inner, item.V(), parent, null, grouping, sources);
        }
        if (item is ColumnReference)
        {
          // Star references whose Cn().w() begins with the fixed prefix become a ConstantColumn
          // with ordinal 0 instead of a Pla reference.
          if ((item is StarColumn) &&
              (item.Cn() != null) &&
              (item.Cn().w() != null) &&
              item.Cn().w().StartsWith("mq1234567890"))
          {
            return new ConstantColumn(0, item.s(), item.Cn());
          }
          return new Pla(item, parent, item.Cn());
        }
        else
        {
          throw new Exception("Not supported clause: " + item.s());
        }
      }
    }

    /// <summary>
    /// Walks children before the node itself and records, under its upper-cased name, the source of
    /// each ResultColumn found, skipping names that match PlJ.E under PathUtil.w.
    /// </summary>
    void CollectColumnSources(ColumnNode node, KeyValueMap<string, Expr> target)
    {
      if (node.fC() != null)
      {
        foreach (ChildNode child in node.fC())
          CollectColumnSources(child, target);
      }

      if (node is ResultColumn column)
      {
        Expr source = column.Pu();
        if (source != null)
        {
          string name = source.w();
          if ((name != null) &&
              !PathUtil.w(name, PlJ.E))
          {
            target.Qr(name.ToUpper(), source);
          }
        }
      }
    }

    /// <summary>
    /// Builds the node for a condition and translates its operands under that node; unknown
    /// condition types throw.
    /// </summary>
    ChildNode TranslateCondition(nxY condition, string alias, ColumnNode parent, UnaryExpr chain, bool grouping, CellList<Expr> sources)
    {
      ChildNode result;
      if (condition is nxx)
      {
        // BETWEEN
        PlP between = new PlP((nxx)condition, parent, chain, grouping);
        // Both operands, M() and a(), are translated without an alias and attached through h() and
        // N().
        between.h(TranslateExpression(((nxx)condition).M(), null, between, null, grouping, sources));
        between.N(TranslateExpression(((nxx)condition).a(), null, between, null, grouping, sources));
        result = between;
      }
      else if (condition is nxB)
      {
        // Compare
        Pls comparison = new Pls((nxB)condition, parent, chain, grouping);
        SqlExpression left = ((nxB)condition).K();
        SqlExpression right = ((nxB)condition).g();

        // A comparison missing one side gets the literal true on that side; when both sides are
        // null neither is filled and TranslateExpression substitutes its default expression for
        // each.
        if ((left == null) && (right != null))
          left = new nms(nmH.P, "true");
        if ((right == null) && (left != null))
          right = new nms(nmH.P, "true");

        ChildNode leftNode = TranslateExpression(left, null, comparison, null, grouping, sources);
        ChildNode rightNode = TranslateExpression(right, null, comparison, null, grouping, sources);
        comparison.h(leftNode);
        comparison.N(rightNode);
        result = comparison;
      }
      else if (condition is nxE)
      {
        PYQ exists = new PYQ((nxE)condition, parent, chain, grouping);
        // The nxE operand d() is the only branch here that passes the chain on to its operand.
        exists.uW(null, TranslateExpression(((nxE)condition).d(), null, exists, chain, grouping, sources));
        result = exists;
      }
      else if (condition is nxI)
      {
        // For nxI the subquery is first scanned for the outer columns it depends on; the subquery
        // is then wrapped as an nBW for the PCF node.
        ChildrenNode subquery = ((nxI)condition).d();
        CellList<PlK> dependencies = CollectSubqueryColumns(subquery, sources);
        nBW wrapper = new nBW(subquery);
        PCF inCondition = new PCF(dependencies, wrapper, alias, parent, grouping, parameterStore, K());
        result = inCondition;
      }
      else
      {
        throw new Exception("Expression is not supported by condition clause: " +
          condition.ToString());
      }

      return result;
    }

    /// <summary>
    /// Finds which outer result columns a subquery depends on by translating it with a nested
    /// translator and planner, then asking that planner for the columns of each outer source.
    /// </summary>
    CellList<PlK> CollectSubqueryColumns(ChildrenNode subquery, CellList<Expr> sources)
    {
      // The nested translator gets no parent visitor.
      QueryTranslator translator = new QueryTranslator(K(), parameterStore, subquery, null);
      QueryPlannerBase planner = new QueryBuilder(K());
      // The planner is supplied through N() before CollectResults is called on it below.
      translator.N(planner);

      KeyValueMap<string, Expr> localSources = new KeyValueMap<string, Expr>();

      // Follows the subquery's source chain through b() and c(), keying each named source by its
      // lower-cased name.
      Expr source = subquery.CX();
      while (source != null)
      {
        string name = source.w();
        if (!StringUtil.T(name))
          localSources.Qr(source.w().ToLower(), source);

        UnaryExpr next = source.b();
        source = next == null ? null : next.c();
      }

      CellList<PlK> dependencies = new CellList<PlK>();

      // An outer source is skipped when the subquery has a source with the same name and the same
      // K(); every other outer source contributes each column CollectResults reports for its name,
      // wrapped in a PlK. With outer sources t and u and a subquery over t with the same K(), only
      // u's columns become dependencies.
      foreach (Expr outer in sources.c())
      {
        string name = outer.w();
        if (!StringUtil.T(name))
          name = name.ToLower();

        if (localSources.ContainsKey(name))
        {
          Expr local = localSources.x(name);
          if (StringUtil.s(outer.K(), local.K()))
          {
            continue;
          }
        }

        CellList<ResultColumn> found = planner.CollectResults(outer.w());
        foreach (ResultColumn column in found)
          dependencies.Add(new PlK(column));
      }

      return dependencies;
    }

    /// <summary>
    /// Central dispatch: column expressions go to TranslateFunction, conditions to
    /// TranslateCondition, data values to PCU, subqueries to one of the subquery node types, and
    /// lists to TranslateExpressionList; anything else throws.
    /// </summary>
    ChildNode TranslateExpression(SqlExpression expression, string alias, ColumnNode parent, UnaryExpr chain, bool grouping, CellList<Expr> sources)
    {
      // A null expression becomes a default nms value instead of failing, which TranslateCondition
      // relies on when a comparison has no sides.
      if (expression == null)
        expression = new nms(nmQ.M());

      ChildNode result;
      if (expression is ColumnExpression)
      {
        // Function
        result = TranslateFunction((ColumnExpression)expression, parent, grouping, sources);
      }
      else if (expression is nxY)
      {
        // Condition
        result = TranslateCondition((nxY)expression, alias, parent, chain, grouping, sources);
      }
      else if (expression is nms)
      {
        // Data Expression
        result = new PCU((nms)expression, parent, alias);
      }
      else if ((expression is nBW) &&
               ((((nBW)expression).N() is NodeGroup) || (((nBW)expression).N() is BinaryNode)))
      {
        ChildrenNode subquery = ((nBW)expression).N();
        // Under a Pls comparison whose c() is true, the node type depends on the subquery's select
        // item count: 1 gives PIt, any other count gives PIJ with that count.
        if (parent is Pls && ((Pls)parent).c())
        {
          int leftColCnt = subquery.Cv().K();
          if (leftColCnt == 1)
            result = new PIt((nBW)expression, alias, parent, grouping, parameterStore, K());
          else
            result = new PIJ((nBW)expression, alias, parent, grouping, parameterStore, K(), leftColCnt);
        }
        else
        {
          // Elsewhere a subquery with outer dependencies becomes a PCQ whose first argument is
          // true whenever the node has a parent; one without dependencies becomes a PIv.
          CellList<PlK> dependencies = CollectSubqueryColumns(subquery, sources);
          if (dependencies != null && dependencies.GB() != 0)
          {
            bool topmost = (parent == null);
            PCQ correlated = new PCQ(!topmost, dependencies, (nBW)expression, alias, parent, grouping, parameterStore, K());
            result = correlated;
          }
          else
          {
            result = new PIv((nBW)expression, alias, parent, grouping, parameterStore, K());
          }
        }
      }
      else if (expression is nIJ)
      {
        result = TranslateExpressionList((nIJ)expression, alias, parent, chain, grouping, sources);
      }
      else
      {
        throw new Exception("Expression is not supported: " + expression.ToString());
      }

      return result;
    }

    /// <summary>
    /// Each list item is translated with the same alias and chain and attached in order under one
    /// PIa group node.
    /// </summary>
    ChildNode TranslateExpressionList(nIJ list, string alias, ColumnNode parent, UnaryExpr chain,
      bool grouping, CellList<Expr> sources)
    {
      SqlExpression[] items = list.N();
      PIa group = new PIa(parent);
      foreach (SqlExpression item in items)
        group.uW(null, TranslateExpression(item, alias, group, chain, grouping, sources));
      return group;
    }

    /// <summary>
    /// Collects the ResultColumn nodes of a tree depth-first. When selectItems is given, columns
    /// that refer to a select item by ORDER BY position or by name are replaced in their owner by a
    /// fresh translation of that item, and the replacement's own columns are returned instead.
    /// </summary>
    protected CellList<ResultColumn> ExpandSelectItems(ColumnNode node, ExpressionList<ColumnExpression> selectItems, UnaryExpr chain,
      bool grouping, CellList<Expr> sources)
    {
      CellList<ResultColumn> found = new CellList<ResultColumn>();

      if (node == null)
        return found;

      CellList<ChildNode> children = node.fC();
      if (children != null)
      {
        // Children are copied into an array because the replacement step in the recursive calls
        // swaps children of this node while the loop is running.
        ChildNode[] childArray = children.d(typeof(ChildNode));
        foreach (ChildNode child in childArray)
          found.h(ExpandSelectItems(child, selectItems, chain, grouping, sources));
      }

      // Only ResultColumn nodes are returned; PCF nodes are excluded, although their children were
      // already visited above.
      if (!(node is ResultColumn) || (node is PCF))
        return found;
      ResultColumn column = (ResultColumn)node;

      int position = -1;
      // For an active fZ() column directly under a root node, an integer literal from Po() is a
      // 1-based position into the select list; with 3 items, position 2 becomes index 1, while 0
      // or 4 throws.
      if ((selectItems != null) && column.fZ())
      {
        if (((ColumnNode)column).IsActive())
        {
          ColumnNode owner = column.fG();
          if ((owner != null) && (owner.fG() == null))
          {
            SqlExpression orderItem = column.Po();
            if ((orderItem != null) && orderItem.CE())
            {
              nmQ literal = orderItem.CW();
              if ((literal != null) && (literal.N() == nmH.Integer))
                position = literal.O(-1);
            }
          }
        }
        if (position >= 0)
        {
          if ((position == 0) || (position > selectItems.K()))
            throw new Exception("The ORDER BY position number " + position +
              " is out of range of the number of items in the select list.");
          --position;
        }
      }
      // Without a position, fZ(), fB() and fP() columns are matched to a select item by name.
      if ((position < 0) && (column.fZ() || column.fB() || ((ColumnNode)column).fP()))
        position = FindSelectItemIndex(column, selectItems);
      // The matching item is translated again, swapped in for the column in its owner, and the new
      // subtree is expanded with selectItems null so it is not substituted a second time.
      if (position >= 0)
      {
        ColumnExpression selectItem = selectItems.T(position);
        ColumnNode owner = node.fG();
        ChildNode replacement = TranslateExpression(selectItem, selectItem.V(), owner, chain, grouping, sources);

        if (owner != null)
          owner.uW(column, replacement);

        return ExpandSelectItems(replacement, null, chain, grouping, sources);
      }
      found.Add(column);
      return found;
    }

    Expr ResolveQualifiedColumn(Node node, Expr column)
    {
      Expr resolved = ResolveMultiPartName(node, column);
      return resolved;
    }

    void ApplyTableFunctions(Node node, CellList<Expr> sources, QueryPlannerBase planner)
    {
      // The result is stored so FinalizeRows can pass it to the planner.
      rewriteTableFunctions = RewriteTableFunctions(SourceExpressionsOf(node), GroupExpressionsOf(node), sources, SelectItemsOf(node), planner);
    }

    ExpressionList<SqlExpression> SourceExpressionsOf(Node node)
    {
      ExpressionList<SqlExpression> items = GetSourceExpressions(node);
      return items;
    }

    ExpressionList<nBU> GroupExpressionsOf(Node node)
    {
      ExpressionList<nBU> items = GetGroupExpressions(node);
      return items;
    }

    ExpressionList<ColumnExpression> SelectItemsOf(Node node)
    {
      ExpressionList<ColumnExpression> items = GetSelectItems(node);
      return items;
    }

    void ApplyGroupBy(Node node, CellList<Expr> sources)
    {
      ApplyGroupByItems(node, sources);
    }

    void ApplySort(Node node, QueryPlannerBase planner)
    {
      ApplySortOptions(node, planner);
    }

    void AddDependents(CellList<Expr> sources)
    {
      // Skipped for an empty source list because AddDependentColumns requires exactly one source.
      if (sources.GB() > 0)
        AddDependentColumns(sources);
    }

    void ApplyPivot(QueryPlannerBase planner, CellList<Expr> sources)
    {
      ApplyPivotValues(planner, sources);
    }

    void ApplySelect(Node node, CellList<Expr> sources)
    {
      ApplySelectColumns(node.Cv(), sources);
    }

    /// <summary>
    /// Returns the index of the select item whose V() equals the column's DH(), or -1. If the
    /// column's source and the item's Cn() both carry names, only equal names match and return at
    /// once. Otherwise the first name match is kept and a second one throws; e.g. column x from b
    /// against "a.x, b.x" gives 1.
    /// </summary>
    int FindSelectItemIndex(ResultColumn column, ExpressionList<ColumnExpression> selectItems)
    {
      if (selectItems == null)
        return -1;

      string name = column.DH();
      Expr source = column.Pu();
      // Assume qualifier is the last identifier of the qualified name
      string qualifier = source == null ? null : source.w();

      int index = -1;
      int match = -1;
      foreach (ColumnExpression item in selectItems)
      {
        ++index;
        if (!StringUtil.s(name, item.V()))
          continue;
        if (qualifier != null)
        {
          Expr itemSource = item.Cn();
          if (itemSource != null)
          {
            string itemQualifier = itemSource.w();
            if (!StringUtil.T(itemQualifier) && StringUtil.s(itemQualifier, qualifier))
              return index;
            continue;
          }
        }
        if (match >= 0)
          ThrowAmbiguousColumn(name, source);
        match = index;
      }
      return match;
    }

    /// <summary>
    /// Translates table-function expressions (nBU) and source expressions into two PCs clauses and
    /// binds their columns. It returns true when some table-function column reports fl() and every
    /// function item could be matched to a source node, in which case each matched source node is
    /// removed from the source clause and its function item is passed to functionClause.N.
    /// </summary>
    bool RewriteTableFunctions(ExpressionList<SqlExpression> sourceItems, ExpressionList<nBU> tableFunctions, CellList<Expr> sources, ExpressionList<ColumnExpression> selectItems, QueryPlannerBase planner)
    {
      // Nothing to do when both lists are null or empty.
      if (((sourceItems == null) || (sourceItems.K() == 0)) &&
          ((tableFunctions == null) || (tableFunctions.K() == 0)))
        return false;

      CellList<ResultColumn> functionColumns = null;

      PCs functionClause = null;
      KeyValueMap<ColumnNode, nBU> functionNodes = null;
      bool rewrite = false;
      if (tableFunctions != null && tableFunctions.K() > 0)
      {
        // Maps each translated function node back to the nBU it came from; the map is handed to
        // functionClause through I().
        functionNodes = new KeyValueMap<ColumnNode, nBU>();

        functionClause = new PCs(null, tableFunctions);
        functionClause.I(functionNodes);

        foreach (nBU tableFunction in tableFunctions)
        {
          ChildNode node = TranslateExpression(tableFunction.L(), null, functionClause, null, false, sources);
          functionClause.uW(null, node);
          functionNodes.Qr(node, tableFunction);
        }

        // The first pass substitutes select items into the function expressions and binds their
        // columns; the second pass, without substitution, collects the final columns, and any with
        // fl() turns the rewrite on.
        functionColumns = this.ExpandSelectItems(functionClause, selectItems, null, false, sources);
        foreach (ResultColumn column in functionColumns)
          ExpandColumn(column, sources);

        functionColumns = this.ExpandSelectItems(functionClause, null, null, false, sources);
        foreach (ResultColumn column in functionColumns)
        {
          if (column.fl())
          {
            rewrite = true;
            break;
          }
        }
      }

      CellList<ResultColumn> sourceColumns = null;
      PCs sourceClause = null;
      if ((sourceItems != null) && sourceItems.K() > 0)
      {
        // When a rewrite is pending, the source clause is built without the table functions.
        sourceClause = new PCs(sourceItems, rewrite ? null : tableFunctions);
        foreach (SqlExpression item in sourceItems)
        {
          ChildNode node = TranslateExpression(item, null, sourceClause, null, false, sources);
          sourceClause.uW(null, node);
        }

        sourceColumns = ExpandSelectItems(sourceClause, selectItems, null, false, sources);
        foreach (ResultColumn column in sourceColumns)
          ExpandColumn(column, sources);

        sourceColumns = this.ExpandSelectItems(sourceClause, null, null, false, sources);
      }

      if (rewrite && functionColumns != null && sourceColumns != null)
      {
        // effectively infer joining condition
        CellList<ChildNode> functionItems = functionClause.fC();
        CellList<ChildNode> sourceNodes = sourceClause.fC();
        // Function items are visited from last to first; each must uk()-match some source node,
        // which is then dropped from the source clause while the item's columns leave this level's
        // map.
        for (int i = functionItems.GB() - 1; i >= 0; --i)
        {
          ChildNode functionItem = functionItems.Gr(i);
          bool inferred = false;
          for (int j = 0; j < sourceNodes.GB(); ++j)
          {
            ChildNode sourceNode = sourceNodes.Gr(j);
            if (functionItem.uk(sourceNode, planner))
            {
              sourceClause.O(sourceNode);
              // add to expression table
              foreach (ResultColumn column in this.ExpandSelectItems(functionItem, null, null, false, sources))
                this.columns.RemoveColumn(column);
              // join to table clause
              functionClause.N(functionItem);
              inferred = true;
              break;
            }
          }
          // One unmatched item abandons the rewrite and stops the loop; items handled before it
          // stay as changed.
          if (!inferred)
          {
            rewrite = false;
            break;
          }
        }
      }
      return rewrite;
    }

    /// <summary>
    /// Translates one clause with no parent or alias, expands it with the given select list and
    /// binds every resulting column; a null clause is ignored.
    /// </summary>
    void ApplyClause(nxY clause, CellList<Expr> sources, UnaryExpr chain, bool grouping, ExpressionList<ColumnExpression> selectItems)
    {
      if (clause == null)
        return;
      ChildNode node = TranslateExpression((SqlExpression)clause, null, null, chain, grouping, sources);
      CellList<ResultColumn> found = this.ExpandSelectItems(node, selectItems, chain, grouping, sources);
      foreach (ResultColumn column in found)
        ExpandColumn(column, sources);
    }

    /// <summary>
    /// Checks the collected columns for star misuse and GROUP BY consistency. The outermost
    /// expression of each fB() column goes to the GROUP BY set and of each fZ() column to the ORDER
    /// BY set. A column that is not fl(), not active and fP() goes to the HAVING set. The last two
    /// sets are then checked against the first.
    /// </summary>
    private static void ValidateGrouping(ProviderMap<string, Provider> providers, QueryPlannerBase planner)
    {
      bool hasAggregate = false;

      HashSet<ChildNode> groupBy = new HashSet<ChildNode>();
      HashSet<ChildNode> orderBy = new HashSet<ChildNode>();
      HashSet<ChildNode> having = new HashSet<ChildNode>();

      foreach (Provider provider in providers.Values)
      {
        foreach (ResultColumn column in provider.AsNodeList())
        {
          if (column.fl())
            hasAggregate = true;

          // A star is rejected when it has fD() or fB(), or when it has fl() and its root both has
          // fl() and reports DW().
          if (StringUtil.s(column.PQ(), "*"))
          {
            if (column.fD() ||
                column.fB())
              ThrowStarNotAllowed(column);
            if (column.fl())
            {
              ColumnNode root = column;
              while (root.fG() != null)
                root = root.fG();
              if ((root.fl() && ((PHt)root).DW()))
                ThrowStarNotAllowed(column);
            }
          }

          if (column.fB())
          {
            if (column.fl())
              throw new Exception("Cannot use an aggregate in GROUP BY clause");
            AddOuterExpression(column, groupBy);
          }
          else if (column.fZ())
          {
            AddOuterExpression(column, orderBy);
          }
          else if (!column.fl() &&
                   !column.IsActive() &&
                   column.fP())
          {
            AddOuterExpression(column, having);
          }
        }
      }

      // ORDER BY is checked only when some column set hasAggregate or the GROUP BY set is
      // non-empty; HAVING is always checked.
      if (hasAggregate || (groupBy.Count > 0))
      {
        CheckGroupedExpressions(orderBy, groupBy, "ORDER BY", planner);
      }
      CheckGroupedExpressions(having, groupBy, "HAVING", planner);
    }

    /// <summary>
    /// Climbs while the current node is a ChildNode with an fG() link and keeps the last node
    /// climbed from, which is the node directly below the root; a column with no fG() is added
    /// itself.
    /// </summary>
    private static void AddOuterExpression(ResultColumn column, HashSet<ChildNode> target)
    {
      ChildNode expression = column;
      ColumnNode current = expression;
      while ((current is ChildNode) &&
             (current.fG() != null))
      {
        expression = (ChildNode)current;
        current = current.fG();
      }
      target.Add(expression);
    }

    /// <summary>
    /// Expressions with fl() are exempt. For the rest, the first uncovered subexpression is
    /// reported, and the full expression text is added only when the uncovered part differs from
    /// the whole.
    /// </summary>
    private static void CheckGroupedExpressions(HashSet<ChildNode> expressions, HashSet<ChildNode> groupBy, string clause, QueryPlannerBase planner)
    {
      foreach (ChildNode expression in expressions)
      {
        if (expression.fl())
          continue;

        ColumnNode mismatch = FindGroupByMatch(expression, groupBy, planner);
        if (mismatch != null)
        {
          string columnName = mismatch.fi();
          string text = (expression == mismatch ? "" : expression.fi());
          ThrowNotInGroupBy(columnName, text, clause);
        }
      }
    }

    /// <summary>
    /// Returns null when the node is covered by GROUP BY, otherwise the first uncovered part. A
    /// node is covered when it uk()-matches a grouped expression or its fG() is a PCv. Otherwise
    /// its children are checked, skipping active and fl() children. A node with a children list,
    /// even an empty one, is covered when no child is uncovered; a node without one is returned
    /// itself.
    /// </summary>
    internal static ColumnNode FindGroupByMatch(ColumnNode node, HashSet<ChildNode> groupBy, QueryPlannerBase planner)
    {
      foreach (ChildNode grouped in groupBy)
      {
        if (node.uk(grouped, planner))
          return null;
      }

      if ((node.fG() != null) &&
          (node.fG() is PCv))
      {
        return null;
      }

      CellList<ChildNode> children = node.fC();
      if (children != null)
      {
        foreach (ChildNode child in children.c())
        {
          if (child.IsActive())
            continue;
          if (child.fl())
            continue;
          ColumnNode mismatch = FindGroupByMatch(child, groupBy, planner);
          if (mismatch != null)
            return mismatch;
        }

        return null;
      }

      return node;
    }

    ProviderMap<string, Provider> GetProviders()
    {
      // GetColumnGroups caches its result, so the two calls in FinalizeRows build the groups once.
      ProviderMap<string, Provider> providers = columns.GetColumnGroups();
      return providers;
    }

    /// <summary>
    /// Order matters: dependent sources are added first so the select list, the CJ() clause, table
    /// functions, GROUP BY and pivots can all bind to the full source list; ApplySort only sets
    /// offset and limit on the planner.
    /// </summary>
    protected override CellList<Expr> ComposeQuery(QueryPlannerBase planner, Node node)
    {
      CellList<Expr> final = base.ComposeQuery(planner, node);

      {
        AddDependents(final);
        ApplySelect(node, final);
        ApplyClause(node.CJ(), final, null, false,  null);
        ApplyTableFunctions(node, final, planner);
        ApplyGroupBy(node, final);
        ApplySort(node, planner);
        ApplyPivot(planner, final);
      }
      return final;
    }

    protected override void ResetState(CellList<PDW<QueryContext>> visitors)
    {
      base.ResetState(visitors);
      // Clears the columns gathered in a previous pass so they are not counted twice.
      columns.Clear();
    }

    protected override void FinalizeRows(int level, QueryPlannerBase planner)
    {
      // Merges into the columns of the translator returned by tr(), when that is non-null, before
      // validation and before handing the providers to the planner.
      MergeParentColumns(tr() == null ? null : ((QueryTranslator)tr()).columns, columns, level);
      ValidateGrouping(GetProviders(), planner);

      planner.SetProviders(GetProviders(), rewriteTableFunctions);
    }
    protected override Expr TranslateColumn(Node node)
    {
      Expr column = base.TranslateColumn(node);
      // Multi-part names from the node are turned into a chained expression after the base
      // translation.
      Expr resolved = ResolveQualifiedColumn(node, column);
      return resolved;
    }

    protected virtual void ApplySelectColumns(ExpressionList<ColumnExpression> items, CellList<Expr> sources)
    {
      foreach (ColumnExpression item in items)
      {
        // Each select item is translated with its own alias V() and no parent, expanded without
        // substitution, and its columns are bound to the sources.
        ChildNode node = TranslateExpression((SqlExpression)item, item.V(), null, null, false, sources);
        CellList<ResultColumn> found = this.ExpandSelectItems(node, null, null, false, sources);
        foreach (ResultColumn column in found)
          ExpandColumn(column, sources);
      }
    }

    /// <summary>
    /// These getters cast the node to NodeGroup (the last one reads Cv() directly); a node of
    /// another type throws InvalidCastException.
    /// </summary>
    protected virtual ExpressionList<SqlExpression> GetSourceExpressions(Node node)
    {
      ExpressionList<SqlExpression> items = ((NodeGroup)node).Cl();
      return items;
    }

    protected virtual ExpressionList<nBU> GetGroupExpressions(Node node)
    {
      ExpressionList<nBU> items = ((NodeGroup)node).CD();
      return items;
    }

    protected virtual ExpressionList<ColumnExpression> GetSelectItems(Node node)
    {
      ExpressionList<ColumnExpression> items = node.Cv();
      return items;
    }

    protected virtual void ApplyGroupByItems(Node node, CellList<Expr> sources)
    {
      NodeGroup group = (NodeGroup)node;
      // Passes grouping true and the select list, so fB() columns can be replaced by a select item
      // of the same name.
      ApplyClause(group.p(), sources, null, true, node.Cv());
    }

    protected virtual void ApplySortOptions(Node node, QueryPlannerBase planner)
    {
      NodeGroup group = ((NodeGroup)node);
      // Only offset (q()) and limit (N()) are taken here; ordering columns are bound elsewhere.
      planner.SetRowOffset(group.q());
      planner.SetRowLimit(group.N());
    }

    /// <summary>
    /// Requires exactly one source and walks its b() chain; each linked source c() is appended to
    /// sources before the link's N() clause is applied with that link as the chain, so each clause
    /// can bind to every source added so far.
    /// </summary>
    protected virtual void AddDependentColumns(CellList<Expr> sources)
    {
      Guard.j(sources.GB() == 1);
      Expr source = sources.Gr(0);
      UnaryExpr link = source.b();
      while (link != null)
      {
        source = link.c();
        sources.Add(source);
        ApplyClause(link.N(), sources, link, false, null);
        link = source.b();
      }
    }

    /// <summary>
    /// Starts at index 1, so the first source is never treated as a pivot. For each source that
    /// passes PBt.w, the columns its O() node depends on are detached from their PlK wrappers with
    /// fD(null), bound to the sources, and cached in the planner under O().
    /// </summary>
    protected virtual void ApplyPivotValues(QueryPlannerBase planner, CellList<Expr> sources)
    {
      for (int index = 1; index < sources.GB(); ++index)
      {
        Expr source = sources.Gr(index);
        if (!PBt.w(source))
          continue;

        CellList<PlK> dependencies = CollectSubqueryColumns(source.O(), sources);

        foreach (PlK dependency in dependencies.c())
        {
          ResultColumn column = dependency.d();
          dependency.fD(null);
          ExpandColumn(column, sources);
        }

        CachedNode cached = new CachedNode(dependencies);
        planner.CacheNode(source.O(), cached);
      }
    }

    /// <summary>
    /// Turns a multi-part name into a chain when the column has no b() link and there are at least
    /// two parts. The chain is built from the last part backwards, and only the innermost link
    /// carries the CJ() condition. For parts p0, p1, p2, p1 gets a link to p2 carrying the
    /// condition, and p0 gets a link to that copy of p1 with none; the copy of p0 is returned.
    /// </summary>
    protected virtual Expr ResolveMultiPartName(Node node, Expr column)
    {
      NodeGroup group = (NodeGroup)node;
      nxY condition = node.CJ();
      ExpressionList<Expr> parts = group.w();
      if ((column.b() == null) &&
          (parts.K() > 1))
      {
        Expr chained = parts.T(parts.K() - 1);
        int index = parts.K() - 2;
        while (index >= 0)
        {
          UnaryExpr link = new UnaryExpr(UnaryOp.T, chained, condition);
          Expr part = parts.T(index);
          part = new Expr(part.j(), part.q(), part.K(), part.w(), link, null,
            part.O(), null, part.g(), part.z());

          chained = part;
          condition = null;
          --index;
        }

        column = chained;
      }

      return column;
    }

    #region Inner Class

    /// <summary>
    /// Maintain all columns used in the referred table for a SELECT
    /// statement.  All rows are referred by their original numbers
    /// </summary>
    public sealed class ColumnMap : ProviderMap<string, QueryTranslator.ColumnMap.ColumnNodeSet>
    {
      /// <summary>
      /// Cache of GetColumnGroups; reset to null by RemoveColumn.
      /// </summary>
      ProviderMap<string, Provider> groups = null;

      /// <summary>
      /// Last ordinal handed out to a column added without one; advances in steps of 10000.
      /// </summary>
      int lastOrdinal = -1;

      /// <summary>
      /// Columns with fD(), fB() or fZ() sort last with int.MaxValue; a non-negative ordinal is
      /// kept; otherwise the next step is taken, so the first two such calls return 9999 and 19999.
      /// </summary>
      int ResolveOrdinal(int ordinal, ChildNode column)
      {
        if ((column != null) &&
            (column.fD() ||
             column.fB() ||
             column.fZ()))
        {
          return int.MaxValue;
        }

        if (ordinal >= 0)
          return ordinal;

        lastOrdinal += (10000);
        return lastOrdinal;
      }

      /// <summary>
      /// Key is table + "." + name, e.g. "t.id"; a null table gives ".id".
      /// </summary>
      private string MakeKey(string name, string table)
      {
        string key = (table + "." + name);
        return key;
      }

      public ColumnMap() : base(new PYO())
      {
      }

      /// <summary>
      /// Groups columns under the key from Dr() and DH(), creating the set on first use; the stored
      /// node is a copy made in ColumnNodeSet.AddNode.
      /// </summary>
      public void AddColumn(int scope, int ordinal, ResultColumn column)
      {
        string key = MakeKey(column.DH(), column.Dr());

        ColumnMap.ColumnNodeSet set;
        if (ContainsKey(key))
        {
          set = fB(key);
        }
        else
        {
          set = new QueryTranslator.ColumnMap.ColumnNodeSet();
          QJ(key, set);
        }

        set.AddNode(scope, ResolveOrdinal(ordinal, column), column);
      }

      /// <summary>
      /// Requires the column to carry its set through PA(); the key is dropped once its set is
      /// empty, and the cached groups are cleared so GetColumnGroups rebuilds them.
      /// </summary>
      public void RemoveColumn(ResultColumn column)
      {
        ColumnMap.ColumnNodeSet set = column.PA();
        string key = MakeKey(column.DH(), column.Dr());
        Guard.V(set != null, "Associated node is not assigned");

        set.GetNodes().Remove(column);
        if (set.GetNodes().GB() == 0)
        {
          Remove(key);
        }

        groups = null;
      }

      /// <summary>
      /// All columns that share one "table.name" key.
      /// </summary>
      public sealed class ColumnNodeSet
      {
        CellList<ResultColumn> nodes = new CellList<ResultColumn>();

        public ColumnNodeSet() { }

        /// <summary>
        /// Stores a copy made by QH with the given scope and this set, gives it the ordinal, and
        /// swaps the copy into the original's parent so the node tree refers to the stored copy.
        /// </summary>
        public void AddNode(int scope, int ordinal, ResultColumn column)
        {
          Guard.j(column != null);

          ColumnNode parent = column.fG();

          ResultColumn copy = column.QH(scope, this);
          copy.CS(ordinal);

          if (parent != null)
          {
            parent.uW(column, copy);
          }

          nodes.Add(copy);
        }

        /// <summary>
        /// Counts only columns whose fD() is false; true for two or more.
        /// </summary>
        public bool HasMultipleSources()
        {
          int count = 0;
          foreach (ResultColumn column in nodes)
          {
            if (!column.fD())
              ++count;
          }

          return count > 1;
        }

        public CellList<ResultColumn> GetNodes()
        {
          return nodes;
        }
      }

      /// <summary>
      /// Regroups every stored column by its source's d() text, in map iteration order; the result
      /// stays cached until RemoveColumn resets it.
      /// </summary>
      public ProviderMap<string, Provider> GetColumnGroups()
      {
        if (groups != null)
          return groups;

        ProviderMap<string, Provider> result =
          new ProviderMap<string, Provider>(new PYO());

        foreach (ColumnMap.ColumnNodeSet set in Values)
          foreach (ResultColumn column in set.GetNodes())
          {
            string table = column.Pu().d();

            Provider group;
            if (result.ContainsKey(table))
            {
              group = result.fB(table);
            }
            else
            {
              group = new QueryTranslator.ColumnGroup();
              result.QJ(table, group);
            }

            group.AddItem(column);
          }

        groups = result;
        return result;
      }
    }

    /// <summary>
    /// Fixed-value column that stands in for a star reference with the marker prefix; it reports
    /// itself inactive only while its statement is being built.
    /// </summary>
    internal sealed class ConstantColumn : PCU
    {
      bool building = false;

      public ConstantColumn(int ordinal, string name, Expr source) :
        base(new nms(new nmQ(nmH.bm, name)), null, name, name)
      {
        Ck(ordinal);
        ff(ordinal);
        fC(source);
      }

      /// <summary>
      /// Intentionally empty override: applying this column leaves the planner unchanged.
      /// </summary>
      public override void SkipApply(QueryPlannerBase planner)
      {
      }

      public override PsW BuildStatement(PHK statement)
      {
        // The finally block resets the flag even when building throws, so IsActive returns true
        // again afterwards.
        building = true;
        try
        {
          return base.BuildStatement(statement);
        }
        finally
        {
          building = false;
        }
      }

      public override bool IsActive()
      {
        return !building;
      }
      protected override PlJ CreateClone()
      {
        // The clone carries DX(), the name and the source.
        return new ConstantColumn(DX(), this.PQ(), Pu());
      }
    }

    /// <summary>
    /// Group of result columns for one source; AsNodeList returns the group itself, so changes
    /// through it affect the group.
    /// </summary>
    public sealed class ColumnGroup : CellList<ResultColumn>, Provider
    {
      int ordinal;
      public ColumnGroup() : base()
      {
        ordinal = -1;
      }

      public int GetOrdinal()
      {
        return ordinal;
      }

      public void SetOrdinal(int value)
      {
        ordinal = value;
      }

      public CellList<ResultColumn> AsNodeList()
      {
        return this;
      }

      public void AddItem(ResultColumn column)
      {
        this.Add(column);
      }
    }
    #endregion
  }
}
