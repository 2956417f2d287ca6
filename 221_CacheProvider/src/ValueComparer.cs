/*
 * Evaluate dispatches an Operator to private helpers. Each helper first classifies the pair with
 * GetValueKind and then reads both sides in one shared form: text, long, double, or the j() value
 * of CacheKeyFactory objects. Failed matches give false rather than an exception, so negated
 * operators such as NotEquals, NotIn and IsNotEmpty turn those cases into true. All state is the
 * static Converter, which every instance shares.
 */
using System;
using CacheProvider;

namespace CacheProvider
{
	internal class ValueComparer
	{
		/// <summary>
		/// The order of checks matters. A bool on either side puts the pair in kind 2, even beside
		/// a double, before CacheKeyFactory (4), floating point (3) and integers (2) are tested.
		/// Everything else, including strings and null, falls to text kind 1. Example: (true, 1.5)
		/// gives 2, and (3, 2.5) gives 3.
		/// </summary>
		private static int GetValueKind(object left, object right)
		{
			if (IsBoolean(left) || IsBoolean(right))
			{
				return 2;
			}
			if (IsCacheKeyFactory(left) || IsCacheKeyFactory(right))
			{
				return 4;
			}
			if (IsFloatingPoint(left) || IsFloatingPoint(right))
			{
				return 3;
			}
			if (IsInteger(left) || IsInteger(right))
			{
				return 2;
			}
			return 1;
		}

		private static bool IsInteger(object value)
		{
			bool result = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
			return result;
		}

		private static bool IsFloatingPoint(object value)
		{
			bool result = value is float || value is double || value is decimal;
			return result;
		}

		private static bool IsCacheKeyFactory(object value)
		{
			bool result = value is CacheKeyFactory;
			return result;
		}

		private static bool IsBoolean(object value)
		{
			bool result = value is bool;
			return result;
		}

		private static bool AreEqual(object left, object right)
		{
			// A null right side makes every kind false, so NotEquals is true for it. Otherwise
			// both sides are read in the kind's form with defaults "", 0L or 0.0. For example, (5,
			// 5.0) is kind 3, so both go through Converter.S as doubles.
			int kind = GetValueKind(left, right);
			if (kind == 1)
			{
				if (right == null)
				{
					return false;
				}
				string leftText = Converter.n(left, "");
				string rightText = Converter.n(right, "");
				// Text equality is decided by StringUtil.JJ on the two converted strings.
				return StringUtil.JJ(leftText, rightText);
			}
			if (kind == 2)
			{
				if (right == null)
				{
					return false;
				}
				long leftNumber = Converter.Y(left, 0L);
				long rightNumber = Converter.Y(right, 0L);
				return leftNumber == rightNumber;
			}
			if (kind == 3)
			{
				if (right == null)
				{
					return false;
				}
				double leftNumber = Converter.S(left, 0.0);
				double rightNumber = Converter.S(right, 0.0);
				return leftNumber == rightNumber;
			}
			if (kind == 4)
			{
				if (right == null)
				{
					return false;
				}
				CacheKeyFactory leftValue = Converter.x(left, null);
				CacheKeyFactory rightValue = Converter.x(right, null);
				// If either side fails to become a CacheKeyFactory, the pair is unequal rather
				// than an error.
				if (leftValue == null || rightValue == null)
				{
					return false;
				}
				return leftValue.j() == rightValue.j();
			}
			return left == right;
		}

		private static bool IsGreater(object left, object right, bool orEqual)
		{
			int kind = GetValueKind(left, right);
			if (kind == 1)
			{
				if (right == null)
				{
					return false;
				}
				string leftText = Converter.n(left, "");
				string rightText = Converter.n(right, "");
				// string.CompareTo orders by the current culture, not by ordinal character codes.
				return orEqual ? (leftText.CompareTo(rightText) >= 0) : (leftText.CompareTo(rightText) > 0);
			}
			if (kind == 2)
			{
				if (right == null)
				{
					return false;
				}
				long leftNumber = Converter.Y(left, 0L);
				long rightNumber = Converter.Y(right, 0L);
				return orEqual ? (leftNumber >= rightNumber) : (leftNumber > rightNumber);
			}
			if (kind == 3)
			{
				if (right == null)
				{
					return false;
				}
				double leftNumber = Converter.S(left, 0.0);
				double rightNumber = Converter.S(right, 0.0);
				return orEqual ? (leftNumber >= rightNumber) : (leftNumber > rightNumber);
			}
			if (kind == 4)
			{
				// Unlike the other kinds, there is no explicit null check on right here; a side
				// that does not convert gives false below.
				CacheKeyFactory leftValue = Converter.x(left, null);
				CacheKeyFactory rightValue = Converter.x(right, null);
				if (leftValue == null || rightValue == null)
				{
					return false;
				}
				long leftTicks = leftValue.j();
				long rightTicks = rightValue.j();
				return orEqual ? (leftTicks >= rightTicks) : (leftTicks > rightTicks);
			}
			return false;
		}

