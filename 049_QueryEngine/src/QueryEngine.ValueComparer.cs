using System;

namespace QueryEngine {
	#region ValueComparer
	/// <summary>
	/// Evaluates one comparison operator on a cell value and a target, picking the comparison by
	/// the runtime types of both operands.
	/// </summary>
	internal class ValueComparer {
		/// <summary>
		/// Compares the value to the target based on the given comparison operation
		/// and returns if the value and the target meet the criteria specified by
		/// the comparison operator.
		/// </summary>
		/// <param name="value">The first object to compare.</param>
		/// <param name="target">The second object to compare.</param>
		/// <param name="op">The comparison operator to use when comparing the objects.</param>
		/// <returns>True if the value meets the criteria of the comparison operation, otherwise false.</returns>
		public bool Evaluate(object value, object target, AtomKind op) {
			bool result;
			// Any operator not listed falls to the default case and yields false, so an unknown
			// operator never matches a row.
			switch (op) {
			case AtomKind.EQ:
				result = AreEqual(value, target);
				break;
			case AtomKind.NEQ:
				result = !AreEqual(value, target);
				break;
			case AtomKind.GT:
				result = IsGreater(value, target, false);
				break;
			case AtomKind.GTEQ:
				result = IsGreater(value, target, true);
				break;
			case AtomKind.LT:
				result = IsLess(value, target, false);
				break;
			case AtomKind.LTEQ:
				result = IsLess(value, target, true);
				break;
			case AtomKind.EQANY:
				result = EqualsAny(value, target);
				break;
			// NEQANY is the plain negation of EQANY, so a target that is not an object array makes
			// it true for every value.
			case AtomKind.NEQANY:
				result = !EqualsAny(value, target);
				break;
			case AtomKind.CONTAINS:
				result = ContainsValue(value, target);
				break;
			case AtomKind.LIKE:
				result = IsLike(value, target);
				break;
			case AtomKind.EQANYQ:
				result = BooleanEquals(value, target);
				break;
			// NEQANYQ negates BooleanEquals, so a non-boolean, non-null target makes it true for
			// every value.
			case AtomKind.NEQANYQ:
				result = !BooleanEquals(value, target);
				break;
			default:
				result = false;
				break;
			}

			return result;
		}

		/// <summary>
		/// Determines the comparison method to use based on the datatypes of the two objects.
		/// </summary>
		/// <param name="value">The first comparison object.</param>
		/// <param name="target">The second comparison object.</param>
		/// <returns>1 if string comparison should be used, 2 for integer (and boolean) comparison,
		/// 3 for double comparison or 4 for datetime comparison.</returns>
		private static int GetComparisonType(object value, object target) {
			int type;
			// The order of these checks sets the precedence: bool beats date, date beats floating
			// point, floating point beats integer. A bool compared with a double is therefore
			// compared as a long.
			if (IsBoolean(value) || IsBoolean(target)) {
				type = 2; //treat bool as number
			} else if (IsDateTime(value) || IsDateTime(target)) {
				type = 4;
			} else if (IsFloatingPoint(value) || IsFloatingPoint(target)) {
				type = 3;
			} else if (IsInteger(value) || IsInteger(target)) {
				type = 2;
			} else {
				type = 1;
			}

			return type;
		}

		private static bool IsInteger(object value) {
			bool result = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
			return result;
		}

		private static bool IsFloatingPoint(object value) {
			bool result = value is float || value is double || value is decimal;
			return result;
		}

		private static bool IsDateTime(object value) {
			bool result = value is DateTimeValue;
			return result;
		}

		private static bool IsBoolean(object value) {
			bool result = value is bool;
			return result;
		}

