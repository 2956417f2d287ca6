/*
 * Tag 29 packet with a one-byte code followed by a reason string. Its setters call StartWriting
 * only when the value changes, and its getters call Parse first.
 */
namespace QueryRewriting
{
	internal sealed class RevocationReason : Packet
	{
		private int code;

		private TextBuilder2 reason = new TextBuilder2();

		public RevocationReason()
		{
			Initialize(29, false);
			code = 0;
		}

		public int GetCode()
		{
			Parse();
			return code;
		}

		public void SetCode(int num)
		{
			// Repeating the same code does nothing: SetCode(2) after SetCode(2) calls StartWriting
			// only once.
			if (code != num)
			{
				code = num;
				StartWriting();
			}
		}

		public string GetLength()
		{
			Parse();

			return this.reason.b();
		}

		public void SetReason(string str)
		{
			if (!this.reason.yR(str))
			{
				this.reason.V(str);
				StartWriting();
			}
		}

		protected internal override void WriteBody(TextBuilder2 buf)
		{
			// Code is written with width 1 and read back with ReadUInt(1); the reason fills the
			// rest of the body and is read with length -1.
			Packet.WriteUInt(buf, code, 1);
			Packet.WriteString(buf, this.reason.b());
		}

		protected internal override void ParseBody()
		{
			code = this.ReadUInt(1);
			this.reason.c();
			CopyBytes(this.reason, -1);
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\t\t\tCode: ");
			descriptionBuffer.J(GetCode());
			descriptionBuffer.R("\r\n\t\t\tReason: ");
			descriptionBuffer.R(GetLength());
			return descriptionBuffer.b();
		}
	}
}
