using System;

namespace Formatters
{
	internal class ExprFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L("EXPR", "You must set one parameter.");
			}
			string exprstr = args[0];
			Expression expr = null;
			if (this.expressionCache.ContainsKey(exprstr))
			{
				expr = this.expressionCache.K(exprstr);
			}
			else
			{
				// Only successfully built expressions are stored, so invalid text is rebuilt and
				// fails again on every call.
				try
				{
					expr = Expression.N(exprstr);
					this.expressionCache.h(exprstr, expr);
				}
				catch (Exception ex)
				{
					throw new ConfigException("EXPR", HttpUtil.pI(ex));
				}
			}
			// For args ["a + b", "1", "2"] the array has two slots, and Clock.N is given source
			// offset 1, destination offset 0 and count 2.
			string[] arguments = new string[args.Length - 1];
			Clock.N(args, 1, arguments, 0, args.Length - 1);
			string result;
			try
			{
				result = expr.I(arguments);
			}
			catch (ExpressionSyntaxException ex2)
			{
				throw new ConfigException("EXPR", HttpUtil.pI(ex2));
			}
			return result;
		}

		private KeyValueStore<string, Expression> expressionCache = new KeyValueStore<string, Expression>();
	}
}
