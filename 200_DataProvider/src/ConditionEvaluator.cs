/*
 * Evaluates a single comparison between two values for a filter condition. Evaluate picks a helper
 * by ComparisonKind. The ordering and equality helpers first ask GetComparisonType for a code from
 * 1 to 4, then read both sides through the shared static Converter as text (1), long (2), double
 * (3) or date ticks (4) and compare those. In and NotIn test the left value against each element
 * of an object array through the same equality path, while Is and IsNot compare against null or a
 * boolean. Negated kinds invert their positive helper.
 */
using System;
using System.Transactions;

namespace DataProvider
{
  internal class ConditionEvaluator
  {
    /// <summary>
    /// A ComparisonKind with no case here reaches the default branch and returns false. NotEqual,
    /// NotIn and IsNot are plain negations, so NotIn with a right side that is not an object array
    /// returns true.
    /// </summary>
    public bool Evaluate (object left, object right, ComparisonKind kind)
    {
      bool result;
      ComparisonKind current = kind;
      switch (current) {
        case ComparisonKind.Equal:
          result = AreEqual (left, right);
          break;
        case ComparisonKind.NotEqual:
          result = ! AreEqual (left, right);
          break;
        case ComparisonKind.GreaterThan:
          result = IsGreater (left, right, false);
          break;
        case ComparisonKind.GreaterThanOrEqual:
          result = IsGreater (left, right, true);
          break;
        case ComparisonKind.LessThan:
          result = IsLess (left, right, false);
          break;
        case ComparisonKind.LessThanOrEqual:
          result = IsLess (left, right, true);
          break;
        case ComparisonKind.In:
          result = IsInList (left, right);
          break;
        case ComparisonKind.NotIn:
          result = ! IsInList (left, right);
          break;
        case ComparisonKind.Contains:
          result = ContainsText (left, right);
          break;
        case ComparisonKind.Like:
          result = MatchesPattern (left, right);
          break;
        case ComparisonKind.Is:
          result = IsSameValue (left, right);
          break;
        case ComparisonKind.IsNot:
          result = ! IsSameValue (left, right);
          break;
        default :
          result = false;
          break;
      }
      return result;
    }
    
    /// <summary>
    /// The checks run in order and the first one that holds decides. If neither side is a bool, the
    /// code is 2. Otherwise, if neither side is a DateTimeParser, it is 4. Otherwise, if neither
    /// side is a float, double or decimal, it is 3. Otherwise, if neither side is an integer type,
    /// it is 2. Only when every earlier test fails is it 1. For example, two strings give 2, and a
    /// bool compared with an int gives 4.
    /// </summary>
    private static int GetComparisonType (object left, object right) {
      int type;
      if (!IsBoolean (left) && !IsBoolean (right)) {
        type = 2;
      }
      else if (!IsDate (left) && !IsDate (right)) {
        type = 4;
      }
      else if (!IsFloatingPoint (left) && !IsFloatingPoint (right)) {
        type = 3;
      }
      else if (!IsInteger (left) && !IsInteger (right)) {
        type = 2;
      }
      else {
        type = 1;
      }
      return type;
    }
    
    private static bool IsInteger (object value) {
      return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
    }
    
    /// <summary>
    /// decimal counts as floating point here, so under code 3 it is read with ReadDouble.
    /// </summary>
    private static bool IsFloatingPoint (object value) {
      return value is float || value is double || value is decimal;
    }
    
    private static bool IsDate (object value) {
      return value is DateTimeParser;
    }
    
    private static bool IsBoolean (object value) {
      return value is bool;
    }
    
    /// <summary>
    /// The code from GetComparisonType decides how both values are read. Under codes 1 to 3, a null
    /// right side is never equal, even to a null left side. Under code 4, a side that ToDate cannot
    /// turn into a date makes the result false.
    /// </summary>
    private static bool AreEqual (object left, object right) {
      bool result;
      int type = GetComparisonType (left, right);
      if (type == 1) {
        if (right == null) {
          result = false;
        }
        else {
          string leftText = Converter.ReadString (left, "");
          string rightText = Converter.ReadString (right, "");
          result = StringUtil.AreEqual (leftText, rightText);
        }
      }
      else if (type == 2) {
        if (right == null) {
          result = false;
        }
        else {
          long leftNumber = Converter.ReadLong (left, 0L);
          long rightNumber = Converter.ReadLong (right, 0L);
          result = (leftNumber == rightNumber);
        }
      }
      else if (type == 3) {
        if (right == null) {
          result = false;
        }
        else {
          double leftNumber = Converter.ReadDouble (left, 0);
          double rightNumber = Converter.ReadDouble (right, 0);
          result = (leftNumber == rightNumber);
        }
      }
      else if (type == 4) {
        if (right == null) {
          result = false;
        }
        else {
          DateTimeParser leftDate = Converter.ToDate (left, null);
          DateTimeParser rightDate = Converter.ToDate (right, null);
          if (leftDate == null || rightDate == null) {
            result = false;
          }
          else {
            long leftTicks = leftDate.GetTicks ();
            long rightTicks = rightDate.GetTicks ();
            result = (leftTicks == rightTicks);
          }
        }
      }
      else {
        result = (left == right);
      }
      
      return result;
    }
    
