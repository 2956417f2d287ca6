/*
 * Holds the subpacket with type code 29, a one-byte reason code followed by reason text. MfP
 * writes the code and then the text through KOV.T. MUU reads the code and passes -1 as the text
 * length. KFQ.Iy and KFQ.IV return these values.
 */
namespace fi240Q
{
	internal sealed class KFe : KOV
	{
		private int reasonCode;

		private IGF reasonText = new IGF();

		public KFe()
		{
			this.L(29, false);
			this.reasonCode = 0;
		}

		public int n()
		{
			this.j();
			int result = this.reasonCode;
			return result;
		}

		public string B()
		{
			this.j();
			string result = this.reasonText.r();
			return result;
		}

		protected internal override void MfP(IGF output)
		{
			KOV.w(output, this.reasonCode, 1);
			KOV.T(output, this.reasonText.r());
		}

		protected internal override void MUU()
		{
			this.reasonCode = this.v(1);
			this.reasonText.v();
			base.h(this.reasonText, -1);
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\t\t\tCode: ");
			this.W.h(this.n());
			this.W.B("\r\n\t\t\tReason: ");
			this.W.B(this.B());
			return this.W.r();
		}
	}
}
