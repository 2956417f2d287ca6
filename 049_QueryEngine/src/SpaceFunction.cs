/*
 * Builds a string of spaces whose length is the integer argument; a zero or negative count yields
 * an empty string.
 */
namespace QueryEngine
{
	internal class SpaceFunction : FunctionBase
	{
		public SpaceFunction() : base("SPACE", 16, 1, 1)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				return null;
			}
			int num = FunctionBase.ValueCast.lP(d[0], 0);
			string text = "";
			while (num > 0)
			{
				text += ' ';
				num--;
			}
			return text;
		}
	}
}
