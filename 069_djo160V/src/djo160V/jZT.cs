using System;

namespace djo160V
{
	/// <summary>
	/// DESCRIBE statement. The target is read as a required name.
	/// </summary>
	internal sealed class jZT : UT
	{
		public jZT(sV parser)
		{
			this.bbs = jZA.V(parser, true);
			if (this.bbs == null || this.bbs.Equals(""))
			{
				// An empty target is rejected with a syntax error.
				throw jsA.d("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}
	}
}
