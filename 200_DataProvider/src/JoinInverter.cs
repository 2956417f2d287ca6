/*
 * Rewrites a two-table join so its tables trade places. The constructor takes the left and right
 * names from the JoinKeyPair carried by the rewrite exception and checks that the node is a
 * derived table whose GX() name matches the left name. VisitNodeCore swaps the first two entries
 * of a derived table's r() list and, on the target table, splits each bare "*" into per-table
 * wildcards. Range clauses are rebuilt with Left and Right join kinds exchanged, and table
 * expressions matching either stored name are rebuilt from the other one.
 */
using System;

namespace DataProvider
{
  // swaps the two tables of a 2-table join
  internal sealed class JoinInverter : QueryRewriterBase
  {
    DerivedTable derivedTable;

    QualifiedName leftTable;
    QualifiedName rightTable;

    static bool SameName(QualifiedName first, QualifiedName second)
    {
      bool same = StringHelper2.EqualsIgnoreCase(first.GetName(), second.GetName());
      return same;
    }

    public JoinInverter(ColumnSchemaRow node, QueryRewriteException reason, IDiagnosticsReporter reporter)
    {
      reporter.ReportNamed("2-tables join inversion required to proceed with optimization.", TraceLevel.Debug);

      // The cast expects the exception's error data to be a JoinKeyPair; anything else fails here.
      JoinKeyPair pair = (JoinKeyPair)reason.GetErrorData();
      leftTable = pair.GetLeft();
      rightTable = pair.GetRight();

      // Any failed condition ends in the generic "Internal join modification error." exception, so
      // no rewriter is built for a mismatched node.
      bool valid = node is DerivedTable && leftTable != null && rightTable != null && SameName(node.GX(), leftTable);
      
      if (!valid)
      {
        throw new System.Exception("Internal join modification error.");
      }

      this.derivedTable = (DerivedTable)(object)node;
    }

    ColumnKind InvertKind(ColumnKind kind)
    {
      ColumnKind result;

      if (kind == ColumnKind.Right)
      {
        result = ColumnKind.Left;
      }
      else if (kind == ColumnKind.Left)
      {
        result = ColumnKind.Right;
      }
      else
      {
        // Full and Inner joins read the same in both directions, so they pass through unchanged;
        // any other kind throws.
        bool symmetric = kind == ColumnKind.Full || kind == ColumnKind.Inner;
        if (!symmetric)
        {
          throw new System.Exception("Internal join modification error.");
        }

        result = kind;
      }

      return result;
    }
    bool ExpandWildcard(ItemList2<SqlNode> items)
    {
      for (int index = 0; index < items.GetCount(); index++)
      {
        SqlNode item = items.GetAt(index);

        QualifiedName owner = item.Gk();
        // Only items whose Gk() is null and whose q() equals "*" are expanded; everything else is
        // skipped.
        if (owner != null || !item.q().Equals("*"))
        {
          continue;
        }

        WildcardSource rightSource = new WildcardSource(this.rightTable);
        WildcardSource leftSource = new WildcardSource(this.leftTable);

        // The slot becomes the left table's wildcard and the right table's wildcard is inserted at
        // the same index; one replacement per call, so the caller repeats until this returns
        // false.
        items.SetAt(index, (SqlNode)leftSource);
        items.InsertAt(index, rightSource);
        return true;
      }

      return false;
    }

    protected override bool VisitNodeCore(ColumnSchemaRow node)
    {
      bool changed = false;
      if (node is DerivedTable)
      {
        ItemList2<QualifiedName> tables = ((DerivedTable)(object)node).r();
        // A list with zero or one table is left alone, and the base visitor handles the node
        // instead.
        if (tables.GetCount() > 1)
        {
          QualifiedName first = tables.GetAt(0);
          QualifiedName second = tables.GetAt(1);

          tables.SetAt(0, second);
          tables.SetAt(1, first);

          changed = true;
        }
      }

      if (!changed)
      {
        changed = base.VisitNodeCore(node);
      }

      // Wildcard expansion happens only on the derived table given to the constructor, and only
      // after a change.
      if (changed && (object)node == (object)derivedTable)
      {
        ItemList2<SqlNode> items = this.derivedTable.Ga();

        do
        {
          bool expanded = this.ExpandWildcard(items);
          if (expanded == false)
          {
            break;
          }
        } while (true);
      }

      return changed;
    }

    protected override Projection RewriteRangeClause(Projection clause)
    {
      Projection result;

      bool isNull = clause == null;
      if (isNull)
      {
        result = null;
      }
      else
      {
        Predicate condition = clause.j();

        // Condition and the remaining parts are carried over as they are; only the kind and the
        // table expression are rewritten.
        result = new Projection(
          InvertKind(clause.q()),
          RewriteTableExpression(clause.g()),
          condition,
          clause.n(),
          clause.m()
        );
      }

      return result;
    }

    protected override QualifiedName RewriteTableExpression(QualifiedName table)
    {
      QualifiedName newLeft, newRight, result;

      // Compares with ==; after a match the stored field is replaced by the rebuilt name, so later
      // comparisons see the new object.
      bool matches = table == leftTable;
      if (matches)
      {
        // The matched table's own condition is rewritten through RewriteRangeClause, which inverts
        // nested join kinds as well.
        newLeft = new QualifiedName.Builder(this.rightTable).WithCondition(this.RewriteRangeClause(table.GetCondition())).Build();
        this.leftTable = newLeft;
        result = newLeft;
      }
      else
      {
        matches = table == rightTable;
        if (matches)
        {
          newRight = new QualifiedName.Builder(this.leftTable).WithCondition(this.RewriteRangeClause(table.GetCondition())).Build();
          this.rightTable = newRight;
          result = newRight;
        }
        else
        {
          result = table;
        }
      }

      return result;
    }
  }

  // joined tables pair
  internal sealed class JoinKeyPair
  {
    QualifiedName left;
    QualifiedName right;

    public JoinKeyPair(QualifiedName left, QualifiedName right)
    {
      this.left = left;
      this.right = right;
    }
    public QualifiedName GetLeft()
    {
      return this.left;
    }
    public QualifiedName GetRight()
    {
      return this.right;
    }
  }
}
