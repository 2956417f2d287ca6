/*
 * Type 29 subpacket holding a one-byte code followed by text. KMw writes the code and then the
 * text through Ice.p, and KCY reads them back in that order. INH.ai and INH.aw read this
 * subpacket.
 */
namespace dgp230B
{
	internal sealed class INN : Ice
	{
		private int code;
		private IPv reason = new IPv();
		public INN()
		{
			this.q(29, false);
			this.code = 0;
		}
		public int k()
		{
			this.p();
			int result = this.code;
			return result;
		}
		public string c()
		{
			this.p();
			string result = this.reason.b();
			return result;
		}
		protected internal override void KMw(IPv buffer)
		{
			Ice.c(buffer, this.code, 1);
			Ice.p(buffer, this.reason.b());
		}
		protected internal override void KCY()
		{
			this.code = this.S(1);
			this.reason.m();
			this.U(this.reason, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\t\t\tCode: ");
			this.jmo.o(this.k());
			this.jmo.U("\r\n\t\t\tReason: ");
			this.jmo.U(this.c());
			string result = this.jmo.b();
			return result;
		}
	}
}
