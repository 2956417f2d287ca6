/*
 * Builds a query's column tree and turns it into native SELECT commands. GetColumns runs once and
 * caches its result: it gathers the root nodes reachable from the providers, sets aside one
 * primary root and one secondary root, and sorts the other roots by order. It then counts the
 * visible roots and flattens every ResultColumn leaf into resultColumns. ExpandColumns binds those
 * columns to source column metadata, replaces each "*" with one column per metadata entry, and
 * rebuilds the result list. BuildResultsBySource-based BuildCommands writes the select list, FROM
 * target and pivot marker, and emits one command per clause; InitializeDataSource must run before
 * it. ApplyPivot rewrites a grouped query into nested derived queries for PIVOT and UNPIVOT
 * sources.
 */
using System;
using System.Collections; 
using System.Collections.Generic; 

namespace App.Failures
{
  /// <summary>
  /// Holds the cached column list and the result columns derived from it, which other members
  /// share. Anything that reads resultColumns depends on GetColumns having run first, and
  /// CollectResults calls GetColumns itself to make sure of that.
  /// </summary>
  internal class QueryBuilder  : QueryPlannerBase
  {
    /// <summary>
    /// Supplies the column nodes that GetColumns walks, so SetProviders has to be called before the
    /// first GetColumns call.
    /// </summary>
    private ProviderMap<string, Provider>  providers;
    /// <summary>
    /// Stays null until GetColumns fills it, and that null is what marks the cache as empty. Once
    /// it is set, later calls to SetProviders do not change the list.
    /// </summary>
    private CellList<ColumnNode>  columns;
    private QueryContext  context;
    private DataSource  dataSource;
    /// <summary>
    /// Contains the ResultColumn leaves of every node in columns, followed by those of the first
    /// primary node and the first secondary node. Only BuildResultColumns assigns it.
    /// </summary>
    private CellList<ResultColumn>  resultColumns;
    /// <summary>
    /// Lists the aliases that star expansion leaves out; IsFilteredColumn compares against them
    /// without regard to case.
    /// </summary>
    private ExpressionList<ColumnExpression>  filterColumns;
    private bool  enabled = false;
    /// <summary>
    /// Counts the sorted roots that are not hidden, secondary or internal. Each star expansion then
    /// adds its extra columns to this count.
    /// </summary>
    private int  resultCount = 0;
    /// <summary>
    /// Holds the primary root followed by its flattened descendants, and stays empty when no
    /// primary root is found.
    /// </summary>
    private CellList<ColumnNode>  primaryColumns = new CellList<ColumnNode>();
    private CellList<ColumnNode>  secondaryColumns = new CellList<ColumnNode>();
    private bool  includeSecondary = false;
    /// <summary>
    /// Entry 0 of this map is the table list that InitializeDataSource passes to
    /// DataSource.Register.
    /// </summary>
    private KeyValueMap<int, CellList<Expr>>  columnsByIndex = new KeyValueMap<int, CellList<Expr>>();
    /// <summary>
    /// Maps each node to its cached counterpart; ExpandColumnList expands the columns of every
    /// cached node against each source.
    /// </summary>
    private KeyValueMap<ChildrenNode, CachedNode>  cachedNodes = new KeyValueMap<ChildrenNode, CachedNode>();
    private int  rowLimit = 0;
    private int  rowOffset = 0;
    /// <summary>
    /// BuildCommands looks up the alias for its source here and passes it to BuildClauses, which
    /// gets null when no alias was set.
    /// </summary>
    private KeyValueMap<Expr, string>  aliases = new KeyValueMap<Expr, string>();
    public QueryBuilder(QueryContext  queryContext) 
    {
      context = queryContext;
    }
    
    /// <summary>
    /// Collects the result columns of every node in columns, in list order, then adds those of the
    /// first primary node and the first secondary node, and binds every unbound column that is not
    /// a ConstantColumn. When markExtras is true, the column expressions of the first resultCount
    /// nodes record a table-plus-column key. Any later column whose expression is an aggregate and
    /// whose key was not recorded is marked skipped. For example, with resultCount 2 and nodes A, B
    /// and C, an aggregate in C over a column that A and B do not show gets skipped.
    /// </summary>
    private void BuildResultColumns(bool  markExtras) 
    {
      CellList<ResultColumn>  collected = new CellList<ResultColumn>();
      // The set is created only when markExtras is true, and it is read only inside the markExtras
      // branch.
      HashSet<string>  seen = markExtras ? new HashSet<string>() : null;
      int  index = 0;
      CellList<ResultColumn>  nodeColumns;
      SqlExpression  expression;
      string  key;
      CellList<ResultColumn>  extra;
      foreach (ColumnNode  node in columns) {
        nodeColumns = this.CollectResultColumns(node);
        collected.AddRange(nodeColumns);
        if (markExtras) {
          foreach (ResultColumn  column in nodeColumns) {
            expression = column.GetExpression();
            if (expression is ColumnExpression) {
              // Joins the table name and column name with no separator, then lowercases the result
              // so that the comparison ignores case.
              key = column.GetSource().GetTableName() + column.GetColumnName();
              key = key.ToLower();
              // index counts nodes, not columns, so every column under one of the first
              // resultCount nodes counts as visible.
              if (index < resultCount) {
                seen.Add(key);
              }
               else 
              if (context.GetFunctionRegistry().GetKind((IValueHolder)expression) == FunctionKind.Aggregate) {
                if (!seen.Contains(key))
                column.SetSkipped(true);
              }
            }
          }
        }
        index ++;
      }
      extra = new CellList<ResultColumn>();
      // Each of these loops stops after its first element. That element is the root that
      // GetColumns inserts at index 0, and CollectResultColumns already covers the root's whole
      // subtree.
      foreach (ColumnNode  node in primaryColumns) {
        extra.AddRange(this.CollectResultColumns(node));
        break;
      }
      foreach (ColumnNode  node in secondaryColumns) {
        extra.AddRange(this.CollectResultColumns(node));
        break;
      }
      foreach (ResultColumn  column in extra) {
        collected.Add(column);
      }
      // Binding runs after the extra columns are appended, so the primary and secondary columns
      // are bound as well.
      foreach (ResultColumn  column in collected) {
        if (column.IsUnbound() && !(column is ConstantColumn))
        column.Bind(this);
      }
      resultColumns = collected;
    }
    