		/// <summary>
		/// Compares two objects for equality. If one of the objects is a string then
		/// both objects are compared as strings.
		/// </summary>
		/// <param name="value">The first comparison object.</param>
		/// <param name="target">The second comparison object.</param>
		/// <returns>True if the objects are equal, otherwise false.</returns>
		private static bool AreEqual(object value, object target) {
			int type = GetComparisonType(value, target);
			bool result;
			if (type == 1) {
				// A null target never matches, not even a null value. Only the fallback branch
				// below compares two nulls as equal.
				if (target == null) {
					result = false;
				} else {
					// A null value becomes the empty text here, so "" equals a null cell when the
					// target is "".
					string first = converter.ToText(value, "");
					string second = converter.ToText(target, "");
					result = StringUtil.AreEqual(first, second);
				}
			} else if (type == 2) {
				if (target == null) {
					result = false;
				} else {
					// Both sides are converted to long, so true equals 1 and false equals 0 when a
					// bool is compared with a number.
					long first = converter.ToInt64(value, 0L);
					long second = converter.ToInt64(target, 0L);
					result = first == second;
				}
			} else if (type == 3) {
				if (target == null) {
					result = false;
				} else {
					// Decimals are widened to double, so two decimals differing past double
					// precision can compare equal.
					double first = converter.ToDouble(value, 0d);
					double second = converter.ToDouble(target, 0d);
					result = first == second;
				}
			} else if (type == 4) {
				if (target == null) {
					result = false;
				} else {
					DateTimeValue first = converter.ToDateTimeValue(value, null);
					DateTimeValue second = converter.ToDateTimeValue(target, null);
					// Either converted date may be null, and then the values do not match.
					if (first == null || second == null) {
						result = false;
					} else {
						long firstTicks = first.GetTicks();
						long secondTicks = second.GetTicks();
						result = firstTicks == secondTicks;
					}
				}
			} else {
				// Reference equality; returns true only when both operands are the same instance
				// or both are null.
				result = value == target;
			}

			return result;
		}

