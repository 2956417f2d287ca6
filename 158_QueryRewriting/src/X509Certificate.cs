/*
 * Decodes a certificate as a TbsCertificate2, a signature algorithm and a signature value, in that
 * order. It stops at the first child whose O is still false. CertificateSet and SignerIdentifier2
 * create and decode it.
 */
namespace QueryRewriting
{
	/// <summary>
	/// A class representing the ASN.1 Certificate type
	/// </summary>
	internal sealed class X509Certificate : Asn1Object
	{
		#region Protected Fields

		/// <summary>
		/// When this is set, Encode writes these bytes with VOa and ignores the parsed fields;
		/// DecodeContent never sets it.
		/// </summary>
		internal byte[] EncodedBytes = null;
		internal TbsCertificate2 Tbs = new TbsCertificate2();
		internal AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
		internal AsnEncoder SignatureValue = new AsnEncoder();
		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public X509Certificate()
		{
			fqj = 0x30;
		}

		#endregion

		#region Public Methods
		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder;
			if(this.EncodedBytes != null)
			{
				writer.VOa(this.EncodedBytes);
			}
			else
			{
				builder = new ExtensionBuilder();
				// Without stored bytes, the three parts are written into a scratch builder and
				// wrapped with VOS(fqj) before VOm hands them to writer.
				this.Tbs.Encode(builder);
				this.SignatureAlgorithm.Encode(builder);
				this.SignatureValue.Encode(builder);
				builder.VOS(fqj);
				writer.VOm(builder.VdK());
			}
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.Tbs.Decode(data, offset);
			if(!this.Tbs.O)
			{
				return offset;
			}

			offset = this.SignatureAlgorithm.Decode(data, offset);
			if(!this.SignatureAlgorithm.O)
			{
				return offset;
			}

			offset = this.SignatureValue.Decode(data, offset);
			if(!this.SignatureValue.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
		#endregion
	}
}
