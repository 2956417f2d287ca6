/*
 * Combines two expressions with AND or OR and evaluates them with short-circuit rules, so the
 * whole condition can be decided when only one side is known. IsResolved decides whether a result
 * is available. Evaluate builds that result from IsTrue and IsFalse, which treat only Boolean
 * values as true or false. Prepare and Clone recurse into operands that are themselves conditions.
 */
using System;

namespace QueryEngine
{
	internal sealed class LogicalCondition : Condition
	{

		private readonly LogicalOperator op;
		private readonly SqlExpression left;
		private readonly SqlExpression right;

		public LogicalCondition(SqlExpression left, LogicalOperator op, SqlExpression right)
		{
			this.left = left;
			this.op = op;
			this.right = right;
		}

		/// <summary>
		/// Resolved when both sides are resolved, or when one resolved side decides the result
		/// alone: FALSE under AND, or TRUE under OR. For example, x AND FALSE resolves even if x
		/// does not. A missing side never resolves.
		/// </summary>
		public override bool IsResolved()
		{
			bool resolved;
			bool flag = left != null && right != null;
			if (flag)
			{
				flag = !right.IsResolved() || !left.IsResolved();
				if (!flag)
				{
					resolved = true;
					return resolved;
				}
				flag = !right.IsResolved();
				if (!flag)
				{
					flag = !(LogicalOperator.And == GetOperator());
					if (!flag)
					{
						resolved = LogicalCondition.IsFalse(right);
						return resolved;
					}
					flag = !(LogicalOperator.Or == GetOperator());
					if (!flag)
					{
						resolved = LogicalCondition.IsTrue(right);
						return resolved;
					}
				}
				else
				{
					flag = !left.IsResolved();
					if (!flag)
					{
						flag = !(LogicalOperator.And == GetOperator());
						if (!flag)
						{
							resolved = LogicalCondition.IsFalse(left);
							return resolved;
						}
						flag = !(LogicalOperator.Or == GetOperator());
						if (!flag)
						{
							resolved = LogicalCondition.IsTrue(left);
							return resolved;
						}
					}
				}
			}
			resolved = false;
			return resolved;
		}

		public override DataValue Evaluate()
		{
			bool flag = !IsResolved();
			if (!flag)
			{
				DataValue trueValue = new DataValue(ParameterDirection2.Boolean, "TRUE");
				DataValue falseValue = new DataValue(ParameterDirection2.Boolean, "FALSE");
				flag = !(op == LogicalOperator.And);
				if (!flag)
				{
					// Any resolved side that is FALSE makes the AND false; both sides resolved and
					// TRUE make it true.
					flag = (!left.IsResolved() || !LogicalCondition.IsFalse(left)) && (!right.IsResolved() || !LogicalCondition.IsFalse(right));
					if (!flag)
					{
						return falseValue;
					}
					flag = (!left.IsResolved() || !LogicalCondition.IsTrue(left) || (!right.IsResolved() || !LogicalCondition.IsTrue(right)));
					if (!flag)
					{
						return trueValue;
					}
				}
				else
				{
					flag = !(op == LogicalOperator.Or);
					if (!flag)
					{
						// OR is TRUE when any resolved side is TRUE, and FALSE otherwise.
						flag = ((!left.IsResolved() || !LogicalCondition.IsTrue(left)) && (!right.IsResolved() || !LogicalCondition.IsTrue(right)));
						if (!flag)
						{
							return trueValue;
						}
						return falseValue;
					}
					// An operator other than AND or OR evaluates to FALSE.
					return falseValue;
				}
			}
			// Reached when the condition is unresolved, or for an AND whose resolved sides are
			// neither true nor false, such as two non-Boolean values.
			return DataValue.GetNullValue();
		}

		/// <summary>
		/// Reports false, unlike NotCondition and ComparisonCondition.
		/// </summary>
		public override bool IsBoolean()
		{
			bool isBoolean = false;
			return isBoolean;
		}

		public override void Prepare()
		{
			bool flag = left is Condition;
			if (flag)
			{
				((Condition)left).Prepare();
			}
			flag = right is Condition;
			if (flag)
			{
				((Condition)right).Prepare();
			}
		}

		public SqlExpression Left()
		{
			SqlExpression value = left;
			return value;
		}

		public SqlExpression Right()
		{
			SqlExpression value = right;
			return value;
		}

		public LogicalOperator GetOperator()
		{
			LogicalOperator value = op;
			return value;
		}

		public override void Accept(IVisitor visitor)
		{
			visitor.OnProcedureVisit(this);
		}

		/// <summary>
		/// Operands that are conditions are cloned; any other operand is shared with the copy.
		/// </summary>
		public override object Clone()
		{
			SqlExpression leftCopy = Left();
			SqlExpression rightCopy = Right();
			bool flag = leftCopy is Condition;
			if (flag)
			{
				leftCopy = (SqlExpression)((Condition)leftCopy).Clone();
			}
			flag = rightCopy is Condition;
			if (flag)
			{
				rightCopy = (SqlExpression)((Condition)rightCopy).Clone();
			}
			object result = new LogicalCondition(leftCopy, GetOperator(), rightCopy);
			return result;
		}

		/// <summary>
		/// True only when the value is Boolean and GetBool(true) returns false; non-Boolean values,
		/// null and any exception all give false.
		/// </summary>
		private static bool IsFalse(SqlExpression expression)
		{
			bool isFalse = false;
			DataValue value;
			bool result;
			try
			{
				value = expression.Evaluate();
				bool flag = value != null;
				if (flag)
				{
					flag = !(ParameterDirection2.Boolean == value.GetDataType());
					if (!flag)
					{
						isFalse = !value.GetBool(true);
					}
				}
			}
			catch (Exception)
			{
			}
			result = isFalse;
			return result;
		}

		/// <summary>
		/// Mirrors IsFalse: true only for a Boolean value whose GetBool(false) is true. Failures
		/// give false, so a side can be neither true nor false.
		/// </summary>
		private static bool IsTrue(SqlExpression expression)
		{
			bool isTrue = false;
			bool result;
			try
			{
				DataValue value = expression.Evaluate();
				bool flag = value != null;
				if (flag)
				{
					flag = !(ParameterDirection2.Boolean == value.GetDataType());
					if (!flag)
					{
						isTrue = value.GetBool(false);
					}
				}
			}
			catch (Exception)
			{
			}
			result = isTrue;
			return result;
		}
	}
}
