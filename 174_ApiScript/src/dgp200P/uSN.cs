/*
 * Builds an insert command for one document. The collection name is the text of the first literal
 * in cxo.t(). The second literal's JSON text is parsed by uYz.q and written by uhT under
 * documents, key 0. AV returns the bytes from writer.p().
 */
using System.Data.Common;

namespace dgp200P
{
    internal sealed class uSN : uua
	{
		protected internal uSN(IE context, uNQ command) : base(context, command, new YaP())
		{
		}
		protected internal override byte[] AV()
		{
			uuh writer = new uuh(null);
			writer.M();
			writer.D("insert", 2);
			lEN collection = this.cxo.t().u(0);
			writer.H(collection.Yh().u(""));
			writer.a();
			writer.D("documents", 4);
			writer.D("0", 3);
			lEN json = this.cxo.t().u(1);
			uYz document = null;
			document = uYz.q(json.Yh().u(""));
			uhT documentWriter = new uhT(writer);
			documentWriter.Am(document);
			writer.a();
			writer.a();
			writer.x();
			byte[] result = writer.p();
			return result;
		}
	}
}
