/*
 * Represents a two-operand logical node joined by a Connective, and folds it to a boolean constant
 * when its operands allow. IsIdentifier decides whether the node can be folded. GetToken then
 * produces TRUE, FALSE or the null token, using the private IsTrue and IsFalse probes, which read
 * an operand's token. Normalize, Accept and GetValue each recurse into the operands, and GetValue
 * rebuilds a fresh node from copied operands.
 */
using System;
namespace QueryEngine
{
	internal sealed class BinaryExpression : Expression
	{
		private readonly Connective op;
		private readonly ExpressionBase left;
		private readonly ExpressionBase right;
		public BinaryExpression(ExpressionBase left, Connective op, ExpressionBase right)
		{
			this.left = left;
			this.op = op;
			this.right = right;
		}
		public override bool IsIdentifier()
		{
			bool result = false;
			// A missing operand means the node is never foldable.
			bool condition = this.left == null || this.right == null;
			if (!condition)
			{
				// If both operands are foldable, the whole node is foldable whatever the
				// connective. Otherwise one foldable side is enough only when it short-circuits:
				// FALSE under And, or TRUE under Or. Example: x And FALSE is foldable, but x And
				// TRUE is not.
				condition = this.right.IsIdentifier() && this.left.IsIdentifier();
				if (condition)
				{
					result = true;
				}
				else if (this.right.IsIdentifier())
				{
					if (Connective.And == this.GetOperator())
					{
						result = IsFalse(this.right);
					}
					else if (Connective.Or == this.GetOperator())
					{
						result = IsTrue(this.right);
					}
				}
				else if (this.left.IsIdentifier())
				{
					if (Connective.And == this.GetOperator())
					{
						result = IsFalse(this.left);
					}
					else if (Connective.Or == this.GetOperator())
					{
						result = IsTrue(this.left);
					}
				}
			}
			return result;
		}
		public override ColumnMeta GetToken()
		{
			ColumnMeta trueValue;
			ColumnMeta falseValue;
			ColumnMeta nullValue;
			// Nodes that are not foldable fall through to the null token at the end.
			bool condition = this.IsIdentifier();
			ColumnMeta result;
			if (condition)
			{
				trueValue = new ColumnMeta(ValueKind2.Boolean, "TRUE");
				falseValue = new ColumnMeta(ValueKind2.Boolean, "FALSE");
				condition = (this.op == Connective.And);
				if (condition)
				{
					// Under And, any foldable FALSE side wins, and two foldable TRUE sides give
					// TRUE. Any other case, such as a foldable non-boolean operand, drops out to
					// the null token.
					condition = ((this.left.IsIdentifier() && IsFalse(this.left)) || (this.right.IsIdentifier() && IsFalse(this.right)));
					if (condition)
					{
						result = falseValue;
						return result;
					}
					condition = (this.left.IsIdentifier() && IsTrue(this.left) && this.right.IsIdentifier() && IsTrue(this.right));
					if (condition)
					{
						result = trueValue;
						return result;
					}
				}
				else
				{
					condition = (this.op == Connective.Or);
					if (condition)
					{
						// Under Or, any foldable TRUE side gives TRUE and every other foldable
						// case gives FALSE, so FALSE Or FALSE yields FALSE.
						condition = ((this.left.IsIdentifier() && IsTrue(this.left)) || (this.right.IsIdentifier() && IsTrue(this.right)));
						if (condition)
						{
							result = trueValue;
							return result;
						}
						result = falseValue;
						return result;
					}
					else
					{
						// Connectives other than And and Or fold to FALSE.
						result = falseValue;
						return result;
					}
				}
			}
			nullValue = ColumnMeta.GetNull();
			result = nullValue;
			return result;
		}
		public override bool IsNullable()
		{
			bool result = false;
			return result;
		}
		public override void Normalize()
		{
			// Only Expression operands can be normalized; other ExpressionBase operands are left
			// as they are.
			bool condition = this.left is Expression;
			if (condition)
			{
				((Expression)this.left).Normalize();
			}
			condition = (this.right is Expression);
			if (condition)
			{
				((Expression)this.right).Normalize();
			}
		}
		public ExpressionBase GetLeft()
		{
			ExpressionBase result = this.left;
			return result;
		}
		public ExpressionBase GetRight()
		{
			ExpressionBase result = this.right;
			return result;
		}
		public Connective GetOperator()
		{
			Connective result = this.op;
			return result;
		}
		public override void Accept(IVisitor visitor)
		{
			ExpressionBase leftOperand = this.GetLeft();
			ExpressionBase rightOperand = this.GetRight();
			// BinaryExpression is tested before Expression because it is itself an Expression.
			// Nested binaries are walked recursively, other Expression operands go to VisitFault,
			// and non-Expression operands are not visited.
			bool condition = leftOperand is BinaryExpression;
			if (condition)
			{
				((BinaryExpression)leftOperand).Accept(visitor);
			}
			else
			{
				condition = leftOperand is Expression;
				if (condition)
				{
					visitor.VisitFault((Expression)leftOperand);
				}
			}
			condition = rightOperand is BinaryExpression;
			if (condition)
			{
				((BinaryExpression)rightOperand).Accept(visitor);
			}
			else
			{
				condition = rightOperand is Expression;
				if (condition)
				{
					visitor.VisitFault((Expression)rightOperand);
				}
			}
		}
		public override object GetValue()
		{
			ExpressionBase leftOperand = this.GetLeft();
			ExpressionBase rightOperand = this.GetRight();
			// Expression operands are replaced by their own copies, cast back to ExpressionBase,
			// while other operands are shared with the new node.
			bool condition = leftOperand is Expression;
			if (condition)
			{
				leftOperand = (ExpressionBase)((Expression)leftOperand).GetValue();
			}
			condition = rightOperand is Expression;
			if (condition)
			{
				rightOperand = (ExpressionBase)((Expression)rightOperand).GetValue();
			}
			object result = new BinaryExpression(leftOperand, this.GetOperator(), rightOperand);
			return result;
		}
		private static bool IsFalse(ExpressionBase operand)
		{
			bool isFalse = false;
			bool result;
			// Any exception from GetToken or ToBool is swallowed and gives false, as does a
			// missing or non-boolean token.
			try
			{
				ColumnMeta value = operand.GetToken();
				bool condition = value != null;
				if (condition)
				{
					condition = (ValueKind2.Boolean == value.GetKind());
					if (condition)
					{
						isFalse = !value.ToBool(true);
					}
				}
			}
			catch (System.Exception)
			{
			}
			result = isFalse;
			return result;
		}
		private static bool IsTrue(ExpressionBase operand)
		{
			bool isTrue = false;
			bool result;
			try
			{
				ColumnMeta value = operand.GetToken();
				bool condition = value != null;
				if (condition)
				{
					condition = (ValueKind2.Boolean == value.GetKind());
					if (condition)
					{
						isTrue = value.ToBool(false);
					}
				}
			}
			catch (System.Exception)
			{
			}
			result = isTrue;
			return result;
		}
	}
}
