/*
 * Evaluates SQL-style comparison and membership operators over two boxed values with three-valued
 * logic, where a null result means unknown. Evaluate dispatches on the ConditionOperator. Equality
 * and the ordering operators first call GetComparisonKind to choose one common representation,
 * convert both sides with the ValueConverter3 built from the constructor's options, and compare in
 * that representation. IN, NOT IN and the DISTINCT operators build on AreEqual, so a change to its
 * null or kind rules carries through to them. The useAlternateComparison flag only switches which
 * helpers handle text equality and LIKE.
 */
using System;

namespace QueryRewriting
{
internal sealed class ComparisonEvaluator : IValueEvaluator
{
  /// <summary>
  /// These kind codes are only ever compared for equality, so their numeric values carry no
  /// ordering.
  /// </summary>
  private const int TextKind = 1;
  private const int IntegerKind = 2;
  private const int FloatingPointKind = 3;
  private const int DateValueKind = 4;
  private const int DateTimeValueKind = 5;
  private const int DecimalKind = 6;
  private const int UnsignedKind = 7;

  /// <summary>
  /// Affects text equality and LIKE only; ordering comparisons always use string.CompareTo.
  /// </summary>
  private readonly bool useAlternateComparison;
  private readonly ValueConverter3 converter;

  public ComparisonEvaluator (ValueConverter2 options, bool useAlternateComparison)
  {
    this.converter = new ValueConverter3(options);
    this.useAlternateComparison = useAlternateComparison;
  }

  public object Evaluate (object left, object right, ConditionOperator op)
  {
    switch (op)
    {
      case ConditionOperator.Equal:
        return AreEqual(left, right);
      case ConditionOperator.NotEqual:
      {
        // A null from AreEqual passes through, so NOT EQUAL with a null side stays unknown instead
        // of becoming true.
        object equal = AreEqual(left, right);
        if (equal == null)
          return equal;
        return !(bool)equal;
      }
      case ConditionOperator.GreaterThan:
        return IsGreater(left, right, false);
      case ConditionOperator.GreaterThanOrEqual:
        return IsGreater(left, right, true);
      case ConditionOperator.LessThan:
        return IsLess(left, right, false);
      case ConditionOperator.LessThanOrEqual:
        return IsLess(left, right, true);
      case ConditionOperator.In:
        return IsIn(left, right);
      case ConditionOperator.NotIn:
        return IsNotIn(left, right);
      case ConditionOperator.Contains:
        return ContainsText(left, right);
      case ConditionOperator.Like:
        return MatchesPattern(left, right);
      case ConditionOperator.Is:
        // IS and IS NOT always produce a bool, never null; IS NOT is the plain negation of
        // IsMatch.
        return IsMatch(left, right);
      case ConditionOperator.IsNot:
        return !IsMatch(left, right);
      case ConditionOperator.IsDistinctFrom:
        return IsDistinct(left, right);
      case ConditionOperator.IsNotDistinctFrom:
        return IsNotDistinct(left, right);
      // Unlisted operators evaluate to false instead of throwing.
      default:
        return false;
    }
  }

  /// <summary>
  /// The checks run in priority order and the first hit on either side wins. A bool beside anything
  /// compares both sides as long, and an int beside a double compares as double. An int beside a
  /// decimal compares as decimal, and a ulong beside a long as ulong. Text beside an int goes
  /// through ConvertToLong with 0 as the fallback. Only when no check matches either side do both
  /// compare as text. Order matters: moving IsDateValue ahead of IsDateTimeValue would send every
  /// date-time pair down the date path.
  /// </summary>
  private int GetComparisonKind (object left, object right)
  {
    if (IsBoolean(left) || IsBoolean(right))
      return IntegerKind;
    if (IsDateTimeValue(left) || IsDateTimeValue(right))
      return DateTimeValueKind;
    if (IsDateValue(left) || IsDateValue(right))
      return DateValueKind;
    if (IsDecimal(left) || IsDecimal(right))
      return DecimalKind;
    if (IsFloatingPoint(left) || IsFloatingPoint(right))
      return FloatingPointKind;
    if (IsUnsignedLong(left) || IsUnsignedLong(right))
      return UnsignedKind;
    if (IsInteger(left) || IsInteger(right))
      return IntegerKind;
    return TextKind;
  }

