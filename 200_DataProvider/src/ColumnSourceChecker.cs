/*
 * Checks that every column referenced by a derived table can be traced to one of its sources, and
 * throws an "Unknown column" error otherwise. VisitNode is the only active visitor hook. For each
 * DerivedTable it clears the shared tables list and lets two TableCollector instances fill that
 * list from the table's sources: one uses SourceRule, the other ColumnRule. It then walks the
 * select list, the Gy() and x() conditions, the grouping items and the ordering items. CheckItem
 * and CheckExpression descend through function arguments and binary predicates and expressions
 * down to column references, which CheckColumn resolves against the collected tables.
 */
namespace DataProvider {
  using System;
  internal sealed class ColumnSourceChecker : IVisitor {
    private readonly TableCollector sourceCollector;
    private readonly TableCollector columnCollector;
    /// <summary>
    /// Shared by both collectors and by CheckColumn; it holds only the most recently visited
    /// derived table, because VisitNode clears it first.
    /// </summary>
    private readonly ItemList2<QualifiedName> tables =
      new ItemList2<QualifiedName>();
    public ColumnSourceChecker() {
      sourceCollector = new TableCollector(tables, new SourceRule());
      columnCollector = new TableCollector(tables, new ColumnRule());
    }
    public void VisitQuery(QualifiedName query) {
    }
    public void VisitNode(ColumnSchemaRow node) {
      // Other node kinds are not checked.
      if (!(node is DerivedTable)) {
        return;
      }
      var table = (DerivedTable) node;
      var sources = table.r();
      tables.Clear();
      using (var sourceEnumerator = sources.GetEnumerator()) {
        for (; sourceEnumerator.MoveNext();) {
          var source = sourceEnumerator.Current;
          // Any failure while collecting is rethrown as a DetailedException tagged
          // SqlColumnSourceChecker, carrying the StringUtil.xB text of the original exception.
          try {
            source.Accept(sourceCollector);
            source.Accept(columnCollector);
          } catch (Exception ex) {
            throw new DetailedException(
              "SqlColumnSourceChecker",
              StringUtil.xB(ex)
            );
          }
        }
      }
      using (var columns = table.Ga().GetEnumerator()) {
        for (; columns.MoveNext();) {
          var column = columns.Current;
          // Select-list columns are checked against the sources only, because the select-list
          // fallback in CheckColumn applies just to GROUP BY and ORDER BY.
          CheckItem(column, RewriteMode.SelectList, table.Ga());
        }
      }
      if (table.Gy() != null) {
        CheckExpression(table.Gy(), RewriteMode.Condition, table.Ga());
      }
      if (table.tD() != null) {
        using (var groupItems = table.tD().GetEnumerator()) {
          for (; groupItems.MoveNext();) {
            var groupItem = groupItems.Current;
            // Grouping entries that are not SqlNode instances are skipped.
            if (groupItem is SqlNode) {
              CheckItem((SqlNode) groupItem, RewriteMode.GroupBy, table.Ga());
            }
          }
        }
      }
      if (table.x() != null) {
        CheckExpression(table.x(), RewriteMode.Condition, table.Ga());
      }
      if (table.tu() != null) {
        using (var orderItems = table.tu().GetEnumerator()) {
          for (; orderItems.MoveNext();) {
            var orderItem = orderItems.Current;
            // Only the expression of each ordering item is checked.
            if (orderItem.GetExpression() is SqlNode) {
              CheckItem((SqlNode) orderItem.GetExpression(), RewriteMode.OrderBy, table.Ga());
            }
          }
        }
      }
    }
    private void CheckItem(SqlNode item, RewriteMode mode, ItemList2<SqlNode> selectList) {
      // A function call is not itself a column, so each of its arguments is checked recursively
      // with the same mode.
      if (item is FunctionCall) {
        using (var arguments = ((FunctionCall) item).GP().GetEnumerator()) {
          for (; arguments.MoveNext();) {
            var argument = arguments.Current;
            CheckExpression(argument, mode, selectList);
          }
        }
      } else {
        // Wildcards need no resolution, and nodes that are neither function calls nor column
        // expressions are accepted unchecked.
        if (item is WildcardSource) {
          return;
        }
        if (item is ColumnExpression) {
        } else {
          return;
        }
        CheckColumn((ColumnExpression) item, mode, selectList);
      }
    }
    private void CheckExpression(Expression expression, RewriteMode mode, ItemList2<SqlNode> selectList) {
      // Expression kinds not handled below, including other predicate types, pass without any
      // check.
      if (expression is SqlNode) {
        CheckItem((SqlNode) expression, mode, selectList);
      } else if (expression is Predicate) {
        if (expression is BinaryPredicate) {
          CheckExpression(((BinaryPredicate) expression).GetLeft(), mode, selectList);
          CheckExpression(((BinaryPredicate) expression).GetRight(), mode, selectList);
        } else if (expression is ComparePredicate) {
          CheckExpression(((ComparePredicate) expression).r(), mode, selectList);
          CheckExpression(((ComparePredicate) expression).C(), mode, selectList);
        }
      } else if (expression is BinaryExpression) {
        var binary = (BinaryExpression) expression;
        CheckExpression(binary.GetLeft(), mode, selectList);
        CheckExpression(binary.GetRight(), mode, selectList);
      }
    }
    private void CheckColumn(ColumnExpression column, RewriteMode mode, ItemList2<SqlNode> selectList) {
      var candidates = new ItemList2<QualifiedName>();
      using (var tableEnumerator = this.tables.GetEnumerator()) {
        for (; tableEnumerator.MoveNext();) {
          var table = tableEnumerator.Current;
          // If any collected table is a placeholder, the column is accepted without a lookup.
          if (table.IsPlaceholder()) {
            return;
          }
        }
      }
      // A qualified column considers only tables whose alias matches its qualifier's alias; an
      // unqualified column considers all collected tables.
      if (column.Gk() != null) {
        SqlTypeMapper.CopyMatching<QualifiedName>(
          this.tables, candidates,
          new TableNameMatcher<QualifiedName>(column.Gk().GetAlias())
        );
      } else {
        // Here candidates is the shared list itself, not a copy.
        candidates = this.tables;
      }
      var matches = new ItemList2<SqlNode>();
      using (var candidateEnumerator = candidates.GetEnumerator()) {
        for (; candidateEnumerator.MoveNext();) {
          var candidate = candidateEnumerator.Current;
          // A plain candidate accepts the column at once, before any later candidate is examined.
          if (candidate.IsPlain()) {
            return;
          }
          // For a candidate with a source, the column matches by name or by any wildcard in that
          // source's column list, so a source whose list holds a WildcardSource resolves every
          // name.
          if (candidate.HasSource()) {
            SqlTypeMapper.CopyMatching<SqlNode>(
              candidate.GetSource().Ga(), matches,
              new ColumnNameMatcher<SqlNode>(column.q())
            );
            if (matches.GetCount() > 0) {
              return;
            }
          }
        }
      }
      // Equivalent to: the mode is OrderBy or GroupBy and the column has no qualifier. Example: an
      // unqualified ORDER BY name that matches a select-list entry passes even though no source
      // defines it.
      if (!(mode != RewriteMode.OrderBy && mode != RewriteMode.GroupBy || column.Gk() !=
          null)) {
        SqlTypeMapper.CopyMatching<SqlNode>(
          selectList, matches,
          new ColumnNameMatcher<SqlNode>(column.q())
        );
        if (matches.GetCount() > 0) {
          return;
        }
      }
      // Reached only when no rule above accepted the column; the message shows column.l().
      throw ErrorFormatter.I(
        null,
        "Unknown column '{0}'.",
        new object[] { column.l() }
      );
    }
    /// <summary>
    /// The remaining visitor hooks are empty.
    /// </summary>
    public void VisitItem(SqlNode item) {
    }
    public void VisitExpression(Predicate predicate) {
    }
    public void VisitReference(IndexDefinition index) {
    }
    private sealed class SourceRule : IRowComparer {
      /// <summary>
      /// Walks up the parent chain to the first ancestor that has a source and builds a
      /// nested-query name from that source with this name's alias; if no such ancestor exists, it
      /// uses the name's own source.
      /// </summary>
      public QualifiedName TransformForKind(QualifiedName name, CollectKind kind) {
        if (name.HasParent()) {
          var parent = name.GetParent();
          for (; parent != null;) {
            if (parent.HasSource()) {
              return QualifiedName.BeginNestedQuery(parent.GetSource()).U(name.GetAlias())
                .tV();
            }
            if (parent.HasParent()) {
              parent = parent.GetParent();
            } else {
              break;
            }
          }
        }
        return QualifiedName.BeginNestedQuery(name.GetSource()).U(name.GetAlias()).tV();
      }
      /// <summary>
      /// Join entries are always trimmable. Source entries are trimmable once an ancestor with a
      /// source is found, and the upward walk stops after the first ancestor that has a condition
      /// or no parent.
      /// </summary>
      public bool IsTrimmable(QualifiedName name, CollectKind kind) {
        if (CollectKind.Join == kind) {
          return true;
        }
        if (CollectKind.Source == kind) {
          var parent = name.GetParent();
          for (; null != parent;) {
            if (parent.HasSource()) {
              return true;
            }
            if (parent.HasParent() && !parent.HasCondition()) {
              parent = parent.GetParent();
            } else {
              break;
            }
          }
        }
        return false;
      }
      public bool IsPreserved(QualifiedName name, CollectKind kind) {
        bool result;
        // True for Source entries only.
        if (CollectKind.Source == kind) {
          result = true;
        } else {
          result = false;
        }
        return result;
      }
    }
    private sealed class ColumnRule : IRowComparer {
      public QualifiedName TransformForKind(QualifiedName name, CollectKind kind) {
        // Drops catalog and schema, keeping only the name and the alias.
        QualifiedName result = QualifiedName.BeginWithParts(
          null, null, name.GetName()
        ).U(name.GetAlias()).U();
        return result;
      }
      public bool IsTrimmable(QualifiedName name, CollectKind kind) {
        // True for Select, Having and Where entries.
        bool result = CollectKind.Select == kind || CollectKind.Having == kind ||
          CollectKind.Where == kind;
        return result;
      }
      public bool IsPreserved(QualifiedName name, CollectKind kind) {
        bool result;
        if (kind == CollectKind.Source) {
          result = true;
        } else {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Matches QualifiedName items by alias through StringUtil.tA; every non-null item is cast to
    /// QualifiedName.
    /// </summary>
    private sealed class TableNameMatcher<T> : IValidator<T> where T : IAcceptor {
      private readonly string alias;
      public TableNameMatcher(string alias) {
        this.alias = alias;
      }
      /// <summary>
      /// Returns 0 for a matching alias, and -1 for null or any other item.
      /// </summary>
      public int CompareKeys222222(T item) {
        int result;
        if (null == (object) item) {
          result = -1;
        } else if (StringUtil.tA(alias, ((QualifiedName) (object) item).GetAlias())
          ) {
          result = 0;
        } else {
          result = -1;
        }
        return result;
      }
    }
    private sealed class ColumnNameMatcher<T> : IValidator<T> where T : SqlNode {
      private readonly string name;
      public ColumnNameMatcher(string name) {
        this.name = name;
      }
      /// <summary>
      /// Returns 0 when the item's l() value matches through StringUtil.tA or when the item is a
      /// wildcard, so a wildcard matches every column name; otherwise it returns -1.
      /// </summary>
      public int CompareKeys222222(T item) {
        int result;
        if (null == (object) item) {
          result = -1;
        } else if (StringUtil.tA(name, item.l())) {
          result = 0;
        } else if (item is WildcardSource) {
          result = 0;
        } else {
          result = -1;
        }
        return result;
      }
    }
  }
}
