/*
 * Resolves the column references of a query tree against its input tables. CollectSelf runs a
 * fixed sequence: it adds joined tables to the input list and binds their conditions, binds
 * grouping, condition, item and order lists, then handles generated-alias sources and
 * join-condition references. Each SqlExpr becomes a bound node tree through getExpressionSet, and
 * function calls are classified by two static name sets. Every row node found in those trees is
 * registered in the shared ColumnIndex, keyed by table and column, and subqueries are bound by
 * nested QueryBinder instances. ApplyVisitor then masks '*' entries in the columns of the binder
 * returned by Rf(), checks GROUP BY, ORDER BY and HAVING coverage, and passes the per-table index
 * and hasExtraOrderItems to the document context.
 */
using System;
using System.Collections.Generic;

namespace DataProviders
{
  /// <summary>
  /// query - notifier which does name resolution for columns and star
  /// </summary>
  internal class QueryBinder : TreeNode<ISession>
  {
    /// <summary>
    /// Set of aggregate funcions names.
    /// </summary>
    private static HashSet<string> aggregateFunctions;
    /// <summary>
    /// Analytical functions
    /// </summary>
    private static HashSet<string> windowFunctions;
    /// <summary>
    /// Factory handed to the subquery binders and subquery nodes created in getConditionSet and
    /// getExpressionSet.
    /// </summary>
    private IContextFactory contextFactory;

    /// <summary>
    /// Both sets hold upper-cased names, and lookups upper-case their argument, so matching ignores
    /// case. A name in both sets can be used as a plain aggregate or with OVER. A name only in
    /// windowFunctions is rejected without OVER in getColumnExpressionSet.
    /// </summary>
    static QueryBinder()
    {
      aggregateFunctions = new HashSet<string>();
      windowFunctions = new HashSet<string>();

      aggregateFunctions.Add(MGF.i.ToUpper());
      aggregateFunctions.Add(MGF.L.ToUpper());
      aggregateFunctions.Add(MGF.A.ToUpper());
      aggregateFunctions.Add(MGF.N.ToUpper());
      aggregateFunctions.Add(MGF.t.ToUpper());
      aggregateFunctions.Add(MGF.j.ToUpper());
      aggregateFunctions.Add(MGF.Y.ToUpper());
      aggregateFunctions.Add(MGF.H.ToUpper());
      aggregateFunctions.Add(MGF.x.ToUpper());
      aggregateFunctions.Add(MGF.M.ToUpper());
      aggregateFunctions.Add(MGF.d.ToUpper());
      aggregateFunctions.Add(MGF.B.ToUpper());
      // The pivot marker counts as an aggregate, so getColumnExpressionSet sends it down the
      // aggregate path, where its prefix selects MWY instead of MKj.
      aggregateFunctions.Add("_@@@PIVOT_AGGREGATION@@@_".ToUpper());

      windowFunctions.Add(MGF.Y.ToUpper());
      windowFunctions.Add(MGF.t.ToUpper());
      windowFunctions.Add(MGF.j.ToUpper());
      windowFunctions.Add(MGF.i.ToUpper());
      windowFunctions.Add(MGF.L.ToUpper());
      windowFunctions.Add(MGF.H.ToUpper());
      windowFunctions.Add(MGF.d.ToUpper());
      windowFunctions.Add(MGF.x.ToUpper());
      windowFunctions.Add(MGF.M.ToUpper());
      windowFunctions.Add(MGF.A.ToUpper());
      windowFunctions.Add(MGF.N.ToUpper());
      windowFunctions.Add(MGF.R.ToUpper());
      windowFunctions.Add(MGF.p.ToUpper());
      windowFunctions.Add(MGF.c.ToUpper());
      windowFunctions.Add(MGF.q.ToUpper());
      windowFunctions.Add(MGF.K.ToUpper());
      windowFunctions.Add(MGF.U.ToUpper());
    }

    /// <summary>
    /// Every row node bound by this instance is registered here. ClearChildren empties it,
    /// doTrackOrdinals removes duplicates from it, and ApplyVisitor reads it.
    /// </summary>
    private ColumnIndex columns = new ColumnIndex();

    /// <summary>
    /// Result of the last doTrackOrdinals call. It is true when order items could not be folded
    /// into the item list, and ApplyVisitor passes it on.
    /// </summary>
    private bool hasExtraOrderItems = false;

    /// <summary>
    /// The columns field initializer has already run when this body starts. contextFactory is still
    /// null while TryClear executes.
    /// </summary>
    internal QueryBinder(ISession session, IContextFactory factory, CommandParameters node, TreeNode<ISession> parent) : base(session, node, parent)
    {
      TryClear();
      contextFactory = factory;
    }

    /// <summary>
    /// Case-insensitive membership test against the aggregate set. A null name returns false
    /// instead of throwing.
    /// </summary>
    public static bool IsReservedFunction(string name)
    {
      return name != null && aggregateFunctions.Contains(name.ToUpper());
    }

    public static bool IsWindowFunction(string name)
    {
      return name != null && windowFunctions.Contains(name.ToUpper());
    }

    /// <summary>
    /// Exact name comparison through TextUtil.N against three literals. Streaming names get MEZ
    /// nodes in getColumnExpressionSet.
    /// </summary>
    public static bool IsStreamingFunction(string name)
    {
      return TextUtil.N(name, "TumblingWindow")
        || TextUtil.N(name, "HoppingWindow")
        || TextUtil.N(name, "_ROW_NUMBER_");
    }

    /// <summary>
    /// Requires both a join spec and a table name matching the literal, so a plain table with that
    /// name does not qualify.
    /// </summary>
    public static bool IsNativeQuery(Mid localNode)
    {
      return localNode.HasJoinSpec() && TextUtil.N(localNode.GetTableName(), "NativeQuery");
    }

    /// <summary>
    /// Always throws. The location suffix is added only when pNode is non-null and renders to
    /// non-null text.
    /// </summary>
    public static void ThrowAmbiguousColumn(string pColumnName, Mid pNode)
    {
      throw new Exception("Ambiguous column name '" + pColumnName + "' " + (pNode == null || pNode.Render() == null ? "" :
        " for '" + pNode.Render() + "'"));
    }

    /// <summary>
    /// Always throws. It follows tJ() links from the column up to the topmost node and puts that
    /// node's tI() text in the message.
    /// </summary>
    private static void doThrowStarAmbiguity(IRowNode column)
    {
      ITreeNode node = column == null ? null : column.tJ();
      if (node != null)
      {
        while (node.tJ() != null)
        {
          node = node.tJ();
        }
      }
      throw new Exception("* cannot be put into clause " + node.tI());
    }

    /// <summary>
    /// Always throws, keeping inner as the cause. A null column is reported as "..". Otherwise the
    /// message names the topmost node reached through tJ() links when the column has one.
    /// </summary>
    private static void doThrowColumnNotFound(IRowNode column, Exception inner)
    {
      string s = column == null ? ".." : column.Ez();
      ITreeNode p = column == null ? null : column.tJ();

      if (p != null)
      {
        while (p.tJ() != null)
        {
          p = p.tJ();
        }
        throw new Exception("Unknown column name '" + s + "'in " + p.tI(), inner);
      }
      else
      {
        throw new Exception("Unknown column name '" + s + "'", inner);
      }
    }

    /// <summary>
    /// Always throws. An empty szf means the offending node is the whole expression, so the message
    /// names it as a column or expression. Otherwise the enclosing expression text szf is quoted.
    /// </summary>
    private static void ThrowNotAggregateException(string name, string szf,
      string clauseName)
    {
      SqlStringBuilder szs = new SqlStringBuilder();
      if (szf.Length == 0)
      {
        szs.SL("Column or expression '").SL(name);
      }
      else
      {
        szs.SL("Expression '").SL(szf);
      }
      szs.SL("' is invalid in the ").SL(clauseName).SL(" clause"
        + " because it is not contained in either an aggregate function or the GROUP BY clause.");
      throw new Exception(szs.ToString());
    }

    /// <summary>
    /// Expands star(s) 
    /// </summary>
    private void doApplyMask(ColumnIndex pMain, ColumnIndex pMaskTree, int ordinal)
    {
      // With no binder from Rf() there is nothing to mask.
      if (pMain == null)
      {
        return;
      }
      // Copies every node out first because the loop below removes and adds entries in pMain, and
      // the index enumerates SortedDictionary values, which may not change during enumeration.
      ItemList<IRowNode> all = new ItemList<IRowNode>();
      foreach (NodeCollection bucket in pMain.Values)
      {
        using (TextEnumerator<IRowNode> it = bucket.GetNodes().GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            all.Add(it.Current);
          }
        }
      }

