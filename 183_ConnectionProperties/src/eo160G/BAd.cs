/*
 * Gathers the column nodes (BdA) reachable from the expression trees of a set of tables. It keeps
 * them as an ordered list of root nodes, plus separate lists for one criteria tree and one extra
 * tree. Sh must supply the tables and SE the BXp column set before nf first runs, because nf
 * builds the lists lazily and fills the column set through UpdateColumns. S later binds each
 * column to a position and column info per table, expanding * into one column per entry. hp then
 * builds the BXQ map that the per-table lookups read.
 */
using System;
using System.Collections;

namespace eo160G {
  internal class BAd : BAA {
    private BdL<string, BXj> tableMap;
    private BAF<BAg> columns;
    private BXp columnSet;
    private BXQ resultMap;
    private bool enabled = false;
    /// <summary>
    /// Count of root columns that are not oX, ok or oQ; nf recomputes it and S grows it whenever a
    /// * expands into several columns.
    /// </summary>
    private int plainColumnCount = 0;
    private BAF<BAg> criteriaNodes = new BAF<BAg>();
    private BAF<BAg> extraNodes = new BAF<BAg>();
    private bool includeExtraNodes = false;
    private BXK<int, BAF<BHp>> tablesByIndex = new BXK<int, BAF<BHp>>();
    private int firstIndex = 0;
    private int secondIndex = 0;

    /// <summary>
    /// The criteria and extra lists hold their root at index 0, so only that first entry is walked;
    /// recursion from the root already reaches every BdA below it. Their columns are appended after
    /// the main ones, and the combined list goes to the column set, which therefore requires SE to
    /// have run.
    /// </summary>
    private void UpdateColumns() {
      BAF<BdA> all = new BAF<BdA>();
      gYX<BAg> nodes = columns.N();
      try {
        while (nodes.MoveNext()) {
          all.I(CollectColumns(nodes.Current));
        }
      } finally {
        if (nodes != null) ((IDisposable)nodes).Dispose();
      }
      BAF<BdA> extra = new BAF<BdA>();
      nodes = criteriaNodes.N();
      try {
        if (nodes.MoveNext()) {
          extra.I(CollectColumns(nodes.Current));
        }
      } finally {
        if (nodes != null) ((IDisposable)nodes).Dispose();
      }
      nodes = extraNodes.N();
      try {
        if (nodes.MoveNext()) {
          extra.I(CollectColumns(nodes.Current));
        }
      } finally {
        if (nodes != null) ((IDisposable)nodes).Dispose();
      }
      gYX<BdA> extraColumns = extra.N();
      try {
        while (extraColumns.MoveNext()) {
          all.Add(extraColumns.Current);
        }
      } finally {
        if (extraColumns != null) ((IDisposable)extraColumns).Dispose();
      }
      columnSet.d(all);
    }

    /// <summary>
    /// BAo nodes and childless nodes are kept whole. Any other node is replaced by its flattened
    /// children, so a non-BAo parent with leaf children Q and R yields Q, R.
    /// </summary>
    private BAF<BAg> FlattenNodes(BAF<BAM> nodes) {
      BAF<BAg> result = new BAF<BAg>();
      gYX<BAM> it = nodes.N();
      try {
        while (it.MoveNext()) {
          BAg node = it.Current;
          if (node is BAo) {
            result.Add(node);
          } else {
            BAF<BAM> children = node.oV();
            if (children != null && children.K() != 0) {
              result.I(FlattenNodes(children));
            } else {
              result.Add(node);
            }
          }
        }
      } finally {
        if (it != null) ((IDisposable)it).Dispose();
      }
      return result;
    }

