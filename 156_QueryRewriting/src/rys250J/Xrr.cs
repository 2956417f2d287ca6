/*
 * Name and value packet. It has a 4-byte flags field, two 2-byte length fields, then the encoded
 * name and the encoded value. naK encodes the texts first so it can write their lengths ahead of
 * the bytes. nEC reads the header and then takes exactly those lengths, so the two fields are
 * separated by their lengths and not by any marker. The getters call base.l() before reading.
 */
namespace rys250J
{
	internal sealed class Xrr : XBk
	{
		private int flags;
		private hXc name = new hXc();
		private hXc value = new hXc();
		public Xrr()
		{
			this.c(20, false);
			this.flags = 0;
		}
		public int T()
		{
			// base.l() is needed because this class's own l() returns the value text and would
			// hide the base member.
			base.l();
			int result = this.flags;
			return result;
		}
		public string s()
		{
			base.l();
			string result = this.name.V();
			return result;
		}
		public string l()
		{
			base.l();
			string result = this.value.V();
			return result;
		}
		protected internal override void naK(hXc output)
		{
			// Both texts are encoded into buffers first, because the header needs their byte
			// lengths before the data is written.
			hXc nameBuffer = new hXc();
			hXc valueBuffer = new hXc();
			XBk.O(nameBuffer, this.name.V());
			XBk.O(valueBuffer, this.value.V());
			XBk.k(output, this.flags, 4);
			// The lengths are byte counts of the encoded text. A name that encodes to 5 bytes
			// writes 5 here.
			XBk.k(output, nameBuffer.q(), 2);
			XBk.k(output, valueBuffer.q(), 2);
			output.k(nameBuffer.s(), nameBuffer.q());
			output.k(valueBuffer.s(), valueBuffer.q());
		}
		protected internal override void nEC()
		{
			this.flags = this.s(4);
			// Both lengths are read before either text, since naK puts the whole header first.
			int nameLength = this.s(2);
			int valueLength = this.s(2);
			this.name.c();
			this.F(this.name, nameLength);
			this.value.c();
			this.F(this.value, valueLength);
		}
		public override string ToString()
		{
			base.ToString();
			this.U.G("\r\n\t\t\tFlags: ");
			this.U.i(this.T());
			this.U.G("\r\n\t\t\tName: ");
			this.U.G(this.s());
			this.U.G("\r\n\t\t\tValue: ");
			this.U.G(this.l());
			string result = this.U.V();
			return result;
		}
	}
}