    /// <summary>
    /// Flattens depth first. Leaf nodes and nodes without children are kept as they are, and a node
    /// that has children is replaced by its flattened descendants rather than kept itself. For
    /// example, children [B, C(D)] become [B, D].
    /// </summary>
    private CellList<ColumnNode>  FlattenChildren(CellList<ChildNode>  children) 
    {
      CellList<ColumnNode>  flattened = new CellList<ColumnNode>();
      CellList<ChildNode>  grandChildren;
      CellList<ColumnNode>  result;
      foreach (ColumnNode  child in children) {
        if (child is LeafNode) {
          flattened.Add(child);
        }
         else {
          grandChildren = child.GetChildren();
          if (grandChildren == null || grandChildren.GetCount() == 0) {
            flattened.Add(child);
          }
           else {
            flattened.AddRange(FlattenChildren(grandChildren));
          }
        }
      }
      result = flattened;
      return result;
    }
    
    /// <summary>
    /// Climbs parent links to the topmost ancestor and reports whether that ancestor is a
    /// TableRootNode.
    /// </summary>
    private bool  HasTableRoot(ColumnNode  node) 
    {
      while (node.GetParent() != null) {
        node = node.GetParent();
      }
      bool  result = node is TableRootNode;
      return result;
    }
    
    /// <summary>
    /// Matches the name against each filter alias without regard to case; when no filter list is
    /// set, nothing is filtered.
    /// </summary>
    private bool  IsFilteredColumn(string  name) 
    {
      if (filterColumns != null) {
        foreach (ColumnExpression  column in filterColumns) {
          if (StringUtil.EqualsIgnoreCase(name, column.GetAlias())) {
            return true;
          }
        }
      }
      return false;
    }
    
    /// <summary>
    /// Recurses into the children first and swaps each child for whatever its own expansion
    /// returns. A ResultColumn that belongs to the given source is then resolved against the
    /// metadata. The method returns a list of clones only for "*", and null in every other case, so
    /// callers replace a node only when a star was expanded. It throws when a column that is not a
    /// function cannot be matched.
    /// </summary>
    private CellList<ResultColumn>  ExpandNode(bool  copyInfo, bool  qualified, KeyValueMap<string, CellList<ColumnInfo>>  infosByName, ColumnInfo[] infos, ColumnNode  node, Expr  source, int  offset) 
    {
      CellList<ChildNode>  children = node.GetChildren();
      CellList<ResultColumn>  expanded = null;
      if (children != null) {
        foreach (ChildNode  child in children) {
          expanded = ExpandNode(copyInfo, qualified, infosByName, infos, child, source, offset);
          if (expanded != null) {
            foreach (ResultColumn  replacement in expanded) {
              node.ReplaceChild(child, replacement);
            }
            expanded = null;
          }
        }
      }
      if (node is ResultColumn) {
        ResultColumn  column = (ResultColumn)node;
        bool  tableRoot = HasTableRoot(node);
        // Under a table root, ownership is checked by table name; otherwise it is checked by
        // alias. Both checks ignore case.
        string  owner = tableRoot ? column.GetSource().GetTableName() : column.GetSource().GetAlias();
        if (!StringUtil.EqualsIgnoreCase(owner, tableRoot ? source.GetTableName() : source.GetAlias()))
        return null;
        string  key;
        bool  matched = false;
        // Clones the star column once for each metadata entry. When qualified is true, only
        // entries whose table alias equals the source alias are used, and filtered names are left
        // out. The ordinal is offset plus the entry's own ordinal, so offset 3 and ordinal 2 give
        // 5.
        if (StringUtil.EqualsIgnoreCase(column.GetColumnName(), "*")) {
          expanded = new CellList<ResultColumn>();
          matched = true;
          foreach (ColumnInfo  info in infos) {
            if (!qualified || StringUtil.EqualsIgnoreCase(info.GetTableAlias(), source.GetAlias())) {
              if (IsFilteredColumn(info.GetName()))
              continue;
              ResultColumn  copy = column.Clone();
              expanded.Add(copy);
              int  ordinal = offset + info.GetOrdinal();
              copy.SetColumn(ordinal, PrepareColumnInfo(copyInfo, info, source.GetAlias()));
            }
          }
        }
         else {
          ColumnInfo  found = null;
          // An explicit reference is matched by metadata name before any lookup by key is tried.
          if (column.HasReference()) {
            foreach (ColumnInfo  info in infos) {
              if (StringUtil.EqualsIgnoreCase(info.GetName(), column.GetReference())) {
                found = info;
                break;
              }
            }
          }
          if (found == null) {
            // Qualified keys have the form "name::alias" and are lowercased, so infosByName must
            // be keyed the same way. For example, "Id" with alias "o" becomes "id::o".
            key = qualified ? column.GetColumnName() + "::" + column.GetSource().GetAlias() : column.GetColumnName();
            key = key.ToLower();
            if (infosByName.ContainsKey(key)) {
              CellList<ColumnInfo>  candidates = infosByName.Get(key);
              // When one key maps to several metadata entries, the ambiguity is reported through
              // QueryTranslator.
              if (candidates.GetCount() > 1)
              QueryTranslator.ThrowAmbiguousColumn(candidates.GetAt(0).GetName(), null);
              found = candidates.GetAt(0);
            }
          }
          if (found != null) {
            matched = true;
            int  ordinal = offset + found.GetOrdinal();
            column.SetColumn(ordinal, PrepareColumnInfo(copyInfo, found, source.GetAlias()));
          }
        }
        // The error message names the column as qualifier.name, or as the bare name when the node
        // has no qualifier.
        if (!matched && !column.IsFunction()) {
          key = node.GetQualifier();
          key = StringUtil.IsNullOrEmpty(key) ? node.GetName() : key + "." + node.GetName();
          throw new Exception("Column or function '" + key + "' is not recognized");
        }
      }
      return expanded;
    }
    
