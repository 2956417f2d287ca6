/*
 * Decodes a type-id OID and then a tagged value whose inner element type depends on that OID. For
 * 1.3.6.1.4.1.311.20.2.3 the inner element is a Utf8StringElement, and for 1.3.6.1.4.1.311.25.1 it
 * is an OctetStringElement. For any other OID the value is not read and Decode goes straight to H.
 * Encode writes TypeId and Value inside a nested writer.
 */
using System;

namespace Aggregates{
	/**
		*<pre>
		* OtherName ::= SEQUENCE {
		*      type-id    OBJECT IDENTIFIER,
		*      value      [0] EXPLICIT ANY DEFINED BY type-id }
		*</pre>
		*/
	internal sealed class OtherName : Asn1Element{
		internal ObjectIdentifierElement TypeId = new ObjectIdentifierElement ();//OBJECT IDENTIFIER,
		internal Asn1TaggedWrapper Value = new Asn1TaggedWrapper (160);//EXPLICIT ANY DEFINED BY type/id

		public OtherName () {
			k = 48;
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.TypeId.Encode (inner);
			Value.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.TypeId.DecodeInto (data, offset);
			if (!this.TypeId.X)
				return offset;
			if (this.TypeId.Identifier.Equals ("1.3.6.1.4.1.311.20.2.3")) {
				offset = Value.M (data, offset, new Utf8StringElement ());
				if (!Value.X)
					return offset;
			} else if (this.TypeId.Identifier.Equals ("1.3.6.1.4.1.311.25.1")) {
				offset = Value.M (data, offset, new OctetStringElement ());
				if (!Value.X)
					return offset;
			}
			offset = H (data, offset);
			return offset;
		}
	}
}
