/*
 * Holds signature parameters with fixed defaults: hash 1.3.14.3.2.26 with t(false) on its
 * parameters, salt length 20 and trailer 1. Decoding reads each of the tagged fields 0xA0 to 0xA3
 * only when its tag comes next, so missing fields keep their defaults. Encoding leaves out the
 * hash and mask fields when their hash is the default identifier, but always writes salt length
 * and trailer.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A class representing the RSASSA-PSS parameters: hash algorithm,
	/// mask generation algorithm, salt length and trailer field.
	/// </summary>
	internal sealed class PssParameters : Asn1Object
	{
		#region Public Data

		internal DigestAlgorithmIdentifier HashAlgorithm = new DigestAlgorithmIdentifier();
		internal Mgf1AlgorithmIdentifier MaskGenAlgorithm = new Mgf1AlgorithmIdentifier();
		internal IntegerValue SaltLength = new IntegerValue();
		internal IntegerValue TrailerField = new IntegerValue();

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PssParameters()
		{
			this.HashAlgorithm.e.u = "1.3.14.3.2.26";
			this.HashAlgorithm.hnw.t(false);
			SaltLength.G = 20;
			this.TrailerField.G = 1;
			fqj = 0x30;
		}

		/// <summary>
		/// This repeats the default setup, then overrides both hash identifiers. A negative
		/// saltLength is replaced by a value derived from hashOid.
		/// </summary>
		public PssParameters(string hashOid, string maskHashOid, int saltLength)
		{
			this.HashAlgorithm.e.u = "1.3.14.3.2.26";
			this.HashAlgorithm.hnw.t(false);
			SaltLength.G = 20;
			this.TrailerField.G = 1;
			fqj = 0x30;

			this.HashAlgorithm.e.u = hashOid;
			this.MaskGenAlgorithm.HashAlgorithm.e.u = maskHashOid;
			if(saltLength < 0)
			{
				saltLength = Platform.G(AlgorithmNames.Vgn(hashOid));
			}

			SaltLength.G = saltLength;
		}

		#endregion

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			Asn1Object element;
			// The tags are tested in the order 0xA0, 0xA1, 0xA2, 0xA3, so a field out of that
			// order is not read. Each wrapper is decoded as a plain Asn1Object, and its K is
			// handed to the field's k. Example: data holding only an 0xA2 wrapper sets SaltLength
			// and leaves the other three fields at their constructor values.
			if(t(data, offset) == 0xA0)
			{
				element = new Asn1Object();
				element.G(0xA0);
				offset = element.Decode(data, offset);
				this.HashAlgorithm.k(element.K);
			}

			if(t(data, offset) == 0xA1)
			{
				element = new Asn1Object();
				element.G(0xA1);
				offset = element.Decode(data, offset);
				MaskGenAlgorithm.k(element.K);
			}

			if(t(data, offset) == 0xA2)
			{
				element = new Asn1Object();
				element.G(0xA2);
				offset = element.Decode(data, offset);
				SaltLength.k(element.K);
			}

			if(t(data, offset) == 0xA3)
			{
				element = new Asn1Object();
				element.G(0xA3);
				offset = element.Decode(data, offset);
				TrailerField.k(element.K);
			}

			O = true;

			return offset;
		}

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();

			ExtensionBuilder field;
			// Example: hash 1.3.14.3.2.26 writes nothing for 0xA0, while any other identifier is
			// encoded and wrapped with VOS(0xA0).
			if(this.HashAlgorithm != null && !this.HashAlgorithm.e.u.Equals("1.3.14.3.2.26"))
			{
				field = new ExtensionBuilder();
				this.HashAlgorithm.Encode(field);
				field.VOS(0xA0);
				builder.VOm(field.VdK());
			}

			if(!(this.MaskGenAlgorithm == null || this.MaskGenAlgorithm.HashAlgorithm == null || this.MaskGenAlgorithm.HashAlgorithm.e.u.Equals("1.3.14.3.2.26")))
			{
				field = new ExtensionBuilder();
				this.MaskGenAlgorithm.Encode(field);
				field.VOS(0xA1);
				builder.VOm(field.VdK());
			}
			// Salt length and trailer are wrapped in 0xA2 and 0xA3 even when they hold 20 and 1.
			field = new ExtensionBuilder();
			SaltLength.Encode(field);
			field.VOS(0xA2);
			builder.VOm(field.VdK());
			field = new ExtensionBuilder();
			this.TrailerField.Encode(field);
			field.VOS(0xA3);
			builder.VOm(field.VdK());
			builder.VOS(fqj);

			writer.VOm(builder.VdK());
		}
	}
}