    /// <summary>
    /// When copy is false, the shared info object is returned as it is. Otherwise a ColumnInfoCopy
    /// is built with the given table alias. When InternalTableName is non-empty, every property is
    /// copied as alternating name and value entries, followed by one more InternalTableName pair;
    /// when it is empty, the property list stays null.
    /// </summary>
    private ColumnInfo  PrepareColumnInfo(bool  copy, ColumnInfo  info, string  tableAlias) 
    {
      string  internalName;
      CellList<string>  properties;
      ColumnInfo  result;
      if (!copy) {
        result = info;
      }
       else {
        // Table aliases that begin with this fixed prefix keep the original info even when a copy
        // is requested.
        if (tableAlias != null && tableAlias.StartsWith("mq1234567890")) {
          result = info;
        }
         else {
          internalName = info.GetProperty("InternalTableName");
          properties = null;
          if (internalName != null && internalName.Length > 0) {
            properties = new CellList<string>();
            foreach (string  name in info.GetPropertyNames()) {
              properties.Add(name);
              properties.Add(info.GetProperty(name));
            }
            properties.Add("InternalTableName");
            properties.Add("");
          }
          result = new ColumnInfoCopy(info.GetOrdinal(), info.GetCatalog(), info.GetSchema(), info.GetTable(), tableAlias, info.GetColumnName(), info.GetName(), info.GetDataType(), info.GetLength(), info.GetPrecision(), info.GetScale(), info.IsNullable(), info.IsReadOnly(), info.IsAutoIncrement(), info.GetDescription(), info.GetDefaultValue(), info.IsUnique(), info.IsKey(), info.IsHiddenColumn(), info.GetSourceType(), info.IsPseudo(), properties);
        }
      }
      return result;
    }
    
    /// <summary>
    /// A source that is not a join takes every result column that carries its alias. For a join,
    /// each leaf table returned by QueryTranslator.GetLeafColumns claims, in leaf order, the
    /// remaining columns whose qualifier PathUtil.Matches its alias, so the first matching leaf
    /// wins. Columns that no leaf matches end up in no group. sources is filled in the same order
    /// as the groups, and callers iterate it.
    /// </summary>
    private KeyValueMap<Expr, CellList<ResultColumn>>  GroupResultsBySource(Expr  source, CellList<Expr>  sources) 
    {
      KeyValueMap<Expr, CellList<ResultColumn>>  groups = new KeyValueMap<Expr, CellList<ResultColumn>>();
      CellList<ResultColumn>  results, remaining;
      CellList<Expr>  leaves;
      string  alias;
      CellList<ResultColumn>  group;
      int  index;
      ResultColumn  column;
      KeyValueMap<Expr, CellList<ResultColumn>>  result;
      if (!source.IsJoin()) {
        results = CollectResults(source.GetAlias());
        groups.Put(source, results);
        sources.Add(source);
        result = groups;
      }
       else {
        remaining = CollectResults(null);
        leaves = QueryTranslator.GetLeafColumns(source);
        foreach (Expr  leaf in leaves) {
          alias = leaf.GetAlias();
          group = new CellList<ResultColumn>();
          groups.Put(leaf, group);
          sources.Add(leaf);
          // index moves forward only when nothing was removed, because RemoveAt shifts the next
          // column into the current slot.
          for (index = 0;
          index < remaining.GetCount();) {
            column = remaining.GetAt(index);
            if (PathUtil.Matches(alias, column.GetQualifier())) {
              remaining.RemoveAt(index);
              group.Add(column);
            }
             else {
              index ++;
            }
          }
        }
        result = groups;
      }
      return result;
    }
    
    public void SetEnabled(bool  value) 
    {
      enabled = value;
    }
    
    public bool  IsEnabled() 
    {
      bool  result = enabled;
      return result;
    }
    
    /// <summary>
    /// Must be called before the first GetColumns. When withSecondary is false, a secondary root is
    /// treated like any other root and is sorted into columns.
    /// </summary>
    public void SetProviders(ProviderMap<string, Provider>  providerMap, bool  withSecondary) 
    {
      providers = providerMap;
      includeSecondary = withSecondary;
    }
    
    /// <summary>
    /// Walks the nodes by position and offers each node to the sources in turn. The first source
    /// that returns a non-empty expansion has its columns spliced in place of the node. position
    /// then skips past the inserted columns, and resultCount grows by the number of columns added.
    /// For example, a star at position 1 that expands to 4 columns fills positions 1 to 4, added is
    /// 3, and the next node examined is at position 5.
    /// </summary>
    private void ExpandColumnList(CellList<ColumnNode>  nodes, bool  copyInfo, bool  qualified, CellList<Expr>  sources, KeyValueMap<string, CellList<ColumnInfo>>  infosByName, ColumnInfo[] infos, int  offset) 
    {
      int  position = 0;
      while (position < nodes.GetCount()) {
        ColumnNode  node = nodes.GetAt(position);
        CellList<ResultColumn>  expanded;
        int  insertAt;
        int  added;
        // Each source is tried in turn against the node at the current position. After a
        // replacement, the remaining sources are skipped.
        foreach (Expr  source in sources) {
          expanded = ExpandNode(copyInfo, qualified, infosByName, infos, node, source, offset);
          if (expanded != null && expanded.GetCount() > 0) {
            nodes.RemoveAt(position);
            insertAt = position;
            foreach (ResultColumn  column in expanded) {
              nodes.InsertAt(insertAt ++, column);
            }
            added = -1 + expanded.GetCount();
            position += added;
            resultCount += added;
            break;
          }
        }
        position ++;
      }
      // These calls expand the first primary node, the first secondary node and the cached columns
      // in place through ReplaceChild and SetColumn; their return values are not used.
      foreach (Expr  source in sources) {
        foreach (ColumnNode  node in primaryColumns) {
          ExpandNode(copyInfo, qualified, infosByName, infos, node, source, offset);
          break;
        }
        foreach (ColumnNode  node in secondaryColumns) {
          ExpandNode(copyInfo, qualified, infosByName, infos, node, source, offset);
          break;
        }
        foreach (CachedNode  cached in this.cachedNodes.Values) {
          foreach (ChildNode  child in cached.GetColumns()) {
            ExpandNode(copyInfo, qualified, infosByName, infos, child, source, offset);
          }
        }
      }
      // The result list has to be rebuilt because the stars were replaced. Passing false means no
      // columns are marked skipped this time.
      BuildResultColumns(false);
    }
    
