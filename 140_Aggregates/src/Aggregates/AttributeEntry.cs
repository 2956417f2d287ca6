/*
 * Holds a version, an attribute OID and an any-typed value. Encode writes them in that order
 * inside a nested writer, and Decode reads them in the same order. Decode returns the offset
 * reached so far as soon as a member's X is false, and applies H only after all three succeed. The
 * stream constructor sets k and replaces only the value member.
 */
namespace Aggregates{
	internal sealed class AttributeEntry : Asn1Element{
		internal Asn1Version AttributeVersion = new Asn1Version ();
		internal AttributeOid AttributeType = new AttributeOid ();
		internal Asn1AnyValue AttributeValues = new Asn1AnyValue ();

		public AttributeEntry () {
			k = 48;
		}

		public AttributeEntry(Asn1InputStream stream) {
			this.k = 48;
			this.AttributeValues = new Asn1AnyValue (stream);
		}
		
		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			this.AttributeVersion.Encode (inner);
			this.AttributeType.Encode (inner);
			this.AttributeValues.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {
			offset = this.AttributeVersion.DecodeInto (data, offset);
			if (!this.AttributeVersion.X)
				return offset;
			offset = this.AttributeType.DecodeInto (data, offset);
			if (!this.AttributeType.X)
				return offset;
			offset = this.AttributeValues.DecodeInto (data, offset);
			if (!this.AttributeValues.X)
				return offset;
			offset = H (data, offset);
			return offset;
		}
	}
}
