/*
 * Packet holding a one-byte code and a text reason. Setters call F() only when the value really
 * changes. nEC reads the code and then reads all remaining bytes as the reason, the reverse of how
 * naK writes them.
 */
namespace rys250J
{
	internal sealed class Xri : XBk
	{
		private int code;
		private hXc reason = new hXc();
		public Xri()
		{
			this.c(29, false);
			this.code = 0;
		}
		public int e()
		{
			this.l();
			int result = this.code;
			return result;
		}
		public void T(int value)
		{
			// Setting the same code again leaves the state alone and skips F().
			bool unchanged = this.code == value;
			if (!unchanged)
			{
				this.code = value;
				this.F();
			}
		}
		public string V()
		{
			this.l();
			string result = this.reason.V();
			return result;
		}
		public void s(string value)
		{
			// When reason.z reports a match with the new text, nothing is stored and F() is not
			// called.
			bool unchanged = this.reason.z(value);
			if (!unchanged)
			{
				this.reason.c(value);
				this.F();
			}
		}
		protected internal override void naK(hXc output)
		{
			XBk.k(output, this.code, 1);
			XBk.O(output, this.reason.V());
		}
		protected internal override void nEC()
		{
			this.code = this.s(1);
			this.reason.c();
			// -1 lets the reason take every byte after the code.
			this.F(this.reason, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.U.G("\r\n\t\t\tCode: ");
			this.U.i(this.e());
			this.U.G("\r\n\t\t\tReason: ");
			this.U.G(this.V());
			string result = this.U.V();
			return result;
		}
	}
}
