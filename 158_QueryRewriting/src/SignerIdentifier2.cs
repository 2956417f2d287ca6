/*
 * Decodes a version, a full X509Certificate and an AttributeSet2 in that order. It returns at the
 * first child whose O is still false, leaving the offset for a later call. Encode writes the same
 * three children. SignerInfo2 uses it as its Identifier.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A sequence of a version, a certificate and unsigned attributes.
	/// </summary>
	internal sealed class SignerIdentifier2 : Asn1Object
	{
		#region Private Data

		internal Integer2 Version = new Integer2();
		/// <summary>
		/// The whole certificate is parsed here, including its TbsCertificate2 body, signature
		/// algorithm and signature value.
		/// </summary>
		internal X509Certificate Certificate = new X509Certificate();
		internal AttributeSet2 UnsignedAttributes = new AttributeSet2();

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SignerIdentifier2()
		{
			fqj = 0x30;
		}

		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			Version.Encode(builder);
			this.Certificate.Encode(builder);
			UnsignedAttributes.Encode(builder);
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = Version.Decode(data, offset);
			if(!Version.O)
			{
				return offset;
			}

			offset = this.Certificate.Decode(data, offset);
			if(!this.Certificate.O)
			{
				return offset;
			}

			// Unlike the optional AttributeSet2 fields in TbsCertificate2, this set is not given
			// t(false) here.
			offset = UnsignedAttributes.Decode(data, offset);
			if(!UnsignedAttributes.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
	}
}
