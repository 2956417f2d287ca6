/*
 * Builds a drop command naming the collection l.v() and returns the bytes from writer.p(); it
 * takes no rows or filter.
 */
using System.Data.Common;

namespace dgp200P
{
    internal sealed class uSh : uua
	{
		protected internal uSh(IE context, uNQ command) : base(context, command, new YaP())
		{
		}
		protected internal override byte[] AV()
		{
			uuh writer = new uuh(null);
			writer.M();
			writer.D("drop", 2);
			writer.H(this.l.v());
			writer.a();
			writer.x();
			byte[] result = writer.p();
			return result;
		}
	}
}
