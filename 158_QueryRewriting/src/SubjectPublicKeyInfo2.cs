/*
 * Decodes an algorithm identifier and a public key value, then builds KeyParser from the key bytes
 * according to the algorithm identifier. Encode writes only Algorithm and PublicKey; KeyParser is
 * never written.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A class representing the ASN.1 SubjectPublicKeyInfo type
	/// </summary>
	internal sealed class SubjectPublicKeyInfo2 : Asn1Object
	{
		#region Protected Fields
		internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
		internal AsnEncoder PublicKey = new AsnEncoder();
		/// <summary>
		/// This stays null until DecodeContent reaches the key step.
		/// </summary>
		internal Asn1Object KeyParser = null;
		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SubjectPublicKeyInfo2()
		{
			fqj = 0x30;
		}

		#endregion

		#region Public Methods

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			this.Algorithm.Encode(builder);
			this.PublicKey.Encode(builder);
			builder.VOS(fqj);

			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Algorithm.Decode(data, offset);
			if(!this.Algorithm.O)
			{
				return offset;
			}

			offset = this.PublicKey.Decode(data, offset);
			if(!this.PublicKey.O)
			{
				return offset;
			}

			byte[] bits = this.PublicKey.K;
			// K's first byte must be 0x00, or error 225 is thrown, and that byte is dropped before
			// parsing. Example: a K of 0x00 followed by 140 bytes gives a 140-byte key.
			if(bits[0] != (byte)0x00)
			{
				throw new As4Exception(225, "Unrecognized public key format.");
			}

			byte[] key = new byte[bits.Length - 1];
			Array.Copy(bits, 1, key, 0, key.Length);

			// Two identifiers lead to RsaPublicKey and one to DsaPublicKey. The other five listed
			// keep the raw key bytes in an AsnEncoder. Any other identifier throws error 225
			// naming the identifier.
			if(this.Algorithm.e.u.Equals("1.2.840.113549.1.1.1") ||
				this.Algorithm.e.u.Equals("1.2.840.113549.1.1.10"))
			{
				KeyParser = new RsaPublicKey();
				// The value this Decode returns is not used, so the outer offset depends only on
				// PublicKey.
				KeyParser.Decode(key, 0);
			}
			else if(this.Algorithm.e.u.Equals("1.2.840.10040.4.1"))
			{
				KeyParser = new DsaPublicKey();
				KeyParser.Decode(key, 0);
			}
			else if(this.Algorithm.e.u.Equals("1.2.840.10045.2.1"))
			{
				KeyParser = new AsnEncoder(key);
			}
			else if(this.Algorithm.e.u.Equals("1.3.101.112") ||
				this.Algorithm.e.u.Equals("1.3.101.113"))
			{
				KeyParser = new AsnEncoder(key);
			}
			else if(this.Algorithm.e.u.Equals("1.3.101.110") ||
				this.Algorithm.e.u.Equals("1.3.101.111"))
			{
				KeyParser = new AsnEncoder(key);
			}
			else
			{
				throw new As4Exception(225, 
					"Unrecognized public key format (algorithm: " + this.Algorithm.e.u + ").");
			}

			offset = this.Y(data, offset);

			return offset;
		}
		#endregion
	}
}
