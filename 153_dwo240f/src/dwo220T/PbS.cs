/*
 * Binds the column references in a SELECT statement's clauses to their source tables and records
 * them for a query plan. vn runs the steps in a fixed order: joins, select list, WHERE, GROUP BY
 * with ORDER BY, HAVING, options, and then derived-table subqueries. Each step builds a node tree
 * with BuildNode, collects the column leaves with f, and binds each leaf through C into the shared
 * bindings map. vS merges those bindings into the enclosing PbS scope's map, checks that ORDER BY
 * and HAVING use only grouped or aggregated expressions, and hands the per-table columns and the
 * order-mismatch flag to the plan. The nested aX keys bound columns by "table.column" and caches a
 * per-table view of them, and D drops that cache.
 */
using dwo220T;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace dwo220T
{
  /// <summary>
  /// Binding scope for one statement. The parent passed to the base constructor is read back
  /// through hc() in vS as a PbS whose bindings receive this scope's columns.
  /// </summary>
  internal class PbS : Pbr<PiE>
  {
    /// <summary>
    /// Handed on to every subquery node that BuildNode and BuildConditionNode create, and to the
    /// nested PbS that GetOuterReferences builds.
    /// </summary>
    private PCn provider;

    /// <summary>
    /// Every column bound in this scope, grouped under a "table.column" key. C and AddBinding add
    /// to it, MatchGroupAndOrder removes ORDER BY columns whose item matched a GROUP BY item, vS
    /// merges it upward, and gq clears it.
    /// </summary>
    private PbS.aX bindings = new PbS.aX();

    /// <summary>
    /// Set from MatchGroupAndOrder in BindGroupAndOrder. It is true when an ORDER BY column is an
    /// aggregate or an ORDER BY item matches no GROUP BY item, and vS passes it to plan.RB.
    /// </summary>
    private bool orderMismatch = false;

    /// <summary>
    /// a() runs before provider is assigned, so provider is still null while a() executes.
    /// </summary>
    internal PbS(PiE context, PCn provider, gdE statement, Pbr<PiE> parent) : base(context, statement, parent)
    {
      a();
      this.provider = provider;
    }

    /// <summary>
    /// Compares the name through Pfr.vg against the aggregate names held in PCx and the pivot
    /// aggregation marker. BuildItemNode upper-cases the name before it calls this.
    /// </summary>
    public static bool D(string name)
    {
      bool isAggregate = Pfr.vg(name, PCx.u) || Pfr.vg(name, PCx.R) || Pfr.vg(name, PCx.q) || Pfr.vg(name, PCx.P) || Pfr.vg(name, PCx.w) || Pfr.vg(name, PCx.X) || Pfr.vg(name, PCx.v) || Pfr.vg(name, PCx.n) || Pfr.vg(name, PCx.l) || Pfr.vg(name, PCx.d) || Pfr.vg(name, PCx.S) || Pfr.vg(name, "_@@@PIVOT_AGGREGATION@@@_");
      return isAggregate;
    }

    /// <summary>
    /// Recognizes the window-style names, including the row-number marker. BuildItemNode sends
    /// these to PfC.L instead of building an ordinary function node.
    /// </summary>
    public static bool N(string name)
    {
      bool isWindow = Pfr.vg(name, "TumblingWindow") || Pfr.vg(name, "HoppingWindow") || Pfr.vg(name, "_ROW_NUMBER_");
      return isWindow;
    }

    /// <summary>
    /// Both conditions must hold: uW() on the table, and a W() value matching "NativeQuery".
    /// </summary>
    public static bool H(gfE table)
    {
      bool isNative = table.uW() && Pfr.vg(table.W(), "NativeQuery");
      return isNative;
    }

    /// <summary>
    /// Always throws. The " for '...'" suffix is added only when a table is given and its N() is
    /// not null.
    /// </summary>
    public static void H(string column, gfE table)
    {
      throw new Exception("Ambiguous column name '" + column + "' " + (table == null || table.N() == null ? "" : " for '" + table.N() + "'"));
    }

    /// <summary>
    /// Climbs from the column's parent to the topmost ancestor, whose BE() text names the clause in
    /// the message.
    /// </summary>
    private static void ThrowStarNotAllowed(Pay column)
    {
      PWn node = column == null ? null : column.BB();
      while (node != null && node.BB() != null)
      {
        node = node.BB();
      }
      throw new Exception("* cannot be put into clause " + node.BE());
    }

    /// <summary>
    /// A null column is reported as "..". When the column has no ancestor, the message leaves out
    /// the clause text. The inner exception, when given, is kept as the cause.
    /// </summary>
    private static void ThrowUnknownColumn(Pay column, Exception inner)
    {
      string name = column == null ? ".." : column.hn();
      PWn node = column == null ? null : column.BB();
      while (node != null && node.BB() != null)
      {
        node = node.BB();
      }
      bool hasClause = node != null;
      if (hasClause)
      {
        throw new Exception("Unknown column name '" + name + "'in " + node.BE(), inner);
      }
      else
      {
        throw new Exception("Unknown column name '" + name + "'", inner);
      }
    }

    /// <summary>
    /// An empty expression means the offending node is the whole clause item, so only the column is
    /// named. Otherwise the message names the enclosing expression.
    /// </summary>
    private static void ThrowNotGrouped(string column, string expression, string clause)
    {
      Pkl message = new Pkl();
      bool isColumn = expression.Length == 0;
      if (isColumn)
      {
        message.hA("Column or expression '").hA(column);
      }
      else
      {
        message.hA("Expression '").hA(expression);
      }
      message.hA("' is invalid in the ").hA(clause).hA(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
      throw new Exception(message.ToString());
    }

    /// <summary>
    /// Resolves the parent scope's columns against this scope's bindings. A parent "*" is replaced
    /// by one column per own group. A named parent column is linked through Eg to each non-Bm own
    /// column under the same key. All own Bm columns are then copied into the parent with order -1.
    /// Nothing happens when there is no parent.
    /// </summary>
    private void MergeBindings(PbS.aX parentBindings, PbS.aX ownBindings, int level)
    {
      bool hasParent = parentBindings != null;
      if (hasParent)
      {
        // Takes a snapshot first because the loop below calls parentBindings.D and
        // parentBindings.G. Changing the SortedDictionary while enumerating its Values would throw
        // InvalidOperationException.
        gCx<Pay> columns = new gCx<Pay>();
        using (SortedDictionary<string, PbS.aX.ag>.ValueCollection.Enumerator groups = parentBindings.Values.GetEnumerator())
        {
          while (groups.MoveNext())
          {
            PbS.aX.ag group = groups.Current;
            using (Pkx<Pay> items = group.D().Q())
            {
              while (items.MoveNext())
              {
                Pay column = items.Current;
                columns.Add(column);
              }
            }
          }
        }
        using (Pkx<Pay> pending = columns.Q())
        {
          while (pending.MoveNext())
          {
            Pay column = pending.Current;
            string name = column.hn();
            string table = column.hd().W();
            bool isStar = name.Equals("*");
            // The star takes on the star's position and expands in the sorted key order of the own
            // groups.
            if (isStar)
            {
              using (SortedDictionary<string, PbS.aX.ag>.ValueCollection.Enumerator ownGroups = ownBindings.Values.GetEnumerator())
              {
                // Expanded columns get consecutive order values starting at the star's BZ(). For
                // example, a star at 3 over own groups "t.a" and "t.b" yields 3 and 4.
                int position = column.BZ();
                while (ownGroups.MoveNext())
                {
                  PbS.aX.ag group = ownGroups.Current;
                  // A group that holds more than one non-Bm column cannot stand for a single star
                  // column, so it is reported as ambiguous.
                  bool ambiguous = group.U();
                  if (ambiguous)
                  {
                    H(column.hn(), column.hd());
                  }
                  parentBindings.D(column);
                  using (Pkx<Pay> items = group.D().Q())
                  {
                    while (items.MoveNext())
                    {
                      Pay inner = items.Current;
                      bool skip = inner.Bm();
                      if (skip)
                      {
                        continue;
                      }
                      // Only the first non-Bm column of each group is carried into the parent. The
                      // break stops after it, so later duplicates in that group are ignored.
                      parentBindings.G(inner.hq(), position++, inner);
                      break;
                    }
                  }
                }
              }
            }
            else
            {
              // The lookup key is built from the column's table W() and its hn() name. Parent
              // columns with no matching own key are left unresolved here.
              string key = table + "." + name;
              bool found = ownBindings.ContainsKey(key);
              if (found)
              {
                PbS.aX.ag group = ownBindings.Ei(key);
                bool ambiguous = group.U();
                if (ambiguous)
                {
                  H(column.hn(), column.hd());
                }
                using (Pkx<Pay> items = group.D().Q())
                {
                  while (items.MoveNext())
                  {
                    Pay inner = items.Current;
                    bool skip = inner.Bm();
                    if (skip)
                    {
                      continue;
                    }
                    column.Eg(inner);
                  }
                }
              }
            }
          }
        }
        // The Bm columns go to the parent with order -1, so GetSortKey in aX gives them
        // int.MaxValue, as it does for every Bm node.
        using (SortedDictionary<string, PbS.aX.ag>.ValueCollection.Enumerator ownGroups = ownBindings.Values.GetEnumerator())
        {
          while (ownGroups.MoveNext())
          {
            PbS.aX.ag group = ownGroups.Current;
            using (Pkx<Pay> items = group.D().Q())
            {
              while (items.MoveNext())
              {
                Pay inner = items.Current;
                bool carry = inner.Bm();
                if (carry)
                {
                  parentBindings.G(inner.hq(), -1, inner);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Requires that the column already has a table, since aX.U groups columns by hd().N(). The
    /// level comes from e(), and order -1 leaves the sort key to aX.GetSortKey.
    /// </summary>
    private void AddBinding(Pay column)
    {
      Pov.D(column.hd() != null);
      this.bindings.G(this.e(), -1, column);
    }

    /// <summary>
    /// Binds one column leaf to a source table and records it. A column that already has a table is
    /// bound as is. With no tables in scope the column is unknown. With one table, or when gn() is
    /// set, the first table is used. With several tables, "*" is expanded per base table and a
    /// named column falls back to D().mK().
    /// </summary>
    protected void C(Pay column, gCx<gfE> tables)
    {
      Pov.D(column != null);
      // A column must either report Bh() or have a name that Pfr.gK does not reject.
      Pov.D(column.Bh() || !Pfr.gK(column.hn()));
      gfE table = column.hd();
      bool check = table == null;
      if (check)
      {
        string name = column.hn();
        check = tables.Pj() == 0;
        if (check)
        {
          PbS.ThrowUnknownColumn(column, null);
        }
        // Only a column that is neither gn() nor in a single-table scope needs the multi-table
        // resolution below.
        check = tables.Pj() > 1 && !column.gn();
        if (check)
        {
          check = PkH.W(name, "*");
          if (check)
          {
            using (Pkx<gfE> sources = tables.Q())
            {
              while (sources.MoveNext())
              {
                gfE source = sources.Current;
                // G expands each source into its underlying tables, so a star over a joined or
                // derived source produces one copy per underlying table.
                gCx<gfE> expanded = PbS.G(source);
                using (Pkx<gfE> parts = expanded.Q())
                {
                  while (parts.MoveNext())
                  {
                    gfE part = parts.Current;
                    // Each copy is bound to its own table. The original star column is not bound
                    // itself, which is why the method returns early.
                    Pay copy = column.hw();
                    copy.EP(part);
                    this.AddBinding(copy);
                  }
                }
              }
            }
            return;
          }
          else
          {
            // With several candidate tables, the table comes from D().mK(). When that yields null,
            // the name is reported as ambiguous.
            table = this.D().mK();
            check = table == null;
            if (check)
            {
              PbS.H(name, null);
            }
            column.EP(table);
          }
        }
        else
        {
          // Reached for a single table, or for several tables when gn() is set. In both cases the
          // first table in the list is used.
          table = tables.wj(0);
          column.EP(table);
        }
      }
      this.AddBinding(column);
    }

    /// <summary>
    /// Recursively gathers the underlying tables behind a source. Tables with neither s() nor p()
    /// are leaves and are added. Tables with a source are followed into that source. Tables with
    /// only a query p() are added as they are.
    /// </summary>
    private static void AddSourceTables(gCx<gfE> tables, gfE table)
    {
      // When um() holds, the table reached through I().O() is gathered first, so its tables come
      // before this table's in the list.
      bool check = table.um();
      if (check)
      {
        PbS.AddSourceTables(tables, table.I().O());
      }
      gfE source = table.s();
      gfd query = table.p();
      check = source == null && query == null;
      if (check)
      {
        tables.Add(table);
      }
      else
      {
        // If source is set, recursion continues into it. Otherwise query must be set here, so the
        // table is added and the walk stops.
        check = source == null;
        if (!check)
        {
          table = source;
        }
        else if (query != null)
        {
          tables.Add(table);
          return;
        }
        PbS.AddSourceTables(tables, table);
      }
    }

    /// <summary>
    /// Lists the tables that a source stands for: its underlying tables when it has an s() source,
    /// otherwise itself. Each table along the uH()/p() chain is then appended.
    /// </summary>
    public static gCx<gfE> G(gfE table)
    {
      gCx<gfE> tables = new gCx<gfE>();
      bool hasSource = table.s() != null;
      if (hasSource)
      {
        PbS.AddSourceTables(tables, table.s());
      }
      else
      {
        tables.Add(table);
      }
      for (gHk link = table.uH(); link != null; link = link.p())
      {
        tables.Add(link.N());
      }
      gCx<gfE> result = tables;
      return result;
    }

    /// <summary>
    /// Builds the node for one select-list-style item. Functions are mapped by name to aggregate,
    /// pivot, unpivot, distinct, PaC, Pol, window, server-side or Pab nodes, and their arguments
    /// are attached as children. Items with an expression delegate to BuildNode. Column references
    /// become Poj, or aY for the marked table prefix.
    /// </summary>
    private PWk BuildItemNode(gHa item, PWn parent, bool inHaving, gCx<gfE> tables)
    {
      bool check = item is gbP;
      PWk result;
      if (check)
      {
        gbP function = (gbP)item;
        PWk node = null;
        string name = function.Eh();
        check = name != null;
        if (check)
        {
          // The name is upper-cased before every name check below. A null name stays null.
          name = name.ToUpper();
        }
        bool detached = false;
        check = PbS.D(name);
        if (check)
        {
          // A parent whose Bo() is set already belongs to an aggregate, so an aggregate inside it
          // is rejected.
          check = parent != null && parent.Bo();
          if (check)
          {
            throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
          }
          bool isPivot = name.StartsWith("_@@@PIVOT_AGGREGATION@@@_");
          if (isPivot)
          {
            node = new Pdn(function, parent);
          }
          else
          {
            node = new PWz(function, parent);
          }
        }
        else
        {
          if (Pfr.vg(name, "_@@@UNPIVOT@@@_"))
          {
            node = new PfP(function, parent, tables);
          }
          else
          {
            if (Pfr.vg(name, "_@@@PIVOT@@@_"))
            {
              node = new PdE(function, parent, tables);
            }
            else
            {
              if (Pfr.vg(name, "DISTINCT"))
              {
                node = new PCQ(function, parent);
              }
              else
              {
                if (Pfr.vg(name, PaC.F))
                {
                  node = new PaC(name, parent, this.D());
                }
                else
                {
                  if (Pfr.vg(name, Pol.U))
                  {
                    node = new Pol(name, parent, this.D());
                  }
                  else
                  {
                    // The function definition is looked up in the schema that the catalog returns
                    // for b(). Pov.D checks that it was found.
                    dC catalog = this.D().mh();
                    tf schema = catalog.Sd(this.b());
                    MM definition = schema.RA(function);
                    Pov.D(definition != null);
                    bool useServerFunction = false;
                    // When vd() holds, the function is bound to a single table where possible.
                    // Failing that, it must match a server-side signature by argument count.
                    check = definition != null && definition.vd();
                    if (check)
                    {
                      PoP<string, gfE> referenced = new PoP<string, gfE>();
                      using (gHx<gHW> arguments = function.a().e())
                      {
                        while (arguments.MoveNext())
                        {
                          gHW argument = arguments.Current;
                          // The argument nodes built here have no parent and are used only to find
                          // which tables the arguments reference.
                          PWk argumentNode = this.BuildNode(argument, function.Em(), null, null, inHaving, tables);
                          this.CollectTables(argumentNode, referenced);
                        }
                      }
                      // Exactly one referenced table makes that table the PbW target. The method
                      // returns at once, so the argument nodes are not attached to the PbW.
                      check = referenced.D() == 1;
                      if (check)
                      {
                        gfE target = null;
                        using (IEnumerator<gfE> candidates = referenced.r().GetEnumerator())
                        {
                          while (candidates.MoveNext())
                          {
                            gfE candidate = candidates.Current;
                            target = candidate;
                            break;
                          }
                        }
                        result = new PbW(function, parent, target);
                        return result;
                      }
                      // With no table referenced and exactly one table in scope, that table
                      // becomes the target.
                      check = referenced.D() == 0 && tables.Pj() == 1;
                      if (check)
                      {
                        gfE target = tables.wj(0);
                        result = new PbW(function, parent, target);
                        return result;
                      }
                      Ii signature = null;
                      try
                      {
                        // Any exception from the signature lookup leaves signature null, which
                        // then fails the check below and throws the unsupported-function error.
                        signature = schema.dw(name, 1, null);
                      }
                      catch (Exception)
                      {
                      }
                      int count = function.a().a();
                      // The argument count must fall within [vl(), vu()]. For example, with vl 1
                      // and vu 2, a call with 3 arguments throws.
                      check = signature != null && signature.vl() <= count && signature.vu() >= count;
                      if (!check)
                      {
                        throw new Exception("Statement clause with server-side function is not supported: " + gdk.D().KP(function));
                      }
                      useServerFunction = true;
                    }
                    else
                    {
                      check = PbS.N(name);
                      if (check)
                      {
                        // The function is replaced by the PfC node's y(), so the argument loop
                        // below reads that function's arguments. If useServerFunction stays false,
                        // node is later replaced by a Pab.
                        node = PfC.L(function, parent);
                        function = ((PfC)node).y();
                      }
                    }
                    check = useServerFunction;
                    if (!check)
                    {
                      // Server-side evaluation is also chosen when the parent is a PaC or carries
                      // any of the Bo, Bm, BK or Bj flags.
                      useServerFunction = parent != null && (parent is PaC || parent.Bo() || parent.Bm() || parent.BK() || parent.Bj());
                    }
                    if (useServerFunction)
                    {
                      check = PbS.N(name);
                      if (check)
                      {
                        node = PfC.L(function, parent);
                        function = ((PfC)node).y();
                      }
                      else
                      {
                        fH handler = fP.d.RS(function);
                        nl dialect = catalog.SK();
                        node = new Pdy(function, handler, name, parent, dialect);
                      }
                    }
                    else
                    {
                      // A Pab node is marked detached, so its arguments are built without a parent
                      // even though they are added to it.
                      node = new Pab(name, parent);
                      detached = true;
                    }
                  }
                }
              }
            }
          }
        }
        // Every function kind reaching here gets its arguments as children through Ru(null,
        // child). Each argument is built with this node as parent unless the node is detached.
        using (gHx<gHW> arguments = function.a().e())
        {
          while (arguments.MoveNext())
          {
            gHW argument = arguments.Current;
            PWk argumentNode = this.BuildNode(argument, function.Em(), detached ? null : node, null, inHaving, tables);
            node.Ru(null, argumentNode);
          }
        }
        result = node;
      }
      else
      {
        gHW expression = item.EB();
        check = expression != null;
        if (check)
        {
          result = this.BuildNode(expression, item.Em(), parent, null, inHaving, tables);
        }
        else
        {
          check = item is gbr;
          if (check)
          {
            // A gMC item whose table name starts with this fixed prefix becomes an aY at index 0
            // instead of a Poj.
            check = item is gMC && item.Ew() != null && item.Ew().C() != null && item.Ew().C().StartsWith("mq1234567890");
            if (check)
            {
              result = new PbS.aY(0, item.Eh(), item.Ew());
            }
            else
            {
              result = new Poj(item, parent, item.Ew());
            }
          }
          else
          {
            throw new Exception("Not supported clause: " + item.Eh());
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Depth-first walk that records, for every Pay leaf, its table under the upper-cased C() name.
    /// Tables without a name, or whose name matches Paz.t through PkH.W, are skipped.
    /// </summary>
    private void CollectTables(PWn node, PoP<string, gfE> tables)
    {
      bool check = node.Bg() != null;
      if (check)
      {
        using (Pkx<PWk> children = node.Bg().Q())
        {
          while (children.MoveNext())
          {
            PWn child = children.Current;
            this.CollectTables(child, tables);
          }
        }
      }
      check = node is Pay;
      if (check)
      {
        gfE table = ((Pay)node).hd();
        check = table != null;
        if (check)
        {
          string name = table.C();
          check = name != null && !PkH.W(name, Paz.t);
          if (check)
          {
            tables.Rf(name.ToUpper(), table);
          }
        }
      }
    }

    /// <summary>
    /// Turns a condition into a node tree. gHb becomes a Pau with two children, gHM a PoS
    /// comparison, gHt a Pdx with one child, and gHf an exists node (Pir) carrying the subquery's
    /// outer references. Any other condition throws.
    /// </summary>
    private PWk BuildConditionNode(gHH condition, string alias, PWn parent, gbi join, bool inHaving, gCx<gfE> tables)
    {
      bool check = condition is gHb;
      PWk result;
      if (check)
      {
        Pau logical = new Pau((gHb)condition, parent, join, inHaving);
        logical.H(this.BuildNode(((gHb)condition).Ei(), null, logical, null, inHaving, tables));
        logical.Q(this.BuildNode(((gHb)condition).Ef(), null, logical, null, inHaving, tables));
        result = logical;
      }
      else
      {
        check = condition is gHM;
        if (check)
        {
          PoS comparison = new PoS((gHM)condition, parent, join, inHaving);
          gHW left = ((gHM)condition).y();
          gHW right = ((gHM)condition).r();
          // A comparison missing one side gets the literal "true" for that side. If both sides are
          // null, BuildNode substitutes its own default literal for each.
          check = left == null && right != null;
          if (check)
          {
            left = new gMa(gMo.p, "true");
          }
          check = right == null && left != null;
          if (check)
          {
            right = new gMa(gMo.p, "true");
          }
          PWk leftNode = this.BuildNode(left, null, comparison, null, inHaving, tables);
          PWk rightNode = this.BuildNode(right, null, comparison, null, inHaving, tables);
          comparison.H(leftNode);
          comparison.Q(rightNode);
          result = comparison;
        }
        else
        {
          check = condition is gHt;
          if (check)
          {
            Pdx unary = new Pdx((gHt)condition, parent, join, inHaving);
            unary.Ru(null, this.BuildNode(((gHt)condition).J(), null, unary, join, inHaving, tables));
            result = unary;
          }
          else
          {
            check = condition is gHf;
            if (check)
            {
              gfd query = ((gHf)condition).N();
              // The outer references are the columns the subquery takes from tables in this scope.
              // Pir receives them together with the subquery wrapped in a gfv.
              gCx<Pog> references = this.GetOuterReferences(query, tables);
              gfv subquery = new gfv(query);
              PWk exists = new Pir(references, subquery, alias, parent, inHaving, this.provider, this.D());
              result = exists;
            }
            else
            {
              throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Analyzes the subquery in a new PbS with no parent and its own Pav plan. It then returns a
    /// Pog for every column the plan lists under each outer table, except tables shadowed by a
    /// subquery table with the same name and the same W().
    /// </summary>
    private gCx<Pog> GetOuterReferences(gfd query, gCx<gfE> tables)
    {
      PbS analyzer = new PbS(this.D(), this.provider, query, null);
      Pat plan = new Pav(this.D());
      // s(plan) has to run before plan.Eu below, because the plan's columns are read from it.
      analyzer.s(plan);
      PoP<string, gfE> local = new PoP<string, gfE>();
      // The subquery's own tables are collected by following the I()?.O() chain from PZ(),
      // stopping at the first null. They are keyed by lower-cased name.
      for (gfE table = query.PZ(); table != null; table = table.I()?.O())
      {
        string name = table.C();
        bool check = Pfr.gK(name);
        if (!check)
        {
          local.Rf(table.C().ToLower(), table);
        }
      }
      gCx<Pog> references = new gCx<Pog>();
      using (Pkx<gfE> outer = tables.Q())
      {
        while (outer.MoveNext())
        {
          gfE table = outer.Current;
          string name = table.C();
          bool check = Pfr.gK(name);
          if (!check)
          {
            // The outer name is lower-cased the same way, so that case differences do not hide a
            // shadowing table.
            name = name.ToLower();
          }
          check = local.ContainsKey(name);
          if (check)
          {
            gfE shadow = local.H(name);
            // A same-named subquery table shadows the outer one only when both have matching W()
            // values. Otherwise the outer table's columns still count as references.
            check = Pfr.vg(table.W(), shadow.W());
            if (check)
            {
              continue;
            }
          }
          gCx<Pay> columns = plan.Eu(table.C());
          using (Pkx<Pay> items = columns.Q())
          {
            while (items.MoveNext())
            {
              Pay column = items.Current;
              references.Add(new Pog(column));
            }
          }
        }
      }
      gCx<Pog> result = references;
      return result;
    }

    /// <summary>
    /// Central dispatcher. It sends items to BuildItemNode, conditions to BuildConditionNode,
    /// literals to PiP, lists to BuildListNode, and gff/gfl subqueries to the subquery node kinds.
    /// Anything else throws.
    /// </summary>
    private PWk BuildNode(gHW expression, string alias, PWn parent, gbi join, bool inHaving, gCx<gfE> tables)
    {
      bool check = expression == null;
      if (check)
      {
        // A missing expression becomes the literal built from gMW.U(), so callers never pass a
        // null to the type checks below.
        expression = new gMa(gMW.U());
      }
      check = expression is gHa;
      PWk result;
      if (check)
      {
        result = this.BuildItemNode((gHa)expression, parent, inHaving, tables);
      }
      else
      {
        check = expression is gHH;
        if (check)
        {
          result = this.BuildConditionNode((gHH)expression, alias, parent, join, inHaving, tables);
        }
        else
        {
          check = expression is gMa;
          if (check)
          {
            result = new PiP((gMa)expression, parent, alias);
          }
          else
          {
            check = expression is gfv;
            if (check)
            {
              gfd query = ((gfv)expression).p();
              // Only gff or gfl subqueries are handled. Any other gfv falls through to the list
              // check and then throws as unsupported.
              check = query is gff || query is gfl;
              if (check)
              {
                // A subquery counts as correlated only when its parent is a PoS comparison whose
                // e() is set.
                bool correlated = parent != null && parent is PoS && ((PoS)parent).e();
                check = !correlated;
                if (check)
                {
                  // The width is the subquery's select-list count. One column gives PHy. Any other
                  // count gives PHz, which also receives the count (for example 3 for a
                  // three-column subquery).
                  int width = query.Eu().a();
                  result = width == 1 ? new PHy((gfv)expression, alias, parent, inHaving, this.provider, this.D()) : new PHz((gfv)expression, alias, parent, inHaving, this.provider, this.D(), width);
                  return result;
                }
                // A correlated subquery with no outer references becomes a PbQ. Otherwise it
                // becomes a Pix carrying the references.
                gCx<Pog> references = this.GetOuterReferences(query, tables);
                check = references == null || references.Pj() == 0;
                if (check)
                {
                  result = new PbQ((gfv)expression, alias, parent, inHaving, this.provider, this.D());
                  return result;
                }
                bool isRoot = parent == null;
                PWk subquery = new Pix(!isRoot, references, (gfv)expression, alias, parent, inHaving, this.provider, this.D());
                result = subquery;
                return result;
              }
            }
            check = expression is gbg;
            if (check)
            {
              result = this.BuildListNode((gbg)expression, alias, parent, join, inHaving, tables);
            }
            else
            {
              throw new Exception("Expression is not supported: " + expression.ToString());
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Wraps each list element in its own node under a new Pbj. The elements are added in list
    /// order and share the list's alias.
    /// </summary>
    private PWk BuildListNode(gbg list, string alias, PWn parent, gbi join, bool inHaving, gCx<gfE> tables)
    {
      gHW[] items = list.r();
      Pbj node = new Pbj(parent);
      gHW[] array = items;
      for (int index = 0; index < array.Length; index++)
      {
        gHW item = array[index];
        PWk itemNode = this.BuildNode(item, alias, node, join, inHaving, tables);
        node.Ru(null, itemNode);
      }
      PWk result = node;
      return result;
    }

    /// <summary>
    /// Collects the Pay column leaves under node depth-first, with children first. Pir nodes
    /// themselves are not collected. When a selectList is given, ORDER BY positions and select-list
    /// aliases are replaced by the selected expression, and that expression's columns are returned
    /// instead.
    /// </summary>
    protected gCx<Pay> f(PWn node, gHQ<gHa> selectList, gbi join, bool inHaving, gCx<gfE> tables)
    {
      gCx<Pay> columns = new gCx<Pay>();
      bool check = node == null;
      gCx<Pay> result;
      if (check)
      {
        result = columns;
      }
      else
      {
        gCx<PWk> children = node.Bg();
        check = children != null;
        if (check)
        {
          PWk[] items = children.wA(typeof(PWk));
          PWk[] array = items;
          for (int index = 0; index < array.Length; index++)
          {
            PWk child = array[index];
            columns.wY(this.f(child, selectList, join, inHaving, tables));
          }
        }
        check = node is Pay && !(node is Pir);
        if (check)
        {
          Pay column = (Pay)node;
          int position = -1;
          // A positional ORDER BY is recognized only for a Bh() column directly under a root
          // clause node, whose source expression is a literal of kind gMo.i.
          check = selectList != null && column.Bj();
          if (check)
          {
            check = column.Bh();
            if (check)
            {
              PWn owner = column.BB();
              check = owner != null && owner.BB() == null;
              if (check)
              {
                gHW source = column.hS();
                check = source != null && source.Ev();
                if (check)
                {
                  gMW literal = source.EX();
                  check = literal != null && literal.N() == gMo.i;
                  if (check)
                  {
                    position = literal.D(-1);
                  }
                }
              }
              check = position >= 0;
              if (check)
              {
                // Positions are one-based. With 3 select items, "ORDER BY 2" becomes index 1,
                // while 0 or 4 throws the out-of-range error.
                check = position != 0 && position <= selectList.a();
                if (!check)
                {
                  throw new Exception(string.Concat(new object[]
                  {
                    "The ORDER BY position number ",
                    position,
                    " is out of range of the number of items in the select list."
                  }));
                }
                position--;
              }
            }
          }
          // Other Bj, BK or Bi columns are looked up by name among the select-list aliases.
          check = position < 0 && (column.Bj() || column.BK() || column.Bi());
          if (check)
          {
            position = this.FindSelectIndex(column, selectList);
          }
          check = position >= 0;
          if (check)
          {
            gHa selected = selectList.qE(position);
            PWn owner = node.BB();
            // The selected expression is rebuilt under the column's owner and replaces the column
            // there, so the clause tree now holds the expression.
            PWk replacement = this.BuildNode(selected, selected.Em(), owner, join, inHaving, tables);
            check = owner != null;
            if (check)
            {
              owner.Ru(column, replacement);
            }
            // The recursion passes a null selectList, so the substituted expression is not
            // substituted again. Its columns become the result for this column.
            result = this.f(replacement, null, join, inHaving, tables);
            return result;
          }
          columns.Add(column);
        }
        result = columns;
      }
      return result;
    }

    private gfE ResolveSource(gdE statement, gfE table)
    {
      gfE result = this.vw(statement, table);
      return result;
    }

    private void BindGroupAndOrder(gdE statement, gCx<gfE> tables, Pat plan)
    {
      // GROUP BY and ORDER BY are bound together so that ORDER BY items can be matched against
      // GROUP BY items. The outcome is kept in orderMismatch.
      this.orderMismatch = this.MatchGroupAndOrder(this.GetGroupByList(statement), this.GetOrderByList(statement), tables, this.GetSelectList(statement), plan);
    }

    private gHQ<gHW> GetGroupByList(gdE statement)
    {
      gHQ<gHW> result = this.gE(statement);
      return result;
    }

    private gHQ<gfr> GetOrderByList(gdE statement)
    {
      gHQ<gfr> result = this.gB(statement);
      return result;
    }

    private gHQ<gHa> GetSelectList(gdE statement)
    {
      gHQ<gHa> result = this.gg(statement);
      return result;
    }

    private void BindHaving(gdE statement, gCx<gfE> tables)
    {
      this.vv(statement, tables);
    }

    private void ApplyOptions(gdE statement, Pat plan)
    {
      this.vX(statement, plan);
    }

    /// <summary>
    /// gh runs only when the FROM list produced at least one table.
    /// </summary>
    private void BindJoins(gCx<gfE> tables)
    {
      bool hasTables = tables.Pj() > 0;
      if (hasTables)
      {
        this.gh(tables);
      }
    }

    private void BindSubqueries(Pat plan, gCx<gfE> tables)
    {
      this.z(plan, tables);
    }

    private void BindSelectList(gdE statement, gCx<gfE> tables)
    {
      this.vR(statement.Eu(), tables);
    }

    /// <summary>
    /// Returns the zero-based select-list index whose alias Em() matches the column's BY() name, or
    /// -1 when there is none. If both the column and the item have named tables, a name match also
    /// needs the table names to match, and that result is returned at once. Other matches are
    /// ambiguous when they occur twice. For example, "ORDER BY x" with "a AS x, b AS x" throws.
    /// </summary>
    private int FindSelectIndex(Pay column, gHQ<gHa> selectList)
    {
      bool check = selectList == null;
      int result;
      if (check)
      {
        result = -1;
      }
      else
      {
        string name = column.BY();
        gfE table = column.hd();
        string tableName = (table == null) ? null : table.C();
        int index = -1;
        int found = -1;
        using (gHx<gHa> items = selectList.e())
        {
          while (items.MoveNext())
          {
            gHa item = items.Current;
            index++;
            check = Pfr.vg(name, item.Em());
            if (check)
            {
              check = tableName != null;
              if (check)
              {
                gfE itemTable = item.Ew();
                check = itemTable != null;
                if (check)
                {
                  string itemTableName = itemTable.C();
                  check = Pfr.gK(itemTableName);
                  if (!check)
                  {
                    check = Pfr.vg(itemTableName, tableName);
                    if (check)
                    {
                      result = index;
                      return result;
                    }
                    continue;
                  }
                }
              }
              // A second unqualified match by name is reported as an ambiguous column.
              check = found >= 0;
              if (check)
              {
                PbS.H(name, table);
              }
              found = index;
            }
          }
        }
        result = found;
      }
      return result;
    }

    /// <summary>
    /// Returns true when the ORDER BY list cannot follow the GROUP BY list. That is the case when
    /// an ORDER BY column is an aggregate, or an ORDER BY item matches no GROUP BY item. It returns
    /// false when either list is empty, and false when both are empty. Each list gets a PiS root
    /// and two f passes: one that substitutes select-list references and binds the columns, and one
    /// that collects the final columns.
    /// </summary>
    private bool MatchGroupAndOrder(gHQ<gHW> groupBy, gHQ<gfr> orderBy, gCx<gfE> tables, gHQ<gHa> selectList, Pat plan)
    {
      bool check = (groupBy != null && groupBy.a() != 0) || (orderBy != null && orderBy.a() != 0);
      bool result;
      if (!check)
      {
        result = false;
      }
      else
      {
        gCx<Pay> orderColumns = null;
        PiS orderNode = null;
        PoP<PWn, gfr> orderItems = null;
        bool mismatch = false;
        check = orderBy != null && orderBy.a() > 0;
        if (check)
        {
          orderItems = new PoP<PWn, gfr>();
          orderNode = new PiS(null, orderBy);
          // orderItems maps each built ORDER BY node back to its gfr item, and the PiS root
          // receives this map.
          orderNode.p(orderItems);
          using (gHx<gfr> items = orderBy.e())
          {
            while (items.MoveNext())
            {
              gfr item = items.Current;
              PWk itemNode = this.BuildNode(item.F(), null, orderNode, null, false, tables);
              orderNode.Ru(null, itemNode);
              orderItems.Rf(itemNode, item);
            }
          }
          orderColumns = this.f(orderNode, selectList, null, false, tables);
          using (Pkx<Pay> columns = orderColumns.Q())
          {
            while (columns.MoveNext())
            {
              Pay column = columns.Current;
              this.C(column, tables);
            }
          }
          // The second pass passes no selectList, so it only collects the columns now present
          // after the substitutions.
          orderColumns = this.f(orderNode, null, null, false, tables);
          using (Pkx<Pay> columns = orderColumns.Q())
          {
            while (columns.MoveNext())
            {
              Pay column = columns.Current;
              // Any aggregate among the ORDER BY columns marks a mismatch immediately. That also
              // stops orderBy from being passed to the GROUP BY root below.
              check = column.Bo();
              if (check)
              {
                mismatch = true;
                break;
              }
            }
          }
        }
        gCx<Pay> groupColumns = null;
        PiS groupNode = null;
        check = groupBy != null && groupBy.a() > 0;
        if (check)
        {
          groupNode = new PiS(groupBy, mismatch ? null : orderBy);
          using (gHx<gHW> items = groupBy.e())
          {
            while (items.MoveNext())
            {
              gHW item = items.Current;
              PWk itemNode = this.BuildNode(item, null, groupNode, null, false, tables);
              groupNode.Ru(null, itemNode);
            }
          }
          groupColumns = this.f(groupNode, selectList, null, false, tables);
          using (Pkx<Pay> columns = groupColumns.Q())
          {
            while (columns.MoveNext())
            {
              Pay column = columns.Current;
              this.C(column, tables);
            }
          }
          groupColumns = this.f(groupNode, null, null, false, tables);
        }
        // Matching needs both lists and no mismatch so far. Each ORDER BY item, from the last to
        // the first, must match some GROUP BY item through Rd.
        check = !mismatch && orderColumns != null && groupColumns != null;
        if (check)
        {
          gCx<PWk> orderChildren = orderNode.Bg();
          gCx<PWk> groupChildren = groupNode.Bg();
          int index = orderChildren.Pj() - 1;
          while (index >= 0)
          {
            PWk orderChild = orderChildren.wj(index);
            bool matched = false;
            int position = 0;
            while (position < groupChildren.Pj())
            {
              PWk groupChild = groupChildren.wj(position);
              check = orderChild.Rd(groupChild, plan);
              if (!check)
              {
                position++;
              }
              else
              {
                // On a match, F is called on the group root for that group item, the ORDER BY
                // item's columns are removed from this scope's bindings, and r is called on the
                // order root for the ORDER BY item.
                groupNode.F(groupChild);
                using (Pkx<Pay> columns = this.f(orderChild, null, null, false, tables).Q())
                {
                  while (columns.MoveNext())
                  {
                    Pay column = columns.Current;
                    this.bindings.D(column);
                  }
                }
                orderNode.r(orderChild);
                matched = true;
                break;
              }
            }
            // One unmatched ORDER BY item is enough to report a mismatch, and the remaining items
            // are not checked.
            if (!matched)
            {
              mismatch = true;
              break;
            }
            index--;
          }
        }
        result = mismatch;
      }
      return result;
    }

    /// <summary>
    /// A null condition binds nothing. The built node is not kept: only its columns are bound. A
    /// selectList, as given for HAVING, lets f substitute select-list aliases first.
    /// </summary>
    private void BindCondition(gHH condition, gCx<gfE> tables, gbi join, bool inHaving, gHQ<gHa> selectList)
    {
      bool check = condition != null;
      if (check)
      {
        PWn node = this.BuildNode(condition, null, null, join, inHaving, tables);
        gCx<Pay> columns = this.f(node, selectList, join, inHaving, tables);
        using (Pkx<Pay> items = columns.Q())
        {
          while (items.MoveNext())
          {
            Pay column = items.Current;
            this.C(column, tables);
          }
        }
      }
    }

    /// <summary>
    /// Checks all bound columns. A star may not be Bm or BK, and may sit under an aggregate top
    /// node only when gv() holds. GROUP BY columns may not be aggregates. The top expressions of
    /// ORDER BY and HAVING must be aggregates or built only from GROUP BY expressions.
    /// </summary>
    private static void ValidateGrouping(PoC<string, Piu> tableBindings, Pat plan)
    {
      bool hasAggregate = false;
      HashSet<PWk> groupNodes = new HashSet<PWk>();
      HashSet<PWk> orderNodes = new HashSet<PWk>();
      HashSet<PWk> havingNodes = new HashSet<PWk>();
      using (SortedDictionary<string, Piu>.ValueCollection.Enumerator groups = tableBindings.Values.GetEnumerator())
      {
        while (groups.MoveNext())
        {
          Piu group = groups.Current;
          using (Pkx<Pay> columns = group.id().Q())
          {
            while (columns.MoveNext())
            {
              Pay column = columns.Current;
              bool check = column.Bo();
              if (check)
              {
                hasAggregate = true;
              }
              check = Pfr.vg(column.hn(), "*");
              if (check)
              {
                check = column.Bm() || column.BK();
                if (check)
                {
                  PbS.ThrowStarNotAllowed(column);
                }
                check = column.Bo();
                if (check)
                {
                  PWn top = column;
                  while (top.BB() != null)
                  {
                    top = top.BB();
                  }
                  check = top.Bo() && !((PWy)top).gv();
                  if (check)
                  {
                    PbS.ThrowStarNotAllowed(column);
                  }
                }
              }
              // Each column is filed by its first flag in this order: BK into GROUP BY, Bj into
              // ORDER BY, and Bi into HAVING unless it is Bo or Bh. The top clause expression is
              // stored rather than the column.
              check = column.BK();
              if (check)
              {
                check = column.Bo();
                if (check)
                {
                  throw new Exception("Cannot use an aggregate in GROUP BY clause");
                }
                PbS.AddTopNode(column, groupNodes);
              }
              else
              {
                check = column.Bj();
                if (check)
                {
                  PbS.AddTopNode(column, orderNodes);
                }
                else
                {
                  check = column.Bo() || column.Bh();
                  if (!check)
                  {
                    check = column.Bi();
                    if (check)
                    {
                      PbS.AddTopNode(column, havingNodes);
                    }
                  }
                }
              }
            }
          }
        }
      }
      // ORDER BY is checked only when the query aggregates or groups. HAVING is always checked, so
      // an ungrouped HAVING column with no aggregate fails.
      bool validateOrder = hasAggregate || groupNodes.Count > 0;
      if (validateOrder)
      {
        PbS.ValidateGroupedNodes(orderNodes, groupNodes, "ORDER BY", plan);
      }
      PbS.ValidateGroupedNodes(havingNodes, groupNodes, "HAVING", plan);
    }

    /// <summary>
    /// Stores the highest PWk ancestor that still has a parent, that is, the item directly under
    /// the clause root. For a in "a + b" under a PiS root, the stored node is "a + b". A column
    /// with no parent is stored itself.
    /// </summary>
    private static void AddTopNode(Pay column, HashSet<PWk> nodes)
    {
      PWk top = column;
      for (PWn node = top; node is PWk && node.BB() != null; node = node.BB())
      {
        top = (PWk)node;
      }
      nodes.Add(top);
    }

    /// <summary>
    /// Aggregate top nodes pass as they are. For any other top node, the first offending leaf found
    /// by b is reported along with the clause name.
    /// </summary>
    private static void ValidateGroupedNodes(HashSet<PWk> nodes, HashSet<PWk> groupNodes, string clause, Pat plan)
    {
      using (HashSet<PWk>.Enumerator enumerator = nodes.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          PWk node = enumerator.Current;
          bool check = node.Bo();
          if (!check)
          {
            PWn offending = PbS.b(node, groupNodes, plan);
            check = offending != null;
            if (check)
            {
              PbS.ThrowNotGrouped(offending.BE(), ((object)node == offending) ? "" : node.BE(), clause);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the first leaf in node that is not covered by a GROUP BY expression, or null when
    /// everything is covered. A node matching a group node through Rd is covered, and so is a node
    /// under a PiQ. Bh and Bo children are skipped. For ORDER BY a + b with GROUP BY a, the result
    /// is b.
    /// </summary>
    internal static PWn b(PWn node, HashSet<PWk> groupNodes, Pat plan)
    {
      foreach (PWk groupNode in groupNodes)
      {
        bool matches = node.Rd(groupNode, plan);
        if (matches)
        {
          return null;
        }
      }
      PWn result;
      if (node.BB() != null && node.BB() is PiQ)
      {
        result = null;
      }
      else
      {
        gCx<PWk> children = node.Bg();
        bool check = children != null;
        if (check)
        {
          using (Pkx<PWk> items = children.Q())
          {
            while (items.MoveNext())
            {
              PWk child = items.Current;
              check = child.Bh();
              if (check)
              {
                continue;
              }
              check = child.Bo();
              if (check)
              {
                continue;
              }
              PWn offending = PbS.b(child, groupNodes, plan);
              check = offending != null;
              if (check)
              {
                result = offending;
                return result;
              }
            }
          }
          result = null;
        }
        else
        {
          // A node with no child list that matched nothing is itself the offending leaf.
          result = node;
        }
      }
      return result;
    }

    private PoC<string, Piu> GetTableBindings()
    {
      // Uses the per-table view cached in aX, which is rebuilt after any removal through aX.D.
      PoC<string, Piu> result = this.bindings.U();
      return result;
    }

    protected override gCx<gfE> vn(Pat plan, gdE statement)
    {
      // The order matters. Joins add the joined tables to the list that later clauses bind
      // against, and the select list is bound before GROUP BY, ORDER BY and HAVING substitute
      // select-list references.
      gCx<gfE> tables = base.vn(plan, statement);
      this.BindJoins(tables);
      this.BindSelectList(statement, tables);
      this.BindCondition(statement.El(), tables, null, false, null);
      this.BindGroupAndOrder(statement, tables, plan);
      this.BindHaving(statement, tables);
      this.ApplyOptions(statement, plan);
      this.BindSubqueries(plan, tables);
      gCx<gfE> result = tables;
      return result;
    }

    protected override void gq(gCx<PCl<PiE>> items)
    {
      base.gq(items);
      // Bindings are cleared only after the base method has run.
      this.bindings.Clear();
    }

    protected override void vS(int level, Pat plan)
    {
      // With no parent scope, MergeBindings does nothing. Otherwise the parent's stars and named
      // columns are resolved against this scope before grouping is validated.
      this.MergeBindings((this.hc() == null) ? null : ((PbS)this.hc()).bindings, this.bindings, level);
      PbS.ValidateGrouping(this.GetTableBindings(), plan);
      plan.RB(this.GetTableBindings(), this.orderMismatch);
    }

    protected override gfE gP(gdE statement)
    {
      // The base source is passed through vw, which may rewrite a comma-separated FROM list as a
      // chain of joins.
      gfE table = base.gP(statement);
      gfE result = this.ResolveSource(statement, table);
      return result;
    }

    protected virtual void vR(gHQ<gHa> selectList, gCx<gfE> tables)
    {
      using (gHx<gHa> items = selectList.e())
      {
        while (items.MoveNext())
        {
          gHa item = items.Current;
          // Each item is built with its alias and no parent. Its columns are bound without
          // select-list substitution.
          PWk node = this.BuildNode(item, item.Em(), null, null, false, tables);
          gCx<Pay> columns = this.f(node, null, null, false, tables);
          using (Pkx<Pay> entries = columns.Q())
          {
            while (entries.MoveNext())
            {
              Pay column = entries.Current;
              this.C(column, tables);
            }
          }
        }
      }
    }

    protected virtual gHQ<gHW> gE(gdE statement)
    {
      // The statement must be a gff. Otherwise the cast throws InvalidCastException, and the same
      // holds in gB, vv, vX and vw.
      gff select = (gff)statement;
      gHQ<gHW> result = select.EK();
      return result;
    }

    protected virtual gHQ<gfr> gB(gdE statement)
    {
      gff select = (gff)statement;
      gHQ<gfr> result = select.Ei();
      return result;
    }

    protected virtual gHQ<gHa> gg(gdE statement)
    {
      gHQ<gHa> result = statement.Eu();
      return result;
    }

    protected virtual void vv(gdE statement, gCx<gfE> tables)
    {
      gff select = (gff)statement;
      // HAVING is bound with inHaving set, and with the select list so that aliases can be used
      // there.
      this.BindCondition(select.F(), tables, null, true, statement.Eu());
    }

    protected virtual void vX(gdE statement, Pat plan)
    {
      gff select = (gff)statement;
      // Hands the statement's Bu() and EZ() values to the plan.
      plan.En(select.Bu());
      plan.ES(select.EZ());
    }

    /// <summary>
    /// Starts from exactly one table, as Pov.D checks, and walks its I() join chain. Each joined
    /// table is appended before its join condition is bound, so the condition sees that table and
    /// the earlier ones.
    /// </summary>
    protected virtual void gh(gCx<gfE> tables)
    {
      Pov.D(tables.Pj() == 1);
      gfE table = tables.wj(0);
      for (gbi join = table.I(); join != null; join = table.I())
      {
        table = join.O();
        tables.Add(table);
        this.BindCondition(join.r(), tables, join, false, null);
      }
    }

    /// <summary>
    /// Starts at index 1, so the first table is never treated as a subquery source. For each later
    /// table that Pby.D accepts, its subquery's outer-reference columns are cleared with EB(null)
    /// and bound in this scope, and the references are registered with the plan as a Pak.
    /// </summary>
    protected virtual void z(Pat plan, gCx<gfE> tables)
    {
      int index = 1;
      while (index < tables.Pj())
      {
        gfE table = tables.wj(index);
        bool check = Pby.D(table);
        if (check)
        {
          gCx<Pog> references = this.GetOuterReferences(table.p(), tables);
          using (Pkx<Pog> items = references.Q())
          {
            while (items.MoveNext())
            {
              Pog reference = items.Current;
              Pay column = reference.J();
              reference.EB(null);
              this.C(column, tables);
            }
          }
          plan.Rg(table.p(), new Pak(references));
        }
        index++;
      }
    }

    /// <summary>
    /// When the first table has no join and FROM lists several sources, the sources are chained
    /// into joins from the last one backward, and the WHERE condition goes only on the join that is
    /// built first. For FROM a, b, c this gives a copy of b joined to c with the WHERE condition,
    /// then a copy of a joined to that with none, and the copy of a is returned.
    /// </summary>
    protected virtual gfE vw(gdE statement, gfE table)
    {
      gff select = (gff)statement;
      gHH condition = statement.El();
      gHQ<gfE> sources = select.G();
      bool check = table.I() == null && sources.a() > 1;
      gfE result;
      if (check)
      {
        gfE current = sources.qE(sources.a() - 1);
        int index = sources.a() - 2;
        while (index >= 0)
        {
          gbi join = new gbi(gdx.ik, current, condition);
          gfE source = sources.qE(index);
          source = new gfE(source.H(), source.Q(), source.W(), source.C(), join, null, source.p(), null, source.uH(), source.uo());
          current = source;
          condition = null;
          index--;
        }
        table = current;
      }
      result = table;
      return result;
    }

    /// <summary>
    /// Map from "table.column" to the group of bound columns under that key, ordered by the Piv
    /// comparer passed to the base. It also keeps a per-table view built on demand.
    /// </summary>
    public sealed class aX : PoC<string, PbS.aX.ag>
    {
      /// <summary>
      /// Per-table view built by U. D clears it.
      /// </summary>
      private PoC<string, Piu> groupedCache = null;

      /// <summary>
      /// Counter for columns with no explicit order. It starts at -1 and grows by 10000 per use.
      /// </summary>
      private int nextOrder = -1;

      public aX() : base(new Piv())
      {
      }

      /// <summary>
      /// Returns int.MaxValue for nodes flagged Bm, BK or Bj, and the given order when it is at
      /// least 0. Otherwise it takes the next counter value: 9999, then 19999, and so on, leaving
      /// gaps between automatic positions.
      /// </summary>
      private int GetSortKey(int order, PWk node)
      {
        bool plain = node == null || (!node.Bm() && !node.BK() && !node.Bj());
        int result;
        if (!plain)
        {
          result = int.MaxValue;
        }
        else
        {
          bool hasOrder = order >= 0;
          if (hasOrder)
          {
            result = order;
          }
          else
          {
            nextOrder += 10000;
            result = nextOrder;
          }
        }
        return result;
      }

      private string MakeKey(string column, string table)
      {
        string key = table + "." + column;
        return key;
      }

      public void G(int level, int order, Pay column)
      {
        // The key joins Bc() and BY() with a dot. Columns sharing both values land in one group,
        // which ag.U checks for ambiguity.
        string key = this.MakeKey(column.BY(), column.Bc());
        bool exists = this.ContainsKey(key);
        PbS.aX.ag group;
        if (exists)
        {
          group = this.Ei(key);
        }
        else
        {
          group = new PbS.aX.ag();
          this.Rj(key, group);
        }
        group.t(level, this.GetSortKey(order, column), column);
      }

      public void D(Pay column)
      {
        // The group is found through the column's hP(), which ag.t assigns, rather than through
        // the key. The key is used only to remove the entry once its group is empty.
        PbS.aX.ag group = column.hP();
        string key = this.MakeKey(column.BY(), column.Bc());
        Pov.D(group != null, "Associated node is not assigned");
        group.D().Remove(column);
        bool empty = group.D().Pj() == 0;
        if (empty)
        {
          this.Remove(key);
        }
        this.groupedCache = null;
      }

      /// <summary>
      /// Regroups every bound column by its table's N() into aO lists. The result is cached until
      /// the next removal through D.
      /// </summary>
      public PoC<string, Piu> U()
      {
        bool cached = this.groupedCache != null;
        PoC<string, Piu> result;
        if (cached)
        {
          result = this.groupedCache;
        }
        else
        {
          PoC<string, Piu> byTable = new PoC<string, Piu>(new Piv());
          using (SortedDictionary<string, PbS.aX.ag>.ValueCollection.Enumerator groups = this.Values.GetEnumerator())
          {
            while (groups.MoveNext())
            {
              PbS.aX.ag group = groups.Current;
              using (Pkx<Pay> items = group.D().Q())
              {
                while (items.MoveNext())
                {
                  Pay column = items.Current;
                  string tableName = column.hd().N();
                  bool isNew = !byTable.ContainsKey(tableName);
                  Piu tableColumns;
                  if (isNew)
                  {
                    tableColumns = new PbS.aO();
                    byTable.Rj(tableName, tableColumns);
                  }
                  else
                  {
                    tableColumns = byTable.Ei(tableName);
                  }
                  tableColumns.gu(column);
                }
              }
            }
          }
          this.groupedCache = byTable;
          result = byTable;
        }
        return result;
      }

      /// <summary>
      /// Holds the columns bound under one key, in the order they were added.
      /// </summary>
      public sealed class ag
      {
        private gCx<Pay> items = new gCx<Pay>();

        /// <summary>
        /// Ri produces the bound form of the column for this level and group, and Pv sets its sort
        /// key. When the column has an owner, the bound form takes its place in the tree, so later
        /// tree walks see the bound node.
        /// </summary>
        public void t(int level, int order, Pay column)
        {
          Pov.D(column != null);
          PWn owner = column.BB();
          Pay bound = column.Ri(level, this);
          bound.Pv(order);
          bool hasOwner = owner != null;
          if (hasOwner)
          {
            owner.Ru(column, bound);
          }
          this.items.Add(bound);
        }

        /// <summary>
        /// Counts only the non-Bm columns. Two or more of them mean the key is ambiguous.
        /// </summary>
        public bool U()
        {
          int count = 0;
          bool result;
          using (Pkx<Pay> entries = this.items.Q())
          {
            while (entries.MoveNext())
            {
              Pay column = entries.Current;
              bool skip = column.Bm();
              if (!skip)
              {
                count++;
              }
            }
          }
          result = count > 1;
          return result;
        }

        public gCx<Pay> D()
        {
          gCx<Pay> result = this.items;
          return result;
        }
      }
    }

    /// <summary>
    /// Per-table column list used for the view in aX.U. Its index starts at -1 until BZ sets it.
    /// </summary>
    public sealed class aO : gCx<Pay>, Piu
    {
      private int index;

      public aO()
      {
        this.index = -1;
      }

      public int il()
      {
        int result = this.index;
        return result;
      }

      public void BZ(int value)
      {
        this.index = value;
      }

      public gCx<Pay> id()
      {
        gCx<Pay> result = this;
        return result;
      }

      public void gu(Pay column)
      {
        this.Add(column);
      }
    }

    /// <summary>
    /// Literal node created in BuildItemNode for items whose table name carries the marked prefix.
    /// It is built from a gMo.Eh literal of the item's name, with the given index set through PR
    /// and EE and the table through EP.
    /// </summary>
    internal sealed class aY : PiP
    {
      private bool evaluating = false;

      public aY(int index, string name, gfE table) : base(new gMa(new gMW(gMo.Eh, name)), null, name, name)
      {
        this.PR(index);
        this.EE(index);
        this.EP(table);
      }

      /// <summary>
      /// Does nothing, so the plan receives nothing from this node here.
      /// </summary>
      public override void PX(Pat plan)
      {
      }

      /// <summary>
      /// Marks the node as evaluating while the base runs. The finally block resets the flag even
      /// when evaluation throws.
      /// </summary>
      public override PWl Pw(Pag context)
      {
        PWl result;
        try
        {
          this.evaluating = true;
          result = base.Pw(context);
        }
        finally
        {
          this.evaluating = false;
        }
        return result;
      }

      /// <summary>
      /// Reports Bh() as true except while Pw is evaluating. For example, f and b treat it as a Bh
      /// column outside evaluation.
      /// </summary>
      public override bool Bh()
      {
        bool result = !this.evaluating;
        return result;
      }

      /// <summary>
      /// The copy is built from the index, name and table only, so a copy never starts in the
      /// evaluating state.
      /// </summary>
      protected override Paz hE()
      {
        Paz copy = new PbS.aY(this.BA(), this.hn(), this.hd());
        return copy;
      }
    }
  }
}
