/*
 * Encodes and decodes one SignerInfo whose middle part depends on Version.g: V1Body for
 * CmsVersion.V1 and V3Body for CmsVersion.V3. Decode throws Asn1Exception 446 for any other
 * version, while Encode then writes neither body. Members whose X is already true are skipped on
 * decode. The two optional attribute blocks are detected once each by ReadTagZero and ReadTagOne
 * and read back through M().
 */
using System;

namespace Aggregates{
	/**
		* SignerInfo ::= SEQUENCE {
		*     version CMSVersion,
		*     sid SignerIdentifier,
		*     digestAlgorithm DigestAlgorithmIdentifier,
		*     signedAttrs [0] IMPLICIT SignedAttributes OPTIONAL,
		*     signatureAlgorithm SignatureAlgorithmIdentifier,
		*     signature SignatureValue,
		*     unsignedAttrs [1] IMPLICIT UnsignedAttributes OPTIONAL
		* }
		*/
	internal sealed class SignerInfo : Asn1Element{
		internal Asn1Version Version = new Asn1Version (); // version
		internal Asn1ChoiceA V1Body = new Asn1ChoiceA ();// sid, IssuerAndSerialNumber
		internal Asn1ChoiceB V3Body = new Asn1ChoiceB (); // sid ski
		internal Asn1GenericNode Sid = new Asn1GenericNode ();  //DigestAlgorithmIdentifier
		internal Asn1TaggedValue TaggedAttributes = new Asn1TaggedValue (); //signedattrs
		internal Asn1ObjectId DigestAlgorithm = new Asn1GenericNode (); //signaturealgorithmidentifier
		internal Asn1Octets Signature = new Asn1Octets (); //signature
		internal Asn1TaggedBool UnsignedAttributes = new Asn1TaggedBool ();//unsignedattrs
		/// <summary>
		/// These flags keep each optional-block check from running again on the same instance, so a
		/// repeated Decode reuses the first answer.
		/// </summary>
		private   bool signedAttrsChecked = false;
		private   bool unsignedAttrsChecked = false;


		public SignerInfo () {
			k = 48;
			// Both optional blocks start with D(false), the same call the checks make when a block
			// is absent.
			TaggedAttributes.D (false);
			this.UnsignedAttributes.D (false);
			TaggedAttributes.k = 160;
			this.UnsignedAttributes.k = 161;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			Version.Encode (inner);
			if (Version.g == CmsVersion.V1)
			{
				V1Body.Encode (inner);
			}
			else if (Version.g == CmsVersion.V3)
			{
				// V3Body.k is set to 128 on every V3 encode, because the constructor does not set
				// it.
				V3Body.k = 128;
				V3Body.Encode (inner);
			}

			this.Sid.Encode (inner);
			if(((Asn1Element)TaggedAttributes).M())
			{
				TaggedAttributes.F(160);
				TaggedAttributes.Encode (inner);
			}
			this.DigestAlgorithm.Encode (inner);
			this.Signature.Encode (inner);
			if (this.UnsignedAttributes.M ()) {
				this.UnsignedAttributes.F (161);
				this.UnsignedAttributes.Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			
			if (!Version.X) {
				offset = Version.DecodeInto (data, offset);
				if (!Version.X)
					return offset;
			}
			// The body depends on Version.g, so the version must be decoded or set first. For
			// example, a version decoding to CmsVersion.V3 reads V3Body and leaves V1Body
			// untouched.
			if (Version.g == CmsVersion.V1) {
				if (!V1Body.X)
				{
					offset = V1Body.DecodeInto (data, offset);
					if (!V1Body.X)
						return offset;
				}
			} else if (Version.g == CmsVersion.V3) {
				if (!V3Body.X) {
					offset = V3Body.DecodeInto (data, offset);
					if (!V3Body.X)
						return offset;
				}
			} else
				throw new Asn1Exception (446, "not supported version number");
			if (!this.Sid.X) {
				offset = this.Sid.DecodeInto (data, offset);
				if (!this.Sid.X)
					return offset;
			}
			if (!signedAttrsChecked) {
				// Data that ends right after Sid returns here with the signed-attribute decision
				// not yet made and H not applied.
				if (offset >= data.Length)
					return offset;
				this.ReadTagZero (data, offset);
			}
			if (((Asn1Element)TaggedAttributes).M ()) {
				if (!TaggedAttributes.X) {
					offset = TaggedAttributes.DecodeInto (data, offset);
					if (!TaggedAttributes.X)
						return offset;
				}
			}
			if (!DigestAlgorithm.X) {
				offset = DigestAlgorithm.DecodeInto (data, offset);
				if (!DigestAlgorithm.X)
					return offset;
			}
			if (!Signature.X) {
				offset = Signature.DecodeInto (data, offset);
				if (!Signature.X)
					return offset;
			}

			// Unlike the signed-attribute check, reaching the end of the data here is not an early
			// return: the unsigned block is skipped and H still runs.
			if (offset < data.Length) {
				if(!unsignedAttrsChecked)
				{
					ReadTagOne (data, offset);
				}

				if (this.UnsignedAttributes.M ()) {
					if (!this.UnsignedAttributes.X) {
						offset = this.UnsignedAttributes.DecodeInto (data, offset);
						if (!this.UnsignedAttributes.X)
							return offset;
					}
				}
			}
			offset = H (data, offset);
			return offset;
		}
		/// <summary>
		/// TaggedAttributes counts as present only when c gives exactly 160 at the offset.
		/// </summary>
		protected internal void ReadTagZero(byte[] data, int offset) {
			if (c (data, offset) == 160) {
				TaggedAttributes.D (true);
			} else {
				TaggedAttributes.D (false);
			}
			signedAttrsChecked = true;
		}

		/// <summary>
		/// Records its result in UnsignedAttributes with D and sets unsignedAttrsChecked, so Decode
		/// calls this at most once per instance.
		/// </summary>
		protected internal void ReadTagOne(byte[] data, int offset) {
			if ((c (data, offset) & 160) == 160) {
				this.UnsignedAttributes.D (true);
			} else {
				this.UnsignedAttributes.D (false);
			}
			unsignedAttrsChecked = true;
		}
	}
}
