/*
 * Base for function rewriters: nb matches an RwX whose G() name equals m through Sc.Cf, and nS
 * returns the node unchanged unless overridden.
 */
using ruo220N;

namespace ruo220N
{
	internal abstract class SqlFunctionHandler : RcQ
	{
		protected internal string m;

		public virtual RYH nS(RYM expression)
		{
			return expression;
		}

		public virtual bool nb(RYM expression)
		{
			bool result;
			bool flag = expression is RwX;
			if (flag)
			{
				result = Sc.Cf(expression.G(), this.m);
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
