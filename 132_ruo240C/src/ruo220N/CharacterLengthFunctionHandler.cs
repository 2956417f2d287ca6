using ruo220N;

namespace ruo220N
{
	internal sealed class CharacterLengthFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "CHARACTER_LENGTH";

		public CharacterLengthFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 1;
			RYH result;
			if (flag)
			{
				result = new RwX("DATALENGTH", expression.h(), args);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
