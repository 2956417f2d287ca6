/*
 * Decides whether two comparisons on the same column can both hold, and supplies column keys and
 * operand checks for DuplicateConditionRewriter. CompareNodes first settles IS and DISTINCT tests
 * against E() values, then routes IN and NOT IN lists to the array helpers, and otherwise compares
 * the two L() operands and looks up the operator pair in IsContradiction. A true result means the
 * pair conflicts; any operator or value comparison it cannot judge makes it answer false.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed partial class ConditionMatcher : ExpressionComparer
	{
		public ConditionMatcher()
		{
			CompareBooleans = true;
			CompareTypedValues = true;
			CompareSubtrees = true;
		}

		/// <summary>
		/// Tells whether a comparison's L() operand is a concrete value the pairwise checks can
		/// rely on. That is a RowMatch with a value that is not E() when the operator rejects null,
		/// or, for IN and NOT_IN, a non-empty list whose every item is such a RowMatch and none is
		/// E(). Anything else, including an empty list, gives false.
		/// </summary>
		public bool IsSafeOperand(ComparisonExpression comparison)
		{
			SchemaNode operand = comparison.L();
			if (operand is RowMatch)
			{
				if (!operand.HasValue())
					return false;
				if (RejectsNull(comparison.W()))
					return !operand.GetSqlValue().E();
				return true;
			}
			else if (operand is ArrayExpression)
			{
				ComparisonOp op = comparison.W();
				if (op == ComparisonOp.IN || op == ComparisonOp.NOT_IN)
				{
					SchemaNode[] items = ((ArrayExpression)operand).GetItems();
					if (items != null && items.Length > 0)
					{
						foreach (SchemaNode item in items)
						{
							if (!(item is RowMatch))
								return false;
							if (!item.HasValue())
								return false;
							if (item.GetSqlValue().E())
								return false;
						}
						return true;
					}
				}
			}
			return false;
		}

		public override bool CompareNodes
			(ComparisonExpression first, ComparisonExpression second, int depth, LogicalOperator logicalOp)
		{
			ComparisonOp firstOp = first.W();
			ComparisonOp secondOp = second.W();

			SchemaNode firstValue = first.L();
			SchemaNode secondValue = second.L();
			// A definite answer from the null tests wins in either order; only UNKNOWN goes on to
			// the operator and value checks.
			switch (CheckNullTests(firstOp, firstValue, secondOp, secondValue))
			{
			case CM.TRUE:
				return true;
			case CM.FALSE:
				return false;
			default:
				// Operators outside the known set, such as LIKE or TRUE, cannot be judged, so the
				// pair is not called contradictory.
				if (IsNotComparable(firstOp) || IsNotComparable(secondOp))
					return false;

				if (firstValue is ArrayExpression)
					return CompareWithArray(firstOp, (ArrayExpression)firstValue, secondOp, secondValue);
				if (secondValue is ArrayExpression)
					return CompareWithArray(secondOp, (ArrayExpression)secondValue, firstOp, firstValue);

				// An UNKNOWN value comparison means no contradiction can be shown.
				ComparisonResult cmp = CompareExpressions(firstValue, secondValue, -99);
				if (cmp == ComparisonResult.UNKNOWN)
					return false;
				else
					return IsContradiction(firstOp, secondOp, cmp);
			}
		}

		private bool IsNotComparable(ComparisonOp op)
		{
			switch (op)
			{
			case ComparisonOp.EQ:
			case ComparisonOp.LE:
			case ComparisonOp.LT:
			case ComparisonOp.GE:
			case ComparisonOp.GT:
			case ComparisonOp.NE:
			case ComparisonOp.IS_NOT:
			case ComparisonOp.IS:
			case ComparisonOp.IN:
			case ComparisonOp.NOT_IN:
			case ComparisonOp.IS_DISTINCT_FROM:
			case ComparisonOp.IS_NOT_DISTINCT_FROM:
				return false;
			default:
				return true;
			}
		}

		/// <summary>
		/// Returns -99 without asking the base when either literal is a BLOB or the two literal
		/// kinds differ; only same-kind, non-BLOB pairs reach base.CommonTypeCode.
		/// </summary>
		public override int CommonTypeCode(LiteralValue first, LiteralValue second)
		{
			LiteralKind firstKind = first.r();
			LiteralKind secondKind;
			if (firstKind == LiteralKind.BLOB)
				return -99;
			secondKind = second.r();
			if (secondKind == LiteralKind.BLOB)
				return -99;
			if (firstKind != secondKind)
				return (-99);
			return base.CommonTypeCode(first, second);
		}

		/// <summary>
		/// True only for an IS_DISTINCT_FROM whose two operands are column references with equal
		/// column keys, that is, a column tested as distinct from itself.
		/// </summary>
		public bool IsSameColumnRef(ComparisonExpression comparison)
		{
			if (comparison.W() == ComparisonOp.IS_DISTINCT_FROM)
			{
				SchemaNode left = comparison.D();
				if (left is NamedExpression)
				{
					SchemaNode right = comparison.L();
					if (right is NamedExpression)
					{
						string leftKey = GetColumnKey((NamedExpression)left);
						string rightKey = GetColumnKey((NamedExpression)right);
						return leftKey.Equals(rightKey);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the key that groups comparisons by column: an owner part (v() when wd() holds,
		/// otherwise aN over G()), a '\0' separator, then the name, with GQ applied to the whole
		/// string. Without an owner the key is just the name. The separator keeps owner ab with
		/// name c apart from owner a with name bc.
		/// </summary>
		public string GetColumnKey(NamedExpression expression)
		{
			MappingSpec owner = expression.GetOwner();
			TextBuilder builder = new TextBuilder();
			if (owner != null && owner.wd())
				builder.ZT(owner.v()).ZT('\0');
			else if (owner != null)
				builder.ZT(StringUtil.aN("\0", owner.G(), "")).ZT('\0');
			builder.ZT(StringUtil.na(expression.GetName(), ""));
			return StringUtil.GQ(builder.ToString());
		}

		private CM CheckNullTests(ComparisonOp firstOp, SchemaNode firstValue, ComparisonOp secondOp, SchemaNode secondValue)
		{
			CM result = CheckNullTest(firstOp, firstValue, secondOp, secondValue);
			if (result == CM.TRUE)
				return CM.TRUE;
			if (result == CM.FALSE)
				return CM.FALSE;
			CM reverse = CheckNullTest(secondOp, secondValue, firstOp, firstValue);
			if (reverse == CM.TRUE)
				return CM.TRUE;
			if (reverse == CM.FALSE)
				return CM.FALSE;
			return CM.UNKNOWN;
		}

		private CM CheckNullTest(ComparisonOp op, SchemaNode value, ComparisonOp otherOp, SchemaNode otherValue)
		{
			if (op == ComparisonOp.IS || op == ComparisonOp.IS_NOT_DISTINCT_FROM)
			{
				// x IS E() conflicts with a second IS or IS_NOT_DISTINCT_FROM against any other
				// operand, and with any null-rejecting operator such as x = 5. Against another E()
				// literal it conflicts only with IS_NOT or IS_DISTINCT_FROM.
				if (value.GetSqlValue().E())
				{
					if (otherValue is RowMatch && otherValue.GetSqlValue().E())
					{
						if (otherOp == ComparisonOp.IS_NOT || otherOp == ComparisonOp.IS_DISTINCT_FROM)
							return CM.TRUE;
						else
							return CM.FALSE;
					}
					if (RejectsNull(otherOp) || otherOp == ComparisonOp.IS || otherOp == ComparisonOp.IS_NOT_DISTINCT_FROM)
						return CM.TRUE;
					else
						return CM.FALSE;
				}
				return CM.UNKNOWN;
			}

			if (op == ComparisonOp.IS_NOT || op == ComparisonOp.IS_DISTINCT_FROM)
			{
				// x IS_NOT E() conflicts only with an IS or IS_NOT_DISTINCT_FROM against an E()
				// value; every other partner is definitely compatible (FALSE).
				if (value.GetSqlValue().E())
				{
					if ((otherOp == ComparisonOp.IS || otherOp == ComparisonOp.IS_NOT_DISTINCT_FROM) && otherValue.GetSqlValue().E())
						return CM.TRUE;
					else
						return CM.FALSE;
				}
			}

			return CM.UNKNOWN;
		}

		/// <summary>
		/// These are the operators that CheckNullTest treats as conflicting with x IS E(), and for
		/// which IsSafeOperand requires a non-E() value.
		/// </summary>
		private bool RejectsNull(ComparisonOp op)
		{
			switch (op)
			{
			case ComparisonOp.EQ:
			case ComparisonOp.LE:
			case ComparisonOp.LT:
			case ComparisonOp.GE:
			case ComparisonOp.GT:
			case ComparisonOp.NE:
			case ComparisonOp.LIKE:
			case ComparisonOp.IN:
			case ComparisonOp.NOT_IN:
			case ComparisonOp.NOT_LIKE:
				return true;
			case ComparisonOp.IS_NOT:
			case ComparisonOp.FALSE:
			case ComparisonOp.TRUE:
			default:
				return false;
			}
		}

		/// <summary>
		/// With two lists, IN against IN conflicts when no value is shared. IN against another list
		/// operator conflicts when the other list holds every IN value, as in x IN (1, 2) and x NOT
		/// IN (1, 2, 3). A list against a single value casts that value to RowMatch and checks it
		/// item by item.
		/// </summary>
		private bool CompareWithArray(ComparisonOp arrayOp, ArrayExpression array, ComparisonOp otherOp, SchemaNode other)
		{
			if (other is ArrayExpression)
			{
				if (arrayOp == ComparisonOp.IN)
				{
					if (otherOp == ComparisonOp.IN)
						return AllValuesDiffer(array, (ArrayExpression)other);
					return ContainsAll((ArrayExpression)other, array);
				}
				// This is the mirror of the case above; a pair of lists where neither operator is
				// IN falls through to false.
				if (otherOp == ComparisonOp.IN)
					return ContainsAll(array, (ArrayExpression)other);
			}
			else
			{
				// For IN, every item, read as x = item, must conflict with the other comparison.
				// For NOT_IN, one item that conflicts when read as x <> item is enough.
				if (arrayOp == ComparisonOp.IN)
					return CompareArrayWithValue(true, array, ComparisonOp.EQ, (RowMatch)other, otherOp);
				else
					return CompareArrayWithValue(false, array, ComparisonOp.NE, (RowMatch)other, otherOp);
			}
			return false;
		}

		private LiteralValue[] GetValues(ArrayExpression array)
		{
			SchemaNode[] items = array.GetItems();
			LiteralValue[] values = new LiteralValue[items.Length];
			for (int i = 0; i < items.Length; i++)
				values[i] = items[i].GetSqlValue();
			return values;
		}

		/// <summary>
		/// Any equal or UNKNOWN pair means the lists may overlap, so the result is false; if either
		/// list is empty the result is true.
		/// </summary>
		private bool AllValuesDiffer(ArrayExpression first, ArrayExpression second)
		{
			LiteralValue[] firstValues = GetValues(first);
			LiteralValue[] secondValues = GetValues(second);
			foreach (LiteralValue firstValue in firstValues)
				foreach (LiteralValue secondValue in secondValues)
				{
					ComparisonResult result = CompareValues(firstValue, secondValue, -99);
					if (result == ComparisonResult.EQ || result == ComparisonResult.UNKNOWN)
						return false;
				}

			return true;
		}

		/// <summary>
		/// Every item value must equal some container value; an empty items list gives true.
		/// </summary>
		private bool ContainsAll(ArrayExpression container, ArrayExpression items)
		{
			LiteralValue[] containerValues = GetValues(container);
			LiteralValue[] itemValues = GetValues(items);
			foreach (LiteralValue itemValue in itemValues)
			{
				bool flag = false;
				foreach (LiteralValue containerValue in containerValues)
				{
					ComparisonResult result = CompareValues(containerValue, itemValue, -99);
					if (result == ComparisonResult.EQ)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Example: x IN (1, 2) and x &gt; 5 compares 1 and 2 with 5 as LT, and EQ against GT with
		/// LT is a conflict for both items, so the result is true. An UNKNOWN item fails the
		/// all-items mode but is skipped in the any-item mode; an empty list returns requireAll.
		/// </summary>
		private bool CompareArrayWithValue(bool requireAll, ArrayExpression array, ComparisonOp itemOp, RowMatch literal, ComparisonOp otherOp)
		{
			LiteralValue[] values = GetValues(array);
			LiteralValue literalValue = literal.GetSqlValue();
			foreach (LiteralValue value in values)
			{
				ComparisonResult result = CompareValues(value, literalValue, -99);
				if (result == ComparisonResult.UNKNOWN)
				{
					if (requireAll)
						return false;
				}
				else if (requireAll)
				{
					if (!IsContradiction(itemOp, otherOp, result))
						return false;
				}
				else if (IsContradiction(itemOp, otherOp, result))
					return true;
			}

			return requireAll;
		}

		/// <summary>
		/// The table in IsOrderedContradiction lists each operator pair in one order only. If the
		/// first lookup misses, the operators are swapped and LT/GT in the result are mirrored.
		/// Example: x &gt; 10 and x &lt; 5 gives GT; (GT, LT) is not listed, but (LT, GT) with LT
		/// is, so the pair conflicts.
		/// </summary>
		private bool IsContradiction(ComparisonOp firstOp, ComparisonOp secondOp, ComparisonResult result)
		{
			if (IsOrderedContradiction(firstOp, secondOp, result))
				return true;
			if (result == ComparisonResult.LT)
				result = ComparisonResult.GT;
			else if (result == ComparisonResult.GT)
				result = ComparisonResult.LT;
			return IsOrderedContradiction(secondOp, firstOp, result);
		}

		/// <summary>
		/// result compares the first operand's value with the second's. For example, x = a against
		/// x &lt; b conflicts when a &gt;= b, that is, when result is GT or EQ.
		/// </summary>
		private bool IsOrderedContradiction(ComparisonOp firstOp, ComparisonOp secondOp, ComparisonResult result)
		{
			switch (firstOp)
			{
			case ComparisonOp.EQ:
			case ComparisonOp.IS:
			case ComparisonOp.IS_NOT_DISTINCT_FROM:
				switch (secondOp)
				{
				case ComparisonOp.EQ:
				case ComparisonOp.IS:
				case ComparisonOp.IS_NOT_DISTINCT_FROM:
					return result != ComparisonResult.EQ;
				case ComparisonOp.NE:
				case ComparisonOp.IS_NOT:
				case ComparisonOp.IS_DISTINCT_FROM:
					return result == ComparisonResult.EQ;
				case ComparisonOp.LT:
					return result == ComparisonResult.GT || result == ComparisonResult.EQ;
				case ComparisonOp.LE:
					return result == ComparisonResult.GT;
				case ComparisonOp.GT:
					return result == ComparisonResult.LT || result == ComparisonResult.EQ;
				case ComparisonOp.GE:
					return result == ComparisonResult.LT;
				}

				break;
			case ComparisonOp.LT:
				switch (secondOp)
				{
				case ComparisonOp.GE:
				case ComparisonOp.GT:
					return result == ComparisonResult.LT || result == ComparisonResult.EQ;
				}
				break;
			case ComparisonOp.LE:
				switch (secondOp)
				{
				case ComparisonOp.GT:
					return result == ComparisonResult.LT || result == ComparisonResult.EQ;
				case ComparisonOp.GE:
					return result == ComparisonResult.LT;
				}
				break;
			}

			return false;
		}
	}
}