    /// <summary>
    /// Calls Release on each node in the three lists. columns is not cleared, so GetColumns keeps
    /// returning the same list afterwards.
    /// </summary>
    public void ReleaseColumns() 
    {
      if (columns != null) {
        foreach (ColumnNode  node in columns) {
          node.Release();
        }
      }
      if (primaryColumns != null) {
        foreach (ColumnNode  node in primaryColumns) {
          node.Release();
        }
      }
      if (secondaryColumns != null) {
        foreach (ColumnNode  node in secondaryColumns) {
          node.Release();
        }
      }
    }
    
    /// <summary>
    /// Hands the sorted list to the context's root node, if the context has one.
    /// </summary>
    private void StoreColumns(CellList<ColumnNode>  nodes) 
    {
      CachedNode  root = context.GetRootNode();
      if (root != null) {
        root.SetColumns(nodes);
      }
    }
    
    /// <summary>
    /// Going through GetColumns builds the column list first if it does not exist yet.
    /// </summary>
    public void ExpandColumns(bool  copyInfo, bool  qualified, CellList<Expr>  sources, KeyValueMap<string, CellList<ColumnInfo>>  infosByName, ColumnInfo[] infos, int  offset) 
    {
      ExpandColumnList(this.GetColumns(), copyInfo, qualified, sources, infosByName, infos, offset);
    }
    
    public QueryContext  GetContext() 
    {
      QueryContext  result = context;
      return result;
    }
    
    /// <summary>
    /// Collects in post-order, so a node's descendants come before the node itself.
    /// </summary>
    private CellList<ResultColumn>  CollectResultColumns(ColumnNode  node) 
    {
      CellList<ResultColumn>  collected = new CellList<ResultColumn>();
      CellList<ChildNode>  children = node.GetChildren();
      CellList<ResultColumn>  result;
      if (children != null) {
        foreach (ChildNode  child in children) {
          collected.AddRange(this.CollectResultColumns(child));
        }
      }
      if (node is ResultColumn) {
        collected.Add((ResultColumn)node);
      }
      result = collected;
      return result;
    }
    
    /// <summary>
    /// Writes the quoted catalog, schema and table name with a dot only between the parts that are
    /// present, then " AS " and the alias, then the hint formatted by the default dialect. For
    /// example, a null catalog, schema dbo, table T and alias t give the quoted form of dbo.T AS t.
    /// </summary>
    private XmlBuilder  AppendTableName(XmlBuilder  builder, Expr  table) 
    {
      bool  qualified = false;
      string  alias;
      TableHint  hint;
      SqlDialect  dialect;
      XmlBuilder  result;
      if (table.GetCatalog() != null) {
        builder = IdentifierWriter.AppendQuoted(builder, table.GetCatalog());
        qualified = true;
      }
      if (table.GetSchema() != null) {
        if (qualified)
        builder.Append(".");
        builder = IdentifierWriter.AppendQuoted(builder, table.GetSchema());
        qualified = true;
      }
      if (table.GetTableName() != null) {
        if (qualified)
        builder.Append(".");
        builder = IdentifierWriter.AppendQuoted(builder, table.GetTableName());
      }
      alias = table.GetAlias();
      if (!StringUtil.IsNullOrEmpty(alias)) {
        builder.Append(" AS ");
        builder = IdentifierWriter.AppendQuoted(builder, alias);
      }
      hint = table.GetTableHint();
      if (hint != null) {
        dialect = SqlDialect.GetDefault();
        builder.Append(dialect.FormatHint(hint));
      }
      result = builder;
      return result;
    }
    
    /// <summary>
    /// Delegates to the data source, and every string it returns ends up as the trailing clause of
    /// a separate command.
    /// </summary>
    private string[]  BuildClauses(CellList<Expr>  sources, string  alias) 
    {
      string[]  clauses = this.dataSource.BuildClauses(this.GetColumns(), sources, alias);
      return clauses;
    }
    
    /// <summary>
    /// Wraps the single table in a list, because DataSource.Register takes a list of tables.
    /// </summary>
    public void RegisterTable(Expr  table) 
    {
      CellList<Expr>  tables = new CellList<Expr>();
      tables.Add(table);
      this.dataSource.Register(this.GetColumns(), tables);
    }
    
    /// <summary>
    /// Runs only while columns is null. For each provider column it climbs to the root: a primary
    /// root is remembered, a secondary root is remembered only when includeSecondary is true and
    /// the root is not hidden, and every other root is added once to a set. The set has no defined
    /// order, so the roots are sorted by GetOrder. The visible ones are then counted, the result
    /// columns are built with extras marked, and the list is stored on the context.
    /// </summary>
    public CellList<ColumnNode>  GetColumns() 
    {
      if (columns == null) {
        ColumnNode  primaryRoot = null;
        ColumnNode  secondaryRoot = null;
        HashSet<ColumnNode>  roots = new HashSet<ColumnNode>();
        ColumnNode  root;
        CellList<ColumnNode>  ordered;
        ColumnNode[]  sorted;
        foreach (Provider  provider in providers.Values) {
          foreach (ChildNode  child in provider.GetColumns()) {
            root = child;
            while (root.GetParent() != null) {
              root = root.GetParent();
            }
            // Each primary or secondary root that is found overwrites the previous one, so only
            // the last one seen is kept.
            if (root.IsPrimary()) {
              primaryRoot = root;
            }
             else 
            if (includeSecondary && root.IsSecondary() && !root.IsHidden()) {
              secondaryRoot = root;
            }
             else 
            if (!roots.Contains(root)) {
              roots.Add(root);
            }
          }
        }
        if (primaryRoot != null) {
          primaryColumns = FlattenChildren(primaryRoot.GetChildren());
          // Putting the root first matters because BuildResultColumns and ExpandColumnList use
          // only the first element of this list.
          primaryColumns.Insert(0, primaryRoot);
        }
        if (secondaryRoot != null) {
          secondaryColumns = FlattenChildren(secondaryRoot.GetChildren());
          secondaryColumns.Insert(0, secondaryRoot);
        }
        ordered = new CellList<ColumnNode>();
        foreach (ColumnNode  node in roots) {
          ordered.Add(node);
        }
        sorted = ordered.ToArray(typeof(ColumnNode));
        Array.Sort(sorted, new QueryBuilder.ColumnOrderComparer());
        resultCount = 0;
        foreach (ColumnNode  node in sorted) {
          if (node.IsHidden() || node.IsSecondary() || node.IsInternal())
          continue;
          resultCount ++;
        }
        ordered.Clear();
        ordered.AddRange(sorted);
        columns = ordered;
        // columns must already be assigned at this point, because BuildResultColumns reads the
        // field and not the local list.
        BuildResultColumns(true);
        StoreColumns(ordered);
      }
      CellList<ColumnNode>  result = columns;
      return result;
    }
    
