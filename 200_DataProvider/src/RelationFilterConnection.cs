/*
 * Adds row filters from configured relations to SELECT statements before they are passed on to the
 * wrapped connection. CreateTable decides whether a statement is rewritten, and PrepareStatement
 * runs through every SELECT in it. For each SELECT, the literal equality and IN filters already in
 * its WHERE are recorded in the shared filters map, and relations are resolved and filtered by
 * kind. They are then applied by nested rewriters: FilterInjector adds a condition to the WHERE,
 * NestedQueryRewriter replaces joined tables with filtered nested queries, and
 * CompositeKeyRewriter with TableReplacer swaps a table for a key subquery. The pushdown fields
 * and the filters map are instance state shared across these calls, so their order matters.
 */
using System;

namespace DataProvider
{
  internal partial class RelationFilterConnection : DelegatingConnection
  {
    /// <summary>
    /// The statement is rewritten only when none of the pass-through cases hold. It is passed
    /// through when the connection helper reports it can write the statement, or when its source
    /// table is the option-bearing "NativeQuery" table, or when the table name is hash-prefixed. In
    /// every case the statement, rewritten in place or not, is then handed to the base connection.
    /// </summary>
    public override ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int flags)
    {
      NamedItem item = statement.GetItem();
      QualifiedName table = null;
      if (item.GetTarget().GetNode() != null)
      {
        table = item.GetTarget().GetNode().GetSourceTable();
      }
      // `table` stays null when the target has no node, so only the writability check can make the
      // statement pass through then.
      bool passThrough = ConnectionHelper.CanWriteStatement(connection, statement) || table != null && (table.HasOptions() && StringUtil.EqualsIgnoreCase(table.GetName(), "NativeQuery") || SqlTypeMapper.IsHashPrefixed(table.GetName()));
      if (!passThrough)
      {
        PrepareStatement(item);
      }
      return base.CreateTable(statement, parameters, flags);
    }

