/*
 * Merges redundant range comparisons on the same column in a SELECT's WHERE clause when that
 * clause is all AND or all OR. Each plain select is first walked with a SubtreeWalker.
 * CollectCriteria then gathers lower bounds (> and >=) and, in a second pass over the result,
 * upper bounds (< and <=), keeping for each column only the bound that wins under the comparer and
 * operator. When any pair was compared, the kept predicates are joined again with the same
 * operator and the WHERE is replaced; otherwise the clause is left untouched.
 */
using System;

namespace DataProvider
{
  internal class CombineCriteriaRewriter : RewriteStage
  {
    /// <summary>
    /// One leaf of the WHERE tree, kept so it can be rejoined. isPrimary is true only for a bound
    /// comparison of a column against a known value, and only such entries are compared with later
    /// ones for the same column.
    /// </summary>
    internal sealed class MatchedCriterion
    {
      private ComparePredicate criterion;

      private string alias;

      private bool isPrimary;

      public MatchedCriterion(ComparePredicate criterion, string alias, bool isPrimary)
      {
        this.criterion = criterion;
        this.alias = alias;
        this.isPrimary = isPrimary;
      }

      public ComparePredicate GetCriterion()
      {
        ComparePredicate result = criterion;
        return result;
      }

      public string GetAlias()
      {
        string result = alias;
        return result;
      }

      public bool IsPrimary()
      {
        bool result = isPrimary;
        return result;
      }
    }

    /// <summary>
    /// Compares the constant sides of two comparisons. Matches returning true means the new
    /// predicate (left) supersedes the kept one (right); false means the new one is dropped.
    /// </summary>
    internal abstract class CriteriaComparer
    {
      public abstract bool Matches(ComparePredicate left, ComparePredicate right, int typeCode, CompareOperator op);

      /// <summary>
      /// Chooses a comparison code when none is given. Two Number literals give 7 and two Date
      /// literals give 6. Otherwise the formatted text decides: numeric text on both sides gives 7,
      /// and text that DateTimeParser.Parse accepts on both sides gives 6. Anything else throws,
      /// which CollectCriteria catches, so that pair is simply not merged.
      /// </summary>
      private int InferTypeCode(SqlValue left, SqlValue right)
      {
        LiteralKind leftKind = left.GetKind();
        LiteralKind rightKind = right.GetKind();
        int result;
        if (leftKind == LiteralKind.Number && rightKind == LiteralKind.Number)
        {
          result = 7;
        }
        else if (leftKind == LiteralKind.Date && rightKind == LiteralKind.Date)
        {
          result = 6;
        }
        else
        {
          string text = left.FormatOrDefault(null);
          string text2 = right.FormatOrDefault(null);
          if (StringUtil.IsNumber(text, true) && StringUtil.IsNumber(text2, true))
          {
            result = 7;
          }
          else
          {
            try
            {
              DateTimeParser.Parse(text);
              DateTimeParser.Parse(text2);
              result = 6;
            }
            catch (Exception)
            {
              throw new DetailedException("Compare", "The value can't be compared!");
            }
          }
        }
        return result;
      }

