/*
 * Pushes negations inward through a condition tree as the JI step of chX. Normalize rebuilds
 * AND/OR nodes over normalized operands and passes the operand of each EIy to Negate. Negate
 * applies De Morgan's laws to AND/OR, cancels double negation and flips comparison operators. An
 * EIy is left only around nodes it cannot invert.
 */
using System;
namespace eg220n
{
	internal sealed class EmK : chX
	{
		protected override EIq JI(EIq condition)
		{
			EIq result = EmK.Normalize(condition);
			return result;
		}
		private static EIq Normalize(EIq condition)
		{
			EIq result = condition;
			if (condition is EIl)
			{
				EIl logical = (EIl)condition;
				EID left = logical.N();
				EID right = logical.Y();
				if (left is EIq)
				{
					left = EmK.Normalize((EIq)left);
				}
				if (right is EIq)
				{
					right = EmK.Normalize((EIq)right);
				}
				// A new EIl is built even when neither operand changed.
				result = new EIl(left, logical.c(), right);
			}
			else if (condition is EIy)
			{
				EID operand = ((EIy)condition).V();
				if (operand is EIq)
				{
					result = EmK.Negate((EIq)operand);
				}
			}
			return result;
		}
		private static EIq Negate(EIq condition)
		{
			EIq result = condition;
			if (condition is EIV)
			{
				result = new EIy(condition);
			}
			else if (condition is EIm)
			{
				result = new EIy(condition);
			}
			else if (condition is EIl)
			{
				EIl logical = (EIl)condition;
				EID left = logical.N();
				EID right = logical.Y();
				Eou negatedOperator;
				if (logical.c() == Eou.And)
				{
					negatedOperator = Eou.Or;
				}
				else
				{
					negatedOperator = Eou.And;
				}
				// For example, NOT (a > 1 AND b LIKE 'x') becomes NOT a > 1 OR NOT b LIKE 'x', and
				// normalizing that yields a <= 1 OR b NOT LIKE 'x'.
				result = EmK.Normalize(new EIl(new EIy(left), negatedOperator, new EIy(right)));
			}
			else if (condition is EIy)
			{
				// NOT NOT x becomes the normalized x.
				result = EmK.Normalize((EIq)((EIy)condition).V());
			}
			else if (condition is EIu)
			{
				EIu comparison = (EIu)condition;
				switch (comparison.j())
				{
				case Enc.Equal:
					result = new EIu(comparison.e(), Enc.NotEqual, comparison.s());
					break;
				case Enc.GreaterThan:
					result = new EIu(comparison.e(), Enc.LessThanOrEqual, comparison.s());
					break;
				case Enc.GreaterThanOrEqual:
					result = new EIu(comparison.e(), Enc.LessThan, comparison.s());
					break;
				case Enc.LessThan:
					result = new EIu(comparison.e(), Enc.GreaterThanOrEqual, comparison.s());
					break;
				case Enc.LessThanOrEqual:
					result = new EIu(comparison.e(), Enc.GreaterThan, comparison.s());
					break;
				case Enc.NotEqual:
					result = new EIu(comparison.e(), Enc.Equal, comparison.s());
					break;
				case Enc.Like:
					result = new EIu(comparison.e(), Enc.NotLike, comparison.s());
					break;
				case Enc.NotLike:
					result = new EIu(comparison.e(), Enc.Like, comparison.s());
					break;
				case Enc.In:
				// IN and BETWEEN have no negated operator here, so they stay wrapped in an EIy.
				case Enc.Between:
					result = new EIy(comparison);
					break;
				case Enc.IsNull:
					result = new EIu(comparison.e(), Enc.IsNotNull, comparison.s());
					break;
				case Enc.IsNotNull:
					result = new EIu(comparison.e(), Enc.IsNull, comparison.s());
					break;
				// For Enc.Not, the operand order is kept and the comparison's own g() operator is
				// used.
				case Enc.Not:
					result = new EIu(comparison.e(), comparison.g(), comparison.s());
					break;
				default:
					result = new EIy(comparison);
					break;
				}
			}
			return result;
		}
	}
}