    /// <summary>
    /// orEqual turns &gt; into &gt;=. Under codes 1 to 3, a null right side gives false. Under code
    /// 4, both sides must convert to dates or the result is false. Code 1 orders strings with
    /// string.CompareTo, which is culture-sensitive in .NET.
    /// </summary>
    private static bool IsGreater (object left, object right, bool orEqual) {
      bool result;
      int type = GetComparisonType (left, right);
      if (type == 1) {
        if (right == null) {
          result = false;
        }
        else {
          string leftText = Converter.ReadString (left, "");
          string rightText = Converter.ReadString (right, "");
          result = (orEqual ? (leftText.CompareTo (rightText) >= 0) : (leftText.CompareTo (rightText) > 0));
        }
      }
      else if (type == 2) {
        if (right == null) {
          result = false;
        }
        else {
          long leftNumber = Converter.ReadLong (left, 0L);
          long rightNumber = Converter.ReadLong (right, 0L);
          result = (orEqual ? (leftNumber >= rightNumber) : (leftNumber > rightNumber));
        }
      }
      else if (type == 3) {
        if (right == null) {
          result = false;
        }
        else {
          double leftNumber = Converter.ReadDouble (left, 0);
          double rightNumber = Converter.ReadDouble (right, 0);
          result = (orEqual ? (leftNumber >= rightNumber) : (leftNumber > rightNumber));
        }
      }
      else if (type == 4) {
        DateTimeParser leftDate = Converter.ToDate (left, null);
        DateTimeParser rightDate = Converter.ToDate (right, null);
        if (leftDate == null || rightDate == null) {
          result = false;
        }
        else {
          long leftTicks = leftDate.GetTicks ();
          long rightTicks = rightDate.GetTicks ();
          result = (orEqual ? (leftTicks >= rightTicks) : (leftTicks > rightTicks));
        }
      }
      else {
        result = false;
      }
      
      return result;
    }
    
    /// <summary>
    /// This has the same structure as IsGreater with the operators reversed. Both helpers can
    /// return false for the same pair, for example when the right side is null.
    /// </summary>
    private static bool IsLess (object left, object right, bool orEqual) {
      bool result;
      int type = GetComparisonType (left, right);
      if (type == 1) {
        if (right == null) {
          result = false;
        }
        else {
          string leftText = Converter.ReadString (left, "");
          string rightText = Converter.ReadString (right, "");
          result = (orEqual ? (leftText.CompareTo (rightText) <= 0) : (leftText.CompareTo (rightText) < 0));
        }
      }
      else if (type == 2) {
        if (right == null) {
          result = false;
        }
        else {
          long leftNumber = Converter.ReadLong (left, 0L);
          long rightNumber = Converter.ReadLong (right, 0L);
          result = (orEqual ? (leftNumber <= rightNumber) : (leftNumber < rightNumber));
        }
      }
      else if (type == 3) {
        if (right == null) {
          result = false;
        }
        else {
          double leftNumber = Converter.ReadDouble (left, 0);
          double rightNumber = Converter.ReadDouble (right, 0);
          result = (orEqual ? (leftNumber <= rightNumber) : (leftNumber < rightNumber));
        }
      }
      else if (type == 4) {
        DateTimeParser leftDate = Converter.ToDate (left, null);
        DateTimeParser rightDate = Converter.ToDate (right, null);
        if (leftDate == null || rightDate == null) {
          result = false;
        }
        else {
          long leftTicks = leftDate.GetTicks ();
          long rightTicks = rightDate.GetTicks ();
          result = (orEqual ? (leftTicks <= rightTicks) : (leftTicks < rightTicks));
        }
      }
      else {
        result = false;
      }
      
      return result;
    }
    
    /// <summary>
    /// Only code 1 is searched, and every other code returns false. string.Contains is
    /// case-sensitive and ordinal, so an empty right side matches any left text.
    /// </summary>
    private static bool ContainsText (object left, object right) {
      bool result;
      int type = GetComparisonType (left, right);
      if (type == 1) {
        string leftText = Converter.ReadString (left, "");
        string rightText = Converter.ReadString (right, "");
        result = leftText.Contains (rightText);
      }
      else {
        result = false;
      }
      
      return result;
    }
    
    /// <summary>
    /// StringUtil.LikeToPattern turns the right value, a LIKE-style pattern, into the form
    /// WildcardMatcher.IsMatch takes. As with ContainsText, only code 1 is matched.
    /// </summary>
    private static bool MatchesPattern (object left, object right) {
      bool result;
      int type = GetComparisonType (left, right);
      if (type == 1) {
        string leftText = Converter.ReadString (left, "");
        string pattern = Converter.ReadString (right, "");
        result = WildcardMatcher.IsMatch (leftText, StringUtil.LikeToPattern (pattern));
      }
      else {
        result = false;
      }
      
      return result;
    }
    
    /// <summary>
    /// The right side must be an object array. Any other value, including null or an int[], gives
    /// false. Each element is compared with AreEqual, so the type code depends on value and that
    /// element. The loop stops at the first match, and an empty array returns false.
    /// </summary>
    private static bool IsInList (object value, object list) {
      object[] items;
      object item;
      if (list is object[]) {
        items = ((object[]) (list));
        int index = 0;
        for (; index < items.Length;) {
          item = items [index];
          if (AreEqual (value, item)) {
            return true;
          }
          index = (index + 1);
        }
      }
      
      return false;
    }
    
    /// <summary>
    /// Only null and bool right sides are handled. A null right side matches only a null left side.
    /// A bool right side is compared with the left side read as a bool. Any other right value gives
    /// false.
    /// </summary>
    private static bool IsSameValue (object left, object right) {
      bool result;
      bool leftFlag, rightFlag;
      if (right == null) {
        result = (left == null);
      }
      else if (right is bool) {
        leftFlag = Converter.ReadBool (left, false);
        rightFlag = Converter.ReadBool (right, false);
        result = (leftFlag == rightFlag);
      }
      else {
        result = false;
      }
      
      return result;
    }
    
    /// <summary>
    /// One converter instance is shared by every helper and every ConditionEvaluator.
    /// </summary>
    private static ValueConverter2 Converter = new ValueConverter2 ();
  }
  
}
