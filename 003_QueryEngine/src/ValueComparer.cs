/*
 * Evaluates one comparison operator between two values. Compare picks the check from the
 * ToggleFlag: equality, ordering, membership, substring, pattern or identity. Each negated
 * operator runs the positive check and inverts its result. Equality and ordering first choose a
 * comparison kind from the runtime types of both operands. They then convert both sides through
 * one shared static TypeCache to a string, long, double or DateTimeValue and compare those.
 * Operators the switch does not list yield false, as do operand kinds a check does not handle.
 */
using System;
using System.Linq;

namespace QueryEngine
{
    class ValueComparer
    {
        public bool Compare(object a, object b, ToggleFlag c)
        {
            bool d;
            ToggleFlag e = c;
            switch (e)
            {
                // ne, notIn and isNot are plain negations, so wherever the positive check returns
                // false for lack of data the negated one returns true, e.g. a=5, b=null with ne
                // gives true.
                case ToggleFlag.eq:
                    d = AreEqual(a, b);
                    break;
                case ToggleFlag.ne:
                    d = !AreEqual(a, b);
                    break;
                case ToggleFlag.gt:
                    d = IsGreater(a, b, false);
                    break;
                case ToggleFlag.ge:
                    d = IsGreater(a, b, true);
                    break;
                case ToggleFlag.lt:
                    d = IsLess(a, b, false);
                    break;
                case ToggleFlag.le:
                    d = IsLess(a, b, true);
                    break;
                case ToggleFlag.@in:
                    d = IsIn(a, b);
                    break;
                case ToggleFlag.notIn:
                    d = !IsIn(a, b);
                    break;
                case ToggleFlag.contains:
                    d = Contains(a, b);
                    break;
                case ToggleFlag.like:
                    d = IsLike(a, b);
                    break;
                case ToggleFlag.@is:
                    d = IsSame(a, b);
                    break;
                case ToggleFlag.isNot:
                    d = !IsSame(a, b);
                    break;
                // An operator with no case here compares as false.
                default:
                    d = false;
                    break;
            }

            return d;
        }

