/*
 * Stores a tag 5 subpacket body of two one-byte values, level then amount. Getters call Parse
 * before reading, and WriteBody and ParseBody use the same two-byte order.
 */
namespace QueryRewriting
{
	internal sealed class TrustSignatureSubpacket : Packet
	{
		private int level;
		private int amount;
		public TrustSignatureSubpacket()
		{
			base.Initialize(5, false);
			this.level = 0;
			this.amount = 0;
		}
		public int GetLevel()
		{
			this.Parse();
			int result = this.level;
			return result;
		}

		/// <summary>
		/// Returns the amount value, not bytes; ToString uses it for the Amount line.
		/// </summary>
		public int GetBytes()
		{
			this.Parse();
			int result = this.amount;
			return result;
		}

		protected internal override void WriteBody(TextBuilder2 output)
		{
			Packet.WriteUInt(output, this.level, 1);
			Packet.WriteUInt(output, this.amount, 1);
		}

		protected internal override void ParseBody()
		{
			this.level = this.ReadUInt(1);
			this.amount = this.ReadUInt(1);
		}
		public override string ToString()
		{
			base.ToString();
			this.descriptionBuffer.R("\r\n\t\t\tLevel: ");
			this.descriptionBuffer.J(this.GetLevel());
			this.descriptionBuffer.R("\r\n\t\t\tAmount: ");
			this.descriptionBuffer.J(this.GetBytes());
			string result = this.descriptionBuffer.b();
			return result;
		}
	}
}