      /// <summary>
      /// Returns the CompareTo sign of left against right. Both sides must be ValueExpressions
      /// holding non-NULL values, or it throws.
      /// </summary>
      protected int CompareExpressions(Expression left, Expression right, int typeCode)
      {
        if (!(left is ValueExpression) || !(right is ValueExpression)) throw new DetailedException("Compare", "Not a SqlValueExpresion!");
        ValueExpression leftExpression = (ValueExpression)left;
        ValueExpression rightExpression = (ValueExpression)right;
        if (!leftExpression.HasValue() || !rightExpression.HasValue()) throw new DetailedException("Compare", "The value can't be evaluated!");
        SqlValue leftValue = leftExpression.GetValue();
        SqlValue rightValue = rightExpression.GetValue();
        if (leftValue.GetKind() == LiteralKind.Null || rightValue.GetKind() == LiteralKind.Null) throw new DetailedException("Compare", "NULL value can't be evaluated!");
        // -99 is the value CollectCriteria passes when useColumnTypes is off; it asks for the code
        // to be inferred from the values themselves.
        if (typeCode == -99) typeCode = InferTypeCode(leftValue, rightValue);
        int result;
        // Codes 11 and 10 compare as ints, 8 as doubles and 15 as floats. Code 7 compares decimals
        // converted from the formatted text, and 6, 5 and 17 compare as dates; any other code
        // throws.
        if (typeCode == 11 || typeCode == 10)
        {
          IComparable comparable = (IComparable)leftValue.ToInt(0);
          IComparable comparable2 = (IComparable)rightValue.ToInt(0);
          result = comparable.CompareTo(comparable2);
        }
        else if (typeCode == 8)
        {
          IComparable comparable3 = (IComparable)leftValue.ToDouble(0.0);
          IComparable comparable4 = (IComparable)rightValue.ToDouble(0.0);
          result = comparable3.CompareTo(comparable4);
        }
        else if (typeCode == 15)
        {
          IComparable comparable5 = (IComparable)leftValue.ToFloat(0f);
          IComparable comparable6 = (IComparable)rightValue.ToFloat(0f);
          result = comparable5.CompareTo(comparable6);
        }
        else if (typeCode == 7)
        {
          IComparable comparable7 = (IComparable)StringUtil.ToDecimal(leftValue.FormatOrDefault(null), new decimal(0));
          IComparable comparable8 = (IComparable)StringUtil.ToDecimal(rightValue.FormatOrDefault(null), new decimal(0));
          result = comparable7.CompareTo(comparable8);
        }
        else
        {
          if (typeCode != 6 && typeCode != 5 && typeCode != 17) throw new DetailedException("Compare", "Not Supported!");
          DateTimeParser leftDate = leftValue.GetDateValue(null);
          DateTimeParser rightDate = rightValue.GetDateValue(null);
          result = leftDate.CompareTo(rightDate);
        }
        return result;
      }
    }

    internal sealed class LowerBoundComparer : CriteriaComparer
    {
      /// <summary>
      /// For lower bounds, num &gt; 0 means the new value is higher. Under AND the higher bound is
      /// stricter and wins: with kept x &gt; 3 and new x &gt; 5, num is 1, so x &gt; 3 is removed
      /// and x &gt; 5 is kept. On equal values only a new &gt; replaces a kept &gt;=. Under OR the
      /// lower, looser bound wins, and on equal values a new &gt;= replaces a kept &gt;.
      /// </summary>
      public override bool Matches(ComparePredicate left, ComparePredicate right, int typeCode, CompareOperator op)
      {
        int num = CompareExpressions(left.GetRight(), right.GetRight(), typeCode);
        bool result;
        if (op == CompareOperator.And)
        {
          if (num > 0)
          {
            result = true;
          }
          else if (num == 0)
          {
            result = left.GetComparison() == ComparisonKind.GreaterThan && right.GetComparison() == ComparisonKind.GreaterThanOrEqual;
          }
          else
          {
            result = false;
          }
        }
        else
        {
          if (op != CompareOperator.Or) throw new DetailedException("Compare", "Not Supported!");
          if (num > 0)
          {
            result = false;
          }
          else if (num == 0)
          {
            result = left.GetComparison() == ComparisonKind.GreaterThanOrEqual && right.GetComparison() == ComparisonKind.GreaterThan;
          }
          else
          {
            result = true;
          }
        }
        return result;
      }
    }

