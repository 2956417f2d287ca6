/*
 * Tag 31 packet body: one byte for the public-key algorithm, one byte for the hash algorithm, then
 * the hash. ParseBody and WriteBody keep that order, and every getter calls Parse first. ToString
 * names both algorithms through PgpHelpers, then dumps the hash.
 */
namespace QueryRewriting
{
	internal sealed class SignatureTarget : Packet
	{
		private int publicKeyAlgorithm;

		private int hashAlgorithm;

		private TextBuilder2 hash = new TextBuilder2();

		public SignatureTarget()
		{
			Initialize(31, false);
			publicKeyAlgorithm = 0;
			hashAlgorithm = 0;
		}

		public int GetPublicKeyAlgorithm()
		{
			Parse();
			return publicKeyAlgorithm;
		}

		/// <summary>
		/// Returns hashAlgorithm, which ToString passes to GetHashName.
		/// </summary>
		public int IsSubpacket()
		{
			Parse();
			return hashAlgorithm;
		}

		public byte[] GetHash()
		{
			Parse();

			return this.hash.Y();
		}

		/// <summary>
		/// Returns the hash length; a 34-byte body leaves 32 bytes after the two algorithm bytes.
		/// </summary>
		public int StartReading()
		{
			Parse();

			return this.hash.S();
		}

		protected internal override void WriteBody(TextBuilder2 s)
		{
			Packet.WriteUInt(s, publicKeyAlgorithm, 1);
			Packet.WriteUInt(s, hashAlgorithm, 1);
			s.R(hash.Y(), hash.S());
		}

		protected internal override void ParseBody()
		{
			publicKeyAlgorithm = ReadUInt(1);
			hashAlgorithm = ReadUInt(1);
			hash.c();
			// The hash takes everything after the two algorithm bytes.
			ReadFixedBytes(hash, -1);
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\t\t\tPublic-key Algorithm: ");
			descriptionBuffer.R(PgpHelpers.GetPublicKeyName(GetPublicKeyAlgorithm()));
			descriptionBuffer.R("\r\n\t\t\tHash Algorithm: ");
			descriptionBuffer.R(PgpHelpers.GetHashName(IsSubpacket()));
			descriptionBuffer.R("\r\n\t\t\tHash: ");
			PgpHelpers.AppendEncodedBytes(GetHash(), StartReading(), descriptionBuffer);
			return descriptionBuffer.b();
		}
	}
}
