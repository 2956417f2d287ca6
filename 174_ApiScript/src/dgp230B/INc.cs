/*
 * Type 20 subpacket holding four bytes of flags and two strings. KMw encodes both strings through
 * Ice.p first so that it can write their byte counts as two-byte lengths ahead of the data. KCY
 * reads the flags and both lengths, then uses each length to read its string.
 */
namespace dgp230B
{
	internal sealed class INc : Ice
	{
		private int flags;
		private IPv name = new IPv();
		private IPv value = new IPv();
		public INc()
		{
			this.q(20, false);
			this.flags = 0;
		}
		public int q()
		{
			this.p();
			int result = this.flags;
			return result;
		}
		public string R()
		{
			this.p();
			string result = this.name.b();
			return result;
		}
		public string S()
		{
			this.p();
			string result = this.value.b();
			return result;
		}
		protected internal override void KMw(IPv buffer)
		{
			IPv nameData = new IPv();
			IPv valueData = new IPv();
			Ice.p(nameData, this.name.b());
			Ice.p(valueData, this.value.b());
			Ice.c(buffer, this.flags, 4);
			Ice.c(buffer, nameData.S(), 2);
			Ice.c(buffer, valueData.S(), 2);
			buffer.o(nameData.L(), nameData.S());
			buffer.o(valueData.L(), valueData.S());
		}
		protected internal override void KCY()
		{
			this.flags = this.S(4);
			int nameLength = this.S(2);
			int valueLength = this.S(2);
			this.name.m();
			this.U(this.name, nameLength);
			this.value.m();
			this.U(this.value, valueLength);
		}
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\t\t\tFlags: ");
			this.jmo.o(this.q());
			this.jmo.U("\r\n\t\t\tName: ");
			this.jmo.U(this.R());
			this.jmo.U("\r\n\t\t\tValue: ");
			this.jmo.U(this.S());
			string result = this.jmo.b();
			return result;
		}
	}
}
