/*
 * Packet with code 4 holding version 3, a signature type, hash and public-key algorithm codes, a
 * key id and a nested flag. Setters call G only on a real change and getters call c first;
 * WriteBody and ReadBody handle the fields in the same fixed order.
 */
namespace Archiving
{
	internal sealed class OnePassSignaturePacket : Packet
	{
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private bool nested;
		private TextBuffer keyId;
		public OnePassSignaturePacket()
		{
			dQJ(4);
			version = 3;
			signatureType = 0;
			publicKeyAlgorithm = 1;
			hashAlgorithm = 2;
			nested = false;
			keyId = new TextBuffer();
		}
		public int GetVersion()
		{
			c();
			int value = version;
			return value;
		}
		public int GetSignatureType()
		{
			c();
			int value = signatureType;
			return value;
		}
		public void SetSignatureType(int value)
		{
			if (signatureType != value)
			{
				signatureType = value;
				G();
			}
		}
		public int GetPublicKeyAlgorithm()
		{
			c();
			int value = publicKeyAlgorithm;
			return value;
		}
		public void SetPublicKeyAlgorithm(int value)
		{
			if (publicKeyAlgorithm != value)
			{
				publicKeyAlgorithm = value;
				G();
			}
		}
		public int GetHashAlgorithm()
		{
			c();
			int value = hashAlgorithm;
			return value;
		}
		public void SetHashAlgorithm(int value)
		{
			if (hashAlgorithm != value)
			{
				hashAlgorithm = value;
				G();
			}
		}
		public byte[] GetKeyId()
		{
			c();
			byte[] value = keyId.P();
			return value;
		}
		public void SetKeyId(byte[] value, int length)
		{
			// The id is rewritten and G called only when keyId.D returns false for the given
			// bytes.
			if (!keyId.D(value, length))
			{
				keyId.H(value, length);
				G();
			}
		}
		public bool IsNested()
		{
			c();
			bool value = nested;
			return value;
		}
		public void SetNested(bool value)
		{
			if (nested != value)
			{
				nested = value;
				G();
			}
		}
		protected internal override void WriteBody(TextBuffer target)
		{
			Packet.j(target, version, 1);
			Packet.j(target, signatureType, 1);
			// The hash algorithm precedes the public-key algorithm in the body, unlike the field
			// order above.
			Packet.j(target, hashAlgorithm, 1);
			Packet.j(target, publicKeyAlgorithm, 1);
			// Writing needs a key id; an empty one throws 114.
			if (keyId.j() <= 0)
				throw new EdiException(114, PgpHelpers.GetErrorText(114));
			Packet.b(target, keyId.P(), keyId.j());
			// The flag is stored inverted: nested writes 0 and otherwise 1, and ReadBody maps 0
			// back to true.
			Packet.j(target, nested ? 0 : 1, 1);
		}
		protected internal override void ReadBody()
		{
			version = dQY(1);
			// Any version other than 3 is rejected with 108 before the rest is read.
			if (version != 3)
				throw new EdiException(108, "Unsupport version of One-Pass Signature Packet.");
			signatureType = dQY(1);
			hashAlgorithm = dQY(1);
			publicKeyAlgorithm = dQY(1);
			keyId.D();
			dQo(keyId);
			nested = dQY(1) == 0;
		}
		public override string ToString()
		{
			base.ToString();
			p.dRu("\r\n\tVersion: ");
			p.dRJ(GetVersion());
			p.dRu("\r\n\tSignature Type: ");
			p.dRJ(GetSignatureType());
			p.dRu(", ");
			p.dRu(PgpHelpers.GetSignatureTypeName(GetSignatureType()));
			p.dRu("\r\n\tHash Algorithm: ");
			p.dRu(PgpHelpers.GetHashName(GetHashAlgorithm()));
			p.dRu("\r\n\tPublic-key Algorithm: ");
			p.dRu(PgpHelpers.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
			p.dRu("\r\n\tKeyId: ");
			// Exactly 8 key id bytes are printed, whatever length was stored.
			PgpHelpers.AppendEncodedBytes(GetKeyId(), 8, p);
			p.dRu("\r\n\tNested: ");
			p.dRu(IsNested() ? "True" : "False");
			string result = p.y();
			return result;
		}
	}
}