  private bool IsUnsignedLong (object value) {return value is ulong;}

  private bool IsInteger (object value)
  {
    return
      value is sbyte   ||
      value is byte    ||
      value is short   ||
      value is ushort  ||
      value is int     ||
      value is uint    ||
      value is long;
  }

  private bool IsFloatingPoint (object value) {return value is double || value is float;}

  private bool IsDecimal (object value) {return value is decimal;}

  /// <summary>
  /// A DateValue counts as a date-time only when its ct() returns 1; every other DateValue falls to
  /// IsDateValue.
  /// </summary>
  private bool IsDateTimeValue (object value) {return (value is DateValue) && (((DateValue) value).ct() == 1);}

  private bool IsDateValue (object value) {return value is DateValue;}

  private bool IsBoolean (object value) {return value is bool;}

  /// <summary>
  /// Returns null when either side is null; otherwise returns a boxed bool computed in the
  /// representation that GetComparisonKind picks.
  /// </summary>
  private object AreEqual (object left, object right)
  {
    if (left == null || right == null)
      return null;

    int kind = GetComparisonKind(left, right);
    if (kind == TextKind)
    {
      string leftText = converter.ConvertToText(left, "");
      string rightText = converter.ConvertToText(right, "");
      // Text equality goes to StringUtil2.uf or StringUtil2.um, selected by
      // useAlternateComparison.
      return useAlternateComparison ? StringUtil2.uf(leftText, rightText) : StringUtil2.um(leftText, rightText);
    }
    if (kind == IntegerKind)
    {
      long leftValue = converter.ConvertToLong(left, 0L);
      long rightValue = converter.ConvertToLong(right, 0L);
      return leftValue == rightValue;
    }
    if (kind == DecimalKind)
    {
      decimal leftValue = converter.ConvertToDecimal(left, 0m);
      decimal rightValue = converter.ConvertToDecimal(right, 0m);
      return leftValue == rightValue;
    }
    if (kind == UnsignedKind)
    {
      ulong leftValue = (ulong) converter.ConvertWithDefault(left, 20, 0, 0UL);
      ulong rightValue = (ulong) converter.ConvertWithDefault(right, 20, 0, 0UL);
      return leftValue == rightValue;
    }
    if (kind == FloatingPointKind)
    {
      double leftValue = converter.ConvertToDouble(left, 0d);
      double rightValue = converter.ConvertToDouble(right, 0d);
      return leftValue == rightValue;
    }
    if (kind == DateTimeValueKind)
    {
      DateValue leftValue = converter.ToDateTimeValue(left, null);
      DateValue rightValue = converter.ToDateTimeValue(right, null);
      // A side that cannot be converted makes the result false rather than unknown.
      if (leftValue == null || rightValue == null)
        return false;
      return leftValue.b() == rightValue.b();
    }
    if (kind == DateValueKind)
    {
      // The date path converts with ConvertToEnumValue, while the date-time path uses
      // ToDateTimeValue; both fall back to null.
      DateValue leftValue = converter.ConvertToEnumValue(left, null);
      DateValue rightValue = converter.ConvertToEnumValue(right, null);
      if (leftValue == null || rightValue == null)
        return false;
      return leftValue.b() == rightValue.b();
    }
    return left == right;
  }

  /// <summary>
  /// Uses the same kind selection and null handling as AreEqual, and orEqual turns &gt; into &gt;=.
  /// Text is ordered with string.CompareTo, which is culture-sensitive, so useAlternateComparison
  /// has no effect here.
  /// </summary>
  private object IsGreater (object left, object right, bool orEqual)
  {
    if (left == null || right == null)
      return null;