    /// <summary>
    /// Only Select commands are handled. Every SELECT in the target, including nested ones found by
    /// SelectCollector, is processed in visiting order. Single-table selects get filters injected
    /// directly; selects with joins have their joined tables replaced by filtered nested queries.
    /// </summary>
    public virtual void PrepareStatement(NamedItem item)
    {
      if (item.GetTarget().GetKind() != CommandKind.Select)
      {
        return;
      }
      RecordList2<SelectStatement> statements = new SelectCollector(item.GetTarget()).Collect();
      ItemEnumerator<SelectStatement> enumerator = statements.CreateEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          SelectStatement select = enumerator.Current;
          // The filters map is reset for each SELECT, so the literal filters of one query block
          // never suppress relations in another.
          filters = new ConnectionProperties<string, ConnectionSettings>();
          QualifiedName table;
          // Compound sources and selects without a source table have nothing to attach a relation
          // to, so they are skipped.
          if (select is CompoundSource || (table = select.GetSourceTable()) == null)
          {
            continue;
          }
          // Direct injection is done only for a plain named table. A derived source, a join, a
          // hash-prefixed name or a VALUES table is not filtered here.
          if (!(table.HasSource() || select.HasJoins() || SqlTypeMapper.IsHashPrefixed(table.GetName()) || ValuesTableSource.IsValuesTable(table)))
          {
            ApplyRelations(select, table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
          }
          // Joined selects take the nested-query path instead, which also covers the main source
          // table of the join.
          if (select.HasJoins())
          {
            RewriteNestedSources(select);
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      // Both maps are cleared once all selects are done, so nothing carries over to the next
      // statement run through this connection.
      filters = new ConnectionProperties<string, ConnectionSettings>();
      relationLimits = new ConnectionProperties<string, int>();
    }

    /// <summary>
    /// Copies literal comparisons on the relation's pushdown columns from the select's WHERE into
    /// the relation's own filter, so they apply to the referenced table as well. The relation
    /// object itself is changed. An existing FilterCondition is ANDed with the new predicate;
    /// otherwise existing FilterText gets the predicate appended as text; otherwise the predicate
    /// becomes the FilterCondition.
    /// </summary>
    public void AddPushdownCondition(SelectStatement select, RelationFilterConnection.RelationDefinition relation)
    {
      if (relation.PushdownColumns == null || relation.PushdownColumns.Length == 0)
      {
        return;
      }
      // A null result means no part of the WHERE qualifies, and the relation is left as it was.
      Predicate condition = ExtractCondition(select.GetWhere(), relation);
      if (condition == null)
      {
        return;
      }
      if (relation.FilterCondition != null)
      {
        relation.FilterCondition = new BinaryPredicate(relation.FilterCondition, CompareOperator.And, condition);
      }
      else if (relation.FilterText != null)
      {
        try
        {
          // Example: FilterText "WHERE active = 1" with an extracted condition on column id
          // becomes "WHERE active = 1 AND (<formatted condition>)".
          relation.FilterText = string.Concat(relation.FilterText, " AND (", IdentifierFormatter.GetInstance().FormatCondition(condition), ")");
        }
        catch (Exception ex)
        {
          throw new DetailedException("", StringUtil.GetExceptionMessage(ex), ex);
        }
      }
      else
      {
        relation.FilterCondition = condition;
      }
    }

    /// <summary>
    /// Resolves the relations for one named table and runs a separate FilterInjector for each
    /// resolved relation. Each injector adds its own condition to the select, so several relations
    /// end up ANDed together.
    /// </summary>
    public virtual void ApplyRelations(SelectStatement select, string catalog, string schema, string table, string alias)
    {
      ItemEnumerator<RelationFilterConnection.RelationDefinition> enumerator = this.ResolveRelations(select, catalog, schema, table, alias).CreateEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          // Composite-key relations that CompositeKeyRewriter already applied by replacing the
          // table are not in the resolved list, so they are not injected a second time here.
          new RelationFilterConnection.FilterInjector(connection, catalog, schema, table, alias, enumerator.Current).Run(select);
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
    /// Works out which relations apply to one table of the select and prepares them. The WHERE
    /// filters are collected first, because SelectRelations and the composite-key check read the
    /// filters map. Returns an empty list, never null, when nothing applies.
    /// </summary>
    private RecordList2<RelationFilterConnection.RelationDefinition> ResolveRelations(SelectStatement select, string catalog, string schema, string table, string alias)
    {
      // These fields scope MatchesPushdownColumn to this table while AddPushdownCondition runs
      // below. They keep the last table resolved until the next call.
      pushdownCatalog = catalog;
      pushdownSchema = schema;
      pushdownTable = table;
      pushdownAlias = alias;
      // In the joined case, filters are added on top of those collected for earlier tables of the
      // same select, because the map is reset only per select.
      if (select.GetWhere() != null)
      {
        CollectFilters(select.GetWhere(), table, alias);
      }
      RecordList2<RelationFilterConnection.RelationDefinition> relations = this.GetRelations(select, catalog, schema, table, alias);
      RecordList2<RelationFilterConnection.RelationDefinition> result = new RecordList2<RelationFilterConnection.RelationDefinition>();
      // GetRelations may return null, which this class's base implementation always does; that
      // case is treated the same as an empty list.
      if (relations != null && relations.Length() > 0)
      {
        relations = SelectRelations(table, alias, relations);
        int singleCount = 0;
        ItemEnumerator<RelationFilterConnection.RelationDefinition> enumerator = relations.CreateEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            RelationFilterConnection.RelationDefinition relation = enumerator.Current;
            RelationFilterConnection.FilterKind kind = GetFilterKind(relation, connection);
            relation.Kind = kind;
            // Among value-list and subquery relations only the first is used. Example: two
            // ValueList relations for the same table lead to one injected IN list; the second is
            // counted and skipped.
            if (kind == RelationFilterConnection.FilterKind.ValueList || kind == RelationFilterConnection.FilterKind.Subquery)
            {
              if (singleCount == 0)
              {
                this.AddPushdownCondition(select, relation);
                result.Add(relation);
              }
              singleCount++;
            }
            else if (kind == RelationFilterConnection.FilterKind.CompositeKey)
            {
              // A key column counts as filtered if the WHERE has an unqualified filter on it, or
              // one under this table's alias.
              int filteredKeys = 0;
              foreach (string key in relation.KeyColumns)
              {
                if (filters.ContainsKey(key.ToLower()))
                {
                  filteredKeys++;
                }
                else if (filters.ContainsKey(GetFilterKey(alias, key)))
                {
                  filteredKeys++;
                }
              }
              // If every key column is already filtered by a literal in the WHERE, the relation is
              // dropped. Otherwise the pushdown is copied into the relation before the rewriter
              // reads it.
              if (filteredKeys < relation.KeyColumns.Length)
              {
                this.AddPushdownCondition(select, relation);
                RelationFilterConnection.CompositeKeyRewriter rewriter = new RelationFilterConnection.CompositeKeyRewriter(connection, relation, relation.PushdownColumns, catalog, schema, table, alias);
                // TryRewrite returns true when the WHERE only ANDs simple conditions; the relation
                // is then injected later as a key IN subquery. A false result means the table was
                // already replaced by a filtered derived table, so the relation must not be
                // injected again.
                if (rewriter.TryRewrite(select))
                {
                  result.Add(relation);
                }
              }
            }
            else if (kind != RelationFilterConnection.FilterKind.None)
            {
              // SameTableFilter and ConnectionProperty relations are always kept; None relations
              // are silently dropped.
              this.AddPushdownCondition(select, relation);
              result.Add(relation);
            }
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
      return result;
    }

    /// <summary>
    /// Resolves relations for the main source table and for each table returned by GetConditions,
    /// keyed by alias. NestedQueryRewriter then swaps each matching table for a filtered nested
    /// query, so outer join conditions still see the same alias.
    /// </summary>
    public virtual void RewriteNestedSources(SelectStatement select)
    {
      ConnectionProperties<string, RecordList2<RelationFilterConnection.RelationDefinition>> relationsByAlias = new ConnectionProperties<string, RecordList2<RelationFilterConnection.RelationDefinition>>();
      this.CollectRelations(select, select.GetSourceTable(), relationsByAlias);
      ItemListEnumerator<Projection> enumerator = select.GetConditions().GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          this.CollectRelations(select, enumerator.Current.GetTable(), relationsByAlias);
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      new RelationFilterConnection.NestedQueryRewriter(connection, relationsByAlias).Run(select);
    }

    /// <summary>
    /// Derived sources are skipped. A table with no applicable relation adds no entry, so
    /// NestedQueryRewriter leaves it unchanged. A later table with the same alias replaces the
    /// earlier entry.
    /// </summary>
    private void CollectRelations(SelectStatement select, QualifiedName table, ConnectionProperties<string, RecordList2<RelationFilterConnection.RelationDefinition>> relationsByAlias)
    {
      if (table.HasSource())
      {
        return;
      }
      string alias = table.GetAlias();
      RecordList2<RelationFilterConnection.RelationDefinition> relations = this.ResolveRelations(select, table.GetCatalog(), table.GetSchema(), table.GetName(), alias);
      if (relations.Length() > 0)
      {
        relationsByAlias.Put(alias, relations);
      }
    }

    /// <summary>
    /// Walks only through AND nodes, because a single conjunct may be copied on its own while a
    /// branch of an OR may not. Example: "a = 1 AND (b = 2 OR c = 3)" with pushdown column a yields
    /// only "a = 1" rebuilt on the referenced table. For composite keys, IN-subquery nodes are
    /// handed to ExtractInCondition. The first matching pushdown column decides each comparison.
    /// </summary>
    private Predicate ExtractCondition(Expression expression, RelationFilterConnection.RelationDefinition relation)
    {
      if (expression is BinaryPredicate && ((BinaryPredicate)expression).GetOperator() == CompareOperator.And)
      {
        BinaryPredicate binary = (BinaryPredicate)expression;
        Predicate left = ExtractCondition(binary.GetLeft(), relation);
        Predicate right = ExtractCondition(binary.GetRight(), relation);
        if (left != null && right != null)
        {
          return new BinaryPredicate(left, binary.GetOperator(), right);
        }
        // When only one side of the AND yields a condition, that side is returned alone; when
        // neither does, the result is null.
        return left != null ? left : right;
      }
      if (expression is IJoinNode && relation.Kind == RelationFilterConnection.FilterKind.CompositeKey)
      {
        return this.ExtractInCondition(expression, relation);
      }
      if (expression is ComparePredicate)
      {
        ComparePredicate comparison = (ComparePredicate)expression;
        foreach (string column in relation.PushdownColumns)
        {
          Expression left = comparison.GetLeft();
          Expression right = comparison.GetRight();
          // The column may be on either side of the comparison. The other side must be a literal
          // or a value group, so that column-to-column comparisons are never moved to another
          // table. A qualified column must name the table being rewritten. Operand order is kept
          // for operators that are not symmetric.
          if (MatchesPushdownColumn(left, column))
          {
            if (right is ValueExpression || right is ExpressionGroup)
            {
              // The rebuilt column is qualified only by the referenced table's name, and it is
              // renamed through the relation's column map.
              string mapped = MapColumnName(((ColumnExpression)left).GetName(), relation.GetColumnMap());
              ColumnExpression reference = new ColumnExpression(QualifiedName.Begin(relation.ReferencedTable).Build(), mapped);
              return new ComparePredicate(reference, comparison.GetOperator(), comparison.GetModifier(), right, comparison.GetEscape());
            }
          }
          else if (MatchesPushdownColumn(right, column))
          {
            if (left is ValueExpression || left is ExpressionGroup)
            {
              string mapped = MapColumnName(((ColumnExpression)right).GetName(), relation.GetColumnMap());
              ColumnExpression reference = new ColumnExpression(QualifiedName.Begin(relation.ReferencedTable).Build(), mapped);
              return new ComparePredicate(left, comparison.GetOperator(), comparison.GetModifier(), reference, comparison.GetEscape());
            }
          }
        }
      }
      return null;
    }

    private string pushdownCatalog, pushdownSchema, pushdownTable, pushdownAlias;

    /// <summary>
    /// Accepts an unqualified column, or any column when no pushdown table is set. A qualified
    /// column must match the catalog, schema, name and alias stored by ResolveRelations, through
    /// MatchesTable.
    /// </summary>
    private bool MatchesPushdownColumn(Expression operand, string column)
    {
      if (!(operand is ColumnExpression) || !StringUtil.EqualsIgnoreCase(((ColumnExpression)operand).GetName(), column))
      {
        return false;
      }
      QualifiedName table = ((ColumnExpression)operand).GetTable();
      return table == null || pushdownTable == null || MatchesTable(table, pushdownCatalog, pushdownSchema, pushdownTable, pushdownAlias);
    }

    /// <summary>
    /// Handles a column IN (subquery) node. The left column is moved onto the referenced table, and
    /// the subquery, negation and operator are kept. Any other shape, or a column that is not a
    /// pushdown column, yields null.
    /// </summary>
    public virtual Predicate ExtractInCondition(Expression expression, RelationFilterConnection.RelationDefinition relation)
    {
      IJoinNode node = (IJoinNode)expression;
      if (!(node.GetLeft() is ColumnExpression && node.GetRight() is SourceExpression))
      {
        return null;
      }
      foreach (string column in relation.PushdownColumns)
      {
        if (StringUtil.EqualsIgnoreCase(column, node.GetLeftColumnName()))
        {
          string mapped = MapColumnName(((ColumnExpression)node.GetLeft()).GetName(), relation.GetColumnMap());
          return new IJoinNode(new ColumnExpression(QualifiedName.Begin(relation.ReferencedTable).Build(), mapped), node.GetSubquery(), node.IsNegated(), node.GetOperator());
        }
      }
      return null;
    }

    public static string FormatColumnList(QualifiedName table, string column)
    {
      return FormatColumnList(table, new string[] { column });
    }

    /// <summary>
    /// Builds table-qualified column nodes and renders them as SQL text. Any formatting error is
    /// rethrown as a DetailedException that keeps the original as its inner exception.
    /// </summary>
    public static string FormatColumnList(QualifiedName table, string[] columns)
    {
      try
      {
        ItemList2<SqlNode> list = CreateColumnList(table, columns);
        return IdentifierFormatter.GetInstance().FormatColumnList(list);
      }
      catch (Exception ex)
      {
        throw new DetailedException("", StringUtil.GetExceptionMessage(ex), ex);
      }
    }

    /// <summary>
    /// Returns null for a null or empty column array; otherwise returns a row-value group such as
    /// (t.a, t.b) for use on the left of a multi-column IN.
    /// </summary>
    public static ExpressionGroup CreateColumnGroup(QualifiedName table, string[] columns)
    {
      if (columns == null || columns.Length == 0)
      {
        return null;
      }
      ColumnExpression[] items = new ColumnExpression[columns.Length];
      for (int index = 0; index < columns.Length; index++)
      {
        items[index] = new ColumnExpression(table, columns[index]);
      }
      return new ExpressionGroup(items);
    }

    public static ItemList2<SqlNode> CreateColumnList(QualifiedName table, string column)
    {
      return CreateColumnList(table, new string[] { column });
    }

    /// <summary>
    /// Each name becomes a column qualified by the same table, in the given order.
    /// </summary>
    public static ItemList2<SqlNode> CreateColumnList(QualifiedName table, string[] columns)
    {
      ItemList2<SqlNode> list = new ItemList2<SqlNode>();
      foreach (string column in columns)
      {
        list.Add(new ColumnExpression(table, column));
      }
      return list;
    }

    /// <summary>
    /// Renders the qualified name through the shared IdentifierFormatter; any formatting error is
    /// wrapped as a DetailedException.
    /// </summary>
    public static string FormatTableName(QualifiedName table)
    {
      try
      {
        return IdentifierFormatter.GetInstance().FormatTable(table);
      }
      catch (Exception ex)
      {
        throw new DetailedException("", StringUtil.GetExceptionMessage(ex), ex);
      }
    }

    /// <summary>
    /// Builds "SELECT &lt;columns&gt; FROM table" with no dialect set. Null columns give "SELECT
    /// table.* FROM table", which lets a filtered copy stand in for the table itself.
    /// </summary>
    private static DerivedTable CreateDerivedTable(QualifiedName table, ItemList2<SqlNode> columns)
    {
      DerivedTable derived = new DerivedTable((SqlDialect)null);
      if (columns == null)
      {
        columns = new ItemList2<SqlNode>();
        columns.Add(new WildcardSource(table));
      }
      derived.SetColumns(columns);
      derived.SetFrom(table);
      return derived;
    }

    /// <summary>
    /// Builds "SELECT table.* FROM table WHERE (key columns) IN (SELECT referenced columns FROM
    /// referenced table ...)". The referenced table gets the catalog and schema passed in. An AST
    /// FilterCondition is attached directly; otherwise FilterText is appended as raw SQL after the
    /// FROM clause and the whole text is parsed.
    /// </summary>
    private static DerivedTable CreateKeySubquery(RelationFilterConnection.RelationDefinition relation, QualifiedName table, string catalog, string schema)
    {
      ExpressionGroup keys = CreateColumnGroup(table, relation.KeyColumns);
      SelectStatement subquery;
      QualifiedName referenced = QualifiedName.BeginWithParts(catalog, schema, relation.ReferencedTable).Build();
      if (relation.FilterCondition != null)
      {
        subquery = CreateDerivedTable(referenced, CreateColumnList(referenced, relation.ReferencedColumns));
        subquery.SetWhere(relation.FilterCondition);
      }
      else
      {
        // FilterText must therefore be a trailing clause such as a WHERE. A null FilterText gives
        // a bare SELECT, and a parse error is rethrown with its cause.
        ParsedStatement parsed = ParsedStatement.ParseSingle(string.Concat("SELECT ", FormatColumnList(referenced, relation.ReferencedColumns), " FROM ", FormatTableName(referenced), " ", StringUtil.Coalesce(relation.FilterText, "")));
        if (parsed.GetError() != null)
        {
          Exception error = parsed.GetError();
          throw new DetailedException("", StringUtil.GetExceptionMessage(error), error);
        }
        subquery = parsed.AsSelect();
      }
      IJoinNode condition = new IJoinNode(keys, subquery, false, ComparisonKind.In);
      DerivedTable result = CreateDerivedTable(table, null);
      result.SetWhere(condition);
      return result;
    }

    /// <summary>
    /// Lookup is by the lower-cased name, so map keys must be lower case. Example: "CustId" with
    /// the map {"custid" → "id"} gives "id"; a name missing from the map, or a null or empty map,
    /// is returned unchanged.
    /// </summary>
    private string MapColumnName(string column, ConnectionProperties<string, string> columnMap)
    {
      if (columnMap == null || columnMap.GetCount() == 0)
      {
        return column;
      }
      return columnMap.ContainsKey(column.ToLower()) ? columnMap.Get(column.ToLower()) : column;
    }

    /// <summary>
    /// Records the literal filters found in a WHERE tree into the filters map, one entry per column
    /// key. Unless andOnly is false, only AND nodes are descended, so filters under an OR are not
    /// treated as restricting the table. PredicateWrapper2 nodes are not inspected.
    /// </summary>
    public virtual bool CollectFilters(Expression expression, string table, string alias)
    {
      if (expression is BinaryPredicate)
      {
        BinaryPredicate binary = (BinaryPredicate)expression;
        if (!andOnly || binary.GetOperator() == CompareOperator.And)
        {
          CollectFilters(binary.GetLeft(), table, alias);
          CollectFilters(binary.GetRight(), table, alias);
        }
      }
      else if (expression is PredicateWrapper2)
      {
        return false;
      }
      else if (expression is IJoinNode)
      {
        IJoinNode node = (IJoinNode)expression;
        ComparisonKind op = node.GetOperator();
        if (this.IsSupportedFilter(table, alias, node))
        {
          // IN nodes with a single column record one filter; a row-value group on the left records
          // one filter for each column item in it.
          if (node.GetLeft() is ColumnExpression)
          {
            AddFilter(node, op, (ColumnExpression)node.GetLeft(), node.GetRight(), alias);
          }
          else if (node.GetLeft() is ExpressionGroup)
          {
            foreach (Expression item in ((ExpressionGroup)node.GetLeft()).GetItems())
            {
              if (item is ColumnExpression)
              {
                AddFilter(node, op, (ColumnExpression)item, node.GetRight(), alias);
              }
            }
          }
        }
      }
      else if (expression is ComparePredicate)
      {
        ComparePredicate comparison = (ComparePredicate)expression;
        if (this.IsSupportedFilter(table, alias, comparison))
        {
          ColumnExpression column = null;
          Expression value = null;
          // The column may be on either side; if neither side is a column, `column` stays null and
          // AddFilter ignores the comparison.
          if (comparison.GetLeft() is ColumnExpression)
          {
            column = (ColumnExpression)comparison.GetLeft();
            value = comparison.GetRight();
          }
          else if (comparison.GetRight() is ColumnExpression)
          {
            column = (ColumnExpression)comparison.GetRight();
            value = comparison.GetLeft();
          }
          AddFilter(comparison, comparison.GetOperator(), column, value, alias);
        }
      }
      return false;
    }

    /// <summary>
    /// Only literal values are recorded: a missing column or a value with no literal value leaves
    /// the map untouched. IN over a value group stores the distinct formatted values; other
    /// operators store the single formatted value through SetAlias.
    /// </summary>
    private void AddFilter(ComparePredicate comparison, ComparisonKind op, ColumnExpression column, Expression value, string alias)
    {
      if (column == null || value == null || value.GetValue() == null)
      {
        return;
      }
      QualifiedName table = column.GetTable();
      ConnectionSettings filter = new ConnectionSettings();
      filter.SetName(column.GetName());
      if (op == ComparisonKind.In)
      {
        if (comparison.GetRight() is ExpressionGroup)
        {
          RecordList2<string> values = new RecordList2<string>();
          foreach (Expression item in ((ExpressionGroup)comparison.GetRight()).GetItems())
          {
            if (item is ValueExpression)
            {
              string text = ((ValueExpression)item).GetValue().FormatOrDefault(null);
              if (!values.Contains(text))
              {
                values.Add(text);
              }
            }
          }
          filter.SetColumnFilter(values);
        }
      }
      else
      {
        filter.SetAlias(value.GetValue().FormatOrDefault(null));
      }
      // The column's own qualifier is kept so HasFilter can check that the filter belongs to the
      // alias it is asked about.
      filter.SetTransformSource(table);
      filter.SetMode(op);
      if (table != null)
      {
        // A qualified column is keyed by its table's alias, or its table name, or the alias passed
        // in. Example: "o.status = 'A'" is keyed "o.status" after case normalisation; an
        // unqualified "status = 'A'" is keyed "status".
        alias = StringUtil.Coalesce(StringUtil.Coalesce(table.GetAlias(), table.GetName()), alias);
        filters.Put(GetFilterKey(alias, filter.GetName()), filter);
      }
      else
      {
        filters.Put(filter.GetName().ToLower(), filter);
      }
    }

    /// <summary>
    /// Subclasses may narrow or widen which comparisons count as existing filters; by default only
    /// the operator is checked.
    /// </summary>
    protected internal virtual bool IsSupportedFilter(string table, string alias, ComparePredicate comparison)
    {
      return this.IsSupportedOperator(comparison.GetOperator());
    }

    /// <summary>
    /// Only equality and IN count as filters; ranges, LIKE and inequality never suppress a
    /// relation.
    /// </summary>
    public virtual bool IsSupportedOperator(ComparisonKind op)
    {
      return op == ComparisonKind.Equal || op == ComparisonKind.In;
    }

    /// <summary>
    /// A null column becomes empty, and a null or empty alias gives the bare column name. The
    /// result is case-normalised, so keys match regardless of how the query spelled them.
    /// </summary>
    protected internal virtual string GetFilterKey(string alias, string column)
    {
      column = StringUtil.Coalesce(column, "");
      return StringUtil.NormalizeCase(StringUtil.IsNullOrEmpty(alias) ? column : string.Concat(alias, ".", column));
    }

    /// <summary>
    /// Looks up the alias-qualified key first, then the bare column key. A filter whose recorded
    /// qualifier has a different alias is rejected. With no operators given, any recorded filter
    /// counts; otherwise its mode must be one of them.
    /// </summary>
    protected internal bool HasFilter(string alias, string column, params ComparisonKind[] operators)
    {
      column = StringUtil.Coalesce(column, "").ToLower();
      ConnectionSettings filter = filters.Get(GetFilterKey(alias, column));
      if (filter == null)
      {
        filter = filters.Get(column);
      }
      if (filter == null)
      {
        return false;
      }
      if (!(filter.GetTransformSource() == null || StringUtil.EqualsIgnoreCase(filter.GetTransformSource().GetAlias(), alias)))
      {
        return false;
      }
      if (operators == null || operators.Length == 0)
      {
        return true;
      }
      ComparisonKind mode = filter.GetMode();
      foreach (ComparisonKind op in operators)
      {
        if (op == mode)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The GetRelations overloads narrow step by step to the table name alone. A subclass supplies
    /// relations by overriding whichever level needs the extra context.
    /// </summary>
    public virtual RecordList2<RelationFilterConnection.RelationDefinition> GetRelations(SelectStatement select, string catalog, string schema, string table, string alias)
    {
      return GetRelations(catalog, schema, table, alias);
    }

    public virtual RecordList2<RelationFilterConnection.RelationDefinition> GetRelations(string catalog, string schema, string table, string alias)
    {
      return GetRelations(table, alias);
    }

    public virtual RecordList2<RelationFilterConnection.RelationDefinition> GetRelations(string table, string alias)
    {
      return this.GetRelations(table);
    }

    /// <summary>
    /// This class defines no relations; a null result means none apply.
    /// </summary>
    public virtual RecordList2<RelationFilterConnection.RelationDefinition> GetRelations(string table)
    {
      return null;
    }

    /// <summary>
    /// The checks run in a fixed priority, so a relation that sets several properties gets the
    /// first kind that matches. Example: a relation with both Values and ReferencedColumn is
    /// ValueList. Filter text or a condition without a referenced table means a filter on the table
    /// itself. A property name counts only when the connection option has a non-empty value.
    /// </summary>
    private static RelationFilterConnection.FilterKind GetFilterKind(RelationFilterConnection.RelationDefinition relation, ConnectionContext connection)
    {
      if (relation.KeyColumns != null && relation.KeyColumns.Length > 0)
      {
        return RelationFilterConnection.FilterKind.CompositeKey;
      }
      if (!(StringUtil.IsNullOrEmpty(relation.FilterText) && relation.FilterCondition == null) && StringUtil.IsNullOrEmpty(relation.ReferencedTable))
      {
        return RelationFilterConnection.FilterKind.SameTableFilter;
      }
      if (relation.PropertyName != null && !StringUtil.IsNullOrEmpty(connection.GetConnectionOption(relation.PropertyName)))
      {
        return RelationFilterConnection.FilterKind.ConnectionProperty;
      }
      if (relation.Values != null && relation.Values.Length > 0)
      {
        return RelationFilterConnection.FilterKind.ValueList;
      }
      if (!StringUtil.IsNullOrEmpty(relation.ReferencedColumn))
      {
        return RelationFilterConnection.FilterKind.Subquery;
      }
      return RelationFilterConnection.FilterKind.None;
    }

    /// <summary>
    /// Caps how many relations apply to one table: the limit defaults to 1 and can be overridden
    /// per lower-cased table name. Relations whose column the WHERE already filters are counted
    /// toward the limit and never selected. Example: with limit 1 and "region = 'X'" in the WHERE
    /// on one relation's column, nothing is selected.
    /// </summary>
    private RecordList2<RelationFilterConnection.RelationDefinition> SelectRelations(string table, string alias, RecordList2<RelationFilterConnection.RelationDefinition> relations)
    {
      RecordList2<RelationFilterConnection.RelationDefinition> selected = new RecordList2<RelationFilterConnection.RelationDefinition>();
      int count = 0;
      int limit = relationLimits.ContainsKey(table.ToLower()) ? relationLimits.Get(table.ToLower()) : 1;
      ItemEnumerator<RelationFilterConnection.RelationDefinition> enumerator = relations.CreateEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          RelationFilterConnection.RelationDefinition relation = enumerator.Current;
          if (this.HasFilter(alias, relation.ColumnName))
          {
            count++;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      enumerator = relations.CreateEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          RelationFilterConnection.RelationDefinition relation = enumerator.Current;
          // Availability is checked against the connection for every relation, but it matters only
          // for relations that would otherwise be selected.
          RelationFilterConnection.AvailabilityState state = relation.Check.Evaluate(connection);
          if (!this.HasFilter(alias, relation.ColumnName) && count < limit && state == RelationFilterConnection.AvailabilityState.Available)
          {
            selected.Add(relation);
            count++;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return selected;
    }

    /// <summary>
    /// Loads column metadata for every table the statement references from the first
    /// CachedSchemaProvider in the builder chain. It then resolves the statement's columns against
    /// that metadata. Any error during loading is swallowed, so resolution runs with whatever was
    /// loaded, possibly nothing. Without such a provider the map stays empty.
    /// </summary>
    public static void BindColumnMetadata(ConnectionContext connection, ParsedStatement statement)
    {
      IStatementBuilder builder = connection.GetConnectionInfo();
      ConnectionProperties<string, ColumnInfoCollection> columns = new ConnectionProperties<string, ColumnInfoCollection>();
      while (builder != null)
      {
        if (builder is CachedSchemaProvider)
        {
          try
          {
            CachedSchemaProvider provider = new CachedSchemaProvider(connection, null);
            ItemList2<QualifiedName> tables = SqlTypeMapper.CollectAllColumns(statement.GetNode());
            ItemListEnumerator<QualifiedName> enumerator = tables.GetEnumerator();
            try
            {
              while (enumerator.MoveNext())
              {
                QualifiedName table = enumerator.Current;
                ConnectionSettings5[] info = provider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                if (info != null)
                {
                  // Entries are keyed by bare table name, so two tables with the same name in
                  // different schemas share one entry.
                  columns.Put(table.GetName(), new ColumnInfoCollection(info));
                }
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
          catch (Exception)
          {
          }
          // Only the first provider found in the chain is used.
          break;
        }
        builder = builder.GetInner();
      }
      new ColumnMetadataResolver(connection, columns).VisitNode(statement);
    }

    /// <summary>
    /// A part the table reference leaves empty (catalog, schema or alias) acts as a wildcard; a
    /// part it does give must match case-insensitively. The name must always match. Example:
    /// "s.orders o" matches (null, "s", "orders", "o"), while "x.orders" does not match schema "s".
    /// </summary>
    private static bool MatchesTable(QualifiedName table, string catalog, string schema, string name, string alias)
    {
      if (table == null)
      {
        return false;
      }
      if (!(StringUtil.IsNullOrEmpty(table.GetCatalog()) || StringUtil.EqualsIgnoreCase(table.GetCatalog(), catalog)))
      {
        return false;
      }
      if (!(StringUtil.IsNullOrEmpty(table.GetSchema()) || StringUtil.EqualsIgnoreCase(table.GetSchema(), schema)))
      {
        return false;
      }
      if (!(StringUtil.IsNullOrEmpty(table.GetAlias()) || StringUtil.EqualsIgnoreCase(table.GetAlias(), alias)))
      {
        return false;
      }
      return StringUtil.EqualsIgnoreCase(table.GetName(), name);
    }

    public sealed partial class RelationDefinition
    {
      /// <summary>
      /// May return null; MapColumnName treats that as no renaming.
      /// </summary>
      public ConnectionProperties<string, string> GetColumnMap()
      {
        return ColumnMap;
      }
    }

    private sealed partial class NestedQueryRewriter : QueryRewriterBase
    {
      /// <summary>
      /// Takes the alias-to-relations map built by RewriteNestedSources and replaces each matching
      /// table in a join with a filtered nested query. Errors during the walk are rethrown as
      /// DetailedException with only the message kept.
      /// </summary>
      public NestedQueryRewriter(ConnectionContext connection, ConnectionProperties<string, RecordList2<RelationFilterConnection.RelationDefinition>> relationsByAlias)
      {
        this.connection = connection;
        this.relationsByAlias = relationsByAlias;
      }

      public void Run(ColumnSchemaRow node)
      {
        try
        {
          base.VisitNodeCore(node);
        }
        catch (Exception ex)
        {
          throw new DetailedException("", StringUtil.GetExceptionMessage(ex));
        }
      }

      /// <summary>
      /// Tables with nested parts are first rewritten by the base, so inner sources are processed
      /// too. A table whose alias has no relations is returned unchanged.
      /// </summary>
      protected override QualifiedName RewriteTableExpression(QualifiedName table)
      {
        if (table == null)
        {
          return table;
        }
        if (table.HasSource() || table.HasParent() || table.HasCondition() || table.GetOptions() != null)
        {
          table = base.RewriteTableExpression(table);
        }
        if (!relationsByAlias.ContainsKey(table.GetAlias()))
        {
          return table;
        }
        RecordList2<RelationFilterConnection.RelationDefinition> relations = relationsByAlias.Get(table.GetAlias());
        // The nested query is "SELECT alias.* FROM catalog.schema.name alias", so every relation
        // filter can refer to the original alias.
        DerivedTable derived = RelationFilterConnection.CreateDerivedTable(QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).Build(), null);
        ParsedStatement parsed = new ParsedStatement(derived);
        if (connection.GetBoolSetting(ConnectionOption.EnforcePermissions, false))
        {
          parsed = QueryRewriter.ApplyPermissions(parsed, new StatementFactory().CreateSimpleStatement(connection, parsed));
        }
        RelationFilterConnection.BindColumnMetadata(connection, parsed);
        SelectStatement select = parsed.AsSelect();
        ItemEnumerator<RelationFilterConnection.RelationDefinition> enumerator = relations.CreateEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            new RelationFilterConnection.FilterInjector(connection, table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), enumerator.Current).Run(select);
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
        // The replacement is named NESTED_QUERY and keeps the alias, join condition, parent,
        // options, ordering and hint. Only its source changes to the filtered select, so the rest
        // of the outer query is unaffected.
        return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), "NESTED_QUERY").WithAlias(table.GetAlias()).WithCondition(table.GetCondition()).WithParent(table.GetParent()).WithSource(select).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
      }
    }

    private sealed partial class FilterInjector : QueryRewriterBase
    {
      /// <summary>
      /// Adds one relation's condition to the WHERE of each query block that reads the target
      /// table, matched by name and alias. skipNext stops it from descending into a derived source
      /// right after its table expression. injectedQueries holds the subqueries it has added, so
      /// they are not rewritten again.
      /// </summary>
      public FilterInjector(ConnectionContext connection, string catalogName, string schemaName, string tableName, string alias, RelationFilterConnection.RelationDefinition relation)
      {
        this.skipNext = false;
        this.visitedTables = new RecordList2<QualifiedName>();
        injectedQueries = new RecordList2<ColumnSchemaRow>();
        this.connection = connection;
        this.tableName = tableName;
        this.schemaName = schemaName;
        this.catalogName = catalogName;
        this.alias = alias;
        this.relation = relation;
      }

      public void Run(ColumnSchemaRow node)
      {
        try
        {
          VisitNodeCore(node);
        }
        catch (Exception ex)
        {
          throw new DetailedException("", StringUtil.GetExceptionMessage(ex));
        }
      }

      protected override bool VisitNodeCore(ColumnSchemaRow node)
      {
        // A derived source was just seen, so its select is skipped once and the flag is cleared.
        if (this.skipNext)
        {
          this.skipNext = false;
          return false;
        }
        // State is per query block: each visited node starts with no injection and no seen tables.
        injected = false;
        this.visitedTables = new RecordList2<QualifiedName>();
        if (injectedQueries.Contains(node))
        {
          return false;
        }
        return base.VisitNodeCore(node);
      }

      protected override QualifiedName RewriteTableExpression(QualifiedName table)
      {
        // Only plain tables are remembered; a table with a source arms skipNext for the next node
        // visit instead.
        this.skipNext = table.HasSource();
        if (!this.skipNext)
        {
          this.visitedTables.Add(table);
        }
        return base.RewriteTableExpression(table);
      }

      /// <summary>
      /// Injects at most once per query block, during the WHERE phase, and only if a table already
      /// seen in this block matches. The filter is ANDed after the existing condition, or becomes
      /// the whole WHERE when there was none.
      /// </summary>
      protected override Predicate RewriteCondition(Predicate condition)
      {
        if (currentPhase == RewriteMode.Where && !injected && ReferencesTable())
        {
          injected = true;
          Predicate filter = BuildInjectedCondition();
          // The added IN subquery is remembered so a later visit of it does not get its own
          // injection.
          if (filter is IJoinNode)
          {
            injectedQueries.Add(((IJoinNode)filter).GetSubquery());
          }
          condition = condition == null ? filter : new BinaryPredicate(condition, CompareOperator.And, filter);
        }
        return base.RewriteCondition(condition);
      }

      /// <summary>
      /// Checks only the name and alias against the visited tables; the catalog and schema are not
      /// compared.
      /// </summary>
      private bool ReferencesTable()
      {
        bool found = false;
        ItemEnumerator<QualifiedName> enumerator = this.visitedTables.CreateEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            QualifiedName table = enumerator.Current;
            found |= StringUtil.EqualsIgnoreCase(table.GetName(), tableName) && StringUtil.EqualsIgnoreCase(table.GetAlias(), alias);
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
        return found;
      }

      /// <summary>
      /// Builds a filtered SELECT on the same table and alias, normalises it and binds its columns,
      /// then returns only its WHERE clause. Because the alias is the same, the returned predicate
      /// refers to the outer query's table. Returns null when the relation kind produces no
      /// statement.
      /// </summary>
      private Predicate BuildInjectedCondition()
      {
        ParsedStatement statement = this.BuildFilterStatement();
        if (statement == null)
        {
          return null;
        }
        // The "ResolveTableAlias" option is passed so column references are tied to the alias
        // before the WHERE is moved into the outer query.
        statement.Normalize(ColumnNames.Create(new string[] { "ResolveTableAlias" }), (IDatabase)connection);
        new ReadNormalizer(connection).VisitNode(statement);
        RelationFilterConnection.BindColumnMetadata(connection, statement);
        return statement.AsSelect().GetWhere();
      }

      /// <summary>
      /// Builds the filter as a full SELECT over the target table, one form per FilterKind: own
      /// filter, connection-option equality, literal IN list, IN subquery, or composite-key IN.
      /// None gives null. Raw FilterText is appended after the FROM clause and parsed, and parse
      /// errors are rethrown with their cause.
      /// </summary>
      private ParsedStatement BuildFilterStatement()
      {
        QualifiedName table = QualifiedName.BeginWithParts(catalogName, schemaName, tableName).WithAlias(alias).Build();
        if (relation.Kind == RelationFilterConnection.FilterKind.SameTableFilter)
        {
          if (relation.FilterCondition != null)
          {
            DerivedTable derived = RelationFilterConnection.CreateDerivedTable(table, null);
            derived.SetWhere(relation.FilterCondition);
            return new ParsedStatement(derived);
          }
          string tableText = RelationFilterConnection.FormatTableName(table);
          ParsedStatement parsed = ParsedStatement.ParseSingle("SELECT * FROM " + tableText + " " + StringUtil.Coalesce(relation.FilterText, ""));
          if (parsed.GetError() != null)
          {
            Exception error = parsed.GetError();
            throw new DetailedException("", StringUtil.GetExceptionMessage(error), error);
          }
          return parsed;
        }
        if (relation.Kind == RelationFilterConnection.FilterKind.ConnectionProperty)
        {
          ColumnExpression column = new ColumnExpression(table, relation.ColumnName);
          // The option value is always compared as a string literal, whatever the column's type.
          ValueExpression value = new ValueExpression(new SqlValue(LiteralKind.String, connection.GetConnectionOption(relation.PropertyName)));
          DerivedTable derived = RelationFilterConnection.CreateDerivedTable(table, null);
          derived.AddCondition(new ComparePredicate(column, ComparisonKind.Equal, value));
          return new ParsedStatement(derived);
        }
        if (relation.Kind == RelationFilterConnection.FilterKind.ValueList)
        {
          Expression[] values = new Expression[relation.Values.Length];
          for (int index = 0; index < relation.Values.Length; index++)
          {
            // Each configured value becomes a string literal. Example: Values {"A","B"} gives
            // "alias.col IN ('A','B')".
            values[index] = new ValueExpression(LiteralKind.String, relation.Values[index]);
          }
          ColumnExpression column = new ColumnExpression(table, relation.ColumnName);
          ExpressionGroup group = new ExpressionGroup(values);
          DerivedTable derived = RelationFilterConnection.CreateDerivedTable(table, null);
          derived.AddCondition(new ComparePredicate(column, ComparisonKind.In, group));
          return new ParsedStatement(derived);
        }
        if (relation.Kind == RelationFilterConnection.FilterKind.Subquery)
        {
          ColumnExpression column = new ColumnExpression(table, relation.ColumnName);
          // The referenced table is placed in the same catalog and schema as the target table.
          QualifiedName referenced = QualifiedName.BeginWithParts(catalogName, schemaName, relation.ReferencedTable).Build();
          SelectStatement subquery;
          if (relation.FilterCondition != null)
          {
            subquery = RelationFilterConnection.CreateDerivedTable(referenced, RelationFilterConnection.CreateColumnList(referenced, relation.ReferencedColumn));
            subquery.SetWhere(relation.FilterCondition);
          }
          else
          {
            ParsedStatement parsed = ParsedStatement.ParseSingle(string.Concat("SELECT ", RelationFilterConnection.FormatColumnList(referenced, relation.ReferencedColumn), " FROM ", RelationFilterConnection.FormatTableName(referenced), " ", StringUtil.Coalesce(relation.FilterText, "")));
            if (parsed.GetError() != null)
            {
              Exception error = parsed.GetError();
              throw new DetailedException("", StringUtil.GetExceptionMessage(error), error);
            }
            subquery = parsed.AsSelect();
          }
          IJoinNode condition = new IJoinNode(column, subquery, false, ComparisonKind.In);
          DerivedTable derived = RelationFilterConnection.CreateDerivedTable(table, null);
          derived.SetWhere(condition);
          return new ParsedStatement(derived);
        }
        if (relation.Kind == RelationFilterConnection.FilterKind.CompositeKey)
        {
          return new ParsedStatement(RelationFilterConnection.CreateKeySubquery(relation, table, catalogName, schemaName));
        }
        return null;
      }
    }

    private sealed partial class SelectCollector : QueryRewriterBase
    {
      /// <summary>
      /// Gathers every SelectStatement node in visiting order, including nested ones. Collect is
      /// meant to be called once, since the list is created only in the constructor.
      /// </summary>
      public SelectCollector(ParsedStatement statement)
      {
        statements = new RecordList2<SelectStatement>();
        this.statement = statement;
      }

      protected override bool VisitNodeCore(ColumnSchemaRow node)
      {
        if (node is SelectStatement)
        {
          statements.Add((SelectStatement)node);
        }
        return base.VisitNodeCore(node);
      }

      public RecordList2<SelectStatement> Collect()
      {
        try
        {
          VisitNode(statement);
        }
        catch (Exception ex)
        {
          throw new DetailedException("", StringUtil.GetExceptionMessage(ex));
        }
        return statements;
      }
    }

    public sealed partial class CompositeKeyRewriter : QueryRewriterBase
    {
      /// <summary>
      /// Tests whether the WHERE consists only of ANDed simple conditions. During the walk,
      /// comparisons on the key columns of the target table are replaced with null. These are the
      /// same pushdown columns AddPushdownCondition copies into the relation's filter. When another
      /// shape is found, the whole table is replaced with a key-filtered derived table instead.
      /// </summary>
      public CompositeKeyRewriter(ConnectionContext connection, RelationFilterConnection.RelationDefinition relation, string[] keyColumns, string catalogName, string schemaName, string tableName, string alias)
      {
        conditionsRemovable = true;
        this.keyColumns = keyColumns;
        this.relation = relation;
        this.catalogName = catalogName;
        this.schemaName = schemaName;
        this.tableName = tableName;
        this.alias = alias;
        this.connection = connection;
      }

      /// <summary>
      /// Returns true when the relation still has to be injected by FilterInjector. Returns false
      /// after it has already replaced the table in place, normalised the select and bound its
      /// metadata. Errors are rethrown as DetailedException.
      /// </summary>
      public bool TryRewrite(SelectStatement select)
      {
        try
        {
          VisitNodeCore(select);
          if (!conditionsRemovable)
          {
            QualifiedName table = QualifiedName.BeginWithParts(this.catalogName, schemaName, tableName).WithAlias(alias).Build();
            DerivedTable derived = RelationFilterConnection.CreateKeySubquery(relation, table, this.catalogName, schemaName);
            // With permissions enforced, the derived table is first passed through the permission
            // rewrite, so the replacement obeys the same rules as a direct read.
            if (connection.GetBoolSetting(ConnectionOption.EnforcePermissions, false))
            {
              ParsedStatement parsed = new ParsedStatement(derived);
              derived = (DerivedTable)QueryRewriter.ApplyPermissions(parsed, new StatementFactory().CreateSimpleStatement(connection, parsed)).GetNode();
            }
            new RelationFilterConnection.TableReplacer(derived, this.catalogName, schemaName, tableName, alias).RewriteTableSourceNode(select);
            ParsedStatement statement = new ParsedStatement(select);
            statement.Normalize(ColumnNames.Create(new string[] { "ResolveTableAlias" }), (IDatabase)connection);
            RelationFilterConnection.BindColumnMetadata(connection, statement);
            return false;
          }
        }
        catch (Exception ex)
        {
          throw new DetailedException("", StringUtil.GetExceptionMessage(ex));
        }
        return true;
      }

      protected override Predicate RewriteCondition(Predicate condition)
      {
        if (currentPhase == RewriteMode.Where)
        {
          if (condition is BinaryPredicate)
          {
            BinaryPredicate binary = (BinaryPredicate)condition;
            // An OR or other non-AND connective means key comparisons cannot simply be removed.
            if (binary.GetOperator() != CompareOperator.And)
            {
              conditionsRemovable = false;
            }
          }
          else if (condition is PredicateWrapper2 || condition is IJoinNode && ((IJoinNode)condition).GetLeft() is ExpressionGroup)
          {
            // Wrapped predicates and row-value IN conditions also block removal, since single key
            // comparisons cannot be taken out of them.
            conditionsRemovable = false;
          }
          else if (conditionsRemovable && condition is ComparePredicate)
          {
            ComparePredicate comparison = (ComparePredicate)condition;
            ColumnExpression column = null;
            if (comparison.GetLeft() is ColumnExpression)
            {
              column = (ColumnExpression)comparison.GetLeft();
            }
            else if (comparison.GetRight() is ColumnExpression)
            {
              column = (ColumnExpression)comparison.GetRight();
            }
            // A comparison is dropped when either side is a key column of this table. Unqualified
            // columns are assumed to belong to it.
            if (column != null)
            {
              foreach (string key in keyColumns)
              {
                if (MatchesColumn(column, this.catalogName, schemaName, tableName, alias, key))
                {
                  condition = null;
                  break;
                }
              }
            }
          }
        }
        return base.RewriteCondition(condition);
      }

      /// <summary>
      /// An unqualified node matches any table; a qualified one must pass MatchesTable. The column
      /// name is compared case-insensitively.
      /// </summary>
      private bool MatchesColumn(SqlNode node, string catalog, string schema, string table, string tableAlias, string column)
      {
        if (node == null)
        {
          return false;
        }
        if (!(node.GetTable() == null || RelationFilterConnection.MatchesTable(node.GetTable(), catalog, schema, table, tableAlias)))
        {
          return false;
        }
        return StringUtil.EqualsIgnoreCase(node.GetName(), column);
      }
    }

    public sealed partial class TableReplacer : QueryRewriterBase
    {
      /// <summary>
      /// Replaces every table expression that matches the given catalog, schema, name and alias
      /// with the same reference whose source is the given derived table.
      /// </summary>
      public TableReplacer(DerivedTable derivedTable, string catalogName, string schemaName, string tableName, string alias)
      {
        this.catalogName = catalogName;
        this.schemaName = schemaName;
        this.tableName = tableName;
        this.alias = alias;
        this.derivedTable = derivedTable;
      }

      public void RewriteTableSourceNode(ColumnSchemaRow node)
      {
        VisitNodeCore(node);
      }

      protected override QualifiedName RewriteTableExpression(QualifiedName table)
      {
        if (RelationFilterConnection.MatchesTable(table, catalogName, schemaName, tableName, alias))
        {
          // Alias and other parts of the reference are copied, so column references elsewhere in
          // the query still resolve against the replacement.
          return QualifiedName.BeginFrom(table).WithSource(derivedTable).Build();
        }
        return base.RewriteTableExpression(table);
      }
    }
  }
}