    public int  GetResultCount() 
    {
      int  result = resultCount;
      return result;
    }
    
    public int  GetRowLimit() 
    {
      int  result = rowLimit;
      return result;
    }
    
    public void SetRowLimit(int  value) 
    {
      rowLimit = value;
    }
    
    public int  GetRowOffset() 
    {
      int  result = rowOffset;
      return result;
    }
    
    public void SetRowOffset(int  value) 
    {
      rowOffset = value;
    }
    
    public CellList<ColumnNode>  GetPrimaryColumns() 
    {
      CellList<ColumnNode>  result = primaryColumns;
      return result;
    }
    
    public CellList<ColumnNode>  GetSecondaryColumns() 
    {
      CellList<ColumnNode>  result = secondaryColumns;
      return result;
    }
    
    public CellList<Expr>  GetColumnsAt(int  index) 
    {
      CellList<Expr>  result = columnsByIndex.Get(index);
      return result;
    }
    
    /// <summary>
    /// Replaces any list already stored under the same index.
    /// </summary>
    public void SetColumnsAt(int  index, CellList<Expr>  tables) 
    {
      if (columnsByIndex == null)
      columnsByIndex = new KeyValueMap<int, CellList<Expr>>();
      columnsByIndex.Put(index, tables);
    }
    
    /// <summary>
    /// Only the first call creates the data source. It registers the columns together with entry 0
    /// of columnsByIndex, so SetColumnsAt(0, ...) should come before it. HasDataSource,
    /// GetSourceInfo, GetSourceItem, RegisterTable and BuildCommands all use the data source that
    /// this call creates.
    /// </summary>
    public void InitializeDataSource(int  first, int  second) 
    {
      if (this.dataSource == null) {
        this.dataSource = new DataSource(first, second, context);
        this.dataSource.Register(this.GetColumns(), columnsByIndex.Get(0), null);
      }
    }
    
    public bool  HasDataSource(Expr  table) 
    {
      bool  result = this.dataSource.Contains(table);
      return result;
    }
    
    /// <summary>
    /// A null alias is ignored, so any alias already stored for the table stays in place.
    /// </summary>
    public void SetAlias(Expr  table, string  alias) 
    {
      if (alias != null)
      aliases.Put(table, alias);
    }
    
    /// <summary>
    /// Returns true only when an alias was actually stored for the table and has now been removed.
    /// </summary>
    public bool  RemoveAlias(Expr  table) 
    {
      bool  result;
      if (!aliases.ContainsKey(table))
      result = false;
       else {
        aliases.Remove(table);
        result = true;
      }
      return result;
    }
    
    public CommandParameters  GetSourceInfo(Expr  table) 
    {
      CommandParameters  result = this.dataSource.GetParameters(table);
      return result;
    }
    
    public SourceItem  GetSourceItem(Expr  table, int  index) 
    {
      SourceItem  result = this.dataSource.GetItem(table, index, null);
      return result;
    }
    