    int kind = GetComparisonKind(left, right);
    if (kind == TextKind)
    {
      string leftText = converter.ConvertToText(left, "");
      string rightText = converter.ConvertToText(right, "");
      return orEqual ? leftText.CompareTo(rightText) >= 0 : leftText.CompareTo(rightText) > 0;
    }
    if (kind == IntegerKind)
    {
      long leftValue = converter.ConvertToLong(left, 0L);
      long rightValue = converter.ConvertToLong(right, 0L);
      return orEqual ? leftValue >= rightValue : leftValue > rightValue;
    }
    if (kind == DecimalKind)
    {
      decimal leftValue = converter.ConvertToDecimal(left, 0m);
      decimal rightValue = converter.ConvertToDecimal(right, 0m);
      return orEqual ? leftValue >= rightValue : leftValue > rightValue;
    }
    if (kind == UnsignedKind)
    {
      ulong leftValue = (ulong) converter.ConvertWithDefault(left, 20, 0, 0UL);
      ulong rightValue = (ulong) converter.ConvertWithDefault(right, 20, 0, 0UL);
      return orEqual ? leftValue >= rightValue : leftValue > rightValue;
    }
    if (kind == FloatingPointKind)
    {
      double leftValue = converter.ConvertToDouble(left, 0d);
      double rightValue = converter.ConvertToDouble(right, 0d);
      return orEqual ? leftValue >= rightValue : leftValue > rightValue;
    }
    if (kind == DateValueKind || kind == DateTimeValueKind)
    {
      DateValue leftValue = (kind == DateValueKind) ? converter.ConvertToEnumValue(left, null) : converter.ToDateTimeValue(left, null);
      DateValue rightValue = (kind == DateValueKind) ? converter.ConvertToEnumValue(right, null) : converter.ToDateTimeValue(right, null);
      // Unconvertible dates give false, so a date against text that does not convert is neither
      // greater nor less.
      if (leftValue == null || rightValue == null)
        return false;
      long leftTicks = leftValue.b();
      long rightTicks = rightValue.b();
      return orEqual ? leftTicks >= rightTicks : leftTicks > rightTicks;
    }
    return false;
  }

  /// <summary>
  /// Mirror of IsGreater with the comparisons reversed; when changing how kinds are handled, keep
  /// the two in step.
  /// </summary>
  private object IsLess (object left, object right, bool orEqual)
  {
    if (left == null || right == null)
      return null;

    int kind = GetComparisonKind(left, right);
    if (kind == TextKind)
    {
      string leftText = converter.ConvertToText(left, "");
      string rightText = converter.ConvertToText(right, "");
      return orEqual ? leftText.CompareTo(rightText) <= 0 : leftText.CompareTo(rightText) < 0;
    }
    if (kind == IntegerKind)
    {
      long leftValue = converter.ConvertToLong(left, 0L);
      long rightValue = converter.ConvertToLong(right, 0L);
      return orEqual ? leftValue <= rightValue : leftValue < rightValue;
    }
    if (kind == DecimalKind)
    {
      decimal leftValue = converter.ConvertToDecimal(left, 0m);
      decimal rightValue = converter.ConvertToDecimal(right, 0m);
      return orEqual ? leftValue <= rightValue : leftValue < rightValue;
    }
    if (kind == UnsignedKind)
    {
      ulong leftValue = (ulong) converter.ConvertWithDefault(left, 20, 0, 0UL);
      ulong rightValue = (ulong) converter.ConvertWithDefault(right, 20, 0, 0UL);
      return orEqual ? leftValue <= rightValue : leftValue < rightValue;
    }
    if (kind == FloatingPointKind)
    {
      double leftValue = converter.ConvertToDouble(left, 0d);
      double rightValue = converter.ConvertToDouble(right, 0d);
      return orEqual ? leftValue <= rightValue : leftValue < rightValue;
    }
    if (kind == DateValueKind || kind == DateTimeValueKind)
    {
      DateValue leftValue = (kind == DateValueKind) ? converter.ConvertToEnumValue(left, null) : converter.ToDateTimeValue(left, null);
      DateValue rightValue = (kind == DateValueKind) ? converter.ConvertToEnumValue(right, null) : converter.ToDateTimeValue(right, null);
      if (leftValue == null || rightValue == null)
        return false;
      long leftTicks = leftValue.b();
      long rightTicks = rightValue.b();
      return orEqual ? leftTicks <= rightTicks : leftTicks < rightTicks;
    }
    return false;
  }

