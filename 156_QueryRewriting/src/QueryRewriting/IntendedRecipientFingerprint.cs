/*
 * Tag 35 packet whose body is one version byte followed by a fingerprint. The critical argument
 * goes to SetTagWithFlag, and version starts at 4. Getters call Packet.Parse before returning
 * fields, and WriteBody and ParseBody share that layout.
 */
namespace QueryRewriting
{
	internal sealed class IntendedRecipientFingerprint : ValuePacket
	{
		private int version;

		private TextBuilder2 fingerprint = new TextBuilder2();

		public IntendedRecipientFingerprint(bool critical)
		{
			SetTagWithFlag(35, 4, critical);
			version = 4;
			indentDepth = 3;
		}

		public byte[] GetFingerprint()
		{
			((Packet)this).Parse();

			return this.fingerprint.Y();
		}

		/// <summary>
		/// Gives the count that ToString passes with GetFingerprint to AppendEncodedBytes.
		/// </summary>
		public int IsSubpacket()
		{
			((Packet)this).Parse();

			return this.fingerprint.S();
		}

		protected internal override void WriteBody(TextBuilder2 s)
		{
			// Only the low byte of version is written, so 260 would go out as 4.
			s.t((char)(version & 0xFF));
			s.R(fingerprint.Y(), fingerprint.S());
		}

		protected internal override void ParseBody()
		{
			version = ReadUInt(1);
			fingerprint.c();
			// The fingerprint is the last field and is read with length -1, whatever its size.
			ReadFixedBytes(fingerprint, -1);
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\t\t\tVersion: ");
			descriptionBuffer.J(version);
			descriptionBuffer.R("\r\n\t\t\tIntended Recipient Fingerprint: ");
			PgpHelpers.AppendEncodedBytes(GetFingerprint(), IsSubpacket(), descriptionBuffer);
			return descriptionBuffer.b();
		}
	}
}
