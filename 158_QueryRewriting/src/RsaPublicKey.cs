/*
 * Decodes two DsaPublicKey values, Modulus then Exponent, in order and writes them back the same
 * way. SubjectPublicKeyInfo2 decodes it from the key bytes for its two RSA identifiers.
 */
namespace QueryRewriting
{
	/// <summary>
	/// A class representing an RSA public key (modulus and exponent).
	/// </summary>
	internal sealed class RsaPublicKey : Asn1Object
	{
		#region Protected Fields

		internal DsaPublicKey Modulus = new DsaPublicKey();
		internal DsaPublicKey Exponent = new DsaPublicKey();

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public RsaPublicKey()
		{
			fqj = 0x30;
		}

		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			Modulus.Encode(builder);
			Exponent.Encode(builder);
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// Returns early while Modulus is incomplete, so Exponent is read only after it.
			offset = Modulus.Decode(data, offset);
			if(!Modulus.O)
			{
				return offset;
			}

			offset = Exponent.Decode(data, offset);
			if(!Exponent.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
	}
}
