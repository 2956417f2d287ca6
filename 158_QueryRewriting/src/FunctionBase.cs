/*
 * This base class for functions keeps a name, a result type code and argument bounds. Subclasses
 * supply Invoke, and the virtual hooks default to non-distinct, deterministic and no type
 * inference. BindArguments produces a FunctionExpression that carries the function's name and type
 * code. That type is inferred from a single argument only when the code is -99 and a subclass
 * turns inference on.
 */
using System.Resources;

namespace QueryRewriting
{
	internal abstract class FunctionBase : ConnectionFunction
	{
		public abstract object Invoke(EvaluationContext context, object[] args);

		public FunctionBase(string name, int resultType, int minArgs, int maxArgs)
		{
			this.name = name;
			this.resultType = resultType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}

		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// The method ignores args and returns the result type code given to the constructor.
		/// </summary>
		public int GetArgumentCount(object[] args)
		{
			return this.resultType;
		}

		public int GetMaxArgs()
		{
			return this.maxArgs;
		}

		public int GetMinArgs()
		{
			return this.minArgs;
		}

		public virtual bool IsDistinct()
		{
			return false;
		}

		/// <summary>
		/// With this default of false, BindArguments never infers a type, and a -99 code reaches
		/// the FunctionExpression unchanged.
		/// </summary>
		public virtual bool RequiresTypeInference()
		{
			return false;
		}

		public virtual ExpressionNode BindArguments(ExpressionNode[] args)
		{
			int num = this.GetArgumentCount(args);
			if (num == -99 && this.RequiresTypeInference())
			{
				// Inference needs exactly one argument; any other count throws, even in
				// non-aggregate subclasses.
				if (args.Length != 1)
				{
					throw FunctionErrors.CreateError("Function '{0}': Wrong list of parameters in the aggregate function.", new object[]
					{
						this.GetName()
					});
				}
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
				// The same name rules as in the aggregate base apply here. SUM maps 14 to 11 and
				// 10 or 11 to 12. AVG and MEDIAN send every code outside 5, 6, 7 and 17 to 8.
				// COUNT is forced to 11.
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
			// The error position is -1, and the name fills both name slots of ErrorInfo.
			return new FunctionExpression(new ErrorInfo(-1, "", "", "", "", this.GetName(), this.GetName(), num, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public virtual bool IsDeterministic()
		{
			return true;
		}

		private readonly string name;

		private readonly int resultType;

		private readonly int minArgs;

		private readonly int maxArgs;
	}
}