    /// <summary>
    /// Children are resolved first, and any child that expands is replaced in its parent by each
    /// copy through hw. A BdA whose table name does not match the current table under BpA.j is left
    /// untouched and yields null.
    /// </summary>
    private BAF<BdA> ResolveColumns(bool qualify, bool prefixed, BXK<string, BUp> columnInfos, BUp[] allColumns, BAg node, BHp table, int offset, BAF<BAg> selected) {
      BAF<BAM> children = node.oV();
      BAF<BdA> expanded = null;
      if (children != null) {
        gYX<BAM> it = children.N();
        try {
          while (it.MoveNext()) {
            BAM child = it.Current;
            expanded = ResolveColumns(qualify, prefixed, columnInfos, allColumns, child, table, offset, selected);
            if (expanded != null) {
              gYX<BdA> replacements = expanded.N();
              try {
                while (replacements.MoveNext()) {
                  node.hw(child, replacements.Current);
                }
              } finally {
                if (replacements != null) ((IDisposable)replacements).Dispose();
              }
              expanded = null;
            }
          }
        } finally {
          if (it != null) ((IDisposable)it).Dispose();
        }
      }
      if (node is BdA) {
        BdA column = (BdA)node;
        if (!BpA.j(column.aS().x(), table.x())) {
          return null;
        }
        bool found;
        // A star expands to one copy per entry of allColumns, limited to this table's entries when
        // prefixed. Each copy's position is offset plus the entry's A(), so offset 3 and A() 2
        // give 5.
        if (BpA.j(column.aU(), "*")) {
          expanded = new BAF<BdA>();
          found = true;
          foreach (BUp info in allColumns) {
            if (prefixed && !BpA.j(info.l(), table.x())) {
              continue;
            }
            BdA copy = column.Sn(column.aD(), column.ao());
            expanded.Add(copy);
            int position = offset + info.A();
            copy.So(position, AdjustColumnInfo(qualify, info, table.x()));
          }
        } else {
          // The key is lowercased before lookup: with prefixed set, column Id of table Orders is
          // looked up as id::orders.
          string key = prefixed ? string.Concat(column.aU(), "::", column.aS().x()) : column.aU();
          key = key.ToLower();
          found = columnInfos.ContainsKey(key);
          if (found) {
            BUp info = columnInfos.b(key);
            int position = offset + info.A();
            column.So(position, AdjustColumnInfo(qualify, info, table.x()));
          }
        }
        // An unmatched column is tolerated only when it reports nS(); otherwise resolution stops
        // with an exception naming the column.
        if (!found && !column.nS()) {
          throw new System.Exception(string.Concat("Column '", node.of(), "' is not recognized"));
        }
      }
      return expanded;
    }

    /// <summary>
    /// Without qualify the info is returned unchanged. Otherwise a non-empty InternalTableName
    /// attribute is blanked on a copy of the attributes, and the result is rebuilt carrying
    /// tableName as its table.
    /// </summary>
    private BUp AdjustColumnInfo(bool qualify, BUp info, string tableName) {
      if (!qualify) {
        return info;
      }
      string internalName = info.G("InternalTableName");
      gYd attributes = null;
      if (internalName != null && internalName.Length > 0) {
        attributes = info.JQ();
        attributes.v("InternalTableName", "");
      }
      info = new BUp(info, attributes);
      return new BUp(info.A(), info.K(), info.F(), tableName, info);
    }

    public void oE(bool value) {
      this.enabled = value;
    }

    public bool na() {
      return this.enabled;
    }

    public void Sh(BdL<string, BXj> tables, bool includeExtra) {
      tableMap = tables;
      includeExtraNodes = includeExtra;
    }

    /// <summary>
    /// nf runs first so the lists exist. For each table the current columns are copied into
    /// selected, so columns can be edited while that copy is walked.
    /// </summary>
    public void S(bool qualify, bool prefixed, BAF<BHp> tableList, BXK<string, BUp> columnInfos, BUp[] allColumns, int offset) {
      BAF<BAg> selected = new BAF<BAg>();
      selected.I(nf());
      BAF<BdA> expanded = null;
      gYX<BHp> tableIt = tableList.N();
      try {
        while (tableIt.MoveNext()) {
          BHp table = tableIt.Current;
          selected.Clear();
          selected.I(columns);
          int index = 0;
          gYX<BAg> nodes = selected.N();
          try {
            while (nodes.MoveNext()) {
              BAg node = nodes.Current;
              expanded = ResolveColumns(qualify, prefixed, columnInfos, allColumns, node, table, offset, selected);
              // Replacing one node by n copies shifts later nodes by n-1. With columns a, *, b and
              // * expanding to three, the copies fill positions 1 to 3 and index reaches 4, which
              // is b's new position.
              if (expanded != null && expanded.K() > 0) {
                columns.RemoveAt(index);
                int position = index;
                gYX<BdA> replacements = expanded.N();
                try {
                  while (replacements.MoveNext()) {
                    columns.d(position++, replacements.Current);
                  }
                } finally {
                  if (replacements != null) ((IDisposable)replacements).Dispose();
                }
                int added = -1 + expanded.K();
                index += added;
                plainColumnCount += added;
              }
              index++;
            }
          } finally {
            if (nodes != null) ((IDisposable)nodes).Dispose();
          }
          nodes = criteriaNodes.N();
          try {
            if (nodes.MoveNext()) {
              ResolveColumns(qualify, prefixed, columnInfos, allColumns, nodes.Current, table, offset, selected);
            }
          } finally {
            if (nodes != null) ((IDisposable)nodes).Dispose();
          }
          nodes = extraNodes.N();
          try {
            if (nodes.MoveNext()) {
              ResolveColumns(qualify, prefixed, columnInfos, allColumns, nodes.Current, table, offset, selected);
            }
          } finally {
            if (nodes != null) ((IDisposable)nodes).Dispose();
          }
        }
      } finally {
        if (tableIt != null) ((IDisposable)tableIt).Dispose();
      }
      UpdateColumns();
    }

