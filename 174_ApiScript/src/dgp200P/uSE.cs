/*
 * Builds a $text clause from up to four arguments held in X, in a fixed order: $search, $language,
 * $caseSensitive and $diacriticSensitive. Each key is written only when X.G() exceeds that key's
 * index (0 to 3), and each takes the text of X.u at that index. The last writer.a() pairs with the
 * opening $text call.
 */
using System.Data.Common;

namespace dgp200P
{
	internal sealed class uSE : uSI
	{
		public uSE(lTh<lTI> arguments) : base(arguments)
		{
		}
		internal override void Ag(uuh writer)
		{
			writer.D("$text", 3);
			bool flag = this.X.G() > 0;
			if (flag)
			{
				writer.D("$search", 2);
				writer.H(this.X.u(0).Yh().u(""));
				writer.a();
			}
			flag = (this.X.G() > 1);
			if (flag)
			{
				writer.D("$language", 2);
				writer.H(this.X.u(1).Yh().u(""));
				writer.a();
			}
			flag = (this.X.G() > 2);
			if (flag)
			{
				writer.D("$caseSensitive", 8);
				writer.H(this.X.u(2).Yh().u(""));
				writer.a();
			}
			flag = (this.X.G() > 3);
			if (flag)
			{
				writer.D("$diacriticSensitive", 8);
				writer.H(this.X.u(3).Yh().u(""));
				writer.a();
			}
			writer.a();
		}
	}
}