    /// <summary>
    /// Builds the SELECT commands for the source, one for each clause the data source returns. The
    /// SQL shares a single "SELECT ... FROM target" prefix, and each command appends its own clause
    /// to that prefix.
    /// </summary>
    public NativeCommand[]  BuildCommands(bool  distinct, Expr  source, IFullContext  fullContext) 
    {
      NativeCommand[]  commands;
      // A native-query table function whose one argument is a string literal is used as the
      // command text verbatim, and no SELECT is built. Any other shape of arguments throws an
      // exception.
      if (QueryTranslator.IsNativeQueryColumn(source) && this.GetContext().GetSettings().AllowsNativeQuery()) {
        TableFunction  function = source.GetTableFunction();
        ExpressionList<SqlExpression>  arguments = function.GetArguments();
        if (arguments != null && arguments.GetCount() == 1) {
          XmlBuilder  text = new XmlBuilder();
          Literal  literal = arguments.GetAt(0).GetLiteral();
          if (literal != null && literal.GetLiteralType() == LiteralType.String) {
            text.Append(literal.GetString("Unknown native query"));
            string  query = text.ToString();
            NativeQueryNode  node = new NativeQueryNode(new NativeQueryText(query), null);
            commands = new NativeCommand[] {new NativeCommand(query, (Node)node, StatementOptions.None)};
            return commands;
          }
           else {
            throw new Exception("Cannot extract the native query");
          }
        }
         else {
          throw new Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
        }
      }
      CellList<Expr>  sources = new CellList<Expr>();
      KeyValueMap<Expr, CellList<ResultColumn>>  groups = GroupResultsBySource(source, sources);
      XmlBuilder  sql = new XmlBuilder();
      sql.Append("SELECT ");
      if (distinct) {
        sql.Append("DISTINCT ");
      }
      // allEmpty is true only when no source has any result columns; in that case the first source
      // alone supplies a star or its key columns.
      bool  allEmpty = true;
      foreach (Expr  table in sources) {
        if (groups.Get(table).GetCount() > 0) {
          allEmpty = false;
          break;
        }
      }
      bool  needsComma = false;
      foreach (Expr  table in sources) {
        CellList<ResultColumn>  tableColumns = groups.Get(table);
        // A table is selected with a star when it has no columns or when one of its columns
        // references "*". hasFunctions records whether any of its columns is a function or carries
        // a reference.
        bool  useStar = tableColumns.GetCount() == 0;
        bool  hasFunctions = false;
        foreach (ResultColumn  column in tableColumns) {
          useStar = useStar || StringUtil.EqualsIgnoreCase(column.GetReference(), "*");
          hasFunctions = hasFunctions || column.IsFunction() || column.HasReference();
        }
        if (useStar) {
          SqlDialect  dialect = SqlDialect.GetDefault();
          ExpressionList<ColumnExpression>  selected = new ExpressionList<ColumnExpression>();
          if (tableColumns.GetCount() > 0 || allEmpty) {
            // The star is qualified with the table whenever at least one group exists.
            selected.Add(new StarColumn((groups.GetCount() > 0) ? table : null));
          }
          // When nothing is selected at all and the data source does not know the source, the star
          // is replaced with the key columns returned by FindGroups. Without keys, the first
          // column not marked IsPseudoColumn is used, and failing that, the first column. For
          // example, [Id (key), Name] selects Id only.
          if (allEmpty && tableColumns.GetCount() == 0 && !HasDataSource(source)) {
            ColumnInfo[]  infos = fullContext.FindGroups(table.GetCatalog(), table.GetSchema(), table.GetTableName());
            if (infos.Length > 0) {
              ExpressionList<ColumnExpression>  references = new ExpressionList<ColumnExpression>();
              foreach (ColumnInfo  info in infos) {
                if (info.IsKey()) {
                  references.Add(new ColumnReference(table, info.GetColumnName()));
                }
              }
              if (references.GetCount() == 0) {
                foreach (ColumnInfo  info in infos) {
                  if (!StringUtil.EqualsIgnoreCase(info.GetProperty("IsPseudoColumn"), "true")) {
                    references.Add(new ColumnReference(table, info.GetColumnName()));
                    break;
                  }
                }
              }
              if (references.GetCount() == 0) {
                references.Add(new ColumnReference(table, infos[0].GetColumnName()));
              }
              selected.Clear();
              selected.AddAll(references);
            }
          }
          if (selected.GetCount() > 0) {
            if (needsComma)
            sql.Append(", ");
            sql.Append(dialect.FormatColumns(selected));
            needsComma = true;
          }
          // Clearing allEmpty after the first star table means that later tables without columns
          // get no star.
          allEmpty = false;
        }
        // In star mode, only function or reference columns are written after the star; otherwise
        // every column of the table is written.
        if (!useStar || hasFunctions) {
          foreach (ResultColumn  column in tableColumns) {
            if (useStar && !(column.IsFunction() || column.HasReference()))
            continue;
            sql = column.AppendTo(needsComma ? sql.Append(", ") : sql);
            needsComma = true;
          }
        }
        // A pivot is emitted as a marker function call appended to the select list. Its arguments
        // are the aggregate, then the pivot column for UNPIVOT only, then the value columns
        // requalified to this table. The table alias is passed to the call when one is present.
        if (table.GetPivot() != null) {
          PivotClause  pivot = table.GetPivot();
          ExpressionList<SqlExpression>  pivotArguments = new ExpressionList<SqlExpression>();
          pivotArguments.Add(pivot.GetAggregate());
          if (pivot.GetKind() == PivotKind.Unpivot) {
            pivotArguments.Add(pivot.GetPivotColumn());
          }
          SqlExpression[]  values = pivot.GetValues();
          foreach (SqlExpression  value in values) {
            if (value is ColumnExpression) {
              pivotArguments.Add(Requalify((ColumnExpression)value, table));
            }
          }
          string  marker = pivot.GetKind() == PivotKind.Pivot ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
          string  tableAlias = table.GetAlias();
          FunctionCall  call = StringUtil.IsNullOrEmpty(tableAlias) ? new FunctionCall(marker, pivotArguments) : new FunctionCall(marker, tableAlias, pivotArguments);
          ExpressionList<ColumnExpression>  callList = new ExpressionList<ColumnExpression>();
          callList.Add(call);
          sql.Append(", ").Append(SqlDialect.GetDefault().FormatColumns(callList));
        }
      }
      sql.Append(" FROM ");
      if (source.IsJoin()) {
        sql.Append(SqlDialect.GetDefault().FormatJoin(source.GetJoin()));
      }
       else 
      if (source.IsTableFunction()) {
        sql.Append(SqlDialect.GetDefault().FormatTableFunction(source.GetTableFunction()));
      }
       else {
        sql = AppendTableName(sql, source);
      }
      // Each clause gets its own copy of the shared prefix. Commands are prepared only when a full
      // context is supplied.
      string[]  clauses = BuildClauses(sources, aliases.Get(source));
      commands = new NativeCommand[clauses.Length];
      int  position = 0;
      foreach (string  clause in clauses) {
        XmlBuilder  statement = new XmlBuilder(sql.ToString());
        statement.Append(" ").Append(clause);
        NativeCommand  command = NativeCommand.Create(statement.ToString());
        if (fullContext != null)
        NativeCommand.Prepare(command, (IBaseContext)fullContext, new StampRowProvider(fullContext.GetStamp()), fullContext.GetView());
        commands[position] = command;
        position ++;
      }
      NativeCommand[]  result = commands;
      return result;
    }
    
    /// <summary>
    /// Rebinds a column reference to the given source: a star becomes a StarColumn of that source,
    /// and a plain reference keeps its name, alias, value type and format. Any other expression is
    /// returned unchanged.
    /// </summary>
    private SqlExpression  Requalify(ColumnExpression  column, Expr  source) 
    {
      SqlExpression  result;
      if (column is ColumnReference) {
        if (column is StarColumn)
        column = new StarColumn(source);
         else 
        column = new ColumnReference(source, column.GetName(), column.GetAlias(), column.GetValueType(), column.GetFormat());
      }
      result = column;
      return result;
    }
    
    /// <summary>
    /// With a null alias, every column that is not an InternalColumn is considered; otherwise only
    /// columns whose source alias matches are. Function columns that are internal but not primary
    /// are skipped, and any remaining function column that is a server function, pseudo-column,
    /// secondary, hidden or primary throws. Duplicates are removed by key, and the first occurrence
    /// is kept.
    /// </summary>
    public CellList<ResultColumn>  CollectResults(string  alias) 
    {
      this.GetColumns();
      object  marker = new object();
      KeyValueMap<string, object>  seen = new KeyValueMap<string, object>();
      CellList<ResultColumn>  results = new CellList<ResultColumn>();
      foreach (ResultColumn  column in resultColumns) {
        Guard.Assert(column.GetSource() != null);
        if ((alias == null && !(column is InternalColumn)) || StringUtil.EqualsIgnoreCase(column.GetSource().GetAlias(), alias)) {
          if (column.IsFunction()) {
            if (((ColumnNode)column).IsInternal() && !((ColumnNode)column).IsPrimary())
            continue;
            if (((ColumnNode)column).IsServerFunction() || ((ColumnNode)column).IsPseudoColumn() || column.IsSecondary() || column.IsHidden() || ((ColumnNode)column).IsPrimary())
            throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + column.GetName());
          }
          // The key is the column name, with "->" and the source alias added when alias is null,
          // in upper case, and then "->" and the uppercased reference. For example, column id from
          // source o with reference x gives "ID->O->X".
          string  key = column.GetColumnName();
          if (key != null) {
            string  sourceAlias = column.GetSource().GetAlias();
            if (alias == null && sourceAlias != null)
            key = key + "->" + sourceAlias;
            key = key.ToUpper();
          }
          if (column.HasReference()) {
            string  reference = column.GetReference();
            if (reference != null) {
              reference = reference.ToUpper();
              if (key != null) {
                key = key + "->" + reference;
              }
               else 
              key = reference;
            }
          }
          if (!seen.ContainsKey(key)) {
            seen.Put(key, marker);
            results.Add(column);
          }
        }
      }
      CellList<ResultColumn>  result = results;
      return result;
    }
    
