/*
 * Expression rewriter that replaces table references to user-defined views with nested-query names
 * from a list of view sources. It also redirects column references on those views to the view's
 * alias. In detect-only mode the statement is left as it is, and WasChanged reports whether any
 * view reference was seen. Resolve returns whether the last visit found anything to change.
 */
namespace Archiving {
  internal sealed class ViewRewriter : ExpressionRewriter2 {
    private ItemList2<ViewSource> sources;
    private bool changed = false;
    private bool detectOnly = false;
    private bool nestedViewFound = false;
    private bool force = false;

    /// <summary>
    /// The force flag is passed to every ExpandNestedQuery call, which then skips the schema-owner
    /// check.
    /// </summary>
    public ViewRewriter(bool detectOnly, bool force) {
      this.detectOnly = detectOnly;
      this.force = force;
    }

    /// <summary>
    /// Resets changed but not nestedViewFound, so WasChanged accumulates across Resolve calls on
    /// the same instance.
    /// </summary>
    public bool Resolve(ItemList2<ViewSource> sources, SqlStatement statement) {
      this.sources = sources;
      changed = false;
      Visit(statement);
      return changed;
    }

    public bool WasChanged() {
      return nestedViewFound;
    }

    /// <summary>
    /// Each plain table name passes through every source in order, so a source sees the previous
    /// source's result. Change is detected by reference inequality. A derived table is rewritten
    /// separately, and the name is rebuilt with all its other parts kept. In detect-only mode
    /// nestedViewFound takes changed, which may also reflect earlier names in this visit.
    /// </summary>
    protected override ObjectName RewriteQuery(ObjectName name) {
      if (!name.IsFunction() && !name.IsNestedQuery()) {
        ObjectName expanded = name;
        foreach (ViewSource item in sources) {
          expanded = item.ExpandNestedQuery(expanded, force);
        }
        if (expanded != name) {
          changed = true;
        }
        if (name.HasDerivedTable()) {
          DerivedTableNode derivedTable = name.GetDerivedTable();
          DerivedTableNode rewritten = RewriteDerivedTable(derivedTable);
          if (derivedTable != rewritten) {
            changed = true;
            expanded = ObjectName.Create(expanded.GetCatalog(), expanded.GetSchema(), expanded.GetName()).WithAlias(expanded.GetAlias()).WithDerivedTable(rewritten).WithHint(expanded.GetHint()).WithNestedQuery(expanded.GetNestedQuery()).WithPeriod(expanded.GetPeriod()).WithPosition(expanded.GetPosition())
                .WithTag(expanded.GetTag()).Build();
          }
        }
        if (detectOnly) {
          nestedViewFound = nestedViewFound || changed;
          return name;
        }
        return expanded;
      }
      return base.RewriteQuery(name);
    }

    /// <summary>
    /// A column's table is its own table or, when it has none, TableContext's current table. When
    /// that table expands to a nested query, the column is rebuilt against a name holding only the
    /// table's alias. An ArgumentPlaceholder stays a placeholder; other columns keep their column
    /// name, alias, type and position.
    /// </summary>
    protected override Clause RewriteSource(Clause clause) {
      if (clause is ColumnExpression) {
        ObjectName table = null;
        if (clause.GetTable() == null) {
          table = TableContext.GetCurrent();
        } else {
          table = clause.GetTable();
        }
        if (table != null) {
          ObjectName original = table;
          foreach (ViewSource item in sources) {
            table = item.ExpandNestedQuery(table, force);
          }
          if (original != table && table.IsNestedQuery()) {
            if (detectOnly) {
              changed = true;
              nestedViewFound = true;
              return base.RewriteSource(clause);
            }
            string alias = table.GetAlias();
            ObjectName aliasName = ObjectName.FromName(alias).Build();
            if (clause is ArgumentPlaceholder) {
              return new ArgumentPlaceholder(aliasName);
            }
            return new ColumnExpression(aliasName, clause.GetColumnName(), clause.GetAlias(), clause.GetDataType(), clause.GetPosition());
          }
        }
      }
      return base.RewriteSource(clause);
    }
  }
}