		/// <summary>
		/// Compares the value and the target and returns if the value is greater than
		/// or equal (if orEqual is true) or greater than target.
		/// </summary>
		/// <param name="value">The first comparison object.</param>
		/// <param name="target">The second comparison object to compare.</param>
		/// <param name="orEqual">If true then comparison is greater than or equals.
		/// if false then comparison is greater than.</param>
		/// <returns></returns>
		private static bool IsGreater(object value, object target, bool orEqual) {
			int type = GetComparisonType(value, target);
			bool result;
			if (type == 1) {
				if (target == null) {
					result = false;
				} else {
					string first = converter.ToText(value, "");
					string second = converter.ToText(target, "");
					// String.CompareTo uses culture-sensitive ordering, which can differ from the
					// string equality used in AreEqual.
					result = orEqual ? first.CompareTo(second) >= 0 : first.CompareTo(second) > 0;
				}
			} else if (type == 2) {
				if (target == null) {
					result = false;
				} else {
					long first = converter.ToInt64(value, 0L);
					long second = converter.ToInt64(target, 0L);
					result = orEqual ? first >= second : first > second;
				}
			} else if (type == 3) {
				if (target == null) {
					result = false;
				} else {
					double first = converter.ToDouble(value, 0d);
					double second = converter.ToDouble(target, 0d);
					result = orEqual ? first >= second : first > second;
				}
			} else if (type == 4) {
				// Unlike the other branches, the date branch does not test target for null first
				// and relies on the conversion result instead.
				DateTimeValue first = converter.ToDateTimeValue(value, null);
				DateTimeValue second = converter.ToDateTimeValue(target, null);
				if (first == null || second == null) {
					result = false;
				} else {
					long firstTicks = first.GetTicks();
					long secondTicks = second.GetTicks();
					result = orEqual ? firstTicks >= secondTicks : firstTicks > secondTicks;
				}
			} else {
				// The fallback type never arises from GetComparisonType, so this branch only
				// guards against a new type code.
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Compares the value and the target and returns if the value is less than
		/// or equal (if orEqual is true) or less than target.
		/// </summary>
		/// <param name="value">The first comparison object.</param>
		/// <param name="target">The second comparison object to compare.</param>
		/// <param name="orEqual">If true then comparison is less than or equals.
		/// if false then comparison is less than.</param>
		/// <returns></returns>
		private static bool IsLess(object value, object target, bool orEqual) {
			int type = GetComparisonType(value, target);
			bool result;
			if (type == 1) {
				if (target == null) {
					result = false;
				} else {
					string first = converter.ToText(value, "");
					string second = converter.ToText(target, "");
					result = orEqual ? first.CompareTo(second) <= 0 : first.CompareTo(second) < 0;
				}
			} else if (type == 2) {
				if (target == null) {
					result = false;
				} else {
					long first = converter.ToInt64(value, 0L);
					long second = converter.ToInt64(target, 0L);
					result = orEqual ? first <= second : first < second;
				}
			} else if (type == 3) {
				if (target == null) {
					result = false;
				} else {
					double first = converter.ToDouble(value, 0d);
					double second = converter.ToDouble(target, 0d);
					result = orEqual ? first <= second : first < second;
				}
			} else if (type == 4) {
				DateTimeValue first = converter.ToDateTimeValue(value, null);
				DateTimeValue second = converter.ToDateTimeValue(target, null);
				if (first == null || second == null) {
					result = false;
				} else {
					long firstTicks = first.GetTicks();
					long secondTicks = second.GetTicks();
					result = orEqual ? firstTicks <= secondTicks : firstTicks < secondTicks;
				}
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Determines if target is contained within value, i.e., "jdbc" is contained within "myjdbcdriver".
		/// </summary>
		/// <param name="value">The first value to compare and to see if it contains target.</param>
		/// <param name="target">The second object to compare, i.e. see if it is in value.</param>
		/// <returns></returns>
		private static bool ContainsValue(object value, object target) {
			int type = GetComparisonType(value, target);
			bool result;
			if (type == 1) {
				string text = converter.ToText(value, "");
				string part = converter.ToText(target, "");
				// String.Contains is ordinal and case-sensitive. An empty target, or a null target
				// converted to "", matches every value.
				result = text.Contains(part);
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Determines if target is like value, using some special SQL characters, such as % meaning zero or more characters and _ meaning exactly one character.
		/// </summary>
		/// <param name="value">The first value to compare.</param>
		/// <param name="target">The second value to compare, which is possibly a pattern with % and _ SQL wildcard characters.</param>
		/// <returns></returns>
		private static bool IsLike(object value, object target) {
			int type = GetComparisonType(value, target);
			bool result;
			if (type == 1) {
				string text = converter.ToText(value, "");
				string pattern = converter.ToText(target, "");
				// The SQL pattern is translated first, so % and _ act as wildcards and are not
				// matched literally.
				result = WildcardMatcher.IsMatch(text, StringUtil.ToLikePattern(pattern));
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Projects target against an array of value objects to compare against.
		/// </summary>
		/// <param name="value">The value to check against an array of value objects to find whether they are equal.</param>
		/// <param name="target">An array of value objects to check value against for equality.</param>
		/// <returns></returns>
		private static bool EqualsAny(object value, object target) {
			// Only an object array is searched; any other target, including null or a typed array,
			// yields false.
			object[] candidates = target as object[];
			if (candidates != null) {
				foreach (object candidate in candidates) {
					if (AreEqual(value, candidate)) {
						return true;
					}
				}
			}

			return false;
		}

		private static bool BooleanEquals(object value, object target) {
			bool result;
			if (target == null) {
				// A null target matches only a null value, which differs from AreEqual, where a
				// null target never matches.
				result = value == null;
			} else if (target is bool) {
				bool first = converter.ToBoolean(value, false);
				bool second = converter.ToBoolean(target, false);
				result = first == second;
			} else {
				result = false;
			}

			return result;
		}

		private static ValueConverter3 converter = new ValueConverter3();
	}
	#endregion
}