    /// <summary>
    /// Returns null unless the source has a pivot and the query is a NodeGroup. A PIVOT must use an
    /// aggregate function. The query's columns are reduced to the ones it keeps, and any requested
    /// names that the pivot does not already cover are placed first as references. For PIVOT, the
    /// query is then wrapped in two grouping layers. The query gets the rewritten source, and the
    /// result is returned wrapped in a DerivedQueryNode.
    /// </summary>
    public ChildrenNode  ApplyPivot(ChildrenNode  query, Expr  source, string[]  columnNames) 
    {
      PivotClause  pivot;
      string  alias;
      ExpressionList<ColumnExpression>  extraColumns, pivotColumns;
      bool  found;
      Expr  table;
      ExpressionList<ColumnExpression>  valueColumns, kept;
      bool  matched;
      int  index;
      Expr  pivotSource;
      ExpressionList<ColumnExpression>  groupColumns;
      ExpressionList<SqlExpression>  groupBy;
      ColumnExpression  column;
      NodeGroup  groupNode;
      ExpressionList<ColumnExpression>  outerColumns;
      ExpressionList<SqlExpression>  outerGroupBy;
      string  aggregationName;
      bool  isCount;
      string  aggregationMarker;
      ExpressionList<SqlExpression>  combineArguments;
      string  aggregateAlias;
      FunctionCall  combined;
      ExpressionList<SqlExpression>  aggregationArguments;
      FunctionCall  aggregation;
      NodeGroup  outerNode;
      ExpressionList<SqlExpression>  lastArguments;
      ChildrenNode  result;
      if (source.GetPivot() == null || query == null) {
        result = null;
        return result;
      }
      if (!(query is NodeGroup)) {
        result = null;
        return result;
      }
      pivot = source.GetPivot();
      // A missing alias becomes an empty string, so every Expr built below receives a non-null
      // alias.
      alias = StringUtil.IsNullOrEmpty(source.GetAlias()) ? "" : source.GetAlias();
      if (pivot.GetKind() == PivotKind.Pivot && !(pivot.GetAggregate() is FunctionCall && QueryTranslator.IsAggregateFunctionName(pivot.GetAggregate().GetName()))) {
        throw new Exception("Wrong pivot column specified.");
      }
      extraColumns = new ExpressionList<ColumnExpression>();
      if (columnNames != null) {
        // The names the pivot already covers are the value columns for UNPIVOT and the columns
        // referenced inside the aggregate for PIVOT. Any other requested name, apart from the
        // PIVOT column itself, becomes an extra reference.
        pivotColumns = pivot.GetKind() == PivotKind.Unpivot ? ToColumns(pivot.GetValues()) : CollectAggregateColumns(pivot.GetAggregate(), null);
        foreach (string  name in columnNames) {
          if (pivot.GetKind() == PivotKind.Pivot && StringUtil.EqualsIgnoreCase(name, pivot.GetPivotColumn().GetName()))
          continue;
          found = false;
          foreach (ColumnExpression  candidate in pivotColumns) {
            if (StringUtil.EqualsIgnoreCase(name, candidate.GetName())) {
              found = true;
              break;
            }
          }
          if (!found) {
            table = new Expr(alias);
            extraColumns.Add(new ColumnReference(table, name, name));
          }
        }
      }
      valueColumns = pivot.GetKind() == PivotKind.Pivot ? ToColumns(pivot.GetValues()) : null;
      kept = new ExpressionList<ColumnExpression>();
      // Star columns are always dropped. For PIVOT, value columns and extras are also dropped; for
      // UNPIVOT, the pivot column and the aggregate are dropped.
      foreach (ColumnExpression  candidate in query.GetColumns()) {
        if (candidate is StarColumn || StringUtil.EqualsIgnoreCase(candidate.GetName(), "*"))
        continue;
        if (valueColumns != null) {
          matched = false;
          foreach (ColumnExpression  value in valueColumns) {
            if (SameName(candidate, value)) {
              matched = true;
              break;
            }
          }
          foreach (ColumnExpression  extra in extraColumns) {
            if (SameName(candidate, extra)) {
              matched = true;
              break;
            }
          }
          if (!matched)
          kept.Add(candidate);
        }
         else 
        if (SameName(candidate, pivot.GetPivotColumn()) || SameName(candidate, pivot.GetAggregate()))
        continue;
         else {
          kept.Add(candidate);
        }
      }
      // Walking the extras backwards while inserting at 0 keeps them in their original order at
      // the front of the list. For example, [a, b] inserts b and then a, which gives [a, b, ...].
      for (index = extraColumns.GetCount() - 1;
       index >= 0; index --) {
        kept.InsertAt(0, extraColumns.GetAt(index));
      }
      query.SetColumns(kept);
      // Copies the source's catalog, schema, table name, alias, flags, join, options, function and
      // hint into a fresh Expr, with null passed as the last argument.
      pivotSource = new Expr(source.GetCatalog(), source.GetSchema(), source.GetTableName(), alias, source.GetFlags(), source.GetJoin(), source.GetOptions(), source.GetTableFunction(), source.GetTableHint(), null);
      if (pivot.GetKind() == PivotKind.Pivot) {
        groupColumns = new ExpressionList<ColumnExpression>();
        groupBy = new ExpressionList<SqlExpression>();
        // Covers every kept column except the last one. Because of InsertAt(0), groupColumns keeps
        // their order while groupBy reverses it: for kept [a, b, agg], groupColumns is [a, b] and
        // groupBy is [b, a].
        for (index = kept.GetCount() - 2; index >= 0; index --) {
          column = kept.GetAt(index);
          groupColumns.InsertAt(0, column);
          groupBy.Add(column);
        }
        groupBy.Add(pivot.GetPivotColumn());
        // The inner group selects the kept columns, the pivot column and the aggregate, and groups
        // by the kept columns and the pivot column.
        groupColumns.Add(pivot.GetPivotColumn());
        groupColumns.Add(pivot.GetAggregate());
        groupNode = new NodeGroup(query.GetScope());
        groupNode.SetColumns(groupColumns);
        groupNode.SetSource(pivotSource);
        groupNode.SetGroupBy(groupBy, false);
        pivotSource = new Expr((ChildrenNode)groupNode, alias);
        outerColumns = new ExpressionList<ColumnExpression>();
        outerGroupBy = new ExpressionList<SqlExpression>();
        for (index = 0;
         index < kept.GetCount() - 1; index ++) {
          column = (ColumnExpression)kept.GetAt(index).GetValue();
          outerColumns.Add(column);
          outerGroupBy.Add(column);
        }
        aggregationName = "_@@@PIVOT_AGGREGATION@@@_";
        isCount = StringUtil.EqualsIgnoreCase(pivot.GetAggregate().GetName(), AggregateNames.Count);
        // COUNT aggregates get their own marker, so that the marker name tells a count apart from
        // the other aggregates.
        aggregationMarker = isCount ? "_@@@PIVOT_COUNT_AGGREGATION@@@_" : "_@@@PIVOT_AGGREGATION@@@_";
        combineArguments = new ExpressionList<SqlExpression>();
        aggregateAlias = pivot.GetAggregate().GetAlias();
        combineArguments.Add(pivot.GetPivotColumn());
        combineArguments.Add(new ColumnReference(aggregateAlias));
        // Combine pairs the pivot column with a reference to the aggregate's alias. The outer
        // group wraps that call in the marker aggregation.
        combined = new FunctionCall(PivotFunctions.Combine, combineArguments);
        aggregationArguments = new ExpressionList<SqlExpression>();
        aggregationArguments.Add(combined);
        aggregation = new FunctionCall(aggregationName, aggregationMarker, aggregationArguments);
        outerColumns.Add(aggregation);
        outerNode = new NodeGroup(query.GetScope());
        outerNode.SetColumns(outerColumns);
        outerNode.SetSource(pivotSource);
        outerNode.SetGroupBy(outerGroupBy, false);
        outerNode = new DerivedQueryNode(outerNode, false, true);
        pivotSource = new Expr((ChildrenNode)outerNode, alias);
        // The last kept column is cast to a FunctionCall, and its first argument is replaced with
        // a reference to the marker name.
        lastArguments = ((FunctionCall)kept.GetAt(kept.GetCount() - 1)).GetArguments();
        lastArguments.SetAt(0, new ColumnReference(aggregationMarker));
      }
      query.SetSource(pivotSource);
      result = new DerivedQueryNode((NodeGroup)query, false, true);
      return result;
    }
    
