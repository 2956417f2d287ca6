using System.Resources;

namespace QueryRewriting
{
	internal sealed class RowCountVariable : FunctionBase
	{
		public RowCountVariable() : base("SYSTEM_VARIABLE", 11, 1, 1)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			if (args != null && args.Length > 0)
			{
				ISqlDialect dialect = null;
				if (context != null)
				{
					ConfigSource config = (ConfigSource)context.gJ();
					if (config != null)
					{
						dialect = config.UI();
					}
				}
				// The first argument must be a string, or this cast throws.
				string text = (string)args[0];
				if (StringSlice.F(text, "@@ROWCOUNT"))
				{
					int num = (dialect != null) ? dialect.E() : -1;
					return (num > -1) ? ((object)num) : null;
				}
			}
			return null;
		}
	}
}
