/*
 * Negates one operand. It is resolved exactly when the operand is. Prepare and Clone recurse into
 * the operand when it is a Condition; otherwise Clone shares it.
 */
using System;

namespace QueryEngine
{
	internal sealed class NotCondition : Condition
	{

		private readonly SqlExpression operand;

		public NotCondition(SqlExpression operand)
		{
			this.operand = operand;
		}

		public override bool IsBoolean()
		{
			bool isBoolean = true;
			return isBoolean;
		}

		public override void Prepare()
		{
			bool flag = operand is Condition;
			if (flag)
			{
				Condition condition = (Condition)operand;
				condition.Prepare();
			}
		}

		/// <summary>
		/// Delegates to the operand, so the operand must not be null.
		/// </summary>
		public override bool IsResolved()
		{
			bool resolved = operand.IsResolved();
			return resolved;
		}

		/// <summary>
		/// Inverts only Boolean values read with GetBool(false): TRUE becomes FALSE and FALSE
		/// becomes TRUE. An unresolved operand or a non-Boolean result gives the null DataValue.
		/// </summary>
		public override DataValue Evaluate()
		{
			DataValue result;
			bool flag = operand.IsResolved();
			if (!flag)
			{
				result = DataValue.GetNullValue();
			}
			else
			{
				DataValue value = operand.Evaluate();
				flag = ParameterDirection2.Boolean == value.GetDataType();
				if (!flag)
				{
					result = DataValue.GetNullValue();
				}
				else
				{
					flag = value.GetBool(false);
					if (flag)
					{
						result = new DataValue(ParameterDirection2.Boolean, "FALSE");
					}
					else
					{
						result = new DataValue(ParameterDirection2.Boolean, "TRUE");
					}
				}
			}
			return result;
		}

		public override void Accept(IVisitor visitor)
		{
			visitor.OnProcedureVisit(this);
		}

		public SqlExpression GetOperand()
		{
			SqlExpression value = operand;
			return value;
		}

		public override object Clone()
		{
			SqlExpression operandCopy = GetOperand();
			bool flag = operandCopy is Condition;
			if (flag)
			{
				operandCopy = (SqlExpression)((Condition)operandCopy).Clone();
			}
			object result = new NotCondition(operandCopy);
			return result;
		}
	}
}