    /// <summary>
    /// Keeps only the ColumnExpression entries and drops every other kind of expression.
    /// </summary>
    private ExpressionList<ColumnExpression>  ToColumns(SqlExpression[]  expressions) 
    {
      ExpressionList<ColumnExpression>  collected = new ExpressionList<ColumnExpression>();
      ExpressionList<ColumnExpression>  result;
      foreach (SqlExpression  expression in expressions) {
        if (expression is ColumnExpression) {
          collected.Add((ColumnExpression)expression);
        }
      }
      result = collected;
      return result;
    }
    
    /// <summary>
    /// Collects the column references inside an aggregate call, descending into nested calls. A
    /// nested call that QueryTranslator does not report as an aggregate throws, and arguments that
    /// are neither references nor calls are ignored. For example, SUM(price) gives [price].
    /// </summary>
    private ExpressionList<ColumnExpression>  CollectAggregateColumns(ColumnExpression  aggregate, ExpressionList<ColumnExpression>  collected) 
    {
      string  name = aggregate.GetName();
      ExpressionList<ColumnExpression>  result;
      if (!(aggregate is FunctionCall && QueryTranslator.IsAggregateFunctionName(name))) {
        throw new Exception("Incorrect column " + name + ". Aggregate function expected.");
      }
      if (collected == null)
      collected = new ExpressionList<ColumnExpression>();
      foreach (SqlExpression  argument in ((FunctionCall)aggregate).GetArguments()) {
        if (argument is ColumnReference) {
          collected.Add((ColumnReference)argument);
        }
         else 
        if (argument is FunctionCall) {
          collected = CollectAggregateColumns((FunctionCall)argument, collected);
        }
      }
      result = collected;
      return result;
    }
    
    /// <summary>
    /// Compares only the names, without regard to case; qualifiers and aliases are ignored.
    /// </summary>
    private bool  SameName(ColumnExpression  first, ColumnExpression  second) 
    {
      bool  result = StringUtil.EqualsIgnoreCase(first.GetName(), second.GetName());
      return result;
    }
    
    /// <summary>
    /// Takes effect only for star expansions performed after the call.
    /// </summary>
    public void SetFilterColumns(ExpressionList<ColumnExpression>  list) 
    {
      filterColumns = list;
    }
    
    /// <summary>
    /// Nodes cached here are expanded against every source in ExpandColumnList.
    /// </summary>
    public void CacheNode(ChildrenNode  node, CachedNode  cached) 
    {
      this.cachedNodes.Put(node, cached);
    }
    
    public CachedNode  GetCachedNode(ChildrenNode  node) 
    {
      CachedNode  result = this.cachedNodes.Get(node);
      return result;
    }
    
    /// <summary>
    /// Orders column nodes by ascending GetOrder, which gives GetColumns a fixed order in place of
    /// the unordered set it collects from.
    /// </summary>
    public sealed class ColumnOrderComparer : IComparer<ColumnNode> 
    {
      public int  Compare(ColumnNode  first, ColumnNode  second) 
      {
        int  difference = first.GetOrder() - second.GetOrder();
        return difference;
      }
    }
    
  }
  
}
