/*
 * Holds the subpacket with type code 5, two one-byte values named level and amount. MfP writes
 * them and MUU reads them in that same order, and ToString prints both after the base text.
 */
namespace fi240Q
{
	internal sealed class KFR : KOV
	{
		private int level;

		private int amount;

		public KFR()
		{
			this.L(5, false);
			this.level = 0;
			this.amount = 0;
		}

		public int I()
		{
			this.j();
			int result = this.level;
			return result;
		}

		public int r()
		{
			this.j();
			int result = this.amount;
			return result;
		}

		protected internal override void MfP(IGF output)
		{
			KOV.w(output, this.level, 1);
			KOV.w(output, this.amount, 1);
		}

		protected internal override void MUU()
		{
			this.level = this.v(1);
			this.amount = this.v(1);
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\t\t\tLevel: ");
			this.W.h(this.I());
			this.W.B("\r\n\t\t\tAmount: ");
			this.W.h(this.r());
			return this.W.r();
		}
	}
}