		private static bool IsLess(object left, object right, bool orEqual)
		{
			int kind = GetValueKind(left, right);
			if (kind == 1)
			{
				if (right == null)
				{
					return false;
				}
				string leftText = Converter.n(left, "");
				string rightText = Converter.n(right, "");
				return orEqual ? (leftText.CompareTo(rightText) <= 0) : (leftText.CompareTo(rightText) < 0);
			}
			if (kind == 2)
			{
				if (right == null)
				{
					return false;
				}
				long leftNumber = Converter.Y(left, 0L);
				long rightNumber = Converter.Y(right, 0L);
				return orEqual ? (leftNumber <= rightNumber) : (leftNumber < rightNumber);
			}
			if (kind == 3)
			{
				if (right == null)
				{
					return false;
				}
				double leftNumber = Converter.S(left, 0.0);
				double rightNumber = Converter.S(right, 0.0);
				return orEqual ? (leftNumber <= rightNumber) : (leftNumber < rightNumber);
			}
			if (kind == 4)
			{
				CacheKeyFactory leftValue = Converter.x(left, null);
				CacheKeyFactory rightValue = Converter.x(right, null);
				if (leftValue == null || rightValue == null)
				{
					return false;
				}
				long leftTicks = leftValue.j();
				long rightTicks = rightValue.j();
				return orEqual ? (leftTicks <= rightTicks) : (leftTicks < rightTicks);
			}
			return false;
		}

		private static bool ContainsText(object left, object right)
		{
			// Only kind-1 pairs are searched, so a number on either side gives false even if its
			// text would contain the other.
			if (GetValueKind(left, right) != 1)
			{
				return false;
			}
			string leftText = Converter.n(left, "");
			string rightText = Converter.n(right, "");
			return leftText.Contains(rightText);
		}

		private static bool MatchesPattern(object left, object right)
		{
			if (GetValueKind(left, right) != 1)
			{
				return false;
			}
			string leftText = Converter.n(left, "");
			string rightText = Converter.n(right, "");
			return LikeMatcher.S(leftText, StringUtil.pi(rightText));
		}

		private static bool IsInList(object left, object right)
		{
			// A right side that is not an object[], including null, gives false, which makes NotIn
			// true. Array items are tested with AreEqual, so the same kind rules apply to each
			// one.
			if (right is object[])
			{
				object[] values = (object[])right;
				foreach (object value in values)
				{
					if (AreEqual(left, value))
					{
						return true;
					}
				}
			}
			return false;
		}

		private static bool MatchesNullOrBoolean(object left, object right)
		{
			// A null right side tests whether left is null. A bool right side compares both sides
			// through Converter.B. Any other right side gives false.
			if (right == null)
			{
				return left == null;
			}
			if (right is bool)
			{
				bool leftFlag = Converter.B(left, false);
				bool rightFlag = Converter.B(right, false);
				return leftFlag == rightFlag;
			}
			return false;
		}

		public bool Evaluate(object left, object right, Operator op)
		{
			bool result;
			switch (op)
			{
			case Operator.Equals:
				result = AreEqual(left, right);
				break;
			case Operator.NotEquals:
				result = !AreEqual(left, right);
				break;
			// The ordering operators swap roles: LessThan holds when left is greater than right,
			// that is when right < left. GreaterThan holds when left is less than right.
			case Operator.LessThan:
				result = IsGreater(left, right, false);
				break;
			case Operator.LessThanOrEquals:
				result = IsGreater(left, right, true);
				break;
			case Operator.GreaterThan:
				result = IsLess(left, right, false);
				break;
			case Operator.GreaterThanOrEquals:
				result = IsLess(left, right, true);
				break;
			case Operator.IN:
				result = IsInList(left, right);
				break;
			case Operator.NotIn:
				result = !IsInList(left, right);
				break;
			case Operator.Contains:
				result = ContainsText(left, right);
				break;
			case Operator.BeginsWith:
				// BeginsWith goes through LikeMatcher.S with the right side passed through
				// StringUtil.pi, not through a plain prefix test.
				result = MatchesPattern(left, right);
				break;
			case Operator.IsEmpty:
				result = MatchesNullOrBoolean(left, right);
				break;
			case Operator.IsNotEmpty:
				result = !MatchesNullOrBoolean(left, right);
				break;
			// Operators not listed evaluate to false.
			default:
				result = false;
				break;
			}
			return result;
		}

		private static ValueConverter Converter = new ValueConverter();
	}
}