  /// <summary>
  /// Only a text-kind pair can match, so a number on either side gives false. string.Contains is
  /// ordinal and case-sensitive, and an empty right side always matches.
  /// </summary>
  private bool ContainsText (object left, object right)
  {
    if (GetComparisonKind(left, right) != TextKind)
      return false;
    string text = converter.ConvertToText(left, "");
    string part = converter.ConvertToText(right, "");
    return text.Contains(part);
  }

  /// <summary>
  /// Applies the same text-only gate as ContainsText. The pattern is first passed through
  /// StringUtil2.CP, then matched by PatternMatcher3.I or PatternMatcher3.D according to
  /// useAlternateComparison.
  /// </summary>
  private bool MatchesPattern (object left, object right)
  {
    if (GetComparisonKind(left, right) != TextKind)
      return false;
    string text = converter.ConvertToText(left, "");
    string pattern = converter.ConvertToText(right, "");
    if (useAlternateComparison)
      return PatternMatcher3.I(text, StringUtil2.CP(pattern));
    return PatternMatcher3.D(text, StringUtil2.CP(pattern));
  }

  /// <summary>
  /// Follows SQL IN rules. A null probe gives null, and a list that is not an object[] gives false.
  /// Any equal candidate returns true at once. If nothing matched but at least one comparison was
  /// unknown, the result is null. Example: 1 against {2, null} gives null, against {2, 3} gives
  /// false, and against {null, 1} gives true.
  /// </summary>
  private object IsIn (object value, object list)
  {
    if (value == null)
      return null;

    object[] candidates = list as object[];
    if (candidates == null)
      return false;

    bool sawNull = false;
    foreach (object candidate in candidates)
    {
      object equal = AreEqual(value, candidate);
      if (equal == null)
        sawNull = true;
      else if ((bool) equal)
        return true;
    }
    return sawNull ? null : (object) false;
  }

  /// <summary>
  /// Mirror of IsIn with the answers negated. A non-array list gives true, a match gives false, and
  /// an unknown comparison with no match gives null, so 1 NOT IN {2, null} is null rather than
  /// true.
  /// </summary>
  private object IsNotIn (object value, object list)
  {
    if (value == null)
      return null;

    object[] candidates = list as object[];
    if (candidates == null)
      return true;

    bool sawNull = false;
    foreach (object candidate in candidates)
    {
      object equal = AreEqual(value, candidate);
      if (equal == null)
        sawNull = true;
      else if ((bool) equal)
        return false;
    }
    return sawNull ? null : (object) true;
  }

  /// <summary>
  /// Handles IS against null or a boolean. A null right side tests whether left is null. A bool
  /// right side converts both sides with ConvertToBool (false fallback) and compares them, and a
  /// null left against a bool gives false. Any other right value gives false, which makes IS NOT
  /// with such a value true.
  /// </summary>
  private bool IsMatch (object left, object right)
  {
    if (right == null)
      return left == null;
    if (right is bool)
    {
      if (left == null)
        return false;
      bool leftValue = converter.ConvertToBool(left, false);
      bool rightValue = converter.ConvertToBool(right, false);
      return leftValue == rightValue;
    }
    return false;
  }

  /// <summary>
  /// Null-safe inequality: two nulls are not distinct, and exactly one null is distinct. Otherwise
  /// it returns the negated AreEqual result, which is always a bool here because both sides are
  /// non-null.
  /// </summary>
  private object IsDistinct (object left, object right)
  {
    if (left == null && right == null)
      return false;
    if (left == null || right == null)
      return true;
    object equal = AreEqual(left, right);
    return equal is bool ? (object) !(bool) equal : equal;
  }

  /// <summary>
  /// Null-safe equality, the counterpart of IsDistinct; once both sides are non-null it returns
  /// AreEqual directly.
  /// </summary>
  private object IsNotDistinct (object left, object right)
  {
    if (left == null && right == null)
      return true;
    if (left == null || right == null)
      return false;
    return AreEqual(left, right);
  }
}
}
