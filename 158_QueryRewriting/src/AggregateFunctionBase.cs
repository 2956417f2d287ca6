/*
 * Single-argument aggregate functions are based on this class. The argument range is fixed at
 * exactly one, null propagation and type inference are reported as on, and a distinct flag is
 * kept. BindArguments infers a result type code from the lone argument, but only when the subclass
 * passed -99 as its type.
 */
using System.Resources;

namespace QueryRewriting
{
	internal abstract class AggregateFunctionBase : ScalarFunctionBase
	{
		public abstract override object Invoke(EvaluationContext context, object[] args);

		public AggregateFunctionBase(string name, int resultType, bool distinct) : base(name, resultType, 1, 1)
		{
			this.distinct = distinct;
		}

		public override bool IsNullPropagating()
		{
			return true;
		}

		public override ExpressionNode BindArguments(ExpressionNode[] args)
		{
			int num = this.GetArgumentCount(args);
			// -99 marks a type still to be inferred. Subclasses built with a fixed code, such as
			// 11 or 16, skip this block and keep that code.
			if (num == -99 && this.RequiresTypeInference())
			{
				if (args.Length != 1)
				{
					throw FunctionErrors.CreateError("Function '{0}': Wrong list of parameters in the aggregate function.", new object[]
					{
						this.GetName()
					});
				}
				// An argument that is neither a literal nor a column leaves num at -99, and the
				// name rules below then act on that value.
				if (args[0].lm() != null)
				{
					LiteralValue literal = args[0].lm();
					num = literal.Y();
				}
				else if (args[0].lS() != null)
				{
					ColumnDescriptor column = args[0].lS();
					num = column.GetColumnSize();
				}
				// SUM widens its argument type: 14 becomes 11, and 10 or 11 become 12. Every other
				// code passes through unchanged.
				if (StringUtil.nk("SUM", this.GetName()))
				{
					switch (num)
					{
					case 14:
						num = 11;
						break;
					case 10:
					case 11:
						num = 12;
						break;
					}
				}
				else if (StringUtil.nk("AVG", this.GetName()) || StringUtil.nk("MEDIAN", this.GetName()))
				{
					// AVG and MEDIAN keep 5, 6, 7 and 17 and turn every other code into 8. For
					// example, 11 becomes 8.
					switch (num)
					{
					case 5:
					case 6:
					case 7:
					case 17:
						break;
					default:
						num = 8;
						break;
					}
				}
				else if (StringUtil.nk("COUNT", this.GetName()))
				{
					num = 11;
				}
			}
			return new FunctionExpression(new ErrorInfo(-1, "", "", "", "", this.GetName(), this.GetName(), num, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool RequiresTypeInference()
		{
			return true;
		}

		public override bool IsDistinct()
		{
			return this.distinct;
		}

		private bool distinct;
	}
}
