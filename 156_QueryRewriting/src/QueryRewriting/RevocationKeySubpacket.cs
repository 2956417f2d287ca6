/*
 * Holds a tag 12 subpacket made of a class byte, an algorithm byte and a fingerprint. Each getter
 * calls base.Parse() first so the fields match the stored bytes. Each setter that changes a value
 * calls StartWriting so that WriteBody rebuilds the body in the same order ParseBody reads it.
 */
namespace QueryRewriting
{
	internal sealed class RevocationKeySubpacket : Packet
	{
		private int revocationClass;
		private int algorithm;
		private TextBuilder2 fingerprint = new TextBuilder2();
		public RevocationKeySubpacket()
		{
			base.Initialize(12, false);
			this.revocationClass = 0;
			this.algorithm = 0;
		}

		public int GetClass()
		{
			base.Parse();
			int result = this.revocationClass;
			return result;
		}
		public void SetClass(int value)
		{
			// Equal values skip StartWriting, so setting the current class again leaves the
			// existing encoding alone.
			bool flag = this.revocationClass != value;
			if (flag)
			{
				this.revocationClass = value;
				this.StartWriting();
			}
		}

		/// <summary>
		/// True gives class 192 and false gives class 128. Re-encoding happens only when the class
		/// changes.
		/// </summary>
		public void SetNewPacket(bool value)
		{
			this.SetClass(value ? 192 : 128);
		}

		/// <summary>
		/// Returns the algorithm byte, read after Parse; ToString turns it into a name through
		/// GetPublicKeyName.
		/// </summary>
		public int IsNewPacket()
		{
			base.Parse();
			int result = this.algorithm;
			return result;
		}

		public byte[] Parse()
		{
			base.Parse();
			byte[] result = this.fingerprint.Y();
			return result;
		}

		public int IsReading()
		{
			base.Parse();
			int result = this.fingerprint.S();
			return result;
		}

		public void SetFingerprint(byte[] value, int length)
		{
			// Unlike SetClass, this calls StartWriting every time, even when the bytes are
			// unchanged.
			this.fingerprint.t(value, length);
			this.StartWriting();
		}

		protected internal override void WriteBody(TextBuilder2 output)
		{
			Packet.WriteUInt(output, this.revocationClass, 1);
			Packet.WriteUInt(output, this.algorithm, 1);
			output.R(this.fingerprint.Y(), this.fingerprint.S());
		}

		protected internal override void ParseBody()
		{
			this.revocationClass = this.ReadUInt(1);
			this.algorithm = this.ReadUInt(1);
			this.fingerprint.c();
			// The fingerprint is read as a fixed run of 20 bytes after the two one-byte fields.
			this.ReadFixedBytes(this.fingerprint, 20);
		}
		public override string ToString()
		{
			base.ToString();
			this.descriptionBuffer.R("\r\n\t\t\tClass: ");
			this.descriptionBuffer.J(this.GetClass());
			this.descriptionBuffer.R("\r\n\t\t\tPublic-key Algorithm: ");
			this.descriptionBuffer.R(PgpHelpers.GetPublicKeyName(this.IsNewPacket()));
			this.descriptionBuffer.R("\r\n\t\t\tFingerprint: ");
			PgpHelpers.AppendEncodedBytes(this.Parse(), this.IsReading(), this.descriptionBuffer);
			string result = this.descriptionBuffer.b();
			return result;
		}
	}
}
