/*
 * Tag 20 packet carrying flags plus a name string and a value string. WriteBody encodes both
 * strings first, because their sizes are written ahead of them. ParseBody reads the fields back in
 * the same order, and each getter calls base.Parse first.
 */
namespace QueryRewriting
{
	internal sealed class NotationData : Packet
	{
		private int flags;

		private TextBuilder2 notationName = new TextBuilder2();

		private TextBuilder2 notationValue = new TextBuilder2();

		public NotationData()
		{
			Initialize(20, false);
			flags = 0;
		}

		public int GetFlags()
		{
			base.Parse();
			return flags;
		}

		/// <summary>
		/// Hides Packet.Parse and returns a string; base.Parse() is used inside so the method does
		/// not call itself.
		/// </summary>
		public string Parse()
		{
			base.Parse();

			return this.notationName.b();
		}

		public string GetTag()
		{
			base.Parse();

			return this.notationValue.b();
		}

		protected internal override void WriteBody(TextBuilder2 s)
		{
			TextBuilder2 nameBuffer = new TextBuilder2();
			TextBuilder2 valueBuffer = new TextBuilder2();
			// Layout is 4-byte flags, 2-byte name size, 2-byte value size, then the name and the
			// value; a 3-byte name and a 1-byte value make an 11-byte body.
			Packet.WriteString(nameBuffer, this.notationName.b());
			Packet.WriteString(valueBuffer, this.notationValue.b());
			Packet.WriteUInt(s, this.flags, 4);
			Packet.WriteUInt(s, nameBuffer.S(), 2);
			Packet.WriteUInt(s, valueBuffer.S(), 2);
			s.R(nameBuffer.Y(), nameBuffer.S());
			s.R(valueBuffer.Y(), valueBuffer.S());
		}

		protected internal override void ParseBody()
		{
			this.flags = this.ReadUInt(4);
			// Both sizes come before either string, so they must be read before the CopyBytes
			// calls that use them.
			int nameLength = this.ReadUInt(2);
			int valueLength = this.ReadUInt(2);
			this.notationName.c();
			this.CopyBytes(this.notationName, nameLength);
			this.notationValue.c();
			this.CopyBytes(this.notationValue, valueLength);
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\t\t\tFlags: ");
			descriptionBuffer.J(GetFlags());
			descriptionBuffer.R("\r\n\t\t\tName: ");
			descriptionBuffer.R(Parse());
			descriptionBuffer.R("\r\n\t\t\tValue: ");
			descriptionBuffer.R(this.GetTag());
			return descriptionBuffer.b();
		}
	}
}
