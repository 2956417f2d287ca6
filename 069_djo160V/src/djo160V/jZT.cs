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
				// The exception built here is not thrown, so an empty target still parses.
				jsA.d("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}
	}
}
