/*
 * Builds an $eval command whose only value is the script text from the first literal of cxo.t(),
 * and returns the bytes from writer.p().
 */
using System.Data.Common;

namespace dgp200P
{
    internal sealed class uST : uua
	{
		protected internal uST(IE context, uNQ command) : base(context, command, new YaP())
		{
		}
		protected internal override byte[] AV()
		{
			uuh writer = new uuh(null);
			writer.M();
			writer.D("$eval", 13);
			lEN script = this.cxo.t().u(0);
			writer.H(script.Yh().u(""));
			writer.a();
			writer.x();
			byte[] result = writer.p();
			return result;
		}
	}
}
