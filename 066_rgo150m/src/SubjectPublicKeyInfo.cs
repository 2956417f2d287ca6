/*
 * A SEQUENCE (tag 48) of an algorithm identifier and a DuR bit string. Writing emits only these
 * two fields. Reading also parses the key bytes into PublicKey, choosing its type from the
 * algorithm OID.
 */
using System;

namespace rgo150m
{
	internal sealed class SubjectPublicKeyInfo : DuI
	{

		internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();

		internal DuR SubjectPublicKey = new DuR();

		internal DuI PublicKey = null;

		public SubjectPublicKeyInfo()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Algorithm.ih(content);
			this.SubjectPublicKey.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Algorithm.iA(content);
			this.SubjectPublicKey.iA(content);
			byte[] bits = this.SubjectPublicKey.b;
			// The first byte must be 0, which in a DER bit string means no unused bits. keyBytes
			// is one byte shorter than bits and receives everything from offset 1, which is then
			// parsed as its own value. For example, a 271-byte array yields 270 key bytes.
			if (bits[0] != 0)
			{
				throw new TwK(225, "Unrecognized public key format.");
			}
			byte[] keyBytes = new byte[bits.Length - 1];
			TYp.H(bits, 1, keyBytes, 0, keyBytes.Length);
			Duz keyContent = new Duz(keyBytes);
			// 1.2.840.113549.1.1.1 (rsaEncryption) gives an RsaPublicKey and 1.2.840.10040.4.1
			// (DSA) a single DuF. Any other OID throws TwK 225 before content.m() runs.
			if (this.Algorithm.Algorithm.Y.Equals("1.2.840.113549.1.1.1"))
			{
				this.PublicKey = new RsaPublicKey();
				this.PublicKey.iA(keyContent);
			}
			else
			{
				if (this.Algorithm.Algorithm.Y.Equals("1.2.840.10040.4.1"))
				{
					this.PublicKey = new DuF();
					this.PublicKey.iA(keyContent);
				}
				else
				{
					throw new TwK(225, "Unrecognized public key format.");
				}
			}
			content.m();
		}
	}
}
