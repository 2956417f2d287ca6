/*
 * Works on a plain select whose joins are all inner and whose join chain
 * QueryShapeChecks.IsSimpleJoinChain does not accept. Every part of the ON conditions that fails
 * ExpressionTreeUtil.IsSimpleEquality is moved into WHERE, ANDed after the existing WHERE.
 * FlattenJoins rebuilds the chain. Each select-list column is then rewritten by an
 * AliasSubstitutor given a name built from the first table's alias. Compound queries are split
 * into their sides, and each select is walked with a SubtreeWalker first.
 */
using System;

namespace DataProvider
{
  internal sealed class GroupByPushdownRewriter : RewriteStage
  {
    /// <summary>
    /// One substitutor serves the whole stage; WithReplacement is called on it before each select's
    /// columns are rewritten.
    /// </summary>
    private AliasSubstitutor substitutor = new AliasSubstitutor();
    public GroupByPushdownRewriter(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
    {
    }

    public override void Visit(ColumnSchemaRow query, ILookupProvider lookup)
    {
      checked
      {
        if (!(query is SelectStatement)) return;
        if (query is CompoundSource)
        {
          Visit(((CompoundSource)query).GetLeft(), lookup);
          Visit(((CompoundSource)query).GetRight(), lookup);
          return;
        }
        DerivedTable select = (DerivedTable)query;
        SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
        select.Accept(walker);
        ItemList2<SqlNode> columns = select.GetColumns();
        Predicate where = select.GetWhere();
        QualifiedName source = select.GetSourceTable();
        if (source != null)
        {
          ItemList2<Projection> joins = select.GetConditions();
          bool allInner = true;
          // A null join list counts as all inner.
          if (joins != null)
          {
            foreach (Projection join in joins)
            {
              if (join.GetKind() != ColumnKind.Inner)
              {
                allInner = false;
                break;
              }
            }
          }
          if (allInner && !QueryShapeChecks.IsSimpleJoinChain(source.GetCondition()))
          {
            // The one-element arrays let FlattenJoins hand back both the rebuilt chain and the
            // combined WHERE.
            QualifiedName[] sources = new QualifiedName[] { source };
            Predicate[] conditions = new Predicate[] { where };
            FlattenJoins(sources, conditions);
            string alias = source.GetAlias();
            QualifiedName replacement = QualifiedName.Begin(alias).Build();
            substitutor.WithReplacement(replacement);
            int num = 0;
            while (num < columns.GetCount())
            {
              SqlNode column = columns.GetAt(num);
              SqlNode rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(column, null, substitutor);
              if (column != rewritten) columns.SetAt(num, rewritten);
              num++;
            }
            select.SetColumns(columns);
            select.SetWhere(conditions[0]);
            select.SetSourceTable(sources[0]);
          }
        }
      }
    }

    /// <summary>
    /// Saves the WHERE and clears conditions[0] so that it can collect the extracted predicates. It
    /// then walks the chain, trimming each non-simple ON condition through ExtractConditions and
    /// recording a copy of each table whose join carries the trimmed condition. Example: FROM a
    /// JOIN b ON e AND c WHERE w, where e passes IsSimpleEquality and c is a comparison that fails
    /// it, leaves ON e and gives WHERE w AND c.
    /// </summary>
    private static void FlattenJoins(QualifiedName[] sources, Predicate[] conditions)
    {
      QualifiedName first = sources[0];
      QualifiedName result = sources[0];
      Predicate original = conditions[0];
      conditions[0] = null;
      QualifiedName current = first;
      ResultList<QualifiedName> rebuilt = new ResultList<QualifiedName>();
      Projection join = current.GetCondition();
      while (join != null)
      {
        Predicate condition = join.GetCondition();
        if (!ExpressionTreeUtil.IsSimpleEquality(condition))
        {
          Predicate[] remaining = new Predicate[1] { condition };
          ExtractConditions(remaining, conditions);
          join = new Projection(join.GetKind(), join.GetTable(), remaining[0], join.GetModifier(), join.GetHints());
        }
        // The copy keeps every part of the current table and swaps in only the possibly trimmed
        // join.
        current = QualifiedName.BeginWithParts(current.GetCatalog(), current.GetSchema(), current.GetName()).WithAlias(current.GetAlias()).WithCondition(join).WithParent(current.GetParent()).WithSource(current.GetSource()).WithOptions(current.GetOptions()).WithOrdering(current.GetOrdering()).WithHint(current.GetHint()).Build();
        rebuilt.Add(current);
        current = join.GetTable();
        join = current.GetCondition();
      }
      // With no joins, nothing was recorded and the source is returned as it came.
      if (rebuilt.GetCount() > 0)
      {
        result = rebuilt.GetAt(0);
        // Works from the last recorded table back to the second, re-creating each predecessor with
        // its join pointing at the recorded table after it. The pass for index 1 leaves the first
        // table as the result.
        for (int num = checked(rebuilt.GetCount() - 1); num >= 1; num = checked(num - 1))
        {
          QualifiedName next = rebuilt.GetAt(num);
          QualifiedName previous = rebuilt.GetAt(num - 1);
          Projection link = previous.GetCondition();
          result = QualifiedName.BeginWithParts(previous.GetCatalog(), previous.GetSchema(), previous.GetName()).WithAlias(previous.GetAlias()).WithCondition(new Projection(link.GetKind(), next, link.GetCondition(), link.GetModifier(), link.GetHints())).WithParent(previous.GetParent()).WithSource(previous.GetSource()).WithOptions(previous.GetOptions()).WithOrdering(previous.GetOrdering()).WithHint(previous.GetHint())
            .Build();
        }
      }
      sources[0] = result;
      // The original WHERE goes first, giving original AND extracted when both exist. Without an
      // original WHERE, conditions[0] already holds the extracted part or null.
      if (original != null)
      {
        if (conditions[0] != null)
        {
          conditions[0] = new BinaryPredicate(original, CompareOperator.And, conditions[0]);
        }
        else
        {
          conditions[0] = original;
        }
      }
    }

    /// <summary>
    /// Splits a condition through its AND nodes into parts that stay in the join (remaining), including any
    /// OR node, and non-equality comparisons that move out (extracted, joined with AND). Null in remaining
    /// means nothing is left.
    /// </summary>
    private static void ExtractConditions(Predicate[] remaining, Predicate[] extracted)
    {
      Predicate condition = remaining[0];
      Predicate result = remaining[0];
      // extracted[0] accumulates across the recursion, so pending is whatever earlier calls have
      // already moved out.
      Predicate pending = extracted[0];
      Predicate result2 = extracted[0];
      if (condition is BinaryPredicate && ((BinaryPredicate)condition).GetOperator() == CompareOperator.And)
      {
        BinaryPredicate binary = (BinaryPredicate)remaining[0];
        // The children of an AND are cast to Predicate, so they must be predicates.
        Predicate left = (Predicate)binary.GetLeft();
        Predicate[] leftRemaining = new Predicate[1] { left };
        bool leftChanged = false;
        bool rightChanged = false;
        bool leftSimple = ExpressionTreeUtil.IsSimpleEquality(left);
        if (!leftSimple)
        {
          ExtractConditions(leftRemaining, extracted);
          leftChanged = true;
        }
        Predicate right = (Predicate)binary.GetRight();
        Predicate[] rightRemaining = new Predicate[1] { right };
        bool rightSimple = ExpressionTreeUtil.IsSimpleEquality(right);
        if (!rightSimple)
        {
          ExtractConditions(rightRemaining, extracted);
          rightChanged = true;
        }
        // When both sides are simple equalities nothing changes and the node is kept as it is.
        if (leftChanged || rightChanged)
        {
          if (leftRemaining[0] != null && rightRemaining[0] != null)
          {
            result = new BinaryPredicate(leftRemaining[0], binary.GetOperator(), rightRemaining[0]);
            result2 = extracted[0];
          }
          else if (leftRemaining[0] != null)
          {
            result = leftRemaining[0];
            result2 = extracted[0];
          }
          else if (rightRemaining[0] != null)
          {
            result = rightRemaining[0];
            result2 = extracted[0];
          }
          else
          {
            result = null;
            result2 = extracted[0];
          }
        }
      }
      else if (condition is ComparePredicate)
      {
        ComparePredicate compare = (ComparePredicate)condition;
        if (!ExpressionTreeUtil.IsSimpleEquality(compare))
        {
          result = null;
          if (pending != null)
          {
            result2 = new BinaryPredicate(pending, CompareOperator.And, compare);
          }
          else
          {
            result2 = compare;
          }
        }
      }
      remaining[0] = result;
      extracted[0] = result2;
    }
  }
}