    internal sealed class UpperBoundComparer : CriteriaComparer
    {
      /// <summary>
      /// Mirrors the lower-bound rule. Under AND the smaller value wins: with kept x &lt; 10 and
      /// new x &lt; 7, num is -1, so the new one is kept. On a tie a new &lt; replaces a kept
      /// &lt;=. Under OR the larger value wins, and on a tie a new &lt;= replaces a kept &lt;.
      /// </summary>
      public override bool Matches(ComparePredicate left, ComparePredicate right, int typeCode, CompareOperator op)
      {
        int num = CompareExpressions(left.GetRight(), right.GetRight(), typeCode);
        bool result;
        if (op == CompareOperator.And)
        {
          if (num > 0)
          {
            result = false;
          }
          else if (num == 0)
          {
            result = left.GetComparison() == ComparisonKind.LessThan && right.GetComparison() == ComparisonKind.LessThanOrEqual;
          }
          else
          {
            result = true;
          }
        }
        else
        {
          if (op != CompareOperator.Or) throw new DetailedException("Compare", "Not Supported!");
          if (num > 0)
          {
            result = true;
          }
          else if (num == 0)
          {
            result = left.GetComparison() == ComparisonKind.LessThanOrEqual && right.GetComparison() == ComparisonKind.LessThan;
          }
          else
          {
            result = false;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// GetColumnType reads column metadata from this statement's source table; it is fixed at
    /// construction, whatever query is being visited.
    /// </summary>
    private ColumnSchemaRow statement;

    /// <summary>
    /// False under the shorter constructor, in which case comparison types are inferred from the
    /// literal values.
    /// </summary>
    private bool useColumnTypes;

    public CombineCriteriaRewriter(RewriteStage previous, RecordList2<Exception> errors, ColumnSchemaRow statement) : this(previous, errors, statement, false)
    {
    }

    public CombineCriteriaRewriter(RewriteStage previous, RecordList2<Exception> errors, ColumnSchemaRow statement, bool useColumnTypes) : base(previous, errors)
    {
      this.statement = statement;
      this.useColumnTypes = useColumnTypes;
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
        Predicate where = select.GetWhere();
        // A lone comparison has nothing to merge with, so only trees are processed.
        if (where == null || where is ComparePredicate) return;
        CompareOperator op = CompareOperator.None;
        if (IsUniformOperator(where, CompareOperator.And))
        {
          op = CompareOperator.And;
        }
        else if (IsUniformOperator(where, CompareOperator.Or))
        {
          op = CompareOperator.Or;
        }
        // Mixed AND/OR trees are left alone, because the comparers' rules assume one operator
        // joins every leaf.
        if (op == CompareOperator.None) return;
        RecordList2<MatchedCriterion> criteria = new RecordList2<MatchedCriterion>();
        RecordList2<ComparisonKind> kinds = new RecordList2<ComparisonKind>();
        kinds.Add(ComparisonKind.GreaterThan);
        kinds.Add(ComparisonKind.GreaterThanOrEqual);
        bool changed = false;
        // The lower-bound pass runs first. The upper-bound pass then reads the WHERE the first
        // pass may have rebuilt, with the list and kinds reset.
        if (CollectCriteria(where, kinds, new LowerBoundComparer(), criteria, op, lookup))
        {
          where = CombineCriteria(criteria, op);
          changed = true;
        }
        criteria.Clear();
        kinds.Clear();
        kinds.Add(ComparisonKind.LessThan);
        kinds.Add(ComparisonKind.LessThanOrEqual);
        if (CollectCriteria(where, kinds, new UpperBoundComparer(), criteria, op, lookup))
        {
          where = CombineCriteria(criteria, op);
          changed = true;
        }
        // The WHERE is replaced only when a pass compared at least one pair, so an untouched
        // clause keeps its original tree.
        if (changed) select.SetWhere(where);
      }
    }

    /// <summary>
    /// True when the tree holds only BinaryPredicates using op and ComparePredicates. A child that
    /// is not a Predicate at all is not checked.
    /// </summary>
    private bool IsUniformOperator(Predicate predicate, CompareOperator op)
    {
      if (predicate is BinaryPredicate)
      {
        BinaryPredicate binary = (BinaryPredicate)predicate;
        if (op != binary.GetOperator()) return false;
        if (binary.GetLeft() is Predicate && !IsUniformOperator((Predicate)binary.GetLeft(), op)) return false;
        if (binary.GetRight() is Predicate && !IsUniformOperator((Predicate)binary.GetRight(), op)) return false;
      }
      else if (!(predicate is ComparePredicate)) return false;
      return true;
    }

    /// <summary>
    /// Walks the tree left to right and appends every leaf to criteria. A bound comparison of a
    /// column against a value becomes a primary entry and is compared with an earlier primary entry
    /// for the same column, matched case-insensitively. If the comparer says the new one wins, the
    /// old entry is removed and the new one appended; otherwise the new one is not added. Returns
    /// true when at least one such comparison completed.
    /// </summary>
    private bool CollectCriteria(Expression expression, RecordList2<ComparisonKind> kinds, CriteriaComparer comparer, RecordList2<MatchedCriterion> criteria, CompareOperator op, ILookupProvider lookup)
    {
      checked
      {
        bool result;
        if (expression is ComparePredicate)
        {
          ComparePredicate predicate = (ComparePredicate)expression;
          ComparisonKind kind = predicate.GetComparison();
          string column = null;
          bool add = true;
          bool matched = false;
          MatchedCriterion criterion = null;
          if (ContainsComparison(kind, kinds))
          {
            if (predicate.GetLeft() is ColumnExpression)
            {
              ColumnExpression columnExpression = (ColumnExpression)predicate.GetLeft();
              column = columnExpression.GetColumnName();
              Expression value = predicate.GetRight();
              if (value is ValueExpression && ((ValueExpression)value).HasValue())
              {
                criterion = new MatchedCriterion(predicate, column, true);
                // Scans from the end, so the most recent entry is tried first. A comparison that
                // throws, because of incomparable values or missing column metadata, moves on to
                // the next earlier entry; the first comparison that completes stops the scan.
                for (int num = criteria.Length() - 1; num >= 0; num--)
                {
                  MatchedCriterion existing = criteria.GetAt(num);
                  if (existing.IsPrimary() && StringUtil.EqualsIgnoreCase(column, existing.GetAlias()) && ContainsComparison(existing.GetCriterion().GetComparison(), kinds))
                  {
                    try
                    {
                      if (comparer.Matches(predicate, existing.GetCriterion(), useColumnTypes ? GetColumnType(column, lookup) : (-99), op))
                      {
                        criteria.RemoveAtPosition(num);
                      }
                      else
                      {
                        add = false;
                      }
                      matched = true;
                    }
                    catch (Exception)
                    {
                      continue;
                    }
                    break;
                  }
                }
              }
            }
          }
          // Entries that can't be merged are still kept, with isPrimary false, so the rejoined
          // WHERE retains them.
          if (add) criteria.Add((criterion != null) ? criterion : new MatchedCriterion(predicate, column, false));
          result = matched;
        }
        else if (expression is BinaryPredicate)
        {
          BinaryPredicate binary = (BinaryPredicate)expression;
          // Both sides are visited before their results are combined, so the right subtree is
          // collected even when the left already matched.
          bool leftMatched = CollectCriteria(binary.GetLeft(), kinds, comparer, criteria, op, lookup);
          bool rightMatched = CollectCriteria(binary.GetRight(), kinds, comparer, criteria, op, lookup);
          result = ((leftMatched || rightMatched) ? true : false);
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Looks the column up among the rows lookup.GetPrimaryRows returns for the statement's source
    /// table, matching GetPassword() case-insensitively, and returns that row's GetPort(). Throws
    /// when no row matches.
    /// </summary>
    private int GetColumnType(string column, ILookupProvider lookup)
    {
      QualifiedName table = statement.GetSourceTable();
      ConnectionSettings5[] rows = lookup.GetPrimaryRows(table.GetCatalog(), table.GetSchema(), table.GetName());
      for (int i = 0; i < rows.Length; i = checked(i + 1))
      {
        ConnectionSettings5 row = rows[i];
        if (StringUtil.EqualsIgnoreCase(column, row.GetPassword())) return row.GetPort();
      }
      throw new DetailedException("CombineCriteria", "The column meta is not found!");
    }

    private bool ContainsComparison(ComparisonKind kind, RecordList2<ComparisonKind> kinds)
    {
      int num = 0;
      checked
      {
        bool result;
        while (true)
        {
          if (num < kinds.Length())
          {
            if (kind == kinds.GetAt(num))
            {
              result = true;
              break;
            }
            num++;
            continue;
          }
          result = false;
          break;
        }
        return result;
      }
    }

    /// <summary>
    /// Rebuilds the predicate from the kept entries in list order, so a winning bound sits where
    /// the later of the merged predicates stood.
    /// </summary>
    private Predicate CombineCriteria(RecordList2<MatchedCriterion> criteria, CompareOperator op)
    {
      RecordList2<Predicate> predicates = new RecordList2<Predicate>();
      int num = 0;
      checked
      {
        while (num < criteria.Length())
        {
          predicates.Add(criteria.GetAt(num).GetCriterion());
          num++;
        }
        return SqlTypeMapper.JoinAll(predicates, op);
      }
    }
  }
}
