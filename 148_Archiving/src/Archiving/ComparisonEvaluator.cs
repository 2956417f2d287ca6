namespace Archiving
{
  using System;

  /// <summary>
  /// The evaluator of the comparison expressions (=, &lt;&gt;, &gt;, &lt;, &gt;=, &lt;=, IN, LIKE, IS NULL).
  /// </summary>
  internal sealed class ComparisonEvaluator : IOperatorEvaluator
  {
    private readonly ValueAccessor mInspector;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ctx">The converter to use in calculations.</param>
    public ComparisonEvaluator(Converter ctx)
    {
      this.mInspector = new ValueAccessor(ctx);
    }

    /// <summary>
    /// Evaluates the expression over the operands with given values.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <param name="kind">What binary operator will be evaluated.</param>
    /// <returns>The result of the expression.</returns>
    public object Evaluate(object val1, object val2, ComparisonOperator kind)
    {
      // Every operator except IN, NOT IN, LIKE, MATCH, IS NULL and IS NOT NULL yields null when
      // either operand is null, so callers must accept a null result as well as a bool.
      switch (kind) {
        case ComparisonOperator.Eq:
          return BinaryEq(val1, val2);
        case ComparisonOperator.Ne:
          {
            // NOT EQUAL keeps the null of an equality test with a null operand rather than turning
            // it into true.
            object res = BinaryEq(val1, val2);
            if (res == null)
              return res;
            else
              return !((bool)res);
          }
        case ComparisonOperator.Gt:
          return BinaryGt(val1, val2, false);
        case ComparisonOperator.Ge:
          return BinaryGt(val1, val2, true);
        case ComparisonOperator.Lt:
          return BinaryLt(val1, val2, false);
        case ComparisonOperator.Le:
          return BinaryLt(val1, val2, true);
        // IN and NOT IN always yield a bool: a null element in the list never matches, and a null
        // list gives false for IN and true for NOT IN.
        case ComparisonOperator.In:
          return BinaryFuzzyEq(val1, val2);
        case ComparisonOperator.NotIn:
          return !(BinaryFuzzyEq(val1, val2));
        case ComparisonOperator.Like:
          return BinaryLike(val1, val2);
        case ComparisonOperator.Match:
          return BinaryMatch(val1, val2);
        case ComparisonOperator.IsNull:
          return this.IsNull(val1, val2);
        case ComparisonOperator.IsNotNull:
          return !(this.IsNull(val1, val2));
        // An unknown operator yields false rather than throwing.
        default:
          return false;
      }
    }

    /// <summary>
    /// Determines the comparison mode checking the types of operands.
    /// </summary>
    /// <param name="val1">The left operand.</param>
    /// <param name="val2">The right operand.</param>
    /// <returns>
    /// 1 if strings are compared,
    /// 2 if as signed integers,
    /// 3 if as floating point numbers,
    /// 4 or 5 if as date-time values,
    /// 6 if as decimals,
    /// 7 if as unsigned integers.
    /// </returns>
    private int GetCompareMode(object val1, object val2)
    {
      // The order of these tests sets precedence when the operand types differ: a bool beside a
      // double compares as integers, and a date beside a number compares as dates. For example,
      // true against 1.0 gives mode 2, so both sides go through the integer conversion.
      if (this.IsBool(val1) || this.IsBool(val2)) {
        return 2;
      }
      else if (this.IsFirstKindDateTime(val1) || this.IsFirstKindDateTime(val2)) {
        return 5;
      }
      else if (this.IsDateTime(val1) || this.IsDateTime(val2)) {
        return 4;
      }
      else if (this.IsDecimal(val1) || this.IsDecimal(val2)) {
        return 6;
      }
      else if (this.IsFloat(val1) || this.IsFloat(val2)) {
        return 3;
      }
      else if (this.IsULong(val1) || this.IsULong(val2)) {
        return 7;
      }
      else if (this.IsInteger(val1) || this.IsInteger(val2))
        return 2;
      else
        return 1;
    }

    private bool IsULong(object objVal)
    {
      return objVal is ulong;
    }

    /// <summary>
    /// Checks if the value is a signed or a small unsigned integer.
    /// </summary>
    /// <param name="objVal">The value.</param>
    /// <returns>True if is an integer else false.</returns>
    private bool IsInteger(object objVal)
    {
      // uint is listed here because every uint value fits in a long without loss.
      return objVal is sbyte || objVal is byte || objVal is short || objVal is ushort ||
             objVal is int || objVal is uint || objVal is long;
    }

    private bool IsFloat(object objVal)
    {
      return objVal is double || objVal is float;
    }

    private bool IsDecimal(object objVal)
    {
      return objVal is decimal;
    }

    /// <summary>
    /// Checks if the value is a date-time value of the first kind.
    /// </summary>
    /// <param name="objVal">The value.</param>
    /// <returns>True if is such a date-time value else false.</returns>
    private bool IsFirstKindDateTime(object objVal)
    {
      // Mode 5 is chosen when the wt() test on either operand returns 1, and it reads both sides
      // through M rather than kB.
      return objVal is MySqlDateTime && ((MySqlDateTime)objVal).wt() == 1;
    }

    /// <summary>
    /// Checks if the value is a date-time value.
    /// </summary>
    /// <param name="objVal">The value.</param>
    /// <returns>True if is a date-time value else false.</returns>
    private bool IsDateTime(object objVal)
    {
      return objVal is MySqlDateTime;
    }

    /// <summary>
    /// Checks if the value is a boolean.
    /// </summary>
    /// <param name="objVal">The value.</param>
    /// <returns>True if is a boolean else false.</returns>
    private bool IsBool(object objVal)
    {
      return objVal is bool;
    }

    /// <summary>
    /// Evaluate the binary = expression over operands with given values.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <returns>The result of the expression.</returns>
    private object BinaryEq(object val1, object val2)
    {
      if (val1 == null || val2 == null) {
        return null;
      }

      // Both operands are converted to the type of the chosen mode, so 5 and "5" compare as the
      // integers 5 and 5.
      int compMode = GetCompareMode(val1, val2);

      if (compMode == 1) {
        string s1 = this.mInspector.kW(val1, "");
        string s2 = this.mInspector.kW(val2, "");
        // String equality goes through StringUtil2.NS and not through the == operator used by the
        // other modes.
        return StringUtil2.NS(s1, s2);
      }
      else if (compMode == 2) {
        long l1 = this.mInspector.ki(val1, 0L);
        long l2 = this.mInspector.ki(val2, 0L);
        return l1 == l2;
      }
      else if (compMode == 6) {
        decimal d1 = this.mInspector.kS(val1, 0m);
        decimal d2 = this.mInspector.kS(val2, 0m);
        return d1 == d2;
      }
      else if (compMode == 7) {
        ulong l1 = (ulong)this.mInspector.Wv(val1, 20, 0, 0ul);
        ulong l2 = (ulong)this.mInspector.Wv(val2, 20, 0, 0ul);
        return l1 == l2;
      }
      else if (compMode == 3) {
        double d1 = this.mInspector.kT(val1, 0.0);
        double d2 = this.mInspector.kT(val2, 0.0);
        return d1 == d2;
      }
      else if (compMode == 5) {
        MySqlDateTime arr1 = this.mInspector.M(val1, null);
        MySqlDateTime arr2 = this.mInspector.M(val2, null);

        // Both sides are checked for a failed date conversion; a failure on either side gives
        // false.
        if (arr1 == null || arr2 == null)
          return false;

        long p1 = arr1.n();
        long p2 = arr2.n();
        return p1 == p2;
      }
      else if (compMode == 4) {
        MySqlDateTime arr1 = this.mInspector.kB(val1, null);
        MySqlDateTime arr2 = this.mInspector.kB(val2, null);

        if (arr1 == null || arr2 == null)
          return false;

        long p1 = arr1.n();
        long p2 = arr2.n();
        return p1 == p2;
      }
      else
        return val1 == val2;
    }

    /// <summary>
    /// Evaluate the binary &gt; or &gt;= expression over operands with given values.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <param name="equally">True if =.</param>
    /// <returns>The result of the expression.</returns>
    private object BinaryGt(object val1, object val2, bool equally)
    {
      if (val1 == null || val2 == null) {
        return null;
      }

      int compMode = GetCompareMode(val1, val2);

      if (compMode == 1) {
        string s1 = this.mInspector.kW(val1, "");
        string s2 = this.mInspector.kW(val2, "");

        // String.CompareTo follows the current culture, so ordering can differ from an ordinal
        // comparison.
        return equally ? s1.CompareTo(s2) >= 0 : s1.CompareTo(s2) > 0;
      }
      else if (compMode == 2) {
        long l1 = this.mInspector.ki(val1, 0L);
        long l2 = this.mInspector.ki(val2, 0L);

        return equally ? l1 >= l2 : l1 > l2;
      }
      else if (compMode == 6) {
        decimal d1 = this.mInspector.kS(val1, 0m);
        decimal d2 = this.mInspector.kS(val2, 0m);

        return equally ? d1 >= d2 : d1 > d2;
      }
      else if (compMode == 7) {
        ulong l1 = (ulong)this.mInspector.Wv(val1, 20, 0, 0ul);
        ulong l2 = (ulong)this.mInspector.Wv(val2, 20, 0, 0ul);

        return equally ? l1 >= l2 : l1 > l2;
      }
      else if (compMode == 3) {
        double d1 = this.mInspector.kT(val1, 0.0);
        double d2 = this.mInspector.kT(val2, 0.0);

        return equally ? d1 >= d2 : d1 > d2;
      }
      else if (compMode == 5 || compMode == 4) {
        MySqlDateTime arr1 = compMode == 5 ? this.mInspector.M(val1, null) : this.mInspector.kB(val1, null);
        MySqlDateTime arr2 = compMode == 5 ? this.mInspector.M(val2, null) : this.mInspector.kB(val2, null);

        // When a date conversion fails on either side the result is false, not null.
        if (arr1 == null || arr2 == null)
          return false;

        long p1 = arr1.n();
        long p2 = arr2.n();

        return equally ? p1 >= p2 : p1 > p2;
      }
      else
        return false;
    }

    /// <summary>
    /// Evaluate the binary &lt; or &lt;= expression over operands with given values.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <param name="equally">True if =.</param>
    /// <returns>The result of the expression.</returns>
    private object BinaryLt(object val1, object val2, bool equally)
    {
      if (val1 == null || val2 == null) {
        return null;
      }

      int compMode = GetCompareMode(val1, val2);

      if (compMode == 1) {
        string s1 = this.mInspector.kW(val1, "");
        string s2 = this.mInspector.kW(val2, "");

        return equally ? s1.CompareTo(s2) <= 0 : s1.CompareTo(s2) < 0;
      }
      else if (compMode == 2) {
        long l1 = this.mInspector.ki(val1, 0L);
        long l2 = this.mInspector.ki(val2, 0L);

        return equally ? l1 <= l2 : l1 < l2;
      }
      else if (compMode == 6) {
        decimal d1 = this.mInspector.kS(val1, 0m);
        decimal d2 = this.mInspector.kS(val2, 0m);

        return equally ? d1 <= d2 : d1 < d2;
      }
      else if (compMode == 7) {
        ulong l1 = (ulong)this.mInspector.Wv(val1, 20, 0, 0ul);
        ulong l2 = (ulong)this.mInspector.Wv(val2, 20, 0, 0ul);

        return equally ? l1 <= l2 : l1 < l2;
      }
      else if (compMode == 3) {
        double d1 = this.mInspector.kT(val1, 0.0);
        double d2 = this.mInspector.kT(val2, 0.0);

        return equally ? d1 <= d2 : d1 < d2;
      }
      else if (compMode == 4 || compMode == 5) {
        MySqlDateTime arr1 = compMode == 4 ? this.mInspector.kB(val1, null) : this.mInspector.M(val1, null);
        MySqlDateTime arr2 = compMode == 4 ? this.mInspector.kB(val2, null) : this.mInspector.M(val2, null);

        if (arr1 == null || arr2 == null)
          return false;

        long p1 = arr1.n();
        long p2 = arr2.n();

        return equally ? p1 <= p2 : p1 < p2;
      }
      else
        return false;
    }

    /// <summary>
    /// Evaluate the binary "contains" expression over operands with given values.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <returns>The result of the expression.</returns>
    private bool BinaryLike(object val1, object val2)
    {
      int compMode = GetCompareMode(val1, val2);

      if (compMode == 1) {
        string str = this.mInspector.kW(val1, "");
        string pattern = this.mInspector.kW(val2, "");

        // LIKE is a plain substring test done by string.Contains, which is case-sensitive and
        // ordinal; pattern characters in the text are not interpreted.
        return str.Contains(pattern);
      }
      else
        return false;
    }

    /// <summary>
    /// Evaluate the binary wildcard match expression over operands with given values.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <returns>The result of the expression.</returns>
    private bool BinaryMatch(object val1, object val2)
    {
      int compMode = GetCompareMode(val1, val2);

      if (compMode == 1) {
        string str = this.mInspector.kW(val1, "");
        string pattern = this.mInspector.kW(val2, "");

        // The pattern is first passed through StringUtil2.lm and then matched as a wildcard
        // pattern.
        return WildcardMatcher.IsMatch(str, StringUtil2.lm(pattern));
      }
      else
        return false;
    }

    /// <summary>
    /// Evaluates the fuzzy equality operators.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The list of right-sided values.</param>
    /// <returns>Returns the result of the expression.</returns>
    private bool BinaryFuzzyEq(object val1, object val2)
    {
      // The right operand must be an object[]; any other value, including a single scalar, yields
      // false.
      object[] objects = val2 as object[];

      if (objects == null) {
        return false;
      }

      foreach (object val2Val in objects) {
        object comparingResult = this.BinaryEq(val1, val2Val);

        // A null comparison result counts as no match, so the scan goes on to the next element.
        if (comparingResult != null && ((bool)comparingResult)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Evaluates the IS NULL operator.
    /// </summary>
    /// <param name="val1">The left-sided operand.</param>
    /// <param name="val2">The right-sided operand.</param>
    /// <returns>Returns the result of the expression.</returns>
    private bool IsNull(object val1, object val2)
    {
      // With a bool right operand the test compares truth values: the left side converted to bool
      // must equal the right side.
      if (val2 != null && (val2 is bool)) {
        bool mustBeNull = mInspector.kR(val1, false);
        bool mustBeNull1 = mInspector.kR(val2, false);

        return mustBeNull == mustBeNull1;
      }

      // With a null right operand this is a plain null test of the left operand; any other right
      // operand gives false.
      if (val2 == null) {
        return val1 == null;
      }

      return false;
    }
  }
}
