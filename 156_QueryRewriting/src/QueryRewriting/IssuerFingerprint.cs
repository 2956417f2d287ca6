/*
 * Tag 33 packet holding a version byte and a fingerprint. The setters write the fields directly,
 * the getters call Packet.Parse first, and WriteBody and ParseBody share the layout of one version
 * byte followed by the fingerprint.
 */
namespace QueryRewriting
{
	internal sealed class IssuerFingerprint : ValuePacket
	{
		private int version;

		private TextBuilder2 fingerprint = new TextBuilder2();

		public IssuerFingerprint()
		{
			SetTagWithFlag(33, 4, false);
			version = 4;
			indentDepth = 3;
		}

		/// <summary>
		/// Returns version after parsing; it is 4 until a body is parsed or SetVersion is called.
		/// </summary>
		public int GetString()
		{
			((Packet)this).Parse();
			return version;
		}

		public void SetVersion(int num)
		{
			version = num;
		}

		public byte[] GetBytes()
		{
			((Packet)this).Parse();

			return this.fingerprint.Y();
		}

		/// <summary>
		/// This class declares its own Parse, so the cast is needed to reach Packet.Parse; an
		/// unqualified Parse() here would call itself forever.
		/// </summary>
		public int Parse()
		{
			((Packet)this).Parse();

			return this.fingerprint.S();
		}

		public void SetBytes(byte[] bytes, int len)
		{
			this.fingerprint.t(bytes, len);
		}

		protected internal override void WriteBody(TextBuilder2 s)
		{
			// version is cut to its low byte when written.
			s.t((char)(version & 0xFF));
			s.R(fingerprint.Y(), fingerprint.S());
		}

		protected internal override void ParseBody()
		{
			version = ReadUInt(1);
			fingerprint.c();
			// The fingerprint takes whatever follows the version byte.
			ReadFixedBytes(fingerprint, -1);
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\t\t\tVersion: ");
			descriptionBuffer.J(GetString());
			descriptionBuffer.R("\r\n\t\t\tIssuer Fingerprint: ");
			PgpHelpers.AppendEncodedBytes(GetBytes(), Parse(), descriptionBuffer);
			return descriptionBuffer.b();
		}
	}
}