        /// <summary>
        /// Gets the kind used to compare the objects
        /// </summary>
        /// <param name="a">First object</param>
        /// <param name="b">Second object</param>
        /// <returns>1 for strings, 2 for integers and booleans, 3 for floating point values, 4 for dates.</returns>
        private static int GetComparisonKind(object a, object b)
        {
            int result;
            // Checks run in the order bool, date, floating, integer, so one typed side decides for
            // both: a bool with a date is kind 2, a double with an int is kind 3. Two nulls, or a
            // null with a string, fall through to kind 1.
            bool flag = !IsBool(a) && !IsBool(b);
            if (!flag)
            {
                result = 2;
            }
            else
            {
                flag = !IsDateTime(a) && !IsDateTime(b);
                if (!flag)
                {
                    result = 4;
                }
                else
                {
                    flag = !IsFloating(a) && !IsFloating(b);
                    if (!flag)
                    {
                        result = 3;
                    }
                    else
                    {
                        flag = !IsInteger(a) && !IsInteger(b);
                        if (!flag)
                        {
                            result = 2;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                }
            }
            return result;
        }


        private static bool IsInteger(object a)
        {
            // Covers the eight built-in integer types; char is not among them, so a char operand
            // counts as kind 1.
            bool result = ((a is sbyte) || (a is byte) || (a is short) || (a is ushort) || (a is int) || (a is uint) || (a is long) || (a is ulong));
            return result;
        }

        private static bool IsFloating(object a)
        {
            // decimal is grouped with float and double, so it is compared as a double.
            bool result = (a is float || a is double || a is decimal);
            return result;
        }
        private static bool IsDateTime(object a)
        {
            bool result = a is DateTimeValue;
            return result;
        }
        private static bool IsBool(object a)
        {
            bool result = a is bool;
            return result;
        }
        private static bool AreEqual(object a, object b)
        {
            int num = GetComparisonKind(a, b);
            bool result;
            bool flag = num == 1;
            if (flag)
            {
                // In kinds 1 to 4 a null right side is never equal; a null left side is not
                // checked here and goes to the converter together with its fallback.
                flag = (b == null);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    string str = converter.h(a, "");
                    string strB = converter.h(b, "");
                    result = (MetadataHelper.HH(str, strB));
                }
            }
            else
            {
                flag = (num == 2);
                if (flag)
                {
                    flag = (b == null);
                    if (flag)
                    {
                        result = false;
                    }
                    else
                    {
                        // Kind 2 also covers bools, so a bool operand is compared through this
                        // long conversion, with 0 as the fallback.
                        long lng = converter.l(a, 0L);
                        long lng2 = converter.l(b, 0L);
                        result = (lng == lng2);
                    }
                }
                else
                {
                    flag = (num == 3);
                    if (flag)
                    {
                        flag = (b == null);
                        if (flag)
                        {
                            result = false;
                        }
                        else
                        {
                            // Mixed integer and floating pairs land here, and both sides are
                            // compared as doubles with exact ==.
                            double dbl = converter.r(a, 0.0);
                            double dbl2 = converter.r(b, 0.0);
                            result = dbl == dbl2;
                        }
                    }
                    else
                    {
                        flag = (num == 4);
                        if (flag)
                        {
                            flag = (b == null);
                            if (flag)
                            {
                                result = false;
                            }
                            else
                            {
                                DateTimeValue dateTime = converter.k(a, null);
                                DateTimeValue dateTime2 = converter.k(b, null);
                                // If either side converts to null, the fallback passed in, the
                                // dates are not equal.
                                flag = (dateTime == null || dateTime2 == null);
                                if (flag)
                                {
                                    result = false;
                                }
                                else
                                {
                                    // Dates are compared by the long from o(), not by object
                                    // identity.
                                    long lngDate = dateTime.o();
                                    long lngDate2 = dateTime2.o();
                                    result = (lngDate == lngDate2);
                                }
                            }
                        }
                        else
                        {
                            result = (a == b);
                        }
                    }
                }
            }
            return result;
        }
        private static bool IsGreater(object a, object b, bool c)
        {
            int num = GetComparisonKind(a, b);
            bool result;
            bool flag = num == 1;
            if (flag)
            {
                flag = (b == null);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    string str = converter.h(a, "");
                    string strB = converter.h(b, "");
                    // c selects inclusive ordering: true gives >= and false gives >;
                    // string.CompareTo is culture-sensitive.
                    result = (c ? (str.CompareTo(strB) >= 0) : (str.CompareTo(strB) > 0));
                }
            }
            else
            {
                flag = (num == 2);
                if (flag)
                {
                    flag = (b == null);
                    if (flag)
                    {
                        result = false;
                    }
                    else
                    {
                        long lng = converter.l(a, 0L);
                        long lng2 = converter.l(b, 0L);
                        // Both operands are compared as longs with 0 as the fallback, e.g. 7 and
                        // 7.0f would not reach here because a float makes the kind 3.
                        result = (c ? (lng >= lng2) : (lng > lng2));
                    }
                }
                else
                {
                    flag = (num == 3);
                    if (flag)
                    {
                        flag = (b == null);
                        if (flag)
                        {
                            result = false;
                        }
                        else
                        {
                            double dbl = converter.r(a, 0.0);
                            double dbl2 = converter.r(b, 0.0);
                            result = (c ? (dbl >= dbl2) : (dbl > dbl2));
                        }
                    }
                    else
                    {
                        flag = (num == 4);
                        if (flag)
                        {
                            // This date branch has no separate check on b; the result is false
                            // only when a conversion yields the null fallback.
                            DateTimeValue dateTime = converter.k(a, null);
                            DateTimeValue dateTime2 = converter.k(b, null);
                            flag = (dateTime == null || dateTime2 == null);
                            if (flag)
                            {
                                result = false;
                            }
                            else
                            {
                                long lngDate = dateTime.o();
                                long lngDate2 = dateTime2.o();
                                result = (c ? (lngDate >= lngDate2) : (lngDate > lngDate2));
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
        private static bool IsLess(object a, object b, bool c)
        {
            // Same structure as IsGreater with the comparisons reversed; c again adds equality.
            int num = GetComparisonKind(a, b);
            bool result;
            bool flag = num == 1;
            if (flag)
            {
                flag = (b == null);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    string str = converter.h(a, "");
                    string strB = converter.h(b, "");
                    // e.g. "apple" against "banana" gives true for both c values, since CompareTo
                    // returns a negative number.
                    result = (c ? (str.CompareTo(strB) <= 0) : (str.CompareTo(strB) < 0));
                }
            }
            else
            {
                flag = (num == 2);
                if (flag)
                {
                    flag = (b == null);
                    if (flag)
                    {
                        result = false;
                    }
                    else
                    {
                        long lng = converter.l(a, 0L);
                        long lng2 = converter.l(b, 0L);
                        result = (c ? (lng <= lng2) : (lng < lng2));
                    }
                }
                else
                {
                    flag = (num == 3);
                    if (flag)
                    {
                        flag = (b == null);
                        if (flag)
                        {
                            result = false;
                        }
                        else
                        {
                            double dbl = converter.r(a, 0.0);
                            double dbl2 = converter.r(b, 0.0);
                            // Exact double comparison, so with c false, 1.5 against 1.5 gives
                            // false and with c true it gives true.
                            result = (c ? (dbl <= dbl2) : (dbl < dbl2));
                        }
                    }
                    else
                    {
                        flag = (num == 4);
                        if (flag)
                        {
                            DateTimeValue dateTime = converter.k(a, null);
                            DateTimeValue dateTime2 = converter.k(b, null);
                            flag = (dateTime == null || dateTime2 == null);
                            if (flag)
                            {
                                result = false;
                            }
                            else
                            {
                                long lngDate = dateTime.o();
                                long lngDate2 = dateTime2.o();
                                // The two dates are ordered by their o() values.
                                result = (c ? (lngDate <= lngDate2) : (lngDate < lngDate2));
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
        private static bool Contains(object a, object b)
        {
            // Only kind 1 operands are searched; if either side is a number, bool or date the
            // result is false, e.g. 12345 containing 23 is false.
            int num = GetComparisonKind(a, b);
            bool result;
            bool flag = num == 1;
            if (flag)
            {
                string str = converter.h(a, "");
                string strValue = converter.h(b, "");
                // string.Contains is an ordinal, case-sensitive search.
                result = (str.Contains(strValue));
            }
            else
            {
                result = false;
            }
            return result;
        }
        private static bool IsLike(object a, object b)
        {
            int num = GetComparisonKind(a, b);
            bool result;
            bool flag = num == 1;
            if (flag)
            {
                string input = converter.h(a, "");
                // The right side is rewritten by MetadataHelper.Hf into a pattern before
                // PatternMatcher.l tests the left side against it.
                string pattern = MetadataHelper.Hf(converter.h(b, ""));
                result = (PatternMatcher.l(input, pattern));
            }
            else
            {
                result = false;
            }
            return result;
        }
        private static bool IsIn(object a, object b)
        {
            object obj;
            // b must be an object array; any other type, or null, gives false, which makes notIn
            // true.
            bool flag = b is object[];
            if (flag)
            {
                object[] array = (object[])b;
                for (int i = 0; i < array.Length; i++)
                {
                    obj = array[i];
                    // Each element goes through AreEqual, so the kind is chosen per element, e.g.
                    // 5 against {"a", 5L} can match only on the second element, compared as kind
                    // 2.
                    flag = AreEqual(a, obj);
                    if (flag)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private static bool IsSame(object a, object b)
        {
            // With a null b this tests a for null; otherwise only a bool b is compared, after a is
            // converted to bool with false as the fallback, and any other b gives false.
            bool flag = b == null;
            bool result;
            if (flag)
            {
                result = (a == null);
            }
            else
            {
                flag = b is bool;
                if (flag)
                {
                    bool flag3 = converter.E(a, false);
                    bool flag4 = converter.E(b, false);
                    result = (flag3 == flag4);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
        public ValueComparer()
        {
        }
        /// <summary>
        /// Shared by every instance and by the static helpers; all conversions in the class go
        /// through this one TypeCache.
        /// </summary>
        private static TypeCache converter = new TypeCache();
    }
}
