/*
 * Holds the subpacket with type code 20, which carries a flags integer, a name string and a value
 * string. MfP writes the flags with width 4, then the byte lengths of the two encoded strings with
 * width 2 each, then both string bodies. MUU reads the same fields in the same order, so the two
 * methods must change together. Each getter calls j before it returns its field.
 */
namespace fi240Q
{
	internal sealed class KFA : KOV
	{
		private int flags;

		private IGF notationName = new IGF();

		private IGF notationValue = new IGF();

		public KFA()
		{
			this.L(20, false);
			this.flags = 0;
		}

		public int v()
		{
			this.j();
			int result = this.flags;
			return result;
		}

		public string o()
		{
			this.j();
			string result = this.notationName.r();
			return result;
		}

		public string m()
		{
			this.j();
			string result = this.notationValue.r();
			return result;
		}

		protected internal override void MfP(IGF output)
		{
			// The strings are encoded into scratch buffers first, because both byte lengths are
			// written before either body.
			IGF nameBuffer = new IGF();
			IGF valueBuffer = new IGF();
			KOV.T(nameBuffer, this.notationName.r());
			KOV.T(valueBuffer, this.notationValue.r());
			KOV.w(output, this.flags, 4);
			KOV.w(output, nameBuffer.y(), 2);
			KOV.w(output, valueBuffer.y(), 2);
			output.s(nameBuffer.p(), nameBuffer.y());
			output.s(valueBuffer.p(), valueBuffer.y());
		}

		protected internal override void MUU()
		{
			this.flags = this.v(4);
			int nameLength = this.v(2);
			int valueLength = this.v(2);
			this.notationName.v();
			base.h(this.notationName, nameLength);
			this.notationValue.v();
			base.h(this.notationValue, valueLength);
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\t\t\tFlags: ");
			this.W.h(this.v());
			this.W.B("\r\n\t\t\tName: ");
			this.W.B(this.o());
			this.W.B("\r\n\t\t\tValue: ");
			this.W.B(this.m());
			return this.W.r();
		}
	}
}
