/*
 * Type 5 subpacket holding two one-byte values, level and amount. KMw writes them in that order,
 * KCY reads them back in the same order, and ToString prints both.
 */
namespace dgp230B
{
	internal sealed class INT : Ice
	{
		private int level;
		private int amount;
		public INT()
		{
			this.q(5, false);
			this.level = 0;
			this.amount = 0;
		}
		public int L()
		{
			this.p();
			int result = this.level;
			return result;
		}
		public int v()
		{
			this.p();
			int result = this.amount;
			return result;
		}
		protected internal override void KMw(IPv buffer)
		{
			Ice.c(buffer, this.level, 1);
			Ice.c(buffer, this.amount, 1);
		}
		protected internal override void KCY()
		{
			this.level = this.S(1);
			this.amount = this.S(1);
		}
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\t\t\tLevel: ");
			this.jmo.o(this.L());
			this.jmo.U("\r\n\t\t\tAmount: ");
			this.jmo.o(this.v());
			string result = this.jmo.b();
			return result;
		}
	}
}