      // Each '*' entry is replaced by nodes from pMaskTree. Each other entry is linked through VS
      // to the mask nodes stored under its "table.column" text.
      using (TextEnumerator<IRowNode> items = all.GetItemEnumerator())
      {
        while (items.MoveNext())
        {
          IRowNode column = items.Current;
          string columnName = column.Ez();
          string tableName = column.Eq().GetTableName();
          if (columnName.Equals("*"))
          {
            // Replacement ordinals count up from the star's tE(). For example, tE() of 3 and three
            // mask buckets give ordinals 3, 4 and 5.
            int next = column.tE();
            foreach (NodeCollection mask in pMaskTree.Values)
            {
              // A bucket flagged by HasMultipleOpen cannot stand for one column, so the star is
              // reported as ambiguous.
              if (mask.HasMultipleOpen())
              {
                ThrowAmbiguousColumn(column.Ez(), column.Eq());
              }
              // RemoveColumn also drops the cached per-table index, so BuildSortedIndex rebuilds
              // it afterwards.
              pMain.RemoveColumn(column);
              using (TextEnumerator<IRowNode> it = mask.GetNodes().GetItemEnumerator())
              {
                while (it.MoveNext())
                {
                  IRowNode v = it.Current;
                  if (v.ty())
                  {
                    continue;
                  }
                  // Only the first node in the bucket without the ty() flag replaces the star, and
                  // the break stops at it.
                  pMain.AddColumn(v.RL(), next++, v);
                  break;
                }
              }
            }
            continue;
          }

          // Lookup key built from the owner's table name and the column name, joined by a dot.
          string toCheck = tableName + "." + columnName;
          if (pMaskTree.ContainsKey(toCheck))
          {
            NodeCollection v = pMaskTree.Vx(toCheck);
            if (v.HasMultipleOpen())
            {
              ThrowAmbiguousColumn(column.Ez(), column.Eq());
            }
            using (TextEnumerator<IRowNode> it = v.GetNodes().GetItemEnumerator())
            {
              while (it.MoveNext())
              {
                IRowNode v1 = it.Current;
                if (v1.ty())
                {
                  continue;
                }
                column.VS(v1);
              }
            }
          }
        }
      }