    public void SE(BAF<BUn> items, BXX context) {
      this.columnSet = new BXp(items, context);
    }

    /// <summary>
    /// Calling nf first ensures the column set has been filled before it is returned.
    /// </summary>
    public BXB nQ() {
      nf();
      return this.columnSet;
    }

    private BAF<BdA> CollectColumns(BAg node) {
      BAF<BdA> found = new BAF<BdA>();
      BAF<BAM> children = node.oV();
      if (children != null) {
        gYX<BAM> it = children.N();
        try {
          while (it.MoveNext()) {
            found.I(CollectColumns(it.Current));
          }
        } finally {
          if (it != null) ((IDisposable)it).Dispose();
        }
      }
      if (node is BdA) {
        found.Add((BdA)node);
      }
      return found;
    }

    /// <summary>
    /// Built once and cached, so later calls return the same list. Each BdA is climbed to its
    /// topmost ancestor through oi(). An oB root becomes the criteria root and, when extras are
    /// included, an ok root becomes the extra root; in both cases the last one seen wins. Remaining
    /// roots are deduplicated through the dictionary's keys.
    /// </summary>
    public BAF<BAg> nf() {
      if (columns != null) {
        return columns;
      }
      BAg criteriaRoot = null;
      BAg extraRoot = null;
      System.Collections.Generic.Dictionary<BAg, object> roots = new System.Collections.Generic.Dictionary<BAg, object>();
      foreach (BXj table in tableMap.Values) {
        gYX<BdA> it = table.aR().N();
        try {
          while (it.MoveNext()) {
            BAg root = it.Current;
            while (root.oi() != null) {
              root = root.oi();
            }
            if (root.oB()) {
              criteriaRoot = root;
            } else if (includeExtraNodes && root.ok()) {
              extraRoot = root;
            } else if (!roots.ContainsKey(root)) {
              roots.Add(root, Present);
            }
          }
        } finally {
          if (it != null) ((IDisposable)it).Dispose();
        }
      }
      if (criteriaRoot != null) {
        this.criteriaNodes = FlattenNodes(criteriaRoot.oV());
        this.criteriaNodes.Insert(0, criteriaRoot);
      }
      if (extraRoot != null) {
        extraNodes = FlattenNodes(extraRoot.oV());
        extraNodes.Insert(0, extraRoot);
      }
      BAF<BAg> result = new BAF<BAg>();
      foreach (BAg root in roots.Keys) {
        result.Add(root);
      }
      // Roots are ordered ascending by nT() through ir before the plain count is taken and the
      // list is cached.
      BAg[] sorted = result.K(typeof(BAg));
      System.Array.Sort<BAg>(sorted, new BAd.ir());
      plainColumnCount = 0;
      foreach (BAg node in sorted) {
        if (!node.oX() && !node.ok() && !node.oQ()) {
          plainColumnCount++;
        }
      }
      result.Clear();
      result.I(sorted);
      columns = result;
      UpdateColumns();
      return result;
    }

    public sealed class ir : System.Collections.Generic.IComparer<BAg> {

      public int Compare(BAg x, BAg y) {
        return x.nT() - y.nT();
      }
    }

    public int nR() {
      return plainColumnCount;
    }

    public int nL() {
      return firstIndex;
    }

    public void oS(int value) {
      firstIndex = value;
    }

    public int nB() {
      return secondIndex;
    }

    public void oh(int value) {
      secondIndex = value;
    }

    public BAF<BAg> ni() {
      return this.criteriaNodes;
    }

    public BAF<BAg> nV() {
      return extraNodes;
    }

    public BAF<BHp> Dp(int index) {
      return tablesByIndex.b(index);
    }

    public void ST(int index, BAF<BHp> tables) {
      if (tablesByIndex == null) {
        tablesByIndex = new BXK<int, BAF<BHp>>();
      }
      tablesByIndex.d(index, tables);
    }

    /// <summary>
    /// The map is created on the first call only, and later first/second values are ignored. It
    /// must exist before oU, Dz, oT or hz read it.
    /// </summary>
    public void hp(int first, int second) {
      if (this.resultMap == null) {
        this.resultMap = new BXQ(tablesByIndex, nf(), first, second, this.columnSet.af());
      }
    }

    public bool oU(BHp table) {
      return this.resultMap.x(table);
    }

    public string Dz(BHp table) {
      return this.resultMap.F(table);
    }

    public BAF<BUn> oT(BHp table) {
      return this.resultMap.s(table);
    }

    public BdL<BdA, Bpj> hz(BHp table, int index) {
      return this.resultMap.l(table, index);
    }

    /// <summary>
    /// Placeholder value for the dictionary in nf, which is used only for its keys.
    /// </summary>
    private static object Present = new object();
  }
}