      // Nodes flagged ty() were skipped above. Here they are all added to pMain with ordinal -1,
      // so doCalculateOrdinal assigns their order.
      foreach (NodeCollection em2 in pMaskTree.Values)
      {
        using (TextEnumerator<IRowNode> it = em2.GetNodes().GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            IRowNode v2 = it.Current;
            if (!v2.ty())
            {
              continue;
            }
            pMain.AddColumn(v2.RL(), -1, v2);
          }
        }
      }
    }

    private void registerColumn(IRowNode column)
    {
      DebugAssert.AssertTrue(column.Eq() != null);
      // Ordinal -1 makes doCalculateOrdinal choose the value. Nodes flagged ty, tc or tk get
      // int.MaxValue, and others get the next step of 10000.
      columns.AddColumn(CountLinks(), -1, column);
    }

    /// <summary>
    /// Expands star at the column.
    /// </summary>
    protected void expandStar(IRowNode column, ItemList<Mid> exposedInputs)
    {
      // Callers pass either a node flagged to() or one whose Ez() name is not empty according to
      // TextUtil.K.
      DebugAssert.AssertTrue(column != null);
      DebugAssert.AssertTrue(column.to() || !TextUtil.K(column.Ez()));

      // A column already tied to a table through Eq() is registered as is. Only unqualified
      // columns are resolved here.
      Mid table = column.Eq();
      if (table == null)
      {
        string s = column.Ez();
        // doThrowColumnNotFound always throws, so GetItemAt(0) below is never reached with an
        // empty list.
        if (exposedInputs.CountItems() == 0)
        {
          doThrowColumnNotFound(column, null);
        }
        // An unqualified name over several inputs is resolved here unless tS() is set. With
        // exactly one input, or with tS() set, it binds to the first input.
        if (exposedInputs.CountItems() > 1 && !column.tS())
        {
          // A star over several inputs becomes one copy per table that FlattenExpression yields
          // for each input. Only the copies are registered, and the original is dropped.
          if (SqlFormatter.r(s, "*"))
          {
            using (TextEnumerator<Mid> inputs = exposedInputs.GetItemEnumerator())
            {
              while (inputs.MoveNext())
              {
                ItemList<Mid> sources = FlattenExpression(inputs.Current);
                using (TextEnumerator<Mid> it = sources.GetItemEnumerator())
                {
                  while (it.MoveNext())
                  {
                    IRowNode copy = column.Ry();
                    copy.VR(it.Current);
                    registerColumn(copy);
                  }
                }
              }
            }
            return;
          }
          else
          {
            // A non-star name over several inputs falls back to the payload's wx() table, and the
            // name is reported as ambiguous when that is null.
            table = GetPayload().wx();
            if (table == null)
            {
              ThrowAmbiguousColumn(s, (Mid)null);
            }
            column.VR(table);
          }
        }
        else
        {
          // For example, a single input t makes an unqualified column bind to t.
          table = exposedInputs.GetItemAt(0);
          column.VR(table);
        }
      }
      // Registration happens for every path except the star fan-out, which returns early.
      registerColumn(column);
    }

    /// <summary>
    /// Linked arguments are collected before the node itself. A node with no parent and no source
    /// is collected, a node with a source is collected and ends the walk, and a node with a parent
    /// is not collected while the walk moves on to the parent.
    /// </summary>
    private static void CollectUniqueTables(ItemList<Mid> lt, Mid pMa)
    {
      // Recursing into the argument chain first puts deeper linked tables ahead of this one in lt.
      if (pMa.HasArguments())
      {
        CollectUniqueTables(lt, pMa.GetArguments().h());
      }
      Mid rd = pMa.GetParent();
      QueryNode rs = pMa.GetSource();
      if (rd == null && rs == null)
      {
        lt.Add(pMa);
        return;
      }
      else
      {
        if (rd != null)
        {
          pMa = rd;
        }
        else if (rs != null)
        {
          lt.Add(pMa);
          return;
        }
      }
      CollectUniqueTables(lt, pMa);
    }

    /// <summary>
    /// A node with a parent contributes the tables collected from that parent. Otherwise the node
    /// itself is used. Each table along its GetWindow() chain is then appended in chain order.
    /// </summary>
    public static ItemList<Mid> FlattenExpression(Mid pMa)
    {
      ItemList<Mid> pSv = new ItemList<Mid>();
      if (pMa.GetParent() != null)
      {
        CollectUniqueTables(pSv, pMa.GetParent());
      }
      else
      {
        pSv.Add(pMa);
      }

      TableSource aD = pMa.GetWindow();
      while (aD != null)
      {
        pSv.Add(aD.Y());
        aD = aD.F();
      }
      return pSv;
    }

    /// <summary>
    /// Builds the bound node for a function call or a column reference. It returns early for the
    /// projection shortcuts and the constant column case.
    /// </summary>
    private IBranchNode getColumnExpressionSet(ExprNode expression, ITreeNode parent, bool inJoin,
      ItemList<Mid> inputTables)
    {
      if (expression is FuncCall)
      {
        FuncCall func = (FuncCall)expression;
        IBranchNode node = null;
        string name = func.r();

        if (name != null)
        {
          // The name sets and marker comparisons below rely on this upper-cased name.
          name = name.ToUpper();
        }

        bool detached = false;

        if (IsReservedFunction(name) || IsWindowFunction(name))
        {
          // A reserved or window call whose parent is flagged tp() is rejected as a nested
          // aggregate.
          if (parent != null && parent.tp())
          {
            throw new Exception("Cannot perform an aggregate function"
                + " on an expression containing an aggregate");
          }
          xZq window = func.j();
          // An OVER clause is allowed only for names in the window set, only when the parent is
          // null or is flagged tk() without tc, tp or tL, and only without a frame.
          if (window != null)
          {
            if (!IsWindowFunction(name))
            {
              throw new Exception("Window function '" + name + "' is not supported.");
            }
            if (parent != null && (!parent.tk() || parent.tc()
              || parent.tp() || parent.tL()))
            {
              throw new Exception(
                "Function with the OVER window is valid only in the SELECT list or in the ORDER BY clause.");
            }
            if (window.e() != null)
            {
              throw new Exception("Frame in the OVER window is not supported.");
            }
            node = new MWd(func, parent);
          }
          else if (IsWindowFunction(name) && !IsReservedFunction(name))
          {
            throw new Exception("Window function '" + name +
              "' requires OVER clause.");
          }
          else
          {
            // The pivot marker is the only aggregate name mapped to MWY.
            node = name.StartsWith("_@@@PIVOT_AGGREGATION@@@_") ? (IBranchNode)new MWY(func,
              parent) : new MKj(func, parent);
          }
        }
        else if (TextUtil.N(name, "_@@@UNPIVOT@@@_"))
        {
          node = new MEK(func, parent, inputTables);
        }
        else if (TextUtil.N(name, "_@@@PIVOT@@@_"))
        {
          node = new MWL(func, parent, inputTables);
        }
        else if (TextUtil.N(name, "DISTINCT"))
        {
          node = new MGV(func, parent);
        }
        else if (TextUtil.N(name, MKs.d))
        {
          node = new MKs(name, parent, GetPayload());
        }
        else if (TextUtil.N(name, CrossApplyQuery.TableValueMarker))
        {
          node = new CrossApplyQuery(name, parent, GetPayload());
        }
        else
        {
          // Any other name is checked against a connection from the payload's context pool for the
          // current scope.
          DataContext context = GetPayload().ww();
          IConnectionPool pool = context.Lk(GetScope());
          IConnection connection = pool.Acquire(func);
          DebugAssert.AssertTrue(connection != null);

          bool isUdtf = false;
          // With an open connection, the arguments are bound without a parent only to collect the
          // table aliases they reference. Those trees are not attached to the result.
          if (connection != null && connection.IsOpenConn())
          {
            TypeMap<string, Mid> aliases = new TypeMap<string, Mid>();
            using (ExprEnumerator<SqlExpr> args = func.X().Y())
            {
              while (args.MoveNext())
              {
                IBranchNode argument = getExpressionSet(args.Current, ((ExprNode)func).j(), null, null, inJoin, inputTables);
                doCollectNestedAlias((ITreeNode)argument, aliases);
              }
            }
            // When aliases.F() is 1, the whole call becomes a projection over that single table,
            // and its arguments are not bound again.
            if (aliases.F() == 1)
            {
              Mid source = null;
              foreach (Mid alias in aliases.v())
              {
                source = alias;
                break;
              }
              return new ProjectionNode(func, parent, source);
            }
            // When aliases.F() is 0 and there is exactly one input table, the call becomes a
            // projection over that table.
            if (aliases.F() == 0 && inputTables.CountItems() == 1)
            {
              return new ProjectionNode(func, parent, inputTables.GetItemAt(0));
            }
            IConnection named = null;
            // A failing named lookup is swallowed and leaves named null, which leads to the
            // unsupported-function exception below.
            try
            {
              named = pool.AcquireNamed(name, 1, null);
            }
            catch (Exception)
            {
            }
            int paramCount = func.X().j();
            // The call is accepted only when paramCount lies between GetPoolSize() and GetState()
            // inclusive. For example, bounds 1 and 3 accept two arguments and reject four.
            if (named == null || named.GetPoolSize() > paramCount ||
              named.GetState() < paramCount)
            {
              throw new Exception("Statement clause with"
                + " server-side function is not supported: " + ColumnNamer.Y().s(func));
            }
            isUdtf = true;
          }
          else if (IsStreamingFunction(name))
          {
            node = MEZ.v(func, parent);
            func = ((MEZ)node).v();
          }

          // Even without an accepted server-side match, the call is treated the same way when its
          // parent is an MKs or carries any of the tp, ty, tc, tk or tu flags.
          if (!isUdtf)
          {
            isUdtf = parent != null && (parent is MKs
              || parent.tp() || parent.ty() || parent.tc()
              || parent.tk() || parent.tu());
          }

          if (isUdtf)
          {
            if (IsStreamingFunction(name))
            {
              node = MEZ.v(func, parent);
              func = ((MEZ)node).v();
            }
            else
            {
              IInvoker invoker = sR.q.dn(func);
              ResolveContext resolveContext = context.LR();
              node = new MWA(func, invoker, name, parent, resolveContext);
            }
          }
          else
          {
            // Otherwise the call becomes an MKW node. detached makes its arguments bind with no
            // parent.
            node = new MKW(name, parent);
            detached = true;
          }
        }

        // Arguments are bound in order and attached to the node through dc. Detached calls pass a
        // null parent to the argument trees.
        using (ExprEnumerator<SqlExpr> args = func.X().Y())
        {
          while (args.MoveNext())
          {
            IBranchNode argument = getExpressionSet(args.Current, ((ExprNode)func).j(), detached ? null : node, null, inJoin, inputTables);
            node.dc(null, argument);
          }
        }
        // A windowed call binds its OVER item and order lists through doAssignAliases, but only
        // when the node can hold them.
        if (func.j() != null && node is ISearchTarget)
        {
          doAssignAliases(func.j(), (ISearchTarget)node, inputTables);
        }
        return node;
      }
      else
      {
        // Wrapper expressions are unwrapped and bound recursively, using the wrapper's j() as the
        // alias.
        SqlExpr inner = expression.Mg();
        if (inner != null)
        {
          return getExpressionSet(inner, expression.j(), parent, null, inJoin, inputTables);
        }
        else if (expression is ColumnRef)
        {
          // Pseudo-columns whose table schema name starts with the fixed prefix become constant
          // columns with ordinal 0. Every other column reference becomes a ProjectionBase tied to
          // its Mw() table.
          if (expression is PseudoColumnNode && expression.Mw() != null
            && expression.Mw().GetSchemaName() != null
            && expression.Mw().GetSchemaName().StartsWith("mq1234567890"))
          {
            return new ConstantColumnNode(0, expression.r(), expression.Mw());
          }
          else
          {
            return new ProjectionBase(expression, parent, expression.Mw());
          }
        }
        else
        {
          throw new Exception("Not supported clause: " + expression.r());
        }
      }
    }

    /// <summary>
    /// Merges the OVER item list a with its order list m and binds both under node. The result is
    /// stored in hasExtraOrderItems.
    /// </summary>
    private void doAssignAliases(xZq statement,
      ISearchTarget node, ItemList<Mid> input)
    {
      ExprList<SqlExpr> a = statement.F();
      ExprList<OrderItem> m = statement.P();

      // When node.bc() is false and the order list repeats the item list pairwise, the order list
      // is dropped. This requires an s() value of xWW.None on every order item, ExprNode on both
      // sides, and equal r() and T() text.
      if (!node.bc())
      {
        if (m != null && m.j() > 0)
        {
          if (a != null && a.j() == m.j())
          {
            bool c = true;
            for (int i = 0; i < m.j(); i++)
            {
              OrderItem e = m.P(i);
              if (e.s() != xWW.None)
              {
                c = false;
                break;
              }

              SqlExpr v1 = a.P(i);
              SqlExpr v2 = e.C();
              if (!(v1 is ExprNode) || !(v2 is ExprNode))
              {
                c = false;
                break;
              }
              ExprNode xf1 = (ExprNode)v1;
              ExprNode xf2 = (ExprNode)v2;
              if (!TextUtil.N(xf1.r(), xf2.r()))
              {
                c = false;
                break;
              }
              if (!TextUtil.N(xf1.T(), xf2.T()))
              {
                c = false;
                break;
              }
            }

            // For example, items (x, y) ordered by (x, y) with xWW.None on both order entries
            // leave only the item list.
            if (c)
            {
              m = null;
            }
          }
        }
      }

      if (m != null && m.j() > 0 && a != null)
      {
        // Inserting each item at position 0 while walking backwards keeps the item order. For
        // items (p, q) and order (r), the order list becomes (p, q, r).
        for (int i = a.j() - 1; i >= 0; i--)
        {
          SqlExpr v = a.P(i);
          m.W(0, new OrderItem(v, xWW.None, true, true));
        }
      }
      // Passing true as detached makes the result true whenever either list has entries.
      hasExtraOrderItems = doTrackOrdinals(a, m, input, null, node, true);
    }

    /// <summary>
    /// Depth-first walk through tn() children. It records the table of every IRowNode under its
    /// upper-cased schema name, skipping names equal to GroupNode.o.
    /// </summary>
    private void doCollectNestedAlias(ITreeNode node, TypeMap<string, Mid> aliases)
    {
      if (node.tn() != null)
      {
        using (TextEnumerator<IBranchNode> it = node.tn().GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            ITreeNode child = it.Current;
            doCollectNestedAlias(child, aliases);
          }
        }
      }
      if (node is IRowNode)
      {
        Mid v = ((IRowNode)node).Eq();
        if (v != null)
        {
          string ak = v.GetSchemaName();
          if (ak != null && !SqlFormatter.r(ak, GroupNode.o))
          {
            aliases.e(ak.ToUpper(), v);
          }
        }
      }
    }

    /// <summary>
    /// Builds condition nodes. Both sides of a binary condition, the CASE parts and the
    /// parenthesised content are bound as children of the new node.
    /// </summary>
    private IBranchNode getConditionSet(ValueExpr ab, string alias, ITreeNode parent,
      JoinNode useFrom, bool inJoin, ItemList<Mid> input)
    {
      if (ab is CaseExpr)
      {
        MUL pz = new MUL((CaseExpr)ab, parent, useFrom,
          inJoin);
        pz.i(getExpressionSet(((CaseExpr)ab).j(), null, pz, null,
          inJoin, input));
        pz.Y(getExpressionSet(((CaseExpr)ab).Q(), null, pz, null,
          inJoin, input));
        return pz;
      }
      else if (ab is BinaryExpr)
      {
        MUq tg = new MUq((BinaryExpr)ab, parent, useFrom,
          inJoin);
        SqlExpr left = ((BinaryExpr)ab).VJ();
        SqlExpr right = ((BinaryExpr)ab).Vn();
        // A missing side is replaced by the boolean literal true. If both sides are null,
        // getExpressionSet substitutes its default literal for each.
        if (left == null && right != null)
        {
          left = new Literal(LiteralType.Boolean, "true");
        }
        if (right == null && left != null)
        {
          right = new Literal(LiteralType.Boolean, "true");
        }
        IBranchNode im = getExpressionSet(left, null, tg, null, inJoin, input);
        IBranchNode rt = getExpressionSet(right, null, tg, null, inJoin, input);
        ((MKR)tg).i(im);
        tg.Y(rt);
        return tg;
      }
      else if (ab is ParenExpr)
      {
        MVK rj = new MVK((ParenExpr)ab, parent, useFrom, inJoin);
        rj.dc(null, getExpressionSet(((ParenExpr)ab).r(), null, rj,
          useFrom, inJoin, input));
        return rj;
      }
      else if (ab is UnionNode)
      {
        // A set-operation subquery is bound by a nested binder, and the outer input columns it
        // references are collected through getSubsetTables.
        QueryNode query = ((UnionNode)ab).O();
        ItemList<MUN> pu = getSubsetTables(query, input);
        ScopeLink iv = new ScopeLink(query);
        Mod uw = new Mod(pu, iv, alias, parent, inJoin,
          contextFactory, GetPayload());
        return uw;
      }
      else
      {
        throw new Exception("Expression is not supported by condition clause: " +
          ab.ToString());
      }
    }

    /// <summary>
    /// Binds the subquery pS with its own QueryBinder, then returns the rows of each outer input
    /// table that the subquery does not redeclare.
    /// </summary>
    private ItemList<MUN> getSubsetTables(QueryNode pS, ItemList<Mid> input)
    {
      // The nested binder is created with a null parent. The MUx context it fills is queried by
      // schema name below.
      QueryBinder binder = new QueryBinder(GetPayload(), contextFactory, pS, null);
      IDocumentContext zp = new MUx(GetPayload());
      binder.Accept(zp);
      TypeMap<string, Mid> rv = new TypeMap<string, Mid>();

      // Records every table in the subquery's own join chain under its lower-cased schema name.
      // Tables without a name are skipped.
      Mid rf = pS.Ma();
      while (rf != null)
      {
        String sa = rf.GetSchemaName();
        if (!TextUtil.K(sa))
        {
          rv.e(rf.GetSchemaName().ToLower(), rf);
        }
        JoinNode rt = rf.GetArguments();
        rf = rt == null ? null : rt.h();
      }
      ItemList<MUN> tg = new ItemList<MUN>();
      using (TextEnumerator<Mid> it = input.GetItemEnumerator())
      {
        while (it.MoveNext())
        {
          Mid je = it.Current;
          String na = je.GetSchemaName();
          if (!TextUtil.K(na))
          {
            na = na.ToLower();
          }
          // An outer table is skipped when the subquery has a table with the same alias and the
          // same table name. A matching alias over a different table still counts as an outer
          // reference.
          if (rv.ContainsKey(na))
          {
            Mid mh = rv.B(na);
            if (TextUtil.N(je.GetTableName(), mh.GetTableName()))
            {
              continue;
            }
          }
          // Each row the nested context returns for the outer table's schema name is wrapped in an
          // MUN.
          ItemList<IRowNode> vw = zp.Vy(je.GetSchemaName());
          using (TextEnumerator<IRowNode> rows = vw.GetItemEnumerator())
          {
            while (rows.MoveNext())
            {
              tg.Add(new MUN(rows.Current));
            }
          }
        }
      }
      return tg;
    }

    /// <summary>
    /// Central dispatcher from SqlExpr kinds to node builders. The order of the type tests decides
    /// which builder handles a type that matches several.
    /// </summary>
    private IBranchNode getExpressionSet(SqlExpr ab, string alias, ITreeNode parent,
      JoinNode useFrom, bool inJoin, ItemList<Mid> input)
    {
      // A missing expression is bound as the default literal from LiteralFactory.W().
      if (ab == null)
      {
        ab = new Literal(LiteralFactory.W());
      }
      if (ab is ExprNode)
      {
        return getColumnExpressionSet((ExprNode)ab, parent, inJoin, input);
      }
      if (ab is ValueExpr)
      {
        return getConditionSet((ValueExpr)ab, alias, parent, useFrom, inJoin, input);
      }
      // The h() text is bound as a string literal.
      if (ab is xEV)
      {
        Literal ls = new Literal(LiteralType.String, ((xEV)ab).h());
        return new MoM(ls, parent, alias);
      }
      if (ab is Literal)
      {
        return new MoM((Literal)ab, parent, alias);
      }
      if (ab is BinaryExpression)
      {
        return getBinarySet((BinaryExpression)ab, parent, inJoin, input);
      }
      // Only QueryScope and Mix subqueries are handled. Other scopes fall through to the final
      // exception.
      if (ab is ScopeLink)
      {
        QueryNode tH = ((ScopeLink)ab).GetScope();
        if (tH is QueryScope || tH is Mix)
        {
          // A subquery directly under an MUq whose r() is true is bound as MFp when its scope
          // lists one column. Otherwise it is bound as MFc, which is given the column count.
          bool isOverflowForSubqueryInParenthesis = parent != null
            && parent is MUq
            && ((MUq)parent).r();
          if (isOverflowForSubqueryInParenthesis)
          {
            int sl = tH.Mu().j();
            return sl == 1 ? (IBranchNode)new MFp((ScopeLink)ab,
              alias, parent, inJoin, contextFactory, GetPayload())
              : new MFc((ScopeLink)ab, alias, parent, inJoin,
              contextFactory, GetPayload(), sl);
          }
          else
          {
            // Other subqueries become BoundGroup when they reference no outer rows, or MoL with
            // the referenced rows otherwise.
            ItemList<MUN> tg = getSubsetTables(tH, input);
            if (tg == null || tg.CountItems() == 0)
            {
              return new BoundGroup((ScopeLink)ab, alias, parent, inJoin, contextFactory,
                GetPayload());
            }
            bool isJoin = parent == null ? false : true;
            MoL @is = new MoL(isJoin, tg, (ScopeLink)ab, alias,
              parent, inJoin, contextFactory, GetPayload());
            return @is;
          }
        }
      }
      if (ab is ArrayNode)
      {
        return getArraySet((ArrayNode)ab, alias, parent, useFrom, inJoin, input);
      }
      throw new Exception("Expression is not supported: " + ab.ToString());
    }

    /// <summary>
    /// Binds each array element as a child of one MFq, keeping element order.
    /// </summary>
    private IBranchNode getArraySet(ArrayNode pAw, string alias, ITreeNode parent,
      JoinNode useFrom, bool inJoin, ItemList<Mid> input)
    {
      SqlExpr[] ik = pAw.X();
      MFq tE = new MFq(parent);
      foreach (SqlExpr hJ in ik)
      {
        tE.dc(null,
          getExpressionSet(hJ, alias, tE, useFrom, inJoin, input));
      }
      return tE;
    }

    /// <summary>
    /// Rewrites the binary expression as an EXPR function call, with its N() text as a string
    /// literal followed by its h() and j() operands, and binds that call.
    /// </summary>
    private IBranchNode getBinarySet(BinaryExpression jn, ITreeNode parent, bool inJoin, ItemList<Mid> input)
    {
      ExprList<SqlExpr> kh = new ExprList<SqlExpr>();

      kh.Add(new Literal(LiteralType.String, jn.N()));
      kh.Add(jn.h());
      kh.Add(jn.j());
      return getColumnExpressionSet(new FuncCall("EXPR", kh),
        parent, inJoin, input);
    }

    /// <summary>
    /// Collects the row nodes of a bound tree, children before the node itself. When selectColumns
    /// is given, a row that refers to an item of that list by position or name is replaced in its
    /// owner by a new binding of that item.
    /// </summary>
    protected ItemList<IRowNode> BindOrderItems(ITreeNode node, ExprList<ExprNode> selectColumns, JoinNode join, bool inJoin, ItemList<Mid> input)
    {
      ItemList<IRowNode> result = new ItemList<IRowNode>();
      if (node == null)
      {
        return result;
      }
      ItemList<IBranchNode> children = node.tn();
      if (children != null)
      {
        // The children are copied to an array because replacement through dc changes the child
        // list during the walk.
        IBranchNode[] childArray = children.ToTypedArray(typeof(IBranchNode));
        foreach (IBranchNode child in childArray)
        {
          result.AddRange(BindOrderItems(child, selectColumns, join, inJoin, input));
        }
      }
      // Mod nodes, which are subquery conditions, are never collected or replaced themselves.
      if (node is IRowNode && !(node is Mod))
      {
        IRowNode row = (IRowNode)node;
        int position = -1;
        if (selectColumns != null && row.tk())
        {
          if (row.to())
          {
            ITreeNode owner = row.tJ();
            // A position counts only for a numeric literal directly below the root. For example,
            // "2" against three items gives index 1, while "0" or "4" throws.
            if (owner != null && owner.tJ() == null)
            {
              SqlExpr expression = row.RI();
              if (expression != null && expression.ME())
              {
                LiteralFactory literal = expression.MR();
                if (literal != null && literal.T() == LiteralType.Number)
                {
                  position = literal.v(-1);
                }
              }
            }
            if (position >= 0)
            {
              if (position == 0 || position > selectColumns.j())
              {
                throw new Exception("The ORDER BY position number " + position + " is out of range of the number of items in the select list.");
              }
              else
              {
                position--;
              }
            }
          }
        }
        // Rows flagged tk, tc or tL without a position are matched by name against the list.
        if (position < 0 && (row.tk() || row.tc() || row.tL()))
        {
          position = findSelectOrdinal(row, selectColumns);
        }

        if (position >= 0)
        {
          ExprNode selected = selectColumns.P(position);
          ITreeNode owner = node.tJ();
          IBranchNode replacement = getExpressionSet(selected, selected.j(), owner, join, inJoin, input);
          if (owner != null)
          {
            owner.dc(row, replacement);
          }
          // The replacement is walked again without a list, so substituted items are not replaced
          // a second time. The rows already gathered from children are discarded.
          return BindOrderItems(replacement, (ExprList<ExprNode>)null, join, inJoin, input);
        }
        result.Add(row);
      }
      return result;
    }

    /// <summary>
    /// Runs TransformExpression on the slot table from ResolveSlot.
    /// </summary>
    private Mid transformSource(CommandParameters pR, Mid pma)
    {
      Mid ls = TransformExpression(pR, pma);
      return ls;
    }

    /// <summary>
    /// Binds the item and order lists of the current scope and keeps whether extra order items
    /// remain.
    /// </summary>
    private void expandStar(CommandParameters pR, ItemList<Mid> input)
    {
      hasExtraOrderItems = doTrackOrdinals(getList(pR), getOrderItems(pR), input, getSelectColumns(pR), null, hasExtraOrderItems);
    }

    /// <summary>
    /// Provides the item list used by doTrackOrdinals.
    /// </summary>
    private ExprList<SqlExpr> getList(CommandParameters pR)
    {
      ExprList<SqlExpr> pA = GetValues(pR);
      return pA;
    }

    /// <summary>
    /// Provides the order list used by doTrackOrdinals.
    /// </summary>
    private ExprList<OrderItem> getOrderItems(CommandParameters pR)
    {
      ExprList<OrderItem> ws = GetRows(pR);
      return ws;
    }

    /// <summary>
    /// Provides the list that positions and names in BindOrderItems refer to.
    /// </summary>
    private ExprList<ExprNode> getSelectColumns(CommandParameters pR)
    {
      ExprList<ExprNode> px = GetSources(pR);
      return px;
    }

    private void expandBottomUp(CommandParameters pR, ItemList<Mid> input)
    {
      BindValues(pR, input);
    }

    private void copyMetadata(CommandParameters pR, IDocumentContext outputColumnsDisplay)
    {
      CopyRowMetadata(pR, outputColumnsDisplay);
    }

    /// <summary>
    /// Join conditions are bound only when the base step produced an input table.
    /// </summary>
    private void updateOrdinals(ItemList<Mid> pM)
    {
      if (pM.CountItems() > 0)
      {
        BindAdditionalItems(pM);
      }
    }

    private void expandMenuBottomUp(IDocumentContext cw, ItemList<Mid> pFx)
    {
      BindWindows(cw, pFx);
    }

    /// <summary>
    /// Hands the bound join-condition nodes to the context. The list may be null when no table has
    /// a parent.
    /// </summary>
    private void ensureDisplayOrdinals(IDocumentContext cw, ItemList<Mid> input)
    {
      ItemList<IElementNode> gj = CollectWindowRefs(input, null);
      cw.VV(gj);
    }

    private void bindGroupBy(CommandParameters pR, ItemList<Mid> input)
    {
      BindGroupByItems(pR.Mu(), input);
    }

    /// <summary>
    /// Returns the index of the list item whose j() name matches the column's tM(), or -1. A
    /// table-qualified reference returns immediately on an item whose source alias is equal, and
    /// skips items with a different non-empty alias.
    /// </summary>
    private int findSelectOrdinal(IRowNode column, ExprList<ExprNode> selectColumns)
    {
      if (selectColumns == null)
      {
        return -1;
      }
      string columnName = column.tM();
      Mid table = column.Eq();
      string tableAlias = table == null ? null : table.GetSchemaName();
      int index = -1;
      int found = -1;
      using (ExprEnumerator<ExprNode> it = selectColumns.Y())
      {
        while (it.MoveNext())
        {
          ExprNode selected = it.Current;
          index++;
          if (!TextUtil.N(columnName, selected.j()))
          {
            continue;
          }
          if (tableAlias != null)
          {
            Mid source = selected.Mw();
            if (source != null)
            {
              string sourceAlias = source.GetSchemaName();
              if (!TextUtil.K(sourceAlias))
              {
                if (TextUtil.N(sourceAlias, tableAlias))
                {
                  return index;
                }
                continue;
              }
            }
          }
          // A second unqualified match is ambiguous. For example, two items both named k with an
          // unqualified k reference throw on the second one.
          if (found >= 0)
          {
            ThrowAmbiguousColumn(columnName, table);
          }
          found = index;
        }
      }
      return found;
    }

    /// <summary>
    /// Binds the item and order lists under Moj nodes and registers their rows. When no target is
    /// given, it removes each order entry that equals an item. It returns true when order entries
    /// remain separate, or when detached was true.
    /// </summary>
    private bool doTrackOrdinals(ExprList<SqlExpr> items, ExprList<OrderItem> orderItems, ItemList<Mid> input,
      ExprList<ExprNode> selectColumns, ISearchTarget target, bool detached)
    {
      // With both lists empty, nothing is bound and the result is false regardless of detached.
      if (!((items != null && items.j() != 0) || (orderItems != null && orderItems.j() != 0)))
      {
        return false;
      }
      ItemList<IRowNode> orderRows = null;
      Moj orderNode = null;
      TypeMap<ITreeNode, OrderItem> orderMap = null;
      // Every order entry is mapped to its bound tree in orderMap, which is passed to orderNode.
      bool result = detached;
      if (orderItems != null && orderItems.j() > 0)
      {
        orderMap = new TypeMap<ITreeNode, OrderItem>();
        orderNode = new Moj(null, orderItems, target);
        orderNode.e(orderMap);
        using (ExprEnumerator<OrderItem> it = orderItems.Y())
        {
          while (it.MoveNext())
          {
            OrderItem item = it.Current;
            IBranchNode child = getExpressionSet(item.C(), null, orderNode, null, false, input);
            orderNode.dc(null, child);
            orderMap.e((ITreeNode)child, item);
          }
        }
        // The first pass substitutes position and name references to the item list and registers
        // the rows. The second pass collects the rows that now hang under orderNode.
        orderRows = BindOrderItems(orderNode, selectColumns, (JoinNode)null, false, input);
        using (TextEnumerator<IRowNode> it = orderRows.GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            expandStar(it.Current, input);
          }
        }
        orderRows = BindOrderItems(orderNode, (ExprList<ExprNode>)null, (JoinNode)null, false, input);
        using (TextEnumerator<IRowNode> it = orderRows.GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            IRowNode row = it.Current;
            // Any resulting row flagged tp or tu forces a true result.
            if (row.tp() || row.tu())
            {
              result = true;
              break;
            }
          }
        }
      }
      ItemList<IRowNode> selectRows = null;
      Moj selectNode = null;
      if (items != null && items.j() > 0)
      {
        // The item Moj receives the order list only when the order entries are not already kept
        // separate.
        selectNode = new Moj(items, result ? null : orderItems, target);
        using (ExprEnumerator<SqlExpr> it = items.Y())
        {
          while (it.MoveNext())
          {
            IBranchNode child = getExpressionSet(it.Current, null, selectNode, null, false, input);
            selectNode.dc(null, child);
          }
        }
        selectRows = BindOrderItems(selectNode, selectColumns, (JoinNode)null, false, input);
        using (TextEnumerator<IRowNode> it = selectRows.GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            expandStar(it.Current, input);
          }
        }
        selectRows = BindOrderItems(selectNode, (ExprList<ExprNode>)null, (JoinNode)null, false, input);
      }
      // Folding applies only without a target and only when both lists produced rows and nothing
      // has forced a true result.
      if (target == null && !result && orderRows != null && selectRows != null)
      {
        ItemList<IBranchNode> orderChildren = orderNode.tn();
        ItemList<IBranchNode> selectChildren = selectNode.tn();
        // Walks the order entries from last to first. An equal item is passed to selectNode.v, and
        // the order entry's registered columns and tree are removed so no column stays registered
        // twice.
        for (int i = orderChildren.CountItems() - 1; i >= 0; i--)
        {
          IBranchNode orderChild = orderChildren.GetItemAt(i);
          bool matched = false;
          for (int j = 0; j < selectChildren.CountItems(); j++)
          {
            IBranchNode selectChild = selectChildren.GetItemAt(j);
            if (orderChild.da(selectChild, GetPayload()))
            {
              selectNode.v(selectChild);
              using (TextEnumerator<IRowNode> it = BindOrderItems(orderChild, (ExprList<ExprNode>)null, (JoinNode)null, false, input).GetItemEnumerator())
              {
                while (it.MoveNext())
                {
                  columns.RemoveColumn(it.Current);
                }
              }
              orderNode.B(orderChild);
              matched = true;
              break;
            }
          }
          // The first order entry without an equal item stops folding and makes the result true.
          if (!matched)
          {
            result = true;
            break;
          }
        }
      }
      // With a target, both Moj trees are attached to it as children.
      if (target != null)
      {
        if (selectNode != null)
        {
          target.dc(null, selectNode);
        }
        if (orderNode != null)
        {
          target.dc(null, orderNode);
        }
      }
      return result;
    }

    /// <summary>
    /// Binds a condition tree with no parent and registers each row found in it. A null condition
    /// does nothing.
    /// </summary>
    private void bindConditionColumns(ValueExpr condition, ItemList<Mid> input, JoinNode join, bool inJoin,
      ExprList<ExprNode> selectColumns)
    {
      if (condition == null)
      {
        return;
      }
      ITreeNode node = getExpressionSet(condition, null, null, join, inJoin, input);
      ItemList<IRowNode> rows = BindOrderItems(node, selectColumns, join, inJoin, input);
      using (TextEnumerator<IRowNode> it = rows.GetItemEnumerator())
      {
        while (it.MoveNext())
        {
          expandStar(it.Current, input);
        }
      }
    }

    /// <summary>
    /// Checks the registered columns of every table and throws on the first violation. Stars
    /// flagged ty or tc are rejected, and so is a tp star whose root is tp and not tx(). A tc
    /// column flagged tp is also rejected. Uncovered ORDER BY and HAVING expressions fail as well.
    /// </summary>
    private static void validateAggregates(OrderedSetBase<string, IPageSource> byTable, ISession session)
    {
      bool hasAggregate = false;
      HashSet<IBranchNode> groupBy = new HashSet<IBranchNode>();
      HashSet<IBranchNode> orderBy = new HashSet<IBranchNode>();
      HashSet<IBranchNode> having = new HashSet<IBranchNode>();
      foreach (IPageSource bucket in byTable.Values)
      {
        using (TextEnumerator<IRowNode> it = bucket.AsList().GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            IRowNode column = it.Current;
            if (column.tp())
            {
              hasAggregate = true;
            }
            if (TextUtil.N(column.Ez(), "*"))
            {
              if (column.ty() || column.tc())
              {
                doThrowStarAmbiguity(column);
              }
              // A star flagged tp is rejected only when the topmost tJ() node of its tree is
              // itself tp and its tx() is false.
              if (column.tp())
              {
                ITreeNode root = column;
                while (root.tJ() != null)
                {
                  root = root.tJ();
                }
                if (root.tp() && !((ILeafNode)root).tx())
                {
                  doThrowStarAmbiguity(column);
                }
              }
            }
            // tc columns go to the GROUP BY keys, tk columns to ORDER BY, and unflagged tL columns
            // to HAVING, each unless flagged tu. Each entry stores the ancestor directly below the
            // root.
            if (column.tc())
            {
              if (column.tp())
              {
                throw new Exception("Cannot use an aggregate in GROUP BY clause");
              }
              if (!column.tu())
              {
                addTopLevelNode(column, groupBy);
              }
            }
            else if (column.tk())
            {
              if (!column.tu())
              {
                addTopLevelNode(column, orderBy);
              }
            }
            else if (!column.tp() && !column.to())
            {
              if (column.tL())
              {
                addTopLevelNode(column, having);
              }
            }
          }
        }
      }
      // ORDER BY is checked only when an aggregate or a GROUP BY key exists, but HAVING is checked
      // always. With no keys, a plain HAVING column therefore fails.
      if (hasAggregate || groupBy.Count > 0)
      {
        checkNotAggregated(orderBy, groupBy, "ORDER BY", session);
      }
      checkNotAggregated(having, groupBy, "HAVING", session);
    }

    /// <summary>
    /// Climbs tJ() links while the current node is an IBranchNode with a non-null tJ(). For column
    /// c under f under root R, the stored node is f. A node with no tJ() is stored itself.
    /// </summary>
    private static void addTopLevelNode(IRowNode column, HashSet<IBranchNode> nodes)
    {
      IBranchNode top = column;
      ITreeNode current = top;
      while (current is IBranchNode && current.tJ() != null)
      {
        top = (IBranchNode)current;
        current = current.tJ();
      }
      nodes.Add(top);
    }

    /// <summary>
    /// Nodes flagged tp or tu pass. Any other node whose subtree is not covered by a GROUP BY key
    /// causes a throw.
    /// </summary>
    private static void checkNotAggregated(HashSet<IBranchNode> nodes, HashSet<IBranchNode> groupBy, string clauseName, ISession session)
    {
      foreach (IBranchNode node in nodes)
      {
        if (node.tp())
        {
          continue;
        }
        if (node.tu())
        {
          continue;
        }
        ITreeNode offending = ResolveGroupKey(node, groupBy, session);
        if (offending != null)
        {
          // The reference comparison decides whether the message quotes the whole expression or
          // only the uncovered part.
          ThrowNotAggregateException(offending.tI(), (object)node == (object)offending ? "" : node.tI(), clauseName);
        }
      }
    }

    /// <summary>
    /// Returns null when the node is covered. This holds when it equals a key under da, sits
    /// directly under a GroupBase, or has a child list in which every child not flagged to or tp is
    /// covered. A node without a child list that matches nothing is returned as the uncovered part.
    /// </summary>
    internal static ITreeNode ResolveGroupKey(ITreeNode node, HashSet<IBranchNode> groupBy, ISession session)
    {
      foreach (ITreeNode key in groupBy)
      {
        if (node.da(key, session))
        {
          return null;
        }
      }
      if (node.tJ() != null && node.tJ() is GroupBase)
      {
        return null;
      }
      ItemList<IBranchNode> children = node.tn();
      if (children != null)
      {
        using (TextEnumerator<IBranchNode> it = children.GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            ITreeNode child = it.Current;
            if (child.to() || child.tp())
            {
              continue;
            }
            ITreeNode offending = ResolveGroupKey(child, groupBy, session);
            if (offending != null)
            {
              return offending;
            }
          }
        }
        return null;
      }
      return node;
    }

    /// <summary>
    /// The index caches its result, so repeated calls return the same instance until a column is
    /// removed.
    /// </summary>
    private OrderedSetBase<string, IPageSource> getColumnsByTable()
    {
      OrderedSetBase<string, IPageSource> byTable = columns.BuildSortedIndex();
      return byTable;
    }

    /// <summary>
    /// The order matters: join tables are appended to input first, so grouping, conditions, items
    /// and ordering resolve against every joined table. Later steps also see columns registered by
    /// earlier ones.
    /// </summary>
    protected override ItemList<Mid> CollectSelf(IDocumentContext cw, CommandParameters sr)
    {
      ItemList<Mid> input = base.CollectSelf(cw, sr);
      // Binds each join condition against the tables joined so far.
      updateOrdinals(input);
      bindGroupBy(sr, input);
      // Binds the MM() condition with no select list, so it cannot refer to item aliases or
      // positions.
      bindConditionColumns(sr.MM(), input, (JoinNode)null, false, (ExprList<ExprNode>)null);
      expandStar(sr, input);
      // Binds the GetWhere() condition with the Mu() list, so its rows can be replaced by items of
      // that list.
      expandBottomUp(sr, input);
      copyMetadata(sr, cw);
      expandMenuBottomUp(cw, input);
      ensureDisplayOrdinals(cw, input);
      return input;
    }

    /// <summary>
    /// Registered columns are dropped together with the children, so a rebound tree starts empty.
    /// </summary>
    protected override void ClearChildren(ItemList<IVisitorTarget<ISession>> jr)
    {
      base.ClearChildren(jr);
      columns.Clear();
    }

    /// <summary>
    /// Runs doApplyMask first, so '*' entries in the other binder's columns are replaced before
    /// this binder validates and publishes its own per-table index.
    /// </summary>
    protected override void ApplyVisitor(int px, IDocumentContext ea)
    {
      doApplyMask(Rf() == null ? null : ((QueryBinder)Rf()).columns, columns, px);
      validateAggregates(getColumnsByTable(), GetPayload());
      ea.dg(getColumnsByTable(), hasExtraOrderItems);
    }

    /// <summary>
    /// Combines the base slot with the multi-item chaining of TransformExpression.
    /// </summary>
    protected override Mid ResolveSlot(CommandParameters kv)
    {
      Mid localMa = base.ResolveSlot(kv);
      Mid sp = transformSource(kv, localMa);
      return sp;
    }

    /// <summary>
    /// Binds each grouping expression, using its j() as the alias, and registers every row found.
    /// No item list is passed, so grouping cannot refer to item positions.
    /// </summary>
    protected virtual void BindGroupByItems(ExprList<ExprNode> rl, ItemList<Mid> mj)
    {
      ExprNode nh;
      IBranchNode lk;
      ItemList<IRowNode> ph;
      IRowNode lq;

      using (ExprEnumerator<ExprNode> fp = rl.Y())
      {
        while (fp.MoveNext())
        {
          nh = fp.Current;
          lk = getExpressionSet(nh, nh.j(), null, null, false, mj);
          ph = BindOrderItems(lk, (ExprList<ExprNode>)null, (JoinNode)null, false, mj);
          using (TextEnumerator<IRowNode> rd = ph.GetItemEnumerator())
          {
            while (rd.MoveNext())
            {
              lq = rd.Current;
              expandStar(lq, mj);
            }
          }
        }
      }
    }

    /// <summary>
    /// Requires a QueryScope, otherwise the cast throws. GetFilters supplies the item list.
    /// </summary>
    protected virtual ExprList<SqlExpr> GetValues(CommandParameters qj)
    {
      QueryScope pl = (QueryScope)qj;
      ExprList<SqlExpr> ak = pl.GetFilters();
      return ak;
    }

    /// <summary>
    /// Requires a QueryScope, otherwise the cast throws. GetJoins supplies the order list.
    /// </summary>
    protected virtual ExprList<OrderItem> GetRows(CommandParameters bv)
    {
      QueryScope am = (QueryScope)bv;
      ExprList<OrderItem> il = am.GetJoins();
      return il;
    }

    protected virtual ExprList<ExprNode> GetSources(CommandParameters yq)
    {
      ExprList<ExprNode> tx = yq.Mu();
      return tx;
    }

    /// <summary>
    /// Requires a QueryScope, otherwise the cast throws.
    /// </summary>
    protected virtual void BindValues(CommandParameters dl, ItemList<Mid> ht)
    {
      QueryScope ic = (QueryScope)dl;
      bindConditionColumns(ic.GetWhere(), ht, (JoinNode)null, true, dl.Mu());
    }

    protected virtual void CopyRowMetadata(CommandParameters ou, IDocumentContext mu)
    {
      QueryScope bh = (QueryScope)ou;
      mu.Vd(bh.W());
      mu.Vp(bh.Y());
    }

    /// <summary>
    /// Expects exactly one input table and appends each table reached through the
    /// GetArguments()/h() chain. For FROM a JOIN b JOIN c, the first condition binds against (a, b)
    /// and the second against (a, b, c).
    /// </summary>
    protected virtual void BindAdditionalItems(ItemList<Mid> cr)
    {
      DebugAssert.AssertTrue(cr.CountItems() == 1);
      Mid via = cr.GetItemAt(0);
      JoinNode btd = via.GetArguments();

      while (btd != null)
      {
        via = btd.h();
        cr.Add(via);

        bindConditionColumns(btd.j(), cr, btd, false, (ExprList<ExprNode>)null);

        btd = via.GetArguments();
      }
    }

    /// <summary>
    /// Index 0 is skipped. Each later table with a generated alias has its source bound as a
    /// subquery. Every MUN row is detached through Vb(null), registered against all inputs, and the
    /// set is published through dx.
    /// </summary>
    protected virtual void BindWindows(IDocumentContext gv, ItemList<Mid> ms)
    {
      for (int jp = 1; jp < ms.CountItems(); jp++)
      {
        Mid bvh = ms.GetItemAt(jp);
        if (!CrossApplyRewriter.IsGeneratedAlias(bvh))
        {
          continue;
        }

        ItemList<MUN> zl = getSubsetTables(bvh.GetSource(), ms);

        using (TextEnumerator<MUN> it = zl.GetItemEnumerator())
        {
          while (it.MoveNext())
          {
            MUN rh = it.Current;
            IRowNode eb = rh.Y();
            rh.Vb(null);

            expandStar(eb, ms);
          }
        }
        gv.dx(bvh.GetSource(), new MUY(zl));
      }
    }

    /// <summary>
    /// For each table with a parent, the pair of parent and its first joined table is collected
    /// recursively first, so deeper entries come earlier. The parent's join condition is then bound
    /// against that pair, and any IElementNode result is added.
    /// </summary>
    protected virtual ItemList<IElementNode> CollectWindowRefs(ItemList<Mid> ei, ItemList<IElementNode> ve)
    {
      using (TextEnumerator<Mid> anc = ei.GetItemEnumerator())
      {
        while (anc.MoveNext())
        {
          Mid cur = anc.Current;
          if (!cur.HasParent())
          {
            continue;
          }
          Mid wh;
          JoinNode spx;
          ITreeNode na;

          ItemList<Mid> uj = new ItemList<Mid>();
          wh = cur.GetParent();
          spx = wh.GetArguments();
          uj.Add(wh);
          uj.Add(spx.h());

          ve = CollectWindowRefs(uj, ve);
          na = getExpressionSet(spx.j(), null, null, spx, false, uj);

          if (na is IElementNode)
          {
            if (ve == null)
            {
              // The list is created only when a node is found, so null means none.
              ve = new ItemList<IElementNode>();
            }
            ve.Add((IElementNode)na);
          }
        }
      }
      return ve;
    }

    /// <summary>
    /// A table without arguments whose scope lists several items becomes a chain of Inner joins.
    /// The scope condition is attached only to the innermost join.
    /// </summary>
    internal static Mid ChainExpressions(Mid bvh, QueryScope ye)
    {
      ValueExpr wx = ye.GetCondition();
      ExprList<Mid> xk = ye.GetItems();
      if (bvh.GetArguments() == null && xk.j() > 1)
      {
        Mid gt = xk.P(xk.j() - 1);
        // For items (a, b, c) with condition w, b is rebuilt joined to c on w, then a is rebuilt
        // joined to the new b with no condition, and that copy of a is returned.
        for (int i = xk.j() - 2; i >= 0; i--)
        {
          JoinNode kp = new JoinNode(MergeMode.Inner, gt, wx);
          Mid lf = xk.P(i);
          lf = Mid.ForQualified(lf.GetRawText()
            , lf.GetAliasName()
            , lf.GetTableName())
            .i(lf.GetSchemaName()
            ).N(kp)
            .B(null)
            .K(lf.GetSource())
            .Y(null)
            .U(lf.GetWindow())
            .G(lf.GetOrdering())
            .i();
          gt = lf;
          wx = null;
        }
        bvh = gt;
      }
      return bvh;
    }

    /// <summary>
    /// Requires a QueryScope, otherwise the cast throws.
    /// </summary>
    protected virtual Mid TransformExpression(CommandParameters node, Mid ma)
    {
      Mid sp = ChainExpressions(ma, (QueryScope)node);
      return sp;
    }

    /// <summary>
    /// Index of registered row nodes keyed by the text tV() + "." + tM(). Each key holds a
    /// NodeCollection, and a per-table view is cached alongside it.
    /// </summary>
    public sealed class ColumnIndex : OrderedSetBase<string, NodeCollection>
    {
      /// <summary>
      /// Cached result of BuildSortedIndex. RemoveColumn resets it.
      /// </summary>
      private OrderedSetBase<string, IPageSource> byTable = null;
      /// <summary>
      /// Starts at -1, so the first generated ordinal is 9999 and the next is 19999.
      /// </summary>
      private int nextOrdinal = -1;

      public ColumnIndex() : base(new MoZ())
      {
      }

      /// <summary>
      /// Nodes flagged ty, tc or tk sort last with int.MaxValue. A non-negative request is kept.
      /// Otherwise the next multiple-of-10000 step is used, leaving gaps between generated
      /// ordinals.
      /// </summary>
      private int doCalculateOrdinal(int ordinal, IBranchNode node)
      {
        int by;
        if (node != null &&
          (node.ty() || node.tc() || node.tk()))
        {
          by = int.MaxValue;
        }
        else if (ordinal >= 0)
        {
          by = ordinal;
        }
        else
        {
          nextOrdinal += 10000;
          by = nextOrdinal;
        }
        return by;
      }

      /// <summary>
      /// Joins rv, a dot and pG without changing case.
      /// </summary>
      private string getUpperKey(string pG, string rv)
      {
        string s = rv + "." + pG;
        return s;
      }

      /// <summary>
      /// Creates the bucket for the key on first use and attaches the node with xi and its computed
      /// ordinal.
      /// </summary>
      public void AddColumn(int xi, int rv, IRowNode pS)
      {
        NodeCollection vv = null;

        string s = getUpperKey(pS.tM(), pS.tV());

        if (ContainsKey(s))
        {
          vv = Vx(s);
        }
        else
        {
          vv = new NodeCollection();
          pn(s, vv);
        }
        vv.Attach(xi, doCalculateOrdinal(rv, pS), pS);
      }

      /// <summary>
      /// Removes the node from the collection its Rd() returns, deletes the key once that
      /// collection is empty, and invalidates the cached per-table view.
      /// </summary>
      public void RemoveColumn(IRowNode mj)
      {
        NodeCollection pS = mj.Rd();

        string s = getUpperKey(mj.tM(), mj.tV());

        DebugAssert.AssertWithMessage(!(pS == null), "Associated node is not assigned");

        pS.GetNodes().Remove(mj);

        if (pS.GetNodes().CountItems() == 0)
        {
          Remove(s);
        }
        byTable = null;
      }

      /// <summary>
      /// Groups every registered node by the Render() text of its Eq() table into ColumnBucket
      /// lists, visiting keys in sorted order.
      /// </summary>
      public OrderedSetBase<string, IPageSource> BuildSortedIndex()
      {
        if (byTable != null)
        {
          return byTable;
        }

        OrderedSetBase<string, IPageSource> result = new OrderedSetBase<string, IPageSource>(new MoZ());

        using (System.Collections.Generic.SortedDictionary<string, NodeCollection>.ValueCollection.Enumerator cur = Values.GetEnumerator())
        {
          while (cur.MoveNext())
          {
            NodeCollection track = cur.Current;

            using (TextEnumerator<IRowNode> cky = track.GetNodes().GetItemEnumerator())
            {
              while (cky.MoveNext())
              {
                IRowNode uo = cky.Current;
                String key = uo.Eq().Render();
                IPageSource cs;
                if (result.ContainsKey(key))
                {
                  cs = result.Vx(key);
                }
                else
                {
                  cs = new QueryBinder.ColumnBucket();
                  result.pn(key, cs);
                }
                cs.AddItem(uo);
              }
            }
          }
        }
        byTable = result;
        return result;
      }
    }

    /// <summary>
    /// Row list for one table in the per-table view. Its ordinal starts at -1 until SetOrdinal is
    /// called.
    /// </summary>
    public sealed class ColumnBucket : ItemList<IRowNode>, IPageSource
    {
      private int ordinal;

      public ColumnBucket()
      {
        ordinal = -1;
      }

      public int GetOrdinal()
      {
        int ya = this.ordinal;
        return ya;
      }

      public void SetOrdinal(int sx)
      {
        ordinal = sx;
      }

      /// <summary>
      /// Returns this instance itself, so changes through the list affect the bucket.
      /// </summary>
      public ItemList<IRowNode> AsList()
      {
        ItemList<IRowNode> h = this;
        return h;
      }

      public void AddItem(IRowNode zg)
      {
        Add(zg);
      }
    }

    /// <summary>
    /// Column node built for the prefixed pseudo-columns. It carries a fixed ordinal and a literal
    /// of unknown type holding the column name.
    /// </summary>
    internal sealed class ConstantColumnNode : MoM
    {
      /// <summary>
      /// True only while BuildSource runs, which makes IsVisible report false for that time.
      /// </summary>
      private bool building = false;

      public ConstantColumnNode(int ordinal, string name, Mid table)
        : base((SqlExpr)new Literal(new LiteralFactory(LiteralType.Unknown,
        name)), (ITreeNode)null, name, name)
      {
        this.Mc(ordinal);
        Vw(ordinal);
        this.VR(table);
      }

      /// <summary>
      /// Binding is skipped, so the node stays tied to the table given at construction.
      /// </summary>
      public override void Bind(ISession oa)
      {
        return;
      }

      /// <summary>
      /// The finally block resets the flag even when base.BuildSource throws.
      /// </summary>
      public override IObjectNode BuildSource(INodeList aa)
      {
        try
        {
          building = true;
          return base.BuildSource(aa);
        }
        finally
        {
          building = false;
        }
      }

      public override bool IsVisible()
      {
        bool h = !building;
        return h;
      }

      /// <summary>
      /// Clones from tt(), Ez() and Eq(), so the copy keeps the same ordinal argument, name and
      /// table.
      /// </summary>
      protected override GroupNode CloneNode()
      {
        GroupNode lp = new QueryBinder.ConstantColumnNode(this.tt(), Ez(), this.Eq());
        return lp;
      }
    }
  }
}
